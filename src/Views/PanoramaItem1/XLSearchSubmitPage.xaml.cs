/*
 * Lets the user enter a bus line and search for it. The text box is prefilled from CommonParameter
 * on load. A search builds a BusLineQueryParam from the trimmed route number and the current city
 * and hands it to BusSearchClass. The completion events then either record history and open the
 * line list page, or show a message. The history button sets the shared page type before opening
 * the common history list.
 */
using MyBus.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using MyBus.Models;

namespace MyBus.Views.PanoramaItem1
{
    public partial class XLSearchSubmitPage : PhoneApplicationPage
    {
        public XLSearchSubmitPage()
        {
            InitializeComponent();
            // The progress bar stays hidden until a search is in flight.
            progressBar.Visibility = Visibility.Collapsed;
            newsTitle.AddContent("线路搜索", this);
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            txbBusLine.Text = CommonParameter.GetInstance().SingleBusLine;
        }

        // 历史查询选项
        private void btnHistory_Click(object sender, RoutedEventArgs e)
        {
            // The page type must be set before navigating, because HistoryListPage is also opened
            // from the station search page.
            CommonParameter.GetInstance().SinglePageType = PageType.XLSerachView;
            NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/HistoryListPage.xaml", UriKind.Relative));
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only input counts as empty and gets the prompt instead of a request.
            if (this.txbBusLine.Text.Trim() != "")
            {
                string busLine = txbBusLine.Text.Trim();
                BusLineQueryParam busLineQueryParam = new BusLineQueryParam();
                busLineQueryParam.setRouteNumber(busLine);
                busLineQueryParam.setCityName(CommonParameter.GetInstance().SingleCityName);
                progressBar.Visibility = Visibility.Visible;
                BusSearchClass busSearchClass = new BusSearchClass();
                busSearchClass.XLSearchRequest(busLineQueryParam);

                // The event's object is cast to bool: true leads to the line list page, and false
                // shows the no-data message.
                busSearchClass.XLSearchRequestCompleted += obj =>
                {
                    if ((bool)obj)
                    {
                        // BeginInvoke runs the UI updates on the page's dispatcher, whichever
                        // thread raises the event.
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            progressBar.Visibility = Visibility.Collapsed;
                            // History and title use the line that was searched, even if the box
                            // was edited meanwhile.
                            CommonFunctions.AddXLHistory(busLine);
                            CommonParameter.GetInstance().SingleBusLinePageTitle = string.Format("{0}的相关线路", busLine);
                            NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/XLSearchBusLineListPage.xaml", UriKind.Relative));
                        });
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            MessageBox.Show("没有相关数据。");
                            progressBar.Visibility = Visibility.Collapsed;
                        });
                    }
                };
                // XLSearchFailed is handled apart from a false result and shows a
                // network-connection message instead.
                busSearchClass.XLSearchFailed += () =>
                {
                    this.Dispatcher.BeginInvoke(() =>
                                    {
                                        MessageBox.Show("检查您的网络连接。");
                                        progressBar.Visibility = Visibility.Collapsed;
                                    });

                };
            }
            else
            {
                MessageBox.Show("请输入线路！");
            }
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Hides the bar when the page leaves, so it is not left visible while a callback is
            // still outstanding.
            progressBar.Visibility = Visibility.Collapsed;
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }
    }
}
