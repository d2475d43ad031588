/*
 * Search page for looking up a bus by its plate number. The field is prefilled from the shared
 * SingleBusNumber. A search sends the city and number through BusSearchClass, then reacts to one
 * of two events on the UI thread. A found result is saved to the plate-search history and the bus
 * lock page opens. Other outcomes hide the progress bar and show a message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using MyBus.Common;
using MyBus.Models;

namespace MyBus.Views.PanoramaItem1
{
    public partial class CPSearchSubmitPage : PhoneApplicationPage
    {
        public CPSearchSubmitPage()
        {
            InitializeComponent();
            // Hidden until a search is running.
            this.progressBar.Visibility = Visibility.Collapsed;

            newsTitle.AddContent("车牌搜索",this);

            tbkBusNumberSample.Text = CommonSettings.BusNumberSample;

        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every load, so a number placed in the shared parameter elsewhere (for
            // example by picking a history entry) appears here on return.
            TxbBusNumber.Text = CommonParameter.GetInstance().SingleBusNumber;
        }

        private void btnHistory_Click(object sender, RoutedEventArgs e)
        {
            // Tags the shared page type before opening the common history list, which serves
            // several search kinds.
            CommonParameter.GetInstance().SinglePageType = PageType.CPSerachView;
            NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/HistoryListPage.xaml", UriKind.Relative));
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {

            // Empty or whitespace-only input is rejected. The untrimmed text is what gets sent.
            if (TxbBusNumber.Text.Trim() != "")
            {
                BusSearchParam busSearchParam = new BusSearchParam();
                busSearchParam.CityName = CommonParameter.GetInstance().SingleCityName;
                busSearchParam.BusNumber = TxbBusNumber.Text;
                // Marks the request as a fresh search started from this form.
                busSearchParam.IsFirstSearch = true;

                this.progressBar.Visibility = Visibility.Visible;
                BusSearchClass busSearch = new BusSearchClass();
                // Each click uses a new BusSearchClass with its own event subscriptions.
                busSearch.CPSearchRequest(busSearchParam);
                busSearch.CPSearchRequestCompleted += new SearchRequestCompletedDelegate((obj) =>
                {
                    // The completed payload is a boxed Boolean: true means data was found, false
                    // means none.
                    if ((Boolean)obj)
                    {
                        // The callbacks may run off the UI thread, so UI updates and navigation
                        // are dispatched back to it.
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            this.progressBar.Visibility = Visibility.Collapsed;
                            // History is recorded only after a successful lookup.
                            CommonFunctions.AddCPHistory(busSearchParam.BusNumber);
                            NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/BusLockPage.xaml", UriKind.Relative));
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
                // Network or request failure; distinct from a successful request that returned no
                // data.
                busSearch.CPSearchFailed += new SearchFailedDelegate(() =>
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
                MessageBox.Show("请输入车牌号！");
            }
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }
    }
}
