/*
 * A list row for one saved line. AddContent stores the id, stations, line and direction in public
 * fields and fills two text blocks from them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;


namespace MyBus.UserControlers
{
    public partial class XLCollectionListItemControl : UserControl
    {
        public event XLCollectionMouseLeaveDelegate MenuDelete_MouseLeave;
        public string WaitStation;
        public string BusLine;
        public string StartStation;
        public string EndStation;
        public string UpperOrDown;
        public int Id;
        public XLCollectionListItemControl()
        {
            InitializeComponent();
        }

        public void AddContent(int id, string waitStation, string busLine, string startStation, string EndStation,string upperorDown)
        {
            this.Id = id;
            this.WaitStation = waitStation;
            this.BusLine = busLine;
            this.StartStation = startStation;
            this.EndStation = EndStation;
            this.UpperOrDown = upperorDown;
            this.tbkWaitStation.Text = this.WaitStation;
            // For example, line "1" from "A" to "B" shows as "1（A->B）" (full-width brackets).
            this.tbkLineAndStation.Text = string.Format("{0}（{1}->{2}）", BusLine, StartStation, EndStation);
        }
        private void menuDelete_MouseLeave(object sender, MouseEventArgs e)
        {
            // Subscribers get the id and four of the stored strings, but not UpperOrDown.
            this.MenuDelete_MouseLeave(this.Id, this.WaitStation, this.BusLine, this.StartStation, this.EndStation);
        }
    }
}
