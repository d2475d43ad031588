/*
 * Lists the station names from the shared station vector and lets the user pick one as the start
 * or end station. Loaded rebuilds the name list from CommonParameter each time. A selection writes
 * the chosen name back to CommonParameter, according to the stored station type, and then
 * navigates back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using MyBus.Models;
using MyBus.Common;

namespace MyBus.Views.PanoramaItem1
{
    public partial class MapStationsListPage : PhoneApplicationPage
    {
        BusStationsVector busStationsVector;
        List<string> busStationList;
        string stationType = "";

        public MapStationsListPage()
        {
            InitializeComponent();
            busStationsVector = CommonParameter.GetInstance().SingleBusStationsVector;
            busStationList = new List<string>();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Read on every load, so the page follows whichever type the calling page last stored.
            stationType = CommonParameter.GetInstance().SingleStationType;
            if (busStationsVector != null)
            {
                busStationList.Clear();
                foreach (BusStationInfo busStationInfo in busStationsVector.getBusStationsInfoVector())
                {
                    busStationList.Add(busStationInfo.getStationName());
                }
                lbBusStationList.DataContext = busStationList;
            }
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the selection lets the same station be picked again on return. The change
            // event this raises is ignored by the -1 check.
            lbBusStationList.SelectedIndex = -1;
        }

        private void lbBusStationList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbBusStationList.SelectedIndex != -1)
            {
                // Only "Start" or "End" store the name; any other type still navigates back
                // without saving anything.
                if (stationType == "Start")
                {
                    CommonParameter.GetInstance().SingleStartStation = (string)(lbBusStationList.SelectedItem);
                }
                if (stationType == "End")
                {
                    CommonParameter.GetInstance().SingleEndStation = (string)(lbBusStationList.SelectedItem);
                }
                // Removing the most recent back entry before GoBack skips the page just behind
                // this one, so the user lands two pages back.
                NavigationService.RemoveBackEntry();
                NavigationService.GoBack();
            }
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }
    }
}
