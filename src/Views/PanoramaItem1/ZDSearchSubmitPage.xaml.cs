/*
 * Lets the user search by station name. The text box suggests names from
 * CommonParameter.DbStations by prefix, and a search matches the typed text as a prefix against
 * stations in the local database. A single match equal to the typed text sends a network request
 * through BusSearchClass; on success it records history and opens the list of lines through that
 * station. Any other set of matches is stored in CommonParameter, and the selection page opens
 * instead. The database context is created with the page and used by every search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using MyBus.Resources;
using MyBus.Common;
using MyBus.Models;

namespace MyBus.Views.PanoramaItem1
{
    public partial class ZDSearchSubmitPage : PhoneApplicationPage
    {
        /// <summary>
        /// Opened in the constructor and kept for the page's lifetime; each search queries it
        /// directly.
        /// </summary>
        private StationDataContext stationDB;

        public ZDSearchSubmitPage()
        {
            InitializeComponent();
            progressBar.Visibility = Visibility.Collapsed;
            newsTitle.AddContent("站点搜索", this);

            stationDB = new StationDataContext(StationDataContext.DBConnectionString);
            // Prefilled from the shared CommonParameter on every load, Back from the history page
            // included, so the station picked there reappears; suggestions come from DbStations.
            Loaded += delegate { txbBusStation.Text = CommonParameter.GetInstance().SingleBusStation; };
            txbBusStation.ItemsSource = CommonParameter.GetInstance().DbStations;
            txbBusStation.ItemFilter += SearchStation;
        }

        /// <summary>
        /// Prefix filter for the suggestions using ordinal string equality: "ab" matches "abc" but
        /// not "Abc". A search longer than the value is rejected before Substring could throw.
        /// </summary>
        private bool SearchStation(string search, object value)
        {
            if (value != null && (search.Length <= value.ToString().Length))
            {
                if (value.ToString().Substring(0, search.Length) == search)
                    return true;
            }
            return false;
        }

        // 历史查询选项
        private void BtnHistory_Click(object sender, RoutedEventArgs e)
        {
            CommonParameter.GetInstance().SinglePageType = PageType.ZDSerachView;
            NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/HistoryListPage.xaml", UriKind.Relative));
        }

        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            if (this.txbBusStation.Text.Trim() != "")
            {
                try
                {
                    // The query is deferred and reads the text box each time it runs, so every
                    // Count() and First() below, including those in the callbacks, filters by the
                    // box's text at that moment.
                    var stations = stationDB.Stations.Where(x => x.StationName.Substring(0, this.txbBusStation.Text.Trim().Length) == this.txbBusStation.Text.Trim());
                    if (stations.Count() > 0)
                    {
                        // Only an exact single hit searches directly; typing "Park" with stations
                        // "Park" and "Park East" gives two matches and opens the selection page
                        // instead.
                        if (stations.Count() == 1 && stations.First().StationName == txbBusStation.Text.Trim())
                        {
                            //存储站点
                            CommonParameter.GetInstance().SingleSearchedStation = stations.First().StationName;
                            BusLineQueryParam busLineQueryParam = new BusLineQueryParam();
                            busLineQueryParam.setStationName(stations.First().StationName);
                            busLineQueryParam.setCityName(CommonParameter.GetInstance().SingleCityName);

                            progressBar.Visibility = Visibility.Visible;
                            BusSearchClass busSearchClass = new BusSearchClass();
                            busSearchClass.ZDSearchRequest(busLineQueryParam);

                            busSearchClass.ZDSearchRequestCompleted += obj =>
                            {
                                if ((bool)obj)
                                {
                                    this.Dispatcher.BeginInvoke(() =>
                                    {
                                        progressBar.Visibility = Visibility.Collapsed;
                                        CommonFunctions.AddZDHistory(stations.First().StationName);
                                        CommonParameter.GetInstance().SingleBusLinePageTitle = string.Format("经过{0}的线路", stations.First().StationName);
                                        NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/ZDSearchBuslineListPage.xaml", UriKind.Relative));
                                    });
                                }
                                else
                                {
                                    // Unlike the line search page, a false result here leaves the
                                    // page with GoBack after the message, and so does a network
                                    // failure.
                                    this.Dispatcher.BeginInvoke(() =>
                                    {
                                        MessageBox.Show("没有相关数据。");
                                        NavigationService.GoBack();
                                    });
                                }
                            };
                            busSearchClass.ZDSearchFailed += () => {
                                this.Dispatcher.BeginInvoke(() =>
                                {
                                    MessageBox.Show("检查您的网络连接。");
                                    NavigationService.GoBack();
                                });
                            };
                        }
                        else
                        {
                            List<String> dataList = new List<string>();
                            foreach (var p in stations)
                            {
                                dataList.Add(p.StationName);
                            }
                            // The full list of matching names is stored in the shared
                            // CommonParameter before navigating to the selection page.
                            CommonParameter.GetInstance().SingleSelectionStations = dataList;
                            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/ZDSearchSelectStationPage.xaml", UriKind.Relative));
                        }
                    }
                    else
                    {
                        // With no prefix match, a not-found message is shown and no network call
                        // is made.
                        string sMessage = string.Format("没有{0}相关的线路", this.txbBusStation.Text.Trim());
                        MessageBox.Show(sMessage);
                    }
                }
                catch
                {
                    // Any exception from the database query or the checks above ends in the same
                    // not-found message as an empty result.
                    string sMessage = string.Format("没有{0}相关的线路", this.txbBusStation.Text.Trim());
                    MessageBox.Show(sMessage);
                }
            }
            else
            {
                MessageBox.Show("请输入站点！");
            }
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }
    }
}
