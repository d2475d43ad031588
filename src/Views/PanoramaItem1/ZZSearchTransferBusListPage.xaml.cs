/*
 * Shows the transfer plans for a search between two stations, one row per Transfer. The search
 * parameters and plans come from the CommonParameter singleton, and the chosen plan goes back into
 * it before the detail page opens.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using MyBus.Models;
using MyBus.Common;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using MyBus.UserControlers;
using MyBus.Resources;

namespace MyBus.Views.PanoramaItem1
{
    public partial class ZZSearchTransferBusListPage : PhoneApplicationPage
    {
        //中转公交集合
        private TransferVector transferVector;
        //上一界面搜索参数集合
        private BusSearchParam busSearchParam;
        public ZZSearchTransferBusListPage()
        {
            InitializeComponent();
            this.newsTitle.AddContent("站站搜索", this);
            transferVector = CommonParameter.GetInstance().SingleTransferVector;
            busSearchParam = CommonParameter.GetInstance().SingleBusSearchParam;
            tbkFromTo.Text = string.Format("{0}->{1}", busSearchParam.BeginStation, busSearchParam.EndStation);
            // A null vector leaves the list empty.
            if (transferVector != null)
            {
                for (int i = 0; i < transferVector.getTransferVector().Count; i++)
                {
                    Transfer transfer = transferVector.getTransferVector()[i] as Transfer;
                    // Each route name must contain "(", and the part before it is kept, so
                    // "12(A-B)" gives "12".
                    string busNumber1 = transfer.getStartRouteNumber().Substring(0, transfer.getStartRouteNumber().IndexOf("("));
                    string busNumber2 = transfer.getEndRouteNumber().Substring(0, transfer.getEndRouteNumber().IndexOf("("));
                    // Stops on each leg are the absolute difference of station orders, so
                    // direction does not matter. For example, boarding at order 2 and changing at
                    // 7 gives 5 stops; changing at 3 and leaving at 7 gives 4 more, shown as
                    // 乘车：9站.
                    int changeStation1 = Math.Abs(transfer.getChangeStationOrderInStartRouteNumber() - transfer.getStartStationOrder());
                    int changeStation2 = Math.Abs(transfer.getChangeStationOrderInEndRouteNumber() - transfer.getEndStationOrder());
                    // Plans are numbered from 1 in vector order.
                    string id = string.Format("方案{0}", i + 1);
                    string transferBus = string.Format("{0}->{1}", busNumber1, busNumber2);
                    string stationNumber = string.Format("乘车：{0}站", (changeStation1 + changeStation2).ToString());
                    TransferBusListItemControler transferBusListItemControler = new TransferBusListItemControler();
                    transferBusListItemControler.AddContent(id, transferBus, stationNumber, transfer);
                    lbTransferBus.Items.Add(transferBusListItemControler);
                }
            }
        }

        private void lbTransferBus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbTransferBus.SelectedIndex != -1)
            {
                TransferBusListItemControler item = lbTransferBus.SelectedItem as TransferBusListItemControler;
                // The detail page reads the chosen plan from the singleton.
                CommonParameter.GetInstance().SingleTransfer = item.transfer;
                //跳转到公交换乘详细查看界面
                NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/ZZSearchTransferDetailPage.xaml", UriKind.Relative));
            }
        }
        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the selection on leaving lets the same plan be opened again after coming
            // back.
            lbTransferBus.SelectedIndex = -1;
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }

        private void ApplicationBarMenuItem_Click_Collection(object sender, EventArgs e)
        {
            // Only the begin and end stations are saved, not the plans.
            String beginStation = busSearchParam.BeginStation;
            String endStation = busSearchParam.EndStation;
            CommonFunctions.AddZZCollection(beginStation, endStation); 
        }
    }
}
