/*
 * Map view for one bus line: the constructor plots every station of a BusLineStationsVer2, labels
 * the chosen station, and sends a first position query built from route number, direction and
 * one-based station order. A reply with buses places the first one and draws a red two-point line
 * from the chosen station to it. A DispatcherTimer repeats the query every three seconds; each
 * tick reply replaces the bus icon, updates the line, and calls Prompt once each time the bus
 * comes within the stored reminder distance. The host page's menu items recentre the map, track
 * the user or open other pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Controls.Maps.Platform;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Shell;
using System.Windows.Threading;
using MyBus.Common;
using MyBus.Models;
using System.Device.Location;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Devices;
using System.IO.IsolatedStorage;
using System.IO;
using System.Threading;
using System.Windows.Interop;

namespace MyBus.UserControlers
{
    public partial class BusMapControl : UserControl
    {
        /// <summary>
        /// Set after Prompt fires and cleared once the bus is at or beyond the reminder distance,
        /// so each approach alerts only once.
        /// </summary>
        private bool isRemind = false;
        private BusLineStationsVer2 busLineStationsVer2;
        /// <summary>
        /// Zero-based index into busLineStationsVer2.getStations() of the chosen station; the
        /// label, the line and the distance check are all anchored to that station.
        /// </summary>
        private int stationIndex;
        private Pushpin selectPushpin;                                                  //选择的站点
        private DispatcherTimer timer;
        private String routeNumber;                                                     //公交线路ID
        private String upperOrDown;
        /// <summary>
        /// One-based text form of stationIndex sent to the server, e.g. index 4 becomes "5".
        /// </summary>
        private String stationOrder;
        private MapLayer busimageLayer;
        /// <summary>
        /// Null until a reply contains a bus; the same object is then kept and only its Locations
        /// are replaced.
        /// </summary>
        private MapPolyline mapPolyline;
        private PhoneApplicationPage ApplicationPage;
        /// <summary>
        /// Set only in timer_Tick, so the bus menu item reports loading until a tick reply has
        /// found a bus, even if the first reply already drew one.
        /// </summary>
        private Location buslocation;
        /// <summary>
        /// Also filled only by a tick reply with a bus, although its value depends only on the
        /// chosen station.
        /// </summary>
        private GeoCoordinate stationGeoCoordinate;
        private Pushpin mySelfPushpin;
        #region MapControl
        /// <summary>
        /// Plays the alert chosen by the stored "RemindWayListPicker" index: 0 sound and
        /// vibration, 1 sound, 2 vibration, 3 nothing. Other values do nothing; a missing key
        /// throws.
        /// </summary>
        private void Prompt()
        {
            // The setting is unboxed straight to int, so it must have been stored as an int; a
            // value of another type throws InvalidCastException.
            switch ((int)IsolatedStorageSettings.ApplicationSettings["RemindWayListPicker"])
            {
                case 0:                                                                 //声音和震动
                    VibrateController vibrateController = VibrateController.Default;
                    vibrateController.Start(TimeSpan.FromMilliseconds(1000));
                    // Each call reopens the WAV from the app package and decodes it again.
                    Stream stream = TitleContainer.OpenStream("Resources/Raw/gps.wav");
                    SoundEffect effect = SoundEffect.FromStream(stream);
                    // FrameworkDispatcher.Update is needed before Play because XNA SoundEffect
                    // runs here outside an XNA game loop.
                    FrameworkDispatcher.Update();
                    effect.Play();
                    // These sleeps block the calling thread; from timer_Tick that is the UI
                    // thread, held for about a second while the sound plays three times.
                    Thread.Sleep(500);
                    effect.Play();
                    Thread.Sleep(500);
                    effect.Play();
                    stream.Close();
                    break;

                case 1:                                                                 //铃声
                    Stream stream1 = TitleContainer.OpenStream("Resources/Raw/gps.wav");
                    SoundEffect effect1 = SoundEffect.FromStream(stream1);
                    FrameworkDispatcher.Update();
                    effect1.Play();
                    Thread.Sleep(500);
                    effect1.Play();
                    Thread.Sleep(500);
                    effect1.Play();
                    stream1.Close();
                    break;
                case 2:                                                                 //震动
                    VibrateController vibrateController1 = VibrateController.Default;
                    vibrateController1.Start(TimeSpan.FromMilliseconds(1000));
                    break;
                case 3:                                                                 //不提醒
                    break;
            }
        }
        /// <summary>
        /// 添加底部的ApplicationBarmenuitem
        /// </summary>
        ApplicationBarMenuItem barMenuItem_1 = new ApplicationBarMenuItem("吃喝玩乐");
        ApplicationBarMenuItem barMenuItem_2 = new ApplicationBarMenuItem("车在哪儿");
        ApplicationBarMenuItem barMenuItem_3 = new ApplicationBarMenuItem("站在哪儿");
        ApplicationBarMenuItem barMenuItem_4 = new ApplicationBarMenuItem("实时属性");
        ApplicationBarMenuItem barMenuItem_5 = new ApplicationBarMenuItem("距离提醒");
        ApplicationBarMenuItem barMenuItem_6 = new ApplicationBarMenuItem("我在哪儿");
        ApplicationBarMenuItem barMenuItem_7 = new ApplicationBarMenuItem("小贴士");
        /// <summary>
        /// Builds only the XAML; the map content, timer and menu are set up by the five-argument
        /// constructor.
        /// </summary>
        public BusMapControl()
        {
            InitializeComponent();

        }

        /// <summary>
        /// 添加menuitem方法
        /// </summary>
        private void addApplicationBarMenuItem()
        {

            // Handlers are attached with += to items held in fields, so this must run once per
            // control. It is called from the constructor before the data fields are set, which
            // works because the handlers read those fields only at click time.
            if (ApplicationPage != null)
            {
                // Clearing first makes these seven items replace whatever menu the host page had.
                ApplicationPage.ApplicationBar.MenuItems.Clear();
                barMenuItem_1.Click += (s, e) =>
                {
                    MessageBox.Show("暂未开放。");
                };
                barMenuItem_2.Click += (s, e) =>
                {
                    // buslocation stays null until a tick reply has a bus, so before that the user
                    // only gets the loading message.
                    if (buslocation != null)
                    {
                        map.Center = buslocation;
                    }
                    else
                    {
                        MessageBox.Show("地图正在加载。");
                    }
                };
                barMenuItem_3.Click += (s, e) =>
                {
                    if (stationGeoCoordinate != null)
                    {
                        map.Center = stationGeoCoordinate;
                    }
                    else
                    {
                        MessageBox.Show("地图正在加载。");
                    }
                };
                barMenuItem_4.Click += (s, e) =>
                {
                    ApplicationPage.NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/LiveDetailPage.xaml", UriKind.Relative));
                };
                barMenuItem_5.Click += (s, e) =>
                {
                    ApplicationPage.NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/SetRemindersDistancePage.xaml", UriKind.Relative));
                };
                barMenuItem_6.Click += (s, e) =>
                {
                    // Each click starts a new watcher that reports only moves of 200 metres or
                    // more; its events recentre the map on the user and move mySelfPushpin.
                    GeoCoordinateWatcher watcher = new GeoCoordinateWatcher();
                    watcher.MovementThreshold = 200;
                    watcher.StatusChanged += watcher_StatusChanged;
                    watcher.PositionChanged += watcher_PositionChanged;
                    watcher.Start();
                };
                barMenuItem_7.Click += (s, e) =>
                {
                    ApplicationPage.NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/MapTipsPage.xaml", UriKind.Relative));
                };
                ApplicationPage.ApplicationBar.MenuItems.Add(this.barMenuItem_1);
                ApplicationPage.ApplicationBar.MenuItems.Add(this.barMenuItem_2);
                ApplicationPage.ApplicationBar.MenuItems.Add(this.barMenuItem_3);
                ApplicationPage.ApplicationBar.MenuItems.Add(this.barMenuItem_4);
                ApplicationPage.ApplicationBar.MenuItems.Add(this.barMenuItem_5);
                ApplicationPage.ApplicationBar.MenuItems.Add(this.barMenuItem_6);
                ApplicationPage.ApplicationBar.MenuItems.Add(this.barMenuItem_7);
            }
        }

        private void watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            map.Center = new GeoCoordinate(e.Position.Location.Latitude, e.Position.Location.Longitude);
            mySelfPushpin.Location = new GeoCoordinate(e.Position.Location.Latitude, e.Position.Location.Longitude);
        }

        private void watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            // islocationGrid is shown only in the Ready state; NoData and Disabled also tell the
            // user why location is missing.
            switch (e.Status)
            {
                case GeoPositionStatus.Ready:
                    islocationGrid.Visibility = Visibility.Visible;
                    break;
                case GeoPositionStatus.Initializing:
                    islocationGrid.Visibility = Visibility.Collapsed;
                    break;
                case GeoPositionStatus.NoData:
                    MessageBox.Show("无法解析位置数据。");
                    islocationGrid.Visibility = Visibility.Collapsed;
                    break;
                case GeoPositionStatus.Disabled:
                    MessageBox.Show("您设备的位置服务未开启。");
                    islocationGrid.Visibility = Visibility.Collapsed;
                    break;
            }
        }
        #endregion MapControl
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="applicationPage"></param>
        /// <param name="busLineStationsVer2"></param>
        /// <param name="stationIndex"></param>
        /// <param name="routeNumber"></param>
        /// <param name="upperOrDown"></param>
        public BusMapControl(PhoneApplicationPage applicationPage, BusLineStationsVer2 busLineStationsVer2, int stationIndex, String routeNumber, String upperOrDown)
        {
            InitializeComponent();
            // The user's pushpin is added now, before any position is known, and is moved later by
            // watcher_PositionChanged.
            mySelfPushpin = new Pushpin();
            mySelfPushpin.Background = new SolidColorBrush(Colors.Red);
            mySelfPushpin.FontSize = 15;
            mySelfPushpin.Content = "您的位置";
            map.Children.Add(mySelfPushpin);
            islocationGrid.Visibility = Visibility.Collapsed;
            ApplicationPage = applicationPage;
            addApplicationBarMenuItem();
            this.busLineStationsVer2 = busLineStationsVer2;
            this.stationIndex = stationIndex;
            this.routeNumber = routeNumber;
            this.upperOrDown = upperOrDown;
            stationOrder = (stationIndex + 1).ToString();
            // Station X is longitude and Y latitude, so they swap places in
            // GeoCoordinate(latitude, longitude); an out-of-range stationIndex throws here.
            double selectStartlongitude = this.busLineStationsVer2.getStations()[this.stationIndex].getX();
            double selectStartlatitude = this.busLineStationsVer2.getStations()[this.stationIndex].getY();
            map.Center = new GeoCoordinate(selectStartlatitude, selectStartlongitude);
            map.ZoomLevel = 14;
            //选择的起点站点
            selectPushpin = new Pushpin();
            selectPushpin.Height = 22;
            selectPushpin.FontSize = 15;
            selectPushpin.Foreground = new SolidColorBrush(Colors.Red);
            selectPushpin.Background = new SolidColorBrush(Colors.Transparent);
            selectPushpin.Content = this.busLineStationsVer2.getStations()[this.stationIndex].getStationName();
            selectPushpin.Location = new GeoCoordinate(selectStartlatitude, selectStartlongitude);
            map.Children.Add(selectPushpin);
            /*获取路线上的公交站点，标注*/
            foreach (BusLineStationVer2 busLineStationVer2 in this.busLineStationsVer2.getStations())
            {
                Image stationimage = new Image();
                stationimage.Source = new BitmapImage(new Uri("/Resources/Images/busstation.png", UriKind.RelativeOrAbsolute));
                stationimage.Stretch = System.Windows.Media.Stretch.None;
                //站点图标的地理坐标经纬度
                var stationLocation = new Location()
                {
                    Latitude = busLineStationVer2.getY(),
                    Longitude = busLineStationVer2.getX()
                };
                MapLayer stationmapLayer = new MapLayer();
                PositionOrigin stationmapLayerpositionOrigin = PositionOrigin.Center;
                stationmapLayer.AddChild(stationimage, stationLocation, stationmapLayerpositionOrigin);
                map.Children.Add(stationmapLayer);
            }
            // Created here but not started; UserControl_Loaded or the first reply with a bus
            // starts it.
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 3);
            timer.Tick += timer_Tick;
            BusLineQueryParam busLineQueryParam = new BusLineQueryParam();
            busLineQueryParam.setRouteNumber(this.routeNumber);
            busLineQueryParam.setUpperOrDown(this.upperOrDown);
            busLineQueryParam.setStationOrder(stationOrder);
            busLineQueryParam.setIsFirst(true);
            // Stored with isFirst true in the CommonParameter singleton; ticks build their own
            // parameter with isFirst false and leave this one unchanged.
            CommonParameter.GetInstance().SingleBusLineQueryParam = busLineQueryParam;
            HttpProcessor httpProcessor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_BusRouteQuery_Map, busLineQueryParam);
            httpProcessor.run();
            // Map changes are queued through Dispatcher.BeginInvoke so they run on the UI thread
            // whatever thread raises RequestCompleted; the reply is deserialized before that hop.
            httpProcessor.RequestCompleted += new GetRequestCompletedEvent((bytes,isfailed)=>{
                if (bytes != null)
                {
                    BusInfoAndPosVector busInfoAndPosVector = BusInfoAndPosVector.deserialize(bytes);
              
                         Dispatcher.BeginInvoke(()=>{
                              // Only the first bus in the list is shown; an empty list leaves the
                              // map as it is and does not start the timer here.
                              if (busInfoAndPosVector.get_BusInfoAndPosVector().Count > 0)
                                {
                                    BusInfoAndPos busInfoAndPos = busInfoAndPosVector.get_BusInfoAndPosVector().First();
                                    // _GPSY is used as latitude and _GPSX as longitude, matching
                                    // the station Y/X convention.
                                    map.Center = new GeoCoordinate(busInfoAndPos._GPSY, busInfoAndPos._GPSX);
                                    Image image = new Image();
                                    image.Source = new BitmapImage(new Uri("/Resources/Images/busImg.png", UriKind.RelativeOrAbsolute));
                                    image.Stretch = System.Windows.Media.Stretch.None;
                                    var location = new Location()
                                    {
                                        Latitude = busInfoAndPos._GPSY,
                                        Longitude = busInfoAndPos._GPSX
                                    };
                                    busimageLayer = new MapLayer();
                                    busimageLayer.MouseLeave += busimageLayer_MouseLeave;
                                    PositionOrigin positionOrigin = PositionOrigin.Center;
                                    busimageLayer.AddChild(image, location, positionOrigin);

                                    map.Children.Add(busimageLayer);
                                    mapPolyline = new MapPolyline();
                                    mapPolyline.Stroke = new SolidColorBrush(Colors.Red);


                                    LocationCollection mapLocationCollection = new LocationCollection();
                                    // The line has two points, the chosen station first and the
                                    // bus second; timer_Tick relies on that order when it measures
                                    // Locations[0] to Locations[1].
                                    mapLocationCollection.Add(new GeoCoordinate(busLineStationsVer2.getStations()[this.stationIndex].getY(), busLineStationsVer2.getStations()[this.stationIndex].getX()));
                                    mapLocationCollection.Add(new GeoCoordinate(busInfoAndPos._GPSY, busInfoAndPos._GPSX));
                                    mapPolyline.Locations = mapLocationCollection;

                                    // Publishes the line in the CommonParameter singleton; later
                                    // ticks change its Locations in place, so holders of this
                                    // reference see the updates.
                                    CommonParameter.GetInstance().SingleMapPolyline = mapPolyline;
                                    map.Children.Add(mapPolyline);
                                    timer.Start();
                                }
                        });
                  
                    
                }
                else
                {
                    if (isfailed)
                    {
                        Dispatcher.BeginInvoke(()=>{
                            
                        });
                        
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(()=>{
                            
                        });
                        
                    }
                    
                }
            });
           
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops polling when the control leaves the visual tree; UserControl_Loaded starts it
            // again.
            timer.Stop();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded starts polling even when the first request found no bus; the first tick
            // with a bus then draws the line.
            timer.Start();
        }

        private void busimageLayer_MouseLeave(object sender, MouseEventArgs e)
        {
        }
        /// <summary>
        /// Repeats the position query every three seconds with isFirst false, through a new
        /// HttpProcessor each time.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            BusLineQueryParam busLineQueryParam = new BusLineQueryParam();
            busLineQueryParam.setRouteNumber(this.routeNumber);
            busLineQueryParam.setUpperOrDown(this.upperOrDown);
            busLineQueryParam.setStationOrder(stationOrder);
            busLineQueryParam.setIsFirst(false);
            HttpProcessor httpProcessor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_BusRouteQuery_Map, busLineQueryParam);
            httpProcessor.run();
            httpProcessor.RequestCompleted += new GetRequestCompletedEvent((bytes,isfailed) =>{
                if (bytes != null)
                {
                    BusInfoAndPosVector busInfoAndPosVector = BusInfoAndPosVector.deserialize(bytes);
                    Dispatcher.BeginInvoke(()=> {
                        // Zoom is reset to 14 on every reply, even one without a bus, so a zoom
                        // the user picks lasts only until the next tick.
                        map.ZoomLevel = 14;
                        if (busInfoAndPosVector.get_BusInfoAndPosVector().Count > 0)
                        {
                            BusInfoAndPos busInfoAndPos = busInfoAndPosVector.get_BusInfoAndPosVector().First();
                            // The previous bus layer is removed before a new one is added, so one
                            // bus icon at most is on the map.
                            map.Children.Remove(busimageLayer);
                            Image image = new Image();
                            image.Source = new BitmapImage(new Uri("/Resources/Images/busImg.png", UriKind.RelativeOrAbsolute));
                            image.Stretch = System.Windows.Media.Stretch.None;
                            // Unlike the first reply, ticks keep the bus position in buslocation
                            // for the bus menu item.
                            buslocation = new Location()
                            {
                                Latitude = busInfoAndPos._GPSY,
                                Longitude = busInfoAndPos._GPSX
                            };
                            busimageLayer = new MapLayer();
                            busimageLayer.MouseLeave += busimageLayer_MouseLeave;
                            PositionOrigin busimageLayerpositionOrigin = PositionOrigin.Center;
                            busimageLayer.AddChild(image, buslocation, busimageLayerpositionOrigin);

                            map.Children.Add(busimageLayer);
                            //画线
                            // The first reply may have had no bus, so the line is made here then.
                            if (mapPolyline == null)
                            {
                                mapPolyline = new MapPolyline();
                                mapPolyline.Stroke = new SolidColorBrush(Colors.Red);
                                CommonParameter.GetInstance().SingleMapPolyline = mapPolyline;
                                map.Children.Add(mapPolyline);
                            }
                            // Replacing Locations rather than the polyline keeps the shared
                            // CommonParameter reference current.
                            mapPolyline.Locations = new LocationCollection()
                            {
                                new GeoCoordinate(busLineStationsVer2.getStations()[this.stationIndex].getY(), busLineStationsVer2.getStations()[this.stationIndex].getX()),
                                new GeoCoordinate(busInfoAndPos._GPSY, busInfoAndPos._GPSX)
                            };


                            // Read through ToString and float.Parse on every tick; a missing key
                            // throws, and the setting is compared in whatever unit GetDistance
                            // returns.
                            float remindDistanceValue = float.Parse(IsolatedStorageSettings.ApplicationSettings["RemindersDistance"].ToString());
                            float busDistance = (float)CommonFunctions.GetDistance(mapPolyline.Locations[0], mapPolyline.Locations[1]);
                            // Example: with a setting of 500 and a distance of 320, Prompt runs
                            // and isRemind becomes true; ticks at 320 or 410 then stay silent, a
                            // tick at 500 or more clears isRemind, and the next approach alerts
                            // again. A distance equal to the setting counts as out of range.
                            if (remindDistanceValue > busDistance)
                            {
                                if (!isRemind)
                                {
                                    Prompt();
                                    isRemind = true;
                                }
                            }
                            else
                            {
                                isRemind = false;
                            }
                            // Recomputed on each tick with a bus, which is what lets the station
                            // menu item recentre the map.
                            stationGeoCoordinate = new GeoCoordinate(busLineStationsVer2.getStations()[this.stationIndex].getY(), busLineStationsVer2.getStations()[this.stationIndex].getX());
                            
                        }
                    });
                }
                else
                {
                    if (isfailed)
                    {
                        Dispatcher.BeginInvoke(()=>{
                            
                        });
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(()=>{
                            
                        });
                    }
                    
                }
            });

        }
    }
}
