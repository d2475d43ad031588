using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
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

            this.progressBar.Visibility = Visibility.Collapsed;

            newsTitle.AddContent("站站搜索", this);

            this.lblError.Visibility = Visibility.Collapsed;

        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The error label is hidden in the constructor, on navigation, on load and on each
            // submit, so an old message never shows when the page comes back.
            this.lblError.Visibility = Visibility.Collapsed;
            base.OnNavigatedTo(e);

        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.lblError.Visibility = Visibility.Collapsed;

            // Both fields are refilled from the shared search parameters on every load, so
            // SingleBusSearchParam must not be null here.
            TxbBeginStationName.Text = CommonParameter.GetInstance().SingleBusSearchParam.BeginStation;

            TxbEndStationName.Text = CommonParameter.GetInstance().SingleBusSearchParam.EndStation;

            // Exactly one of the two radio buttons is checked, matching TransferAllow.
            rbtnDirect.IsChecked = !CommonParameter.GetInstance().SingleBusSearchParam.TransferAllow;

            rbtnTransfer.IsChecked = CommonParameter.GetInstance().SingleBusSearchParam.TransferAllow;

        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            this.lblError.Visibility = Visibility.Collapsed;
            // Both stations must be non-blank; the texts are sent untrimmed.
            if (this.TxbBeginStationName.Text.Trim() != "" && this.TxbEndStationName.Text.Trim() != "")
            {
                BusSearchParam busSearchParam = new BusSearchParam(); ;

                busSearchParam.CityName = CommonParameter.GetInstance().SingleCityName;
                busSearchParam.BeginStation = this.TxbBeginStationName.Text;
                busSearchParam.EndStation = this.TxbEndStationName.Text;
                // IsChecked is nullable, but Loaded always sets it to true or false, so the cast
                // holds.
                busSearchParam.TransferAllow = (Boolean)this.rbtnTransfer.IsChecked;
                busSearchParam.IsFirstSearch = true;

                this.progressBar.Visibility = Visibility.Visible;
                BusSearchClass busSearch = new BusSearchClass();
                busSearch.ZZSearchRequest(busSearchParam);
                busSearch.ZZSearchRequestCompleted += new SearchRequestCompletedDelegate((obj) =>
                {
                    if ((Boolean)obj)
                    {
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            this.progressBar.Visibility = Visibility.Collapsed;
                            NavigationService.Navigate(new Uri("/Views/PanoramaItem1/ZZSearchResultPage.xaml", UriKind.Relative));
                        });
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            this.progressBar.Visibility = Visibility.Collapsed;
                            // Errors on this page go to the inline label rather than a message
                            // box.
                            this.lblError.Text = "没有相关数据。";
                            this.lblError.Visibility = Visibility.Visible;

                        });
                    }
                });
                busSearch.ZZSearchFailed += new SearchFailedDelegate(() =>
                {
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        this.progressBar.Visibility = Visibility.Collapsed;
                        this.lblError.Text = "检查您的网络连接。";
                        this.lblError.Visibility = Visibility.Visible;

                    });

                });
            }
            else
            {
                this.lblError.Text = "请完善搜索信息。";
                this.lblError.Visibility = Visibility.Visible;
            }

        }

        private void configProgressIndicator(Boolean isRun, String message)
        {
            if (isRun)
            {
                SystemTray.ProgressIndicator.IsIndeterminate = false;
                SystemTray.ProgressIndicator.IsVisible = false;
                SystemTray.ProgressIndicator.Text = message;
            }
            else
            {
                SystemTray.ProgressIndicator.IsIndeterminate = true;
                SystemTray.ProgressIndicator.IsVisible = false;
                SystemTray.ProgressIndicator.Text = message;
            }
        }

        /// <summary>
        /// Swaps the two boxes; the search parameters are read from them only at submit.
        /// </summary>
        private void btnSwich_Click(object sender, RoutedEventArgs e)
        {
            String tempBeginStationName = this.TxbBeginStationName.Text;
            this.TxbBeginStationName.Text = this.TxbEndStationName.Text;
            this.TxbEndStationName.Text = tempBeginStationName;
        }





        private void btnHistoryStart_Click(object sender, RoutedEventArgs e)
        {
            // The history list learns its caller from SinglePageType, which is set before
            // navigating.
            CommonParameter.GetInstance().SinglePageType = PageType.ZZSerachView;
            NavigationService.Navigate(new Uri("/Views/CommonView/HistoryListPage.xaml", UriKind.Relative));
        }

        private void btnHistoryEnd_Click(object sender, RoutedEventArgs e)
        {
            CommonParameter.GetInstance().SinglePageType = PageType.ZZSerachView;
            NavigationService.Navigate(new Uri("/Views/CommonView/HistoryListPage.xaml", UriKind.Relative));
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }

    }
}
