/*
 * A list row for one saved search that shows its index, date and a title chosen by the kind of
 * search, and hands its stored values back out through two events. AddContent must run first: it
 * copies the record id and the station, line and plate strings into public fields, which the two
 * menu handlers later forward unchanged to subscribers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Shell;
using MyBus.Common;

namespace MyBus.UserControlers
{
    /// <summary>
    /// Both events carry the record id plus all five strings, so a subscriber can delete that
    /// record or reuse its values for a new query without looking it up again.
    /// </summary>
    public delegate void MouseLeaveDelegage(int id, string startStation, string endStation, string busLine, string busStation, string busNumber);
    public partial class HistoryListItemControl : UserControl
    {
        public HistoryListItemControl()
        {
            InitializeComponent();
        }
        public event MouseLeaveDelegage MenuDelete_MouseLeave;
        public event MouseLeaveDelegage MenuForParam_MouseLeave;
        /// <summary>
        /// These defaults remain until AddContent is called.
        /// </summary>
        public int Id = 0;
        public string Date = "";
        public string StartStation = "";
        public string EndStation = "";
        public string BusLine = "";
        public string BusStation = "";
        public string BusNumber = "";
        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="pageType"></param>
        /// <param name="id"></param>
        /// <param name="index"></param>
        /// <param name="date"></param>
        /// <param name="startStation"></param>
        /// <param name="endStation"></param>
        /// <param name="busLine"></param>
        /// <param name="busStation"></param>
        /// <param name="busNumber"></param>
        public void AddContent(PageType pageType, int id, int index, string date, string startStation, string endStation,
            string busLine, string busStation, string busNumber)
        {
            Id = id;
            tbkIndex.Text = index.ToString();
            tbkDate.Text = date;
            StartStation = startStation;
            EndStation = endStation;
            BusLine = busLine;
            BusStation = busStation;
            BusNumber = busNumber;
            // Only the value that matches the search kind goes into the title. For example, a
            // station-to-station record from "A" to "B" shows "A->B". Any other page type leaves
            // the title as it was.
            switch (pageType)
            {
                case PageType.ZZSerachView:
                    tbkTitle.Text = string.Format("{0}->{1}", StartStation, EndStation);
                    break;
                case PageType.XLSerachView:
                    tbkTitle.Text = string.Format("线路 ：{0}", BusLine);
                    break;
                case PageType.ZDSerachView:
                    tbkTitle.Text = string.Format("站点 ：{0}", BusStation);
                    break;
                case PageType.CPSerachView:
                    tbkTitle.Text = string.Format("车牌 : {0}", BusNumber);
                    break;
                default:
                    break;
            }
        }

        //删除一条记录
        private void menuDelete_MouseLeave(object sender, MouseEventArgs e)
        {
            // The event is raised directly, so a handler must be attached before this menu entry
            // fires.
            MenuDelete_MouseLeave(Id, StartStation, EndStation, BusLine, BusStation, BusNumber);
        }
        //以此为参考站点查询
        private void menuForParam_MouseLeave(object sender, MouseEventArgs e)
        {
            MenuForParam_MouseLeave(Id, StartStation, EndStation, BusLine, BusStation, BusNumber);
        }
    }
}
