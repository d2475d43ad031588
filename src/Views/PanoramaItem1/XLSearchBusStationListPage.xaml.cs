/*
 * Shows the stations of a bus line chosen on an earlier page and, when one is tapped, asks for
 * live data on that line and direction. The constructor takes the line and its stations from
 * CommonParameter and wraps each station in a StationListItemControl. Selecting an item stores
 * route, station and direction on CommonParameter and starts a BusSearchClass request whose
 * outcome either opens BusLivePage or shows a message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using MyBus.Models;
using MyBus.Common;
using MyBus.UserControlers;

namespace MyBus.Views.PanoramaItem1
{
    public partial class XLSearchBusStationListPage : PhoneApplicationPage
    {
        /// <summary>
        /// References taken at construction, so reassigning the CommonParameter properties later
        /// does not change what this page uses.
        /// </summary>
        private BusLineVer2 busLineVer2;
        private BusLineStationsVer2 busLineStationsVer2;
        public XLSearchBusStationListPage()
        {
            InitializeComponent();
            this.progressBar.Visibility = System.Windows.Visibility.Collapsed;
            newsTitle.AddContent("线路搜索", this);
            this.busLineVer2 = CommonParameter.GetInstance().SingleBusLineVer2;
            this.busLineStationsVer2 = CommonParameter.GetInstance().SingleBusLineStationsVer2;
            // SingleBusLineStationsVer2 must be set before navigating here, because the loop
            // dereferences it directly.
            foreach (var busLineStationVer2 in busLineStationsVer2.getStations())
            {            
                StationListItemControl item = new StationListItemControl();
                item.AddContent(busLineStationVer2);
                this.lbBusStationList.Items.Add(item);
            }
        }

        private void lbBusStationList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection also raises this event with -1, which is ignored here.
            if (lbBusStationList.SelectedIndex != -1)
            {
                StationListItemControl item = lbBusStationList.SelectedItem as StationListItemControl;
                BusLineStationVer2 busLineStationVer2= item.busLineStationVer2;
                CommonParameter.GetInstance().RouteNumber = busLineVer2.getBusName();
                CommonParameter.GetInstance().StationName = busLineStationVer2.getStationName();
                // Direction is kept in its string form, the same form passed to setUpperOrDown
                // below.
                CommonParameter.GetInstance().UpperOrDown = busLineStationVer2.getUpperOrDown().ToString();
                BusLineQueryParam busLineQueryParam = new BusLineQueryParam();
                busLineQueryParam.setCityName(CommonParameter.GetInstance().SingleCityName);
                busLineQueryParam.setRouteNumber(busLineVer2.getBusName());
                busLineQueryParam.setUpperOrDown(busLineStationVer2.getUpperOrDown().ToString());
                this.progressBar.Visibility = System.Windows.Visibility.Visible;
                BusSearchClass busSearchClass = new BusSearchClass();
                busSearchClass.ZPSearchRequest(busLineQueryParam);
                // The callbacks go through Dispatcher.BeginInvoke because they touch the progress
                // bar, navigation and message box, which belong to the UI thread. True opens the
                // live page; false shows a "no related data" message.
                busSearchClass.ZPSearchRequestCompleted += delegate(object obj)
                {
                    if ((bool)obj)
                    {
                        this.Dispatcher.BeginInvoke(delegate()
                        {
                            this.progressBar.Visibility = System.Windows.Visibility.Collapsed;
                            NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/BusLivePage.xaml", UriKind.Relative));
                        });
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(delegate()
                        {
                            this.progressBar.Visibility = System.Windows.Visibility.Collapsed;
                            MessageBox.Show("没有相关数据。");
                        });
                    }
                };
                // Raised when the request fails; hides the progress bar and asks the user to check
                // the network connection.
                busSearchClass.ZPSearchFailed += delegate() 
                {
                    this.Dispatcher.BeginInvoke(delegate()
                    {
                        this.progressBar.Visibility = System.Windows.Visibility.Collapsed;
                        MessageBox.Show("检查您的网络连接。");
                    });
                };
            }
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Resetting the selection lets the same station be tapped again after returning, since
            // SelectionChanged fires only when the index changes.
            lbBusStationList.SelectedIndex = -1;
        }
        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }
    }
}
