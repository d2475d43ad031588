/*
 * Main hub page, built once the app starts. On construction it loads the selected city's settings,
 * refreshes stations and news for that city, and reloads the list of saved station names from the
 * local database into the shared CommonParameter singleton. Most buttons only navigate to a
 * feature page by relative Uri. The web-based features instead put the target address in the
 * shared SingleWebUir before opening the common web page, because the Uri carries no query string.
 * The back key asks whether to leave the app before letting the navigation proceed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using MyBus.Common;
using MyBus.Resources;
using MyBus.Models;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;

namespace MyBus
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// The city-based updates run only when a city name has already been chosen. They happen
        /// once per page instance, not on every return to the page.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            // With no city selected, the city init and the station and news updates are skipped,
            // but the local station names are still loaded.
            if (CommonParameter.GetInstance().SingleCityName != null)
            {
                CityInitParam.InitByCityName(CommonParameter.GetInstance().SingleCityName);

                CommonFunctions.updataStations();

                CommonFunctions.updataNews(this);

                
            }


            // 初始化Db对象
            CommonParameter.GetInstance().DbStations.Clear();
            // The data context is kept in a field, so it lives as long as the page. Clearing
            // DbStations first means each construction rebuilds the list from the database rows
            // instead of appending to what an earlier instance left.
            stationDB = new StationDataContext(StationDataContext.DBConnectionString);
            // Only the name of each LocalStation row is copied into the shared list.
            foreach (LocalStation ls in stationDB.Stations) {
                CommonParameter.GetInstance().DbStations.Add(ls.StationName);
            }
        }

        /// <summary>
        /// Runs on every load, including when the user comes back from the city list or login page.
        /// The header labels therefore show any change made there.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {

            newsTitle.AddContent("掌上公交",this);

            tbkCityName.Text = CommonParameter.GetInstance().SingleCityName;

            // When logged in, the phone number stands in the place of a login prompt. Otherwise a
            // fixed not-logged-in message is shown.
            tbkLoginStatus.Text = CommonParameter.GetInstance().SingleIslogin
                ? CommonParameter.GetInstance().SinglePhoneNumber
                : "您尚未登录" ;

        }

        /// <summary>
        /// Opened in the constructor and never reassigned in this page.
        /// </summary>
        private StationDataContext stationDB; 

        //站站搜索
        private void BtnZZSerach_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/ZZSearchSubmitPage.xaml", UriKind.Relative));
        }

        //线路搜索
        private void BtnXLSerach_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/XLSearchSubmitPage.xaml", UriKind.Relative));
        }

        //站点搜索
        private void BtnZDSerach_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/ZDSearchSubmitPage.xaml", UriKind.Relative));
        }

        //车牌搜索
        private void BtnCPSerach_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/CPSearchSubmitPage.xaml", UriKind.Relative));
        }

        //到点查询
        private void BtnDDSerach_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("该功能暂未开放。");
        }

        //公交关注
        private void BtnBusCollection_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/BusCollectionPage.xaml", UriKind.Relative));
        }




        //热门应用
        private void btnHotApp_Click(object sender, RoutedEventArgs e)
        {

            // The address must be in the shared parameter before navigating, because the web page
            // Uri carries nothing else.
            CommonParameter.GetInstance().SingleWebUir = CommonSettings.HotApplicationsUrl;
            NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/MyBusWebPage.xaml", UriKind.Relative));
        }


        //网址收藏
        private void btnUrlCollection_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem2/UrlCollectionPage.xaml", UriKind.Relative));
        }


        //无线城市
        private void btnWifiCity_Click(object sender, RoutedEventArgs e)
        {
            CommonParameter.GetInstance().SingleWebUir = CommonSettings.WXCS;
            NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/MyBusWebPage.xaml", UriKind.Relative));
        }


        //数据专区
        private void btnDataSet_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other web features, this one opens the system browser as a separate task
            // instead of the in-app web page.
            WebBrowserTask task = new WebBrowserTask();
            task.Uri = new Uri(CommonSettings.DATASTATURL);
            task.Show();
        }



        //地图收藏
        private void btnMapCollection_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("该功能暂未开放。");
        }

        private void btnZBSH_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("该功能暂未开放。");
        }

        private void BtnWZDQ_Click(object sender, RoutedEventArgs e)
        {
            CommonParameter.GetInstance().SingleWebUir = CommonSettings.HotWapsUrl;
            NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/MyBusWebPage.xaml", UriKind.Relative));
        }

        //选择城市
        private void BtnCity_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem3/CityListPage.xaml", UriKind.Relative));
        }

        //登录
        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem3/LoginPage.xaml", UriKind.Relative));
        }


        //事件消息
        private void BtnEvents_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem3/NewsPage.xaml", UriKind.Relative));
        }

        //用户反馈
        private void BtnFeedback_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem3/FeedbackPage.xaml", UriKind.Relative));
        }


        //专区分享
        private void BtnShare_Click(object sender, RoutedEventArgs e)
        {
            // Opens the SMS composer with a preset recommendation text. The user still chooses
            // recipients and sends it.
            SmsComposeTask task = new SmsComposeTask();
            task.Body = "我向你推荐一款非常棒的出行工具软件，叫无线城市掌上公交MyBus，你可以登录这个地址：http://app.example";
            task.Show();
        }

        //官方微博
        private void BtnWeiBo_Click(object sender, RoutedEventArgs e)
        {
            CommonParameter.GetInstance().SingleWebUir=CommonSettings.weibo;
            NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/MyBusWebPage.xaml", UriKind.Relative));
        }

        //设置
        private void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
        }

        //在线帮助
        private void BtnOnLineHepl_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem3/OnlineHelpPage.xaml", UriKind.Relative));
        }

        //关于我们
        private void BtnAboutUs_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem3/AboutUsPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Shows an OK/Cancel confirmation whenever back is pressed on this page.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var result = MessageBox.Show("您想要彻底退出应用么？",
               "提示",
               MessageBoxButton.OKCancel);
            // Cancel stops the back navigation, so the user stays on the hub.
            if (result == MessageBoxResult.Cancel)
            {
                e.Cancel = true;
            }
            else
            {
                // On OK the newest back-stack entry is removed, and the back navigation is left to
                // continue.
                this.NavigationService.RemoveBackEntry();
            }
        }

    }
}
