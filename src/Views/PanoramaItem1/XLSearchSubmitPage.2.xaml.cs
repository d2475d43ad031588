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
    public partial class XLSearchSubmitPage : PhoneApplicationPage
    {
        public XLSearchSubmitPage()
        {
            InitializeComponent();
            this.progressBar.Visibility = Visibility.Collapsed;
            newsTitle.AddContent("线路搜索",this);
        }



        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Prefilled from SingleBusNumber on every load, the same value the plate search page
            // uses.
            TxbBusNumber.Text = CommonParameter.GetInstance().SingleBusNumber;
        }


        private void btnHistory_Click(object sender, RoutedEventArgs e)
        {
            CommonParameter.GetInstance().SinglePageType = PageType.XLSerachView;
            NavigationService.Navigate(new Uri("/Views/CommonView/HistoryListPage.xaml", UriKind.Relative));
        }


        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only input is rejected, but the line number is sent untrimmed.
            if (TxbBusNumber.Text.Trim() != "")
            {
                BusSearchParam busSearchParam = new BusSearchParam();
                busSearchParam.CityName = CommonParameter.GetInstance().SingleCityName;
                busSearchParam.BusNumber = TxbBusNumber.Text;
                busSearchParam.IsFirstSearch = true;

                this.progressBar.Visibility = Visibility.Visible;
                BusSearchClass busSearch = new BusSearchClass();
                busSearch.XLSearchRequest(busSearchParam);
                busSearch.XLSearchRequestCompleted += new SearchRequestCompletedDelegate((obj) =>
                {
                    if ((Boolean)obj)
                    {
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            this.progressBar.Visibility = Visibility.Collapsed;
                            // Line history is written only after a successful search, before
                            // BusLockPage opens.
                            CommonFunctions.AddLX3THistory(this.TxbBusNumber.Text);
                            NavigationService.Navigate(new Uri("/Views/CommonView/BusLockPage.xaml", UriKind.Relative));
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
                busSearch.XLSearchFailed += new SearchFailedDelegate(() =>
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
                MessageBox.Show("请输入线路名称！");
            }

        }


        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }
    }
}
