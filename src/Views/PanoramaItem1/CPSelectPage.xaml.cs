/*
 * Lets the user pick a station on a line and one of up to two live buses, then runs a search by
 * that bus's number. The constructor reads the line, the chosen index, the live-bus vector and the
 * display strings from the CommonParameter singleton, so the previous page must set these first.
 * Each bus button passes its number text to gotoBusLockPage. That method writes the station role
 * and name back to the singleton and starts the search. On success it navigates to BusLockPage,
 * and on no data or a failure it shows a message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Collections.Generic;
using System.Linq;
using MyBus.Models;
using MyBus.Common;
using System.Device.Location;

namespace MyBus.Views.PanoramaItem1
{
    public partial class CPSelectPage : PhoneApplicationPage
    {
        //公交路线
        private BusLineStationsVer2 busLineStationsVer2;
        //站名列表
        private List<string> busLineStationList = new List<string>();
        //根据车牌号搜公交车信息
        private RTimeVector rTimeVector;
        private int selectindex;
        public CPSelectPage()
        {
            InitializeComponent();
            progressBar.Visibility = Visibility.Collapsed;
            this.newsTitle.AddContent("车牌搜索", this);

            // The line is used at once below, so it must not be null when this page is built.
            busLineStationsVer2 = CommonParameter.GetInstance().SingleBusLineStationsVer2;
            selectindex = CommonParameter.GetInstance().SingleSelectIndex;

            foreach (var item in busLineStationsVer2.getStations())
            {
                // Each picker entry reads "order : name", so order 3 with name X gives "3 : X".
                // gotoBusLockPage later cuts this back to the name.
                busLineStationList.Add(string.Format("{0} : {1}", item.getOrder(), item.getStationName()));
            }
            StationlistPicker.DataContext = busLineStationList;
            // The index from the previous page points into busLineStationList, which follows
            // getStations order.
            StationlistPicker.SelectedIndex = selectindex;

            rTimeVector = CommonParameter.GetInstance().SingleRTimeVector;
            if (rTimeVector != null)
            {
                // Only the first two entries of the vector fill the two bus cards, and any further
                // entries are ignored.
                if (rTimeVector.getRTimeVectorVector().Count >= 1)
                {
                    RTimeInfo rTimeInfo = rTimeVector.getRTimeVectorVector().First();
                    tbkBusNumber1.Text = rTimeInfo.getBusNumber();
                    tbkBusRouteNumber1.Text = CommonParameter.GetInstance().RouteNumber;
                    // Both cards show the last picker entry, still in "order : name" form.
                    tbkBusLaseStation1.Text = busLineStationList.Last();
                    // The status text is taken ready-made from the singleton, not worked out from
                    // rTimeInfo.
                    tbkBusNow1.Text = CommonParameter.GetInstance().SingleNearBus;
                }
                if (rTimeVector.getRTimeVectorVector().Count >= 2)
                {
                    RTimeInfo rTimeInfo = rTimeVector.getRTimeVectorVector()[1];
                    tbkBusNumber2.Text = rTimeInfo.getBusNumber();
                    tbkBusRouteNumber2.Text = CommonParameter.GetInstance().RouteNumber;
                    tbkBusLaseStation2.Text = busLineStationList.Last();
                    tbkBusNow2.Text = CommonParameter.GetInstance().SingleNextBus;
                }
                // Buttons are hidden to match the count: with one bus the second card is hidden,
                // and with none both are hidden. If the vector is null, nothing is filled or
                // hidden.
                if (rTimeVector.getRTimeVectorVector().Count == 1)
                {
                    btnBus2.Visibility = Visibility.Collapsed;
                }
                if (rTimeVector.getRTimeVectorVector().Count == 0)
                {
                    btnBus1.Visibility = Visibility.Collapsed;
                    btnBus2.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void gotoBusLockPage(string busNumber)
        {
            // Checked means the chosen station is the waiting station; otherwise it is the
            // getting-off station.
            if (rbtnWait.IsChecked.Value)
            {
                CommonParameter.GetInstance().SingleIsWaitStation = "等车站";
            }
            else
            {
                CommonParameter.GetInstance().SingleIsWaitStation = "下车站";
            }
            // Takes the text after the first ": ", so "3 : X" gives "X".
            CommonParameter.GetInstance().StationName = StationlistPicker.SelectedItem.ToString().Substring(StationlistPicker.SelectedItem.ToString().IndexOf(": ") + 2);
            BusSearchParam busSearchParam = new BusSearchParam();
            busSearchParam.CityName = CommonParameter.GetInstance().SingleCityName;
            busSearchParam.BusNumber = busNumber;
            busSearchParam.IsFirstSearch = true;
            progressBar.Visibility = Visibility.Visible;
            BusSearchClass busSearchClass = new BusSearchClass();
            busSearchClass.CPSearchRequest(busSearchParam);
            // The result is cast to bool: true opens BusLockPage and false reports no data. Each
            // UI change is queued with Dispatcher.BeginInvoke so that it runs on the page's
            // thread.
            busSearchClass.CPSearchRequestCompleted += (obj) =>
            {
                if ((bool)obj)
                {                   
                    Dispatcher.BeginInvoke(delegate()
                    {
                        progressBar.Visibility = Visibility.Collapsed;
                        NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/BusLockPage.xaml", UriKind.Relative));
                    });
                }
                else
                {
                    Dispatcher.BeginInvoke(delegate()
                    {
                        progressBar.Visibility = Visibility.Collapsed;
                        MessageBox.Show("没有相关数据。");
                    });
                }
            };           
            // A request failure gets its own network message, and it also hides the progress bar.
            busSearchClass.CPSearchFailed += delegate()
            {
                Dispatcher.BeginInvoke(delegate()
                {
                    progressBar.Visibility = Visibility.Collapsed;
                    MessageBox.Show("检查您的网络连接。");
                });
            };
        }

        private void btnBus1_Click(object sender, RoutedEventArgs e)
        {
            // The number shown on the card is the search key.
            gotoBusLockPage(tbkBusNumber1.Text);
        }

        private void btnBus2_Click(object sender, RoutedEventArgs e)
        {
            gotoBusLockPage(tbkBusNumber2.Text);
        }
    }
}
