/*
 * A list row for a saved start and end station pair that reports the pair through
 * MenuDelete_MouseLeave when the pointer leaves its delete menu entry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace MyBus.UserControlers
{
    public delegate void MouseLeaveEvent(String startStation, String endStation);
    
    public partial class ZZCollectionListItemControl : UserControl
    {
        public event MouseLeaveEvent MenuDelete_MouseLeave;
        public String StartStation;
        public String EndStation;

        public ZZCollectionListItemControl()
        {
            InitializeComponent();
        }

        public void AddContent(String startStation, String endStation)
        {
            StartStation = startStation;
            EndStation = endStation;
            // Shown as start->end, so "A" and "B" display as A->B.
            tbkStation.Text = string.Format("{0}->{1}", StartStation, EndStation);
        }

        private void menuDelete_MouseLeave(object sender, MouseEventArgs e)
        {
            // Sends the pair stored by AddContent, so AddContent must run first or both arguments
            // are null.
            MenuDelete_MouseLeave.Invoke(StartStation, EndStation);
        }
    }
}
