/*
 * Shows a two-leg transfer route between the start and end stations held in the shared search
 * state. The constructor reads SingleBusSearchParam and SingleTransfer and adds two detail rows:
 * the first line up to the change station, then the second line onward to the destination. Tapping
 * a row copies that leg's route, boarding station and direction into shared parameters. It then
 * queries that line's stations and opens the live bus page when data comes back.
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
using MyBus.UserControlers;

namespace MyBus.Views.PanoramaItem1
{
    public partial class ZZSearchTransferDetailPage : PhoneApplicationPage
    {
        public ZZSearchTransferDetailPage()
        {
            InitializeComponent();

            progressBar.Visibility = Visibility.Collapsed;

            newsTitle.AddContent("站站搜索",this);

            // Both shared values must be set before this page is created. The constructor reads
            // them straight away.
            busSearchParam = CommonParameter.GetInstance().SingleBusSearchParam;

            transfer = CommonParameter.GetInstance().SingleTransfer;

            tbkFromTo.Text = string.Format("{0}->{1}",busSearchParam.BeginStation,busSearchParam.EndStation);

            String chengOrHuan = "乘坐";
            String routeNumber = transfer.getStartRouteNumber();
            String stationName = transfer.getStartStationName();
            // The stop count on the first leg is the distance between the boarding order and the
            // change station's order on that route. Math.Abs covers orders that decrease along the
            // travel direction. For example, orders 2 and 7 give "5站".
            String stationCount = string.Format("{0}站", Math.Abs(transfer.getChangeStationOrderInStartRouteNumber() - transfer.getStartStationOrder() ));
            String changeStation = transfer.getChangeStatioName();
            TransferDetailItemControl firstItemControl = new TransferDetailItemControl();
            firstItemControl.AddContent(chengOrHuan,routeNumber,stationName,stationCount,changeStation,transfer);
            lbTransferDetail.Items.Add(firstItemControl);

            // The second leg boards at the change station and rides to the end station, counted
            // the same way on the second route.
            chengOrHuan = "换乘";
            routeNumber = transfer.getEndRouteNumber();
            stationName = transfer.getChangeStatioName();
            stationCount = string.Format("{0}站", Math.Abs(transfer.getChangeStationOrderInEndRouteNumber() - transfer.getEndStationOrder() ));
            changeStation = transfer.getEndStationName();
            TransferDetailItemControl secondItemControl = new TransferDetailItemControl();
            secondItemControl.AddContent(chengOrHuan, routeNumber, stationName, stationCount, changeStation, transfer);
            lbTransferDetail.Items.Add(secondItemControl);

        }


        private BusSearchParam busSearchParam;
        private Transfer transfer;


        private void lbTransferDetail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores the SelectionChanged event raised when the selection is cleared, including
            // the reset in Unloaded.
            if (lbTransferDetail.SelectedIndex != -1)
            {

                if (lbTransferDetail.SelectedIndex == 0)
                {
                    // The route number is cut before the first "(", so "12(...)" becomes "12" for
                    // the query.
                    String routeNumber = transfer.getStartRouteNumber().Substring(0, transfer.getStartRouteNumber().IndexOf("("));
                    CommonParameter.GetInstance().RouteNumber = routeNumber;
                    CommonParameter.GetInstance().StationName = transfer.getStartStationName();
                    // Row 0 stands for the first leg: start route, start station and its
                    // direction.
                    CommonParameter.GetInstance().UpperOrDown = transfer.getStartUpperOrDown();

                }
                else if (lbTransferDetail.SelectedIndex == 1)
                {
                    String routeNumber = transfer.getEndRouteNumber().Substring(0, transfer.getEndRouteNumber().IndexOf("("));
                    CommonParameter.GetInstance().RouteNumber = routeNumber;
                    // Row 1 stands for the second leg, boarding at the change station.
                    CommonParameter.GetInstance().StationName = transfer.getChangeStatioName();
                    CommonParameter.GetInstance().UpperOrDown = transfer.getEndUpperOrDown();
                }

                // Built from the shared values just set, so those assignments must come first.
                BusLineQueryParam buslineQueryParam = new BusLineQueryParam();
                buslineQueryParam.setCityName(CommonParameter.GetInstance().SingleCityName);
                buslineQueryParam.setRouteNumber(CommonParameter.GetInstance().RouteNumber);
                buslineQueryParam.setUpperOrDown(CommonParameter.GetInstance().UpperOrDown);

                this.progressBar.Visibility = Visibility.Visible;
                BusSearchClass busSearch = new BusSearchClass();
                busSearch.ZPSearchRequest(buslineQueryParam);
                busSearch.ZPSearchRequestCompleted += new SearchRequestCompletedDelegate((obj) =>
                {
                    // A true payload means line data came back. False means the query found
                    // nothing.
                    if ((Boolean)obj)
                    {
                        // Dispatched because the completion may arrive off the UI thread.
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            this.progressBar.Visibility = Visibility.Collapsed;
                            NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/BusLivePage.xaml", UriKind.Relative));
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
                // Raised on request failure. The message points the user to their network
                // connection.
                busSearch.ZPSearchFailed += new SearchFailedDelegate(() =>
                {
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        this.progressBar.Visibility = Visibility.Collapsed;
                        MessageBox.Show("检查您的网络连接。");
                    });

                });

            }
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the selection lets the same row be tapped again after the user comes back
            // to this page.
            this.lbTransferDetail.SelectedIndex = -1;
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }




    }
}
