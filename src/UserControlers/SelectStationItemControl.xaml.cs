/*
 * A list item that shows one station as "id:station" and keeps the plain station name in a public
 * field, so callers can read it without parsing the label.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace MyBus.UserControlers
{
    public partial class SelectStationItemControl : UserControl
    {
        public string station;
        public SelectStationItemControl()
        {
            InitializeComponent();
        }

        public void AddContent(string id,string station)
        {
            this.station = station;
            this.tbkStation.Text = string.Format("{0}:{1}",id,this.station);
        }      
    }
}
