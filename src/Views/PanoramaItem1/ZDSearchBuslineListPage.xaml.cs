/*
 * Lists the bus lines that pass the chosen station, taking the station, page title and line
 * results from CommonParameter, where the station selection page left them. Picking a line stores
 * its route number, the station and its direction in CommonParameter. It then sends a query for
 * that route and direction in the current city and opens BusLivePage when the query reports data.
 * Results and failures reach the controls through the page's Dispatcher, and the selection is
 * cleared on unload so the same line can be picked again.
 */
using System;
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
    public partial class ZDSearchBuslineListPage : PhoneApplicationPage
    {
        private string stationName;//所选站点
        private BusLineQueryResultVer2 busLineQueryResultVer2;//线路结果

        public ZDSearchBuslineListPage()
        {
            InitializeComponent();
            progressBar.Visibility = Visibility.Collapsed;
            newsTitle.AddContent("站点搜索", this);
            stationName = CommonParameter.GetInstance().SingleSearchedStation;
            tbkBusLineTitle.Text = CommonParameter.GetInstance().SingleBusLinePageTitle;
            busLineQueryResultVer2 = CommonParameter.GetInstance().SingleBusLineQueryResultVer2;
            foreach (BusLineVer2 busLine in busLineQueryResultVer2.getLines())
            {
                BusLineListItemControl busLineListItemControl = new BusLineListItemControl();
                busLineListItemControl.AddContent(busLine);
                lbBusLineList.Items.Add(busLineListItemControl);
            }
        }

        private void lbBusLineList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex to -1 on unload also raises this event; this check ignores
            // that case.
            if (lbBusLineList.SelectedIndex != -1)
            {
                BusLineListItemControl busLineListItemControl = lbBusLineList.SelectedItem as BusLineListItemControl;
                BusLineVer2 busLineVer2 = busLineListItemControl.busLineVer2;
                //存储线路信息
                CommonParameter.GetInstance().RouteNumber = busLineVer2.getBusName();
                CommonParameter.GetInstance().StationName = stationName;
                CommonParameter.GetInstance().UpperOrDown = busLineVer2.getUpperOrDown();

                //请求数据
                BusLineQueryParam busLineQueryParam = new BusLineQueryParam();
                // RouteNumber and UpperOrDown are stored first and then read back to build the
                // query, so the stored values and the request match.
                busLineQueryParam.setCityName(CommonParameter.GetInstance().SingleCityName);
                busLineQueryParam.setRouteNumber(CommonParameter.GetInstance().RouteNumber);
                busLineQueryParam.setUpperOrDown(CommonParameter.GetInstance().UpperOrDown);
                progressBar.Visibility = Visibility.Visible;
                BusSearchClass busSearchClass = new BusSearchClass();
                busSearchClass.ZPSearchRequest(busLineQueryParam);

                busSearchClass.ZPSearchRequestCompleted += new SearchRequestCompletedDelegate((object obj) =>
                {
                    // The completion argument must be a boxed bool. True means data was found and
                    // the live page opens; false shows a no-data message and stays on this list.
                    if ((bool)obj)
                    {
                        // UI changes are queued on the page's Dispatcher so they run on the UI
                        // thread, whichever thread raises the event.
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
                });
                // A failed request, unlike one that returned no data, is reported as a network
                // problem, and the user stays on this list.
                busSearchClass.ZPSearchFailed += new SearchFailedDelegate(() =>
                {
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        progressBar.Visibility = Visibility.Collapsed;
                        MessageBox.Show("检查您的网络连接。");
                    });
                });
            }
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            //清空选择
            lbBusLineList.SelectedIndex = -1;
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }
    }
}
