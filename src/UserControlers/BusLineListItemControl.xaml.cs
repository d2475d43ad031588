/*
 * A list item that shows one bus line's name, end stations, and first and last times.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using MyBus.Common;
using MyBus.Models;

namespace MyBus.UserControlers
{
    /// <summary>
    /// bus line list control
    /// </summary>
    public partial class BusLineListItemControl : UserControl
    {
        public BusLineVer2 busLineVer2;
        public BusLineListItemControl()
        {
            InitializeComponent();
        }

       /// <summary>
       /// 添加公交线路选择项
       /// </summary>
       /// <param name="busLine"></param>
        public void AddContent(BusLineVer2 busLine)
        {
            // Kept in a public field so code holding the item can read which line it shows.
            busLineVer2 = busLine;
            // The title reads as name（from - to）with full-width parentheses, for example 5（A - B）.
            txbTitle.Text = busLineVer2.getBusName() + "（" + busLineVer2.getFrom() + " - " + busLineVer2.getTo() + "）";
            txbBeginTime.Text = busLineVer2.getBeginTime();
            txbEndTime.Text = busLineVer2.getEndTime();
        }

    }
}
