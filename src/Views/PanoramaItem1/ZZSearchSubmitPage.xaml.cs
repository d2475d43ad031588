/*
 * Collects a start and an end stop for a station-to-station search and runs it in two stages: a
 * direct-route request first, then a transfer request only if the first reports no direct route.
 * Both text boxes autocomplete from the stop list in CommonParameter using a prefix filter. The
 * search parameters are put into CommonParameter before the request so that the result pages can
 * read them, and a search that finds results is added to history before navigating. The map and
 * history buttons also work through CommonParameter, recording which stop is being picked or which
 * kind of history to show.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using MyBus.Common;
using MyBus.Models;

namespace MyBus.Views.PanoramaItem1
{
    public partial class ZZSearchSubmitPage : PhoneApplicationPage
    {
        public ZZSearchSubmitPage()
        {
            InitializeComponent();
            progressBar.Visibility = Visibility.Collapsed;
            newsTitle.AddContent("站站搜索", this);
            //快速隔行匹配
            txbStartStation.ItemsSource = CommonParameter.GetInstance().DbStations;
            // Both boxes share one filter, so they match suggestions the same way.
            txbStartStation.ItemFilter += SearchStation;
            txbEndStation.ItemsSource = CommonParameter.GetInstance().DbStations;
            txbEndStation.ItemFilter += SearchStation;

        }
        /// <summary>
        /// 隔行匹配(模糊查询)
        /// </summary>
        /// <param name="search"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool SearchStation(string search, object value)
        {
            // A null item never matches.
            if (value != null)
            {
                // The match is a case-sensitive prefix: typing "AB" matches "ABC" but not "XAB".
                // The length check returns false for a search longer than the item instead of
                // letting Substring throw.
                if (search.Length <= value.ToString().Length)
                {
                    String result = value.ToString().Substring(0, search.Length);
                    if (result == search)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //返回首页
        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }
        //加载页面
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            //填入起点和终点
            txbStartStation.Text = CommonParameter.GetInstance().SingleStartStation;
            // Runs on every load, so both boxes show whatever CommonParameter holds at that
            // moment, replacing any text typed before leaving the page.
            txbEndStation.Text = CommonParameter.GetInstance().SingleEndStation;
        }


        //地图选择起点
        private void btnMapSelectStart_Click(object sender, RoutedEventArgs e)
        {
            // "Start" tells the map page which stop it is choosing; the end button sets "End"
            // instead.
            CommonParameter.GetInstance().SingleStationType = "Start";
            NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/MapSelectStationPage.xaml", UriKind.RelativeOrAbsolute));
        }
        //地图选择终点
        private void btnMapSelectEnd_Click(object sender, RoutedEventArgs e)
        {
            CommonParameter.GetInstance().SingleStationType = "End";
            NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/MapSelectStationPage.xaml", UriKind.RelativeOrAbsolute));
        }
        //交换站点
        private void btnExchange_Click(object sender, RoutedEventArgs e)
        {
            // Swaps the two typed texts through a temporary string.
            string temp = txbStartStation.Text;
            txbStartStation.Text = txbEndStation.Text;
            txbEndStation.Text = temp;
        }


        //历史查询
        private void btnHistory_Click(object sender, RoutedEventArgs e)
        {
            // Tells the history page to show station-to-station records.
            CommonParameter.GetInstance().SinglePageType = PageType.ZZSerachView;
            NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/HistoryListPage.xaml", UriKind.RelativeOrAbsolute));
        }


        //直达查询
        private void btnSubmitSearch_Click(object sender, RoutedEventArgs e)
        {

            //赋值全局的参数
            BusSearchParam busSearchParam = new BusSearchParam();
            busSearchParam.CityName = CommonParameter.GetInstance().SingleCityName;
            busSearchParam.BeginStation = txbStartStation.Text;
            busSearchParam.EndStation = txbEndStation.Text;
            // Stored globally before the request so that the result pages use the same parameters.
            CommonParameter.GetInstance().SingleBusSearchParam = busSearchParam;
            //显示进度条
            progressBar.Visibility = Visibility.Visible;
            //创建一个直达车搜索实例
            BusSearchClass busSearch = new BusSearchClass();
            // The request is issued before the handlers below are attached.
            busSearch.ZZSearchRequest(busSearchParam);


            //添加直达车查询网络会话失败响应句柄
            busSearch.ZZSearchFailed += delegate()
            {
                Dispatcher.BeginInvoke(
                    delegate()
                    {
                        MessageBox.Show("检查您的网络是否连接。");
                        NavigationService.GoBack();
                        progressBar.Visibility = Visibility.Collapsed;
                    }
                );
            };

            //添加直达车查询完成响应句柄
            busSearch.ZZSearchRequestCompleted += delegate(object isDirect)
            {
                //如果是直接way了
                if ((bool)isDirect)
                {
                    Dispatcher.BeginInvoke(
                        delegate()
                        {
                            progressBar.Visibility = Visibility.Collapsed;
                            //添加到历史查询列表
                            CommonFunctions.AddZZHistory(busSearchParam.BeginStation, busSearchParam.EndStation);
                            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/ZZSearchDirectBusListPage.xaml", UriKind.RelativeOrAbsolute));
                        }
                    );
                }
                    //如果是转车
                else
                {
                    // A second BusSearchClass runs the transfer request with the same parameters.
                    BusSearchClass busSearchTransfer = new BusSearchClass();
                    busSearchTransfer.ZZTransferSearchRequest(busSearchParam);
                    //转车查询网络会话失败回调
                    busSearchTransfer.ZZTransferSearchFailed += delegate()
                    {
                        Dispatcher.BeginInvoke(
                         delegate()
                         {
                             MessageBox.Show("服务器没有响应");
                             NavigationService.GoBack();
                             progressBar.Visibility = Visibility.Collapsed;
                         }
                        );
                    };
                    //转车查询完成响应回调
                    busSearchTransfer.ZZTransferSearchRequestCompleted += delegate(object isResult)
                    {
                        Dispatcher.BeginInvoke(
                            delegate()
                            {
                                // Only a search that returns results is recorded in history and
                                // leads to the transfer list. Otherwise a message names both stops
                                // and the page stays open.
                                if ((bool)isResult)
                                {
                                    //添加到历史查询列表
                                    CommonFunctions.AddZZHistory(busSearchParam.BeginStation, busSearchParam.EndStation);
                                    progressBar.Visibility = Visibility.Collapsed;
                                    NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/ZZSearchTransferBusListPage.xaml", UriKind.RelativeOrAbsolute));
                                }
                                else
                                {
                                    progressBar.Visibility = Visibility.Collapsed;
                                    MessageBox.Show(string.Format("没有从{0}到{1}的换乘方案", busSearchParam.BeginStation, busSearchParam.EndStation));
                                }
                            }
                        );
                    };
                }
            };
        }

    }
}
