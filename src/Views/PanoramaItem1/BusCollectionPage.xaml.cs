/*
 * Shows two lists of saved collections read from a local LINQ to SQL database and turns a tap on
 * one into a bus search. The constructor fills both lists from one StationDataContext that also
 * serves the delete handlers, which remove the matching row if found, submit and rebuild their
 * list. Selecting a station-pair item stores search parameters in the shared CommonParameter
 * instance, runs a direct search and, when that reports no direct result, a transfer search,
 * navigating to the matching result page. Selecting a line item stores route, station and
 * UpperOrDown values the same way and opens the live bus page. Search callbacks touch the UI only
 * through Dispatcher.BeginInvoke.
 */
using System;
using System.Device.Location;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Controls;
using MyBus.UserControlers;
using MyBus.Resources;
using System.Data.Linq;
using MyBus.Common;
using System.Windows.Threading;
using MyBus.Models;

namespace MyBus.Views.PanoramaItem1
{
    public partial class BusCollectionPage : PhoneApplicationPage
    {
        /// <summary>
        /// One data context serves the page's whole lifetime; loads, deletes and SubmitChanges all
        /// go through it, so a reload right after a submit no longer shows the deleted row.
        /// </summary>
        StationDataContext MyBusDB;
        public BusCollectionPage()
        {
            InitializeComponent();
            progressBar.Visibility = Visibility.Collapsed;
            MyBusDB = new StationDataContext(StationDataContext.DBConnectionString);
            loadZZCollectionList();
            loadXLCollectionList();
        }

        /// <summary>
        /// 加载站站收藏
        /// </summary>
        private void loadZZCollectionList()
        {
            // Clearing first makes this safe to call again after a delete, so the list never shows
            // a row twice.
            lbZZCollection.Items.Clear();
            foreach(ZZSearchCollection item in MyBusDB.ZZCollection)
            {
                ZZCollectionListItemControl listControl = new ZZCollectionListItemControl();
                listControl.AddContent(item.BeginStation, item.EndStation);
                // The item raises this event with its two station names; the handler uses them as
                // the key for the row to delete.
                listControl.MenuDelete_MouseLeave += zZCollectionListItemControl_MenuDelete_MouseLeave;
                lbZZCollection.Items.Add(listControl);
            }
        }

        /// <summary>
        /// 加载线路收藏
        /// </summary>
        private void loadXLCollectionList()
        {
            lbXLCollection.Items.Clear();
            foreach (XLSearchCollection item in MyBusDB.XLCollection)
            {
                XLCollectionListItemControl listControl = new XLCollectionListItemControl();
                // Unlike the station-pair items, each line item carries the row ID, which the
                // delete handler uses as the key.
                listControl.AddContent(item.ID, item.WaitStation, item.BusLine, item.BeginStation, item.EndStation, item.UpperOrDown);
                listControl.MenuDelete_MouseLeave += new XLCollectionMouseLeaveDelegate(xLCollectionListItemControl_MenuDelete_MouseLeave);
                lbXLCollection.Items.Add(listControl);
            }
        }

        private void zZCollectionListItemControl_MenuDelete_MouseLeave(String startStation, String EndStation)
        {
            // Matches on both station names; with duplicate pairs only the first matching row is
            // removed per event, and a missing row does nothing.
            var result = (from o in MyBusDB.ZZCollection where o.BeginStation == startStation && o.EndStation == EndStation select o).FirstOrDefault();
            if (result != null)
            {
                MyBusDB.ZZCollection.DeleteOnSubmit((from o in MyBusDB.ZZCollection where o.BeginStation == startStation && o.EndStation == EndStation select o).FirstOrDefault());
                // SubmitChanges writes the delete to the database before the list is rebuilt from
                // it.
                MyBusDB.SubmitChanges();
                loadZZCollectionList();
            }
        }

        private void xLCollectionListItemControl_MenuDelete_MouseLeave(int id, String waitStation, String busLine, String startStation, String EndStation)
        {
            // Looks the row up by ID alone, so an ID with no row leaves the list as it is.
            var result = (from o in MyBusDB.XLCollection where o.ID == id select o).FirstOrDefault();
            if (result != null)
            {
                MyBusDB.XLCollection.DeleteOnSubmit((from o in MyBusDB.XLCollection where o.ID == id select o).FirstOrDefault());
                MyBusDB.SubmitChanges();
                loadXLCollectionList();
            }
        }

        private void lbZZCollection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex to -1 raises this event again; the guard ignores that case.
            if (lbZZCollection.SelectedIndex != -1)
            {
                ZZCollectionListItemControl item = lbZZCollection.SelectedItem as ZZCollectionListItemControl;
                progressBar.Visibility = Visibility.Visible;
                BusSearchParam busSearchParam = new BusSearchParam();
                // City name comes from the shared instance, which InitByCityName sets from the
                // stored CityName setting.
                busSearchParam.CityName = CommonParameter.GetInstance().SingleCityName;
                busSearchParam.BeginStation = item.StartStation;
                busSearchParam.EndStation = item.EndStation;

                // Stored in the shared CommonParameter instance before the request, so code
                // outside this page can read the same station pair.
                CommonParameter.GetInstance().SingleBusSearchParam = busSearchParam;
                progressBar.Visibility = Visibility.Visible;
                BusSearchClass busSearch = new BusSearchClass();
                busSearch.ZZSearchRequest(busSearchParam);
                busSearch.ZZSearchFailed += () =>
                {
                    // Marshals to the page's UI thread; on failure the page navigates back and the
                    // progress bar is hidden.
                    Dispatcher.BeginInvoke(() =>
                    {
                        MessageBox.Show("检查您的网络是否连接。");
                        NavigationService.GoBack();
                        progressBar.Visibility = Visibility.Collapsed;
                    });
                };
                // isDirect is unboxed to bool, so the event must pass a boxed bool; true leads
                // straight to the direct results page.
                busSearch.ZZSearchRequestCompleted += delegate(object isDirect)
                {
                    if ((bool)isDirect)
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            progressBar.Visibility = Visibility.Collapsed;
                            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/ZZSearchDirectBusListPage.xaml", UriKind.Relative));
                        });
                    }
                    else
                    {
                        // When the direct search reports false, a second, separate BusSearchClass
                        // runs a transfer search with the same captured parameters.
                        BusSearchClass busSearchObject = new BusSearchClass();
                        busSearchObject.ZZTransferSearchRequest(busSearchParam);
                        busSearchObject.ZZTransferSearchFailed += () =>
                        {
                            Dispatcher.BeginInvoke(() =>
                            {
                                MessageBox.Show("服务器没有响应");
                                NavigationService.GoBack();
                                progressBar.Visibility = Visibility.Collapsed;
                            });
                        };
                        busSearchObject.ZZTransferSearchRequestCompleted += (object isResult) =>
                        {
                            Dispatcher.BeginInvoke(() =>
                            {
                                // False keeps the page in place and names both stations in the
                                // message; only the failed event goes back.
                                if ((bool)isResult)
                                {
                                    progressBar.Visibility = Visibility.Collapsed;
                                    NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/ZZSearchTransferBusListPage.xaml", UriKind.Relative));
                                }
                                else
                                {
                                    progressBar.Visibility = Visibility.Collapsed;
                                    MessageBox.Show(String.Format("没有从{0}到{1}的换乘方案", busSearchParam.BeginStation, busSearchParam.EndStation));
                                }
                            });
                        };
                    }
                };
            }
        }

        private void lbXLCollection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbXLCollection.SelectedIndex != -1)
            {
                XLCollectionListItemControl item = lbXLCollection.SelectedItem as XLCollectionListItemControl;

                // The selected line's values go into the shared instance first, and the query
                // below is built by reading them back from there.
                CommonParameter.GetInstance().RouteNumber = item.BusLine;
                CommonParameter.GetInstance().StationName = item.WaitStation;
                CommonParameter.GetInstance().UpperOrDown = item.UpperOrDown;

                BusLineQueryParam busLineQuery = new BusLineQueryParam();
                busLineQuery.setCityName(CommonParameter.GetInstance().SingleCityName);
                busLineQuery.setRouteNumber(MyBus.Common.CommonParameter.GetInstance().RouteNumber);
                busLineQuery.setUpperOrDown(CommonParameter.GetInstance().UpperOrDown);
                progressBar.Visibility = Visibility.Visible;
                BusSearchClass busSearch = new BusSearchClass();
                // On true the live bus page opens; on false or failure the page stays and only a
                // message is shown, unlike the station-pair failure path, which goes back.
                busSearch.ZPSearchRequest(busLineQuery);
                busSearch.ZPSearchRequestCompleted += (object obj) =>
                {
                    if ((bool)obj)
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            progressBar.Visibility = Visibility.Collapsed;
                            NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/BusLivePage.xaml", UriKind.Relative));
                        });
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            progressBar.Visibility = Visibility.Collapsed;
                            MessageBox.Show("没有相关数据。");
                        });
                    }
                };

                busSearch.ZPSearchFailed += () =>
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        progressBar.Visibility = Visibility.Collapsed;
                        MessageBox.Show("检查您的网络连接。");
                    });
                };
            }
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing both selections lets the same item be tapped again on return, since
            // SelectionChanged fires only when the selection changes.
            lbZZCollection.SelectedIndex = -1;
            lbXLCollection.SelectedIndex = -1;
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }
    }
}
