/*
 * Lists the candidate stations that CommonParameter holds for a station search, numbered from 1,
 * and runs a station search for the one picked. The picked name is stored as SingleSearchedStation
 * before the request is sent. On success the name is added to the station history, the next page's
 * title is set, and ZDSearchBuslineListPage opens and reads both values back. When there is no
 * data or the request fails, a message is shown and the page navigates back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Threading;
using MyBus.UserControlers;
using MyBus.Common;
using MyBus.Models;

namespace MyBus.Views.PanoramaItem1
{
    public partial class ZDSearchSelectStationPage : PhoneApplicationPage
    {
        private List<string> stationList;//站点集合

        public ZDSearchSelectStationPage()
        {
            InitializeComponent();
            progressBar.Visibility = Visibility.Collapsed;
            newsTitle.AddContent("站点搜索",this);
            stationList = CommonParameter.GetInstance().SingleSelectionStations;
            // The title shows how many candidates there are; with three stations, the items are
            // labelled 1, 2 and 3.
            tbkTitle.Text = string.Format("共有{0}个选择", stationList.Count);
            for (int i = 0; i < stationList.Count; i++)
            {
                SelectStationItemControl selectStationItemControl = new SelectStationItemControl();
                selectStationItemControl.AddContent((i + 1).ToString(), stationList[i]);
                lbSelectStationList.Items.Add(selectStationItemControl);
            }
        }

        private void lbSelectStationList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection on unload raises this event with index -1, which is ignored.
            if (lbSelectStationList.SelectedIndex != -1)
            {
                SelectStationItemControl selectStationItemControl = lbSelectStationList.SelectedItem as SelectStationItemControl;
                //存储站点
                CommonParameter.GetInstance().SingleSearchedStation = selectStationItemControl.station;
                
                //请求数据
                BusLineQueryParam busLineQueryParam = new BusLineQueryParam();
                // The query carries only the station name and the city; no route number or
                // direction is set for a station search.
                busLineQueryParam.setStationName(selectStationItemControl.station);
                busLineQueryParam.setCityName(CommonParameter.GetInstance().SingleCityName);
                progressBar.Visibility = Visibility.Visible;
                BusSearchClass busSearchClass = new BusSearchClass();
                busSearchClass.ZDSearchRequest(busLineQueryParam);

                busSearchClass.ZDSearchRequestCompleted += delegate(object obj)
                {
                    if ((bool)obj)
                    {
                        // The history entry and page title are written on the UI thread just
                        // before navigating. They are therefore in place when
                        // ZDSearchBuslineListPage's constructor reads the title.
                        Dispatcher.BeginInvoke(() =>
                        {
                            progressBar.Visibility = Visibility.Collapsed;

                            /*  set the page of history   */
                            CommonFunctions.AddZDHistory(selectStationItemControl.station);

                            
                            /*  set the page content   */
                            CommonParameter.GetInstance().SingleBusLinePageTitle = string.Format("经过{0}的线路", selectStationItemControl.station);
                            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/ZDSearchBuslineListPage.xaml", UriKind.Relative));
                        });

                    }
                    else
                    {
                        // No data and a failed request differ only in their message. Both return
                        // to the previous page once the modal message box is dismissed.
                        Dispatcher.BeginInvoke(() =>
                        {
                            MessageBox.Show("没有相关数据。");

                            NavigationService.GoBack();

                        });
                    }
                };
                busSearchClass.ZDSearchFailed += new SearchFailedDelegate(() =>
                {
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        MessageBox.Show("检查您的网络连接。");

                        NavigationService.GoBack();

                    });
                });
            }
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            //清空选择
            lbSelectStationList.SelectedIndex = -1;
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }
    }
}
