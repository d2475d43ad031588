/*
 * Lists the direct lines between two stations and refreshes them every five seconds while the page
 * is shown. The constructor takes the search parameters and the first result from the
 * CommonParameter singleton and fills the list. Each tick sends the search again and rebuilds the
 * list from the returned bytes, and Loaded and Unloaded start and stop the timer. Choosing a row
 * stores its line, the begin station and the direction in the singleton and queries that line. On
 * success it navigates to BusLivePage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using MyBus.Models;
using MyBus.Common;
using System.Windows.Threading;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using MyBus.UserControlers;
using MyBus.Resources;

namespace MyBus.Views.PanoramaItem1
{
    public partial class ZZSearchDirectBusListPage : PhoneApplicationPage
    {
        //直达公交集合      
        private ElecInfoVector elecInfoVector;
        //上一界面搜索参数
        private BusSearchParam busSearchParam;
        //每隔5s刷新
        private DispatcherTimer timer;
        public ZZSearchDirectBusListPage()
        {
            InitializeComponent(); 
            progressBar.Visibility = Visibility.Collapsed;           
            this.newsTitle.AddContent("站站搜索", this);
            busSearchParam = CommonParameter.GetInstance().SingleBusSearchParam;
            elecInfoVector = CommonParameter.GetInstance().SingleElecInfoVector;
            timer = new DispatcherTimer();
            // The first tick comes five seconds after Start, so until then the list shows the
            // result passed on by the previous page.
            timer.Interval = TimeSpan.FromSeconds(5);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
            tbkFromTo.Text = string.Format("{0}->{1}", busSearchParam.BeginStation, busSearchParam.EndStation);
            // Clearing first means the list shows only entries from elecInfoVector.
            lbDirectBus.Items.Clear();
            foreach (ElecInfo item in elecInfoVector.getElecInfoVector())
            {
                string id = item.getRouteNumber();
                // A count of -1 is shown as the no-information text, and any other n becomes 距离n站,
                // so 3 gives 距离3站.
                string DistToStart = item.getCount() == -1 ? "暂无信息" : string.Format("距离{0}站", item.getCount());
                DirectBusListItemControler directBusListItemControler = new DirectBusListItemControler();
                // The row keeps its ElecInfo so the selection handler can read the route and
                // direction from it.
                directBusListItemControler.AddContent(id, DistToStart,item); 
                lbDirectBus.Items.Add(directBusListItemControler);
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
           
            // The direct-line search is sent again with the same parameters on every refresh.
            HttpProcessor httpProcessor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_BusElecPlateSearch, busSearchParam);
            httpProcessor.run();
            httpProcessor.RequestCompleted += (bytes, isfailed) =>
            {
                // The returned bytes are deserialized into the field before the UI update, so
                // later reads see the newest result.
                if (bytes != null)
                {
                    //反序列化，随时获取相关电子站牌
                    elecInfoVector = ElecInfoVector.deserialize(bytes);
                    Dispatcher.BeginInvoke(delegate()
                    {
                        // Rows are rebuilt from scratch. Clearing the list sets SelectedIndex to
                        // -1, which the selection handler ignores.
                        lbDirectBus.Items.Clear();
                        foreach (ElecInfo item in elecInfoVector.getElecInfoVector())
                        {
                            string id = item.getRouteNumber();
                            string DistToStart = item.getCount() == -1 ? "暂无信息" : string.Format("距离{0}站", item.getCount());
                            DirectBusListItemControler directBusListItemControler = new DirectBusListItemControler();
                            directBusListItemControler.AddContent(id, DistToStart, item);
                            lbDirectBus.Items.Add(directBusListItemControler);
                        }
                    });
                }
                else
                {
                    // A null response stops live refresh until the page is shown again.
                    timer.Stop();
                }
            };
           
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping here keeps ticks from sending requests after the page leaves the screen;
            // Loaded starts them again when the user comes back.
            timer.Stop();
            // Resetting the selection lets the same row be chosen again after coming back, because
            // SelectionChanged only fires on a change.
            lbDirectBus.SelectedIndex = -1;
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            timer.Start();
        }
        //列表选择事件
        private void lbDirectBus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // -1 comes from clearing or resetting the list and must not start a query.
            if (lbDirectBus.SelectedIndex != -1)
            {
                DirectBusListItemControler item = lbDirectBus.SelectedItem as DirectBusListItemControler;
                //线路信息存储全局单例中
                CommonParameter.GetInstance().RouteNumber = item.elecInfo.getRouteNumber();
                // The search's begin station, not a station taken from the row, becomes the
                // current station.
                CommonParameter.GetInstance().StationName = busSearchParam.BeginStation;
                CommonParameter.GetInstance().UpperOrDown = item.elecInfo.getUpperOrDown();
                //根据线路查询实况公交
                BusLineQueryParam busLineQueryParam = new BusLineQueryParam();
                busLineQueryParam.setCityName(CommonParameter.GetInstance().SingleCityName);
                busLineQueryParam.setRouteNumber(CommonParameter.GetInstance().RouteNumber);
                busLineQueryParam.setUpperOrDown(CommonParameter.GetInstance().UpperOrDown);
                progressBar.Visibility = Visibility.Visible;
                BusSearchClass busSearchClass=new BusSearchClass();
                busSearchClass.ZPSearchRequest(busLineQueryParam); 
                busSearchClass.ZPSearchRequestCompleted+=(obj)=>
                {
                    // true opens BusLivePage and false reports no data. Both paths hide the
                    // progress bar on the page's thread.
                    if ((bool)obj)
                    {
                        this.Dispatcher.BeginInvoke(delegate()
                        {
                            progressBar.Visibility = Visibility.Collapsed;
                            this.NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/BusLivePage.xaml", UriKind.Relative));
                        });
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(delegate()
                        {
                            progressBar.Visibility = Visibility.Collapsed;
                            MessageBox.Show("没有相关数据。");
                        });
                    }
                };
                // A request failure shows the network message instead of the no-data one.
                busSearchClass.ZPSearchFailed+= delegate()
                {
                    this.Dispatcher.BeginInvoke(delegate()
                    {
                        progressBar.Visibility = Visibility.Collapsed;
                        MessageBox.Show("检查您的网络连接。");
                    });
                };
            }
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }

        private void ApplicationBarMenuItem_Click_Collection(object sender, EventArgs e)
        {
            // Only the begin and end station strings of the current search are passed on to be
            // saved.
            String beginStation = busSearchParam.BeginStation;
            String endStation = busSearchParam.EndStation;
            CommonFunctions.AddZZCollection(beginStation, endStation); 
        }
    }
}
