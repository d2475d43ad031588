/*
 * Lets the user pick a start or end station on a map. A GeoCoordinateWatcher tracks the phone's
 * position. On each position change the map recenters, the red own-position pin moves, and an HTTP
 * request asks for the stations in the visible area. The reply's stations become orange pins. The
 * first MouseLeave on a pin shows its name; a second one stores the name in the shared
 * CommonParameter as the start or end station, chosen by the stationType read in Loaded, and goes
 * back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Device.Location;
using Microsoft.Phone.Controls.Maps.Core;
using Microsoft.Phone.Controls.Maps;
using MyBus.Models;
using MyBus.Common;
namespace MyBus.Views.CommonView
{
    public partial class MapSelectStationPage : PhoneApplicationPage
    {
        /// <summary>
        /// Only "Start" and "End" make a confirmed pin store anything; with any other value,
        /// confirming a pin just navigates back.
        /// </summary>
        String stationType = "";
        private GeoCoordinateWatcher watcher;
        /// <summary>
        /// Holds the last station reply. It stays null until a reply arrives, which
        /// btnStationList_Click checks before opening the list page.
        /// </summary>
        private BusStationsVector busStationsVector;
        private Pushpin mySelfPushpin;
        public MapSelectStationPage()
        {
            InitializeComponent();

            mySelfPushpin = new Microsoft.Phone.Controls.Maps.Pushpin();
            mySelfPushpin.Background = new SolidColorBrush(Colors.Red);
            mySelfPushpin.FontSize = 15;
            mySelfPushpin.Content = "您的位置";
            // The own-position pin is added before any station pins; the loops over the pins
            // leave it out.
            map.Children.Add(mySelfPushpin);

            // The map starts centred on the coordinates kept in CommonSettings and moves once the
            // watcher reports a position.
            map.Center = new GeoCoordinate(CommonSettings.Lat.Value, CommonSettings.Lng.Value);
            map.ZoomLevel = 16; //缩放

            watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.Default);
            // The threshold is in metres, so a new position, and with it a new station request,
            // comes only after a move of about 200 metres.
            watcher.MovementThreshold = 200;
            watcher.StatusChanged += new EventHandler<GeoPositionStatusChangedEventArgs>(watcher_StatusChanged);
            watcher.PositionChanged += new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(watcher_PositionChanged);
            watcher.Start();
          
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping here, with Loaded starting again, pauses position updates and station
            // requests while the page is not shown.
            watcher.Stop();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            stationType = CommonParameter.GetInstance().SingleStationType;
            // Unloaded stopped the watcher when another page was opened over this one.
            watcher.Start();
        }



        private void watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            map.Center = new GeoCoordinate(e.Position.Location.Latitude, e.Position.Location.Longitude);
            this.mySelfPushpin.Location = new GeoCoordinate(e.Position.Location.Latitude, e.Position.Location.Longitude);

            // X values are longitudes and Y values latitudes. min comes from the northwest corner
            // and max from the southeast corner of the area the map shows.
            BusStationParam busStationParam = new BusStationParam();
            busStationParam.cityName = CommonParameter.GetInstance().SingleCityName;
            busStationParam.minX = map.BoundingRectangle.Northwest.Longitude;
            busStationParam.minY = map.BoundingRectangle.Northwest.Latitude;
            busStationParam.maxX = map.BoundingRectangle.Southeast.Longitude;
            busStationParam.maxY = map.BoundingRectangle.Southeast.Latitude;


            // The station search asks the service for stations inside the given bounding box.
            HttpProcessor httpProcess = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HTTPCMDTYPE_BUS_STATION_SEARCH, busStationParam);
            httpProcess.run();
            httpProcess.RequestCompleted += (bytes,isfailed) =>
            {
                // A null reply shows the network message only when isfailed is set; a null reply
                // without it changes nothing.
                if (bytes != null)
                {
                    // The reply is kept both in the field, for btnStationList_Click, and in the
                    // shared CommonParameter.
                    busStationsVector = BusStationsVector.deserialize(bytes);
                    CommonParameter.GetInstance().SingleBusStationsVector = busStationsVector;
                    // Pin changes run through the Dispatcher because the map may only be changed
                    // on the UI thread.
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        // The pins of the last reply give way to this one's.
                        foreach (UIElement old in map.Children.Where(x => x is Pushpin && x != mySelfPushpin).ToList())
                            map.Children.Remove(old);
                        foreach (BusStationInfo busStationInfo in busStationsVector.getBusStationsInfoVector())
                        {

                            Pushpin mybusStationPushpin = new Microsoft.Phone.Controls.Maps.Pushpin();
                            mybusStationPushpin.Background = new SolidColorBrush(Colors.Orange);
                            // An unselected pin is half transparent and has no text; its station
                            // name waits in Tag until the pin is selected.
                            mybusStationPushpin.Opacity = 0.5;
                            mybusStationPushpin.FontSize = 15;
                            mybusStationPushpin.Content = "";
                            mybusStationPushpin.Tag = busStationInfo.getStationName();
                            mybusStationPushpin.Location = new GeoCoordinate(busStationInfo.getStation_lat(), busStationInfo.getStation_lon());

                            // Empty Content means the pin is not selected yet: any other selected
                            // pin is reset and this one shows its name at full opacity. Non-empty
                            // Content means this is the second touch, so the shown name is stored
                            // and the page closes.
                            mybusStationPushpin.MouseLeave += new MouseEventHandler((object pin, MouseEventArgs args) =>
                            {

                                if (((Pushpin)pin).Content.ToString() != "")
                                {
                                   
                                    if(stationType=="Start")
                                    {
                                        // The text shown on the pin, copied earlier from Tag,
                                        // becomes the start station.
                                        CommonParameter.GetInstance().SingleStartStation = ((Pushpin)pin).Content.ToString();
                                    }
                                    if (stationType == "End")
                                    {
                                        CommonParameter.GetInstance().SingleEndStation = ((Pushpin)pin).Content.ToString();
                                    }

                                    NavigationService.GoBack();
                                   

                                }
                                else
                                {
                                    // This resets whichever pin was selected before, so at most
                                    // one station shows its name at a time.
                                    foreach (UIElement s in map.Children.Where(x => x.GetType() == typeof(Pushpin)))
                                    {
                                        if (s != mySelfPushpin && ((Pushpin)s).Content.ToString() != "")
                                        {
                                            ((Pushpin)s).Content = "";
                                            ((Pushpin)s).Opacity = 0.5;

                                        }

                                    }
                                    // mybusStationPushpin is the pin this handler was attached to,
                                    // so it is the same object as pin.
                                    mybusStationPushpin.Opacity = 1.0;
                                    ((Pushpin)pin).Content = ((Pushpin)pin).Tag.ToString();
                                }

                            });

                            map.Children.Add(mybusStationPushpin);


                        }

                    });


                }
                else
                {   if(isfailed)
                    {
                      this.Dispatcher.BeginInvoke(()=>
                      {
                        MessageBox.Show("检查您的网络连接。");
                      });

                    }
                }
                

            };


        }

        private void watcher_StatusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            switch (e.Status)
            {

                case GeoPositionStatus.NoData:

                    // NoData and Disabled show the "no location" panel; every other status hides it.
                    islocationGrid.Visibility = System.Windows.Visibility.Visible;
                    break;

                case GeoPositionStatus.Initializing:

                    islocationGrid.Visibility = System.Windows.Visibility.Collapsed;
                    break;

                case GeoPositionStatus.Disabled:

                    islocationGrid.Visibility = System.Windows.Visibility.Visible;
                    break;

                case GeoPositionStatus.Ready:

                    islocationGrid.Visibility = System.Windows.Visibility.Collapsed;

                    break;


            }
        }

        private void btnStationList_Click(object sender, RoutedEventArgs e)
        {
            // Any reply, even one with no stations, makes the field non-null and opens the list
            // page; before a reply arrives, a message is shown instead.
            if (busStationsVector != null)
            {
                NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/MapStationsListPage.xaml", UriKind.Relative));
            }
            else
            {
                MessageBox.Show("当前地图中没有站点。");
            }
        }

        private void btnLocation_Click(object sender, RoutedEventArgs e)
        {
            // Stopping and starting the watcher asks it for a fresh position.
            watcher.Stop();
            watcher.Start();
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }
    }
}
