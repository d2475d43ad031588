/*
 * Lists the bus lines from a query result that the previous page left in CommonParameter. When the
 * user picks a line, it requests that line's stations from the server before moving to the station
 * list page. The chosen line, and later the deserialized stations, are written back into
 * CommonParameter, which is where the next page reads them. Unloading clears the selection so that
 * tapping the same line again after returning raises SelectionChanged once more.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using MyBus.Common;
using MyBus.Models;
using MyBus.UserControlers;

namespace MyBus.Views.PanoramaItem1
{
    public partial class XLSearchBusLineListPage : PhoneApplicationPage
    {
        private BusLineQueryResultVer2 busLineQueryResultVer2;
        public XLSearchBusLineListPage()
        {
            InitializeComponent();
            newsTitle.AddContent("线路搜索", this);
            tbkBusLineTitle.Text = CommonParameter.GetInstance().SingleBusLinePageTitle;
            busLineQueryResultVer2 = CommonParameter.GetInstance().SingleBusLineQueryResultVer2;
            progressBar.Visibility = Visibility.Collapsed;
            // The shared result is used here without a check, so the previous page must have
            // stored it before navigating here.
            foreach (BusLineVer2 busLineVer2 in busLineQueryResultVer2.getLines())
            {
                BusLineListItemControl busLineListItemControl = new BusLineListItemControl();
                busLineListItemControl.AddContent(busLineVer2);
                lbBusLineList.Items.Add(busLineListItemControl);
            }
        }

        //选择改线路
        private void lbBusLineList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips the -1 index produced when the Unloaded handler clears the selection.
            if (lbBusLineList.SelectedIndex != -1)
            {
                BusLineListItemControl busLineListItemControl = lbBusLineList.SelectedItem as BusLineListItemControl;
                CommonParameter.GetInstance().SingleBusLineVer2 = busLineListItemControl.busLineVer2;
                //查询公交线路的站点集合序列化
                BusLineVer2 busLineVer2 = busLineListItemControl.busLineVer2;
                BusLineQueryParam busLineQueryParam = new BusLineQueryParam();
                busLineQueryParam.setCityName(CommonParameter.GetInstance().SingleCityName);
                busLineQueryParam.setRouteNumber(busLineVer2.getBusName());
                // The request identifies the line by city, line name and direction, all taken from
                // the selected line.
                busLineQueryParam.setUpperOrDown(busLineVer2.getUpperOrDown());
                //显示进度条
                progressBar.Visibility = Visibility.Visible;
                HttpProcessor requestHttp = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_BusRouteQuery_Station, busLineQueryParam);
                requestHttp.run();
                // The handler is attached after run(). All UI work inside it is posted through
                // Dispatcher.BeginInvoke.
                requestHttp.RequestCompleted += delegate(byte[] bytes, bool isfailed)
                {
                    if (bytes != null)//请求成功
                    {
                        BusLineStationsVer2 busLineStationsVer2 = BusLineStationsVer2.deserialize(bytes);
                        // Stored before navigating so that the station list page can read it from
                        // CommonParameter.
                        CommonParameter.GetInstance().SingleBusLineStationsVer2 = busLineStationsVer2;
                        Dispatcher.BeginInvoke(
                            delegate()
                            {
                                //隐藏进度
                                progressBar.Visibility = Visibility.Collapsed;
                                //进入下一个页面
                                NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/XLSearchBusStationListPage.xaml", UriKind.RelativeOrAbsolute));
                            }
                            );
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(
                            delegate()
                            {
                                // A null body with isfailed true is reported as no server
                                // response, and with isfailed false as no data. Both cases show a
                                // message and go back.
                                if (isfailed)
                                {
                                    MessageBox.Show("服务器没有响应");
                                    NavigationService.GoBack();
                                }
                                else
                                {
                                    MessageBox.Show("没有相关数据");
                                    NavigationService.GoBack();
                                }
                                progressBar.Visibility = Visibility.Collapsed;
                            }
                            );
                    }
                };
            }

        }



        //离开页面改变选择行为
        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            lbBusLineList.SelectedIndex = -1;
        }


        //返回首页
        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }
    }
}
