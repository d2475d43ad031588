/*
 * Shows live details for one bus on a chosen route and keeps them updated. The constructor reads
 * the route query, map polyline and service URL from the shared CommonParameter singleton and
 * sends one LiveDetail request. When a bus comes back, it fills in direction, end station,
 * boarding stop, bus number, both station lists and crowding, then starts a one-second timer and
 * the location watcher. Each tick sends a LiveDetail request to refresh the bus's distance from
 * the polyline's first point, and a BusRealTimeInfo request to describe how many stations away the
 * nearest bus is. The watcher updates the rider's own distance from that same point, and unloading
 * the page stops both the timer and the watcher.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using MyBus.Models;
using MyBus.Common;
using System.Windows.Threading;
using System.Device.Location;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Controls.Maps.Core;

namespace MyBus.Views.CommonView
{
    public partial class LiveDetailPage : PhoneApplicationPage
    {
        /// <summary>
        /// Shared route query from CommonParameter, reused for every request. Its station order is
        /// the 1-based position of the rider's stop.
        /// </summary>
        private BusLineQueryParam busLineQueryParam;
        private DispatcherTimer timer;
        /// <summary>
        /// Shared map polyline. Its first location is the reference point for both the bus distance
        /// and the rider's distance.
        /// </summary>
        private MapPolyline mapPolyline;
        private GeoCoordinateWatcher watcher;
        private String[] stations;//an array include all stations

        public LiveDetailPage()
        {
            InitializeComponent();
            mapPolyline = CommonParameter.GetInstance().SingleMapPolyline;
            busLineQueryParam = CommonParameter.GetInstance().SingleBusLineQueryParam;
            tbkBusLineName.Text = busLineQueryParam.getRouteNumber();
            //get GPS
            watcher = new GeoCoordinateWatcher();
            // MovementThreshold is in metres, so PositionChanged fires only after the phone moves
            // about 200 m.
            watcher.MovementThreshold = 200;
            watcher.StatusChanged += new EventHandler<GeoPositionStatusChangedEventArgs>(watcher_StatusChanged);
            watcher.PositionChanged += new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(watcher_PositionChanged);
            HttpProcessor proc = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, QueryParamType.LiveDetail, busLineQueryParam);
            proc.run();
            proc.RequestCompleted += delegate(byte[] bytes, bool isfailed)
            {
                // Three outcomes: bytes present means data came back; null with isfailed shows the
                // network message; null otherwise shows the no-data message.
                if (bytes != null)
                {
                    BusInfoAndPosVector busInfoAndPosVector = BusInfoAndPosVector.deserialize(bytes);
                    Dispatcher.BeginInvoke(() =>
                    {
                        if (busInfoAndPosVector.get_BusInfoAndPosVector().Count > 0)
                        {
                            // Only the first bus in the response is used for every field on the
                            // page.
                            BusInfoAndPos busInfoAndPos = busInfoAndPosVector.get_BusInfoAndPosVector().First();
                            // "1" selects the up-direction station string. Any other value,
                            // including "0" or "", takes the down-direction branch.
                            if (busInfoAndPos._upperOrDownLine == "1")
                            {
                                tbkDirection.Text = "上行";
                                String delimeter = "-";
                                // Splitting on '-' turns "A-B-C" into three stations, and the last
                                // one is shown as the end station.
                                stations = busInfoAndPos._strUpperLine.Split(delimeter.ToArray());
                                if (stations.Count() > 0)
                                {
                                    tbkEndStation.Text = stations.Last();
                                    // Station order is 1-based, so order "3" gives index 2, the
                                    // third station. An out-of-range index leaves the
                                    // boarding-stop text unchanged.
                                    int waitIndex = int.Parse(busLineQueryParam.getStationOrder()) - 1;
                                    if (waitIndex >= 0 && waitIndex < stations.Length)
                                    {
                                        tbkWaitStation.Text = stations[waitIndex];
                                    }
                                }
                            }
                            else
                            {
                                tbkDirection.Text = "下行";
                                String delimeter = "-";
                                stations = busInfoAndPos._strDownLine.Split(delimeter.ToArray());
                                if (stations.Count() > 0)
                                {
                                    tbkEndStation.Text = stations.Last();
                                    int waitIndex = int.Parse(busLineQueryParam.getStationOrder()) - 1;
                                    if (waitIndex >= 0 && waitIndex < stations.Length)
                                    {
                                        tbkWaitStation.Text = stations[waitIndex];
                                    }
                                }
                            }
                            tbkBusNumber.Text = busInfoAndPos._busNumber;
                            tbkUpStations.Text = busInfoAndPos._strUpperLine;
                            tbkDownStations.Text = busInfoAndPos._strDownLine;
                            // An empty crowding status is replaced by a placeholder text.
                            if (busInfoAndPos._crowdedStatus == "") tbkCrowdStatus.Text = "暂无";
                            else tbkCrowdStatus.Text = busInfoAndPos._crowdedStatus;
                            // Polling and location tracking start only after a bus has been found.
                            // By then stations has been set, which the tick handler and Loaded
                            // rely on.
                            timer.Start();
                            watcher.Start();
                        }
                        else
                        {
                            MessageBox.Show("没有相关数据。");
                        }
                    });
                }
                else if (isfailed)
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        MessageBox.Show("检查您的网络连接。");
                    });
                }
                else
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        MessageBox.Show("没有相关数据。");
                    });
                }
            };
            timer = new DispatcherTimer();
            // Fires once per second; each tick sends two new requests without waiting for earlier
            // ones to finish.
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += new EventHandler(timer_Tick);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // The field itself is changed, so the first-query flag stays false for the life of
            // the page.
            busLineQueryParam.setIsFirst(false);
            // Same LiveDetail query as in the constructor, now used only to read the first bus's
            // position.
            HttpProcessor proc = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, QueryParamType.LiveDetail, busLineQueryParam);
            proc.run();
            proc.RequestCompleted += delegate(byte[] bytes, bool isfailed)
            {
                if (bytes != null)
                {
                    BusInfoAndPosVector busInfoAndPosVector = BusInfoAndPosVector.deserialize(bytes);
                    Dispatcher.BeginInvoke(() =>
                    {
                        if (busInfoAndPosVector.get_BusInfoAndPosVector().Count > 0)
                        {
                            BusInfoAndPos busInfoAndPos = busInfoAndPosVector.get_BusInfoAndPosVector().First();
                            Dispatcher.BeginInvoke(() =>
                            {
                                // The bus position becomes a GeoCoordinate with _GPSY as latitude.
                                // The distance is formatted to two decimals, so 1.234 shows as
                                // "1.23" and 0.5 as "0.50".
                                String distance = CommonFunctions.GetDistance(mapPolyline.Locations[0], new GeoCoordinate(busInfoAndPos._GPSY, busInfoAndPos._GPSX)).ToString("#0.00");
                                tbkBusDistance.Text = string.Format("{0}公里", distance);
                            });
                        }
                    });
                }
            };
            BusSearchParam param1 = new BusSearchParam();
            param1.CityName = CommonParameter.GetInstance().SingleCityName;
            // The bus number comes from the text the first response filled in, since the timer
            // starts only after that.
            param1.BusNumber = tbkBusNumber.Text;
            param1.IsFirstSearch = false;
            HttpProcessor proc1 = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, QueryParamType.BusRealTimeInfo, param1);
            proc1.run();
            proc1.RequestCompleted += delegate(byte[] bytes, bool isfailed)
            {
                if (bytes != null)
                {
                    RTimeInfo rTimeInfo = RTimeInfo.deserialize(bytes);
                    Dispatcher.BeginInvoke(() =>
                    {
                        int status;
                        // An empty status type becomes -1, which falls through to the default case
                        // below.
                        if (rTimeInfo.getStatusType() == "")
                        {
                            status = -1;
                        }
                        else
                        {
                            status = int.Parse(rTimeInfo.getStatusType());
                        }
                        // The real-time index is 1-based like the station order, so it is shifted
                        // down by one to index stations.
                        int stationIndex = rTimeInfo.getIndex() - 1;
                        // A bus already past the rider's stop is no longer coming to it.
                        if (stations == null || stationIndex < 0 || stationIndex >= stations.Length
                            || rTimeInfo.getIndex() > int.Parse(busLineQueryParam.getStationOrder()))
                        {
                            tbkNearBus.Text = "暂无信息";
                            return;
                        }
                        string stationName = stations[stationIndex];
                        // Counts stations from the bus's position to the rider's stop inclusive.
                        // With order 5 and index 3, this gives 3 and names stations[2].
                        int stationCount = (int.Parse(busLineQueryParam.getStationOrder()) - rTimeInfo.getIndex() + 1);
                        switch (status)
                        {
                            case 0://到达
                                // Status 0 at the rider's own stop shows the
                                // arrived-at-boarding-stop text instead of a count.
                                if (int.Parse(busLineQueryParam.getStationOrder()) == rTimeInfo.getIndex())
                                {
                                    tbkNearBus.Text = string.Format("已到乘车站[{0}]", stationName);
                                }
                                else
                                {
                                    tbkNearBus.Text = string.Format("{0}站[到达 {1}]", stationCount, stationName);
                                }
                                break;
                            // Statuses 1 and 2 produce the same heading-to text.
                            case 1://开往
                                tbkNearBus.Text = string.Format("{0}站[开往 {1}]", stationCount, stationName);
                                break;
                            case 2://开往
                                tbkNearBus.Text = string.Format("{0}站[开往 {1}]", stationCount, stationName);
                                break;
                            default:
                                tbkNearBus.Text = "暂无信息";
                                break;
                        }
                    });
                }
                else
                {
                    // A missing real-time response resets the nearest-bus text to the placeholder.
                    Dispatcher.BeginInvoke(() =>
                    {
                        tbkNearBus.Text = "暂无信息";
                    });
                }
            };
        }

        void watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            // Distance from the polyline's first point to the phone, formatted to two decimals
            // like the bus distance.
            GeoCoordinate selfLocation = new GeoCoordinate(e.Position.Location.Latitude, e.Position.Location.Longitude);
            String distance = CommonFunctions.GetDistance(mapPolyline.Locations[0], selfLocation).ToString("#0.00");
            tbkSelfDistance.Text = string.Format("{0}公里", distance);
        }

        void watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            // NoData shows a fetching message. Disabled and Ready show unknown until
            // PositionChanged writes a distance. Initializing leaves the text as it is.
            switch (e.Status)
            {
                case GeoPositionStatus.NoData:
                    tbkSelfDistance.Text = "正在获取...";
                    break;
                case GeoPositionStatus.Disabled:
                    tbkSelfDistance.Text = "未知";
                    break;
                case GeoPositionStatus.Ready:
                    tbkSelfDistance.Text = "未知";
                    break;
                case GeoPositionStatus.Initializing:
                default:
                    break;
            }
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }

        /// <summary>
        /// Both are stopped on unload so the timer does not keep polling after the page is left,
        /// and Loaded starts them again once the first response has filled the page.
        /// The empty catch means a failure while stopping is ignored.
        /// </summary>
        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                timer.Stop();
                watcher.Stop();
            }
            catch { }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (stations != null)
            {
                timer.Start();
                watcher.Start();
            }
        }
    }
}
