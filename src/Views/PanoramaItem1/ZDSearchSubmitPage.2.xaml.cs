using System;
using System.IO.IsolatedStorage;  
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using MyBus.Common;
using MyBus.Models;
namespace MyBus.Views.PanoramaItem1
{
    public partial class ZDSearchSubmitPage : PhoneApplicationPage
    {
        public ZDSearchSubmitPage()
        {
            InitializeComponent();
            this.progressBar.Visibility = Visibility.Collapsed;
            newsTitle.AddContent("站点搜索",this);
         }

        private void btnHistory_Click(object sender, RoutedEventArgs e)
        {
            CommonParameter.GetInstance().SinglePageType = PageType.ZDSerachView;
            NavigationService.Navigate(new Uri("/Views/CommonView/HistoryListPage.xaml", UriKind.Relative));
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only input is rejected, but the name is sent untrimmed.
            if (this.TxbStationName.Text.Trim() != "")
            {
                BusSearchParam busSearchParam = new BusSearchParam();
                busSearchParam.CityName = CommonParameter.GetInstance().SingleCityName;
                // The station name travels in BeginStation; no end station is set for this search.
                busSearchParam.BeginStation = this.TxbStationName.Text;
                busSearchParam.IsFirstSearch = true;

                this.progressBar.Visibility = Visibility.Visible;
                BusSearchClass busSearch = new BusSearchClass();
                busSearch.ZDSearchRequest(busSearchParam);
                busSearch.ZDSearchRequestCompleted += new SearchRequestCompletedDelegate((obj) =>
                {
                    if ((Boolean)obj)
                    {
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            this.progressBar.Visibility = Visibility.Collapsed;
                            // Only successful searches go into station history, using the box text
                            // at that moment.
                            CommonFunctions.AddStationHistory(TxbStationName.Text);
                            NavigationService.Navigate(new Uri("/Views/CommonView/BusLivePage.xaml", UriKind.Relative));
                        });
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            this.progressBar.Visibility = Visibility.Collapsed;
                            MessageBox.Show("没有相关数据。");
                        });
                    }
                });
                // A network failure is reported apart from an empty result.
                busSearch.ZDSearchFailed += new SearchFailedDelegate(() =>
                {
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        this.progressBar.Visibility = Visibility.Collapsed;
                        MessageBox.Show("检查您的网络连接。");
                    });

                });
            }
            else
            {
                MessageBox.Show("请输入站点名称！");
            }

        }


        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }
    }
}
