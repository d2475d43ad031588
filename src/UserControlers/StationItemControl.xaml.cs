/*
 * A row showing one station name, with setters that recolour its background and text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MyBus.UserControlers
{
    public partial class StationItemControl : UserControl
    {
        /// <summary>
        /// Holds the position the caller passed in; nothing here checks it or orders rows by it.
        /// </summary>
        public int Order = -1;
        public StationItemControl(int order, String stationName)
        {
            InitializeComponent();
            this.TbkStationName.Text = stationName;
            this.Order = order;
        }

        public void SetGridColor(Color color)
        {
            this.GridColor.Background = new SolidColorBrush(color);
        }

        public void SetTextBlockColor(Color color)
        {
            this.TbkStationName.Foreground = new SolidColorBrush(color);
        }

    }
}
