/*
 * List row that shows one station of a bus line as "order : name". It keeps the BusLineStationVer2
 * it was filled with, so code holding the row can read the station back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using MyBus.Models;
using MyBus.Common;
using MyBus.Views.PanoramaItem1;

namespace MyBus.UserControlers
{
    public partial class StationListItemControl : UserControl
    {
        public StationListItemControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Public so that whoever owns the list can tell which station a row stands for.
        /// </summary>
        public BusLineStationVer2 busLineStationVer2;



        public void AddContent(BusLineStationVer2 busLineStationVer2)
        {

            this.busLineStationVer2 = busLineStationVer2;


            // For a station with order 3, the row reads "3 : " followed by the station name.
            tbkStation.Text = string.Format("{0} : {1}", this.busLineStationVer2.getOrder(), this.busLineStationVer2.getStationName());

        }

    }
}
