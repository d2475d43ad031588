/*
 * Tracks one bus along its line. The constructor reads the line, bus and waiting stop from the
 * shared CommonParameter singleton and lists the stops in both a picker and a stack of
 * StationItemControl rows, kept at matching indexes. While the station tab is shown, a
 * DispatcherTimer polls the service for the bus's live position, recolours the rows, writes a
 * distance summary and fires an alert once when the bus reaches the chosen distance. The alert
 * style and distance are kept in isolated storage. The map tab stops polling and loads the line
 * into a BusMapControl; switching back removes it and restarts polling.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Collections.Generic;
using System.Windows.Ink;
using System.Linq;
using MyBus.UserControlers;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading;
using System.Device.Location;
using Microsoft.Phone.Shell;
using MyBus.Models;
using MyBus.Common;
using System.IO.IsolatedStorage;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Devices;
using Microsoft.Xna.Framework;
using Microsoft.Phone.Tasks;
using System.Windows.Media.Animation;
namespace MyBus.Views.CommonView
{
    public partial class BusLockPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set once an alert has fired so later polls don't repeat it; the Loaded handler clears
        /// it, so returning to the page can alert again.
        /// </summary>
        private bool isPrompted = false;
        /// <summary>
        /// True shows the station list and false shows the map; the gradient goes on the button of
        /// the tab that is not shown, and the shown tab's button is cleared.
        /// </summary>
        private void ChangeTabColour(bool b)
        {
            LinearGradientBrush background = new LinearGradientBrush();
            background.EndPoint = new System.Windows.Point(0.5, 1);
            background.StartPoint = new System.Windows.Point(0.5, 0);
            GradientStop gradientStop = new GradientStop();
            gradientStop.Color = System.Windows.Media.Color.FromArgb(255, 88, 88, 88);
            gradientStop.Offset = 0;
            GradientStop gradientStop1 = new GradientStop();
            gradientStop1.Color = System.Windows.Media.Color.FromArgb(255, 29, 29, 29);
            gradientStop1.Offset = 1;
            GradientStop gradientStop2 = new GradientStop();
            gradientStop2.Color = System.Windows.Media.Color.FromArgb(255, 108, 108, 108);
            gradientStop2.Offset = 0.469;
            background.GradientStops.Add(gradientStop);
            background.GradientStops.Add(gradientStop1);
            background.GradientStops.Add(gradientStop2);
            // A fresh brush is built on every call and set on only one of the two buttons, so the
            // two buttons never share an instance.
            GridMapBtn.Background = b ? background : null;
            GridStationBtn.Background = b ? null : background;
            gridStation.Visibility = b ? Visibility.Visible : Visibility.Collapsed;
            gridMap.Visibility = b ? Visibility.Collapsed : Visibility.Visible;
        }
        /// <summary>
        /// True while the station list is shown; the Loaded handler and both tab handlers use it to
        /// decide whether polling should run.
        /// </summary>
        bool isSatationTab = true;
        private void GridStation_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Tapping the tab that is already active does nothing, so the map control is not
            // removed and the timer is not restarted twice.
            if (isSatationTab == false)
            {
                isSatationTab = true;
                ChangeTabColour(isSatationTab);
                // The map control is removed and the menu rebuilt before polling resumes; the
                // rebuild clears the old items first, so nothing is duplicated.
                MapPageClose();
                this.addApplicationBarMenuItem();
                timer.Start();
            }
        }
        private void GridMap_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isSatationTab == true)
            {
                isSatationTab = false;
                ChangeTabColour(isSatationTab);
                MapPageOpen();
                // Polling stops while the map is shown, so no live-status requests run in the
                // background.
                timer.Stop();
            }
        }
        #region Alerts
        /// <summary>
        /// The case numbers follow the positions in remindWayList: 0 vibrates and plays the sound,
        /// 1 only plays it, 2 only vibrates, and 3 or any other index does nothing.
        /// </summary>
        private void Prompt()
        {
            switch (RemindWayListPicker.SelectedIndex)
            {
                case 0:
                    VibrateController vibrator = VibrateController.Default;
                    vibrator.Start(TimeSpan.FromMilliseconds(1000));
                    Stream stream = TitleContainer.OpenStream("Resources/Raw/gps.wav");
                    SoundEffect effect = SoundEffect.FromStream(stream);
                    // XNA audio played from a Silverlight page needs the XNA framework dispatcher
                    // pumped before playback.
                    FrameworkDispatcher.Update();
                    effect.Play();
                    // The sound plays three times, half a second apart, and each Sleep blocks the
                    // calling thread, so the call takes about a second.
                    Thread.Sleep(500);
                    effect.Play();
                    Thread.Sleep(500);
                    effect.Play();
                    stream.Close();
                    break;
                case 1:
                    Stream streamx = TitleContainer.OpenStream("Resources/Raw/gps.wav");
                    SoundEffect effectx = SoundEffect.FromStream(streamx);
                    FrameworkDispatcher.Update();
                    effectx.Play();
                    Thread.Sleep(500);
                    effectx.Play();
                    Thread.Sleep(500);
                    effectx.Play();
                    streamx.Close();
                    break;
                case 2:
                    VibrateController vibrator2 = VibrateController.Default;
                    vibrator2.Start(TimeSpan.FromMilliseconds(1000));
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Positions in this array match the Prompt cases; the trailing empty entries are never
        /// kept selected, because the selection handler clamps the index to 3.
        /// </summary>
        string[] remindWayList = new string[] { "响铃+震动", "只响铃", "只震动", "静音", "", "", "", "" };
        /// <summary>
        /// Entry k asks for an alert when the bus is k+1 stops before the waiting stop; the handler
        /// clamps the index to 4, so the empty entries are never kept.
        /// </summary>
        string[] remindDistanceList = new string[] { "距离1站提醒", "距离2站提醒", "距离3站提醒", "距离4站提醒", "距离5站提醒", "", "", "" };
        public BusLockPage()
        {
            InitializeComponent();
            this.addApplicationBarMenuItem();
            this.progressBar.Visibility = Visibility.Collapsed;
            RemindWayListPicker.DataContext = remindWayList;
            // The handlers are attached before the saved indexes are restored, so restoring them
            // also writes the same values back to settings.
            RemindWayListPicker.SelectionChanged += new SelectionChangedEventHandler(RemindWayListPicker_SelectionChanged);
            RemindDistancePicker.DataContext = remindDistanceList;
            RemindDistancePicker.SelectionChanged += new SelectionChangedEventHandler(RemindDistancePicker_SelectionChanged);
            // On first run the keys are missing and the settings lookup throws; the catch leaves
            // the pickers at their default selection.
            try
            {
                RemindWayListPicker.SelectedIndex = (int)IsolatedStorageSettings.ApplicationSettings["RemindWayListPicker"];
                RemindDistancePicker.SelectedIndex = (int)IsolatedStorageSettings.ApplicationSettings["RemindDistancePicker"];
            }
            catch (Exception ex)
            {
            }
            StationlistPicker.SelectionChanged += new SelectionChangedEventHandler(StationlistPicker_SelectionChanged);
            this.progressBar.Visibility = Visibility.Collapsed;
            waitStation = CommonParameter.GetInstance().StationName;
            rTimeInfo = CommonParameter.GetInstance().SingleRTimeInfo;
            busNumber = rTimeInfo.getBusNumber();
            routeNumber = rTimeInfo.getRouteNumber();
            upperOrDown = rTimeInfo.getUpperOrDown();
            this.tbkIsWaitStation.Text = CommonParameter.GetInstance().SingleIsWaitStation;
            // The line's stops come as one string joined by " - "; empty pieces are dropped.
            string[] busstations = rTimeInfo.getAllStations().Split(new string[] { " - " }, StringSplitOptions.RemoveEmptyEntries);
            int IsWaitStationIndex = -1;
            for (int i = 0; i < busstations.Count(); i++)
            {
                // The picker entry and the row control are added in the same order, so picker
                // index i and spStationsList.Children[i] refer to the same stop, which timer_Tick
                // relies on.
                busStationList.Add((i + 1) + " : " + busstations[i]);
                spStationsList.Children.Add(new StationItemControl(i + 1, busstations[i]));
                // Exact string match; if the name appears more than once, the last match is kept.
                if (waitStation == busstations[i])
                {
                    IsWaitStationIndex = i;
                }
            }
            StationlistPicker.DataContext = busStationList;
            
            // When the waiting stop is not on the line, the last stop is watched instead. Both
            // branches, and the Last() calls below, need at least one stop in the split result.
            if (IsWaitStationIndex == -1)
            {
                StationlistPicker.SelectedIndex = StationlistPicker.Items.Count - 1;
                ((spStationsList.Children[StationlistPicker.Items.Count - 1]) as StationItemControl).SetTextBlockColor(Colors.Red);
            }
            else
            {
                StationlistPicker.SelectedIndex = IsWaitStationIndex;
                ((spStationsList.Children[IsWaitStationIndex]) as StationItemControl).SetTextBlockColor(Colors.Red);
            }
            TbkLineName.Text = routeNumber;
            // Entries look like "3 : Foo". IndexOf(": ") finds position 2, and adding 2 skips to
            // "Foo", so the label shows the last stop's name, which is the direction of travel.
            TbkLineDirection.Text = busStationList.Last().Substring(busStationList.Last().IndexOf(": ") + 2);
            TbkBusNumber.Text = string.Format("车牌号：{0}", busNumber);
            getBeginTimeAndEndTime();
            // The first tick comes after one second, and timer_Tick then raises the interval to
            // five seconds, so later polls run every five seconds.
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += new EventHandler(timer_Tick);
        }
        /// <summary>
        /// Asks the service for the line's service hours and shows them when the reply arrives; a
        /// null reply leaves the label unchanged.
        /// </summary>
        private void getBeginTimeAndEndTime()
        {
            BusLineQueryParam busLineQueryParam = new BusLineQueryParam();
            busLineQueryParam.setCityName(CommonParameter.GetInstance().SingleCityName);
            busLineQueryParam.setRouteNumber(routeNumber);
            busLineQueryParam.setUpperOrDown(upperOrDown);
            HttpProcessor httpProcessor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, (byte)QueryType.ZP_SEARCH_2_LINESARRIVALTIME, busLineQueryParam);
            httpProcessor.run();
            httpProcessor.RequestCompleted += new GetRequestCompletedEvent((byte[] bytes, bool isfailed) =>
            {
                if (bytes != null)
                {
                    // The placeholder stays unless a returned line has the same direction as this
                    // page.
                    string BeginAndEnd = "暂无";
                    BusLineQueryResultVer2 busLineStationArrivalTimeQueryResult = BusLineQueryResultVer2.deserialize(bytes);
                    for (int i = 0; i < busLineStationArrivalTimeQueryResult.getLines().Count; i++)
                    {
                        BusLineVer2 busLineVer2 = busLineStationArrivalTimeQueryResult.getLines()[i];
                        // When several returned lines share the direction, the last one's times
                        // win; a failure while formatting keeps the previous text.
                        if (busLineVer2.getUpperOrDown() == upperOrDown)
                        {
                            try
                            {
                                BeginAndEnd = string.Format("{0}--{1}", busLineVer2.getBeginTime(), busLineVer2.getEndTime());
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                    }
                    // The reply may arrive off the UI thread, so the text is set through the
                    // Dispatcher.
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        TbkBeginAndEnd.Text = BeginAndEnd;
                    });
                }
            });
        }
        /// <summary>
        /// Holds "n : name" entries (1-based n) at the same indexes as the picker and the row
        /// controls.
        /// </summary>
        List<string> busStationList = new List<string>();
        private string busNumber = "";
        private string routeNumber = "";
        private string waitStation = "";
        private string upperOrDown = "";
        RTimeInfo rTimeInfo;
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (isSatationTab == true)   
            {
                // The timer only starts when the station tab is active, so coming back to a page
                // left on the map tab does not poll.
                timer.Start();
            }
            isPrompted = false;
        }
        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Polling stops whenever the page leaves the visual tree, and Loaded restarts it.
            timer.Stop();
        }
        DispatcherTimer timer;
        /// <summary>
        /// Each tick sends a new request for the live position of this bus by its plate number; the
        /// reply updates the rows and the summary on the UI thread.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            BusSearchParam busSearchParam = new BusSearchParam();
            busSearchParam.CityName = CommonParameter.GetInstance().SingleCityName;
            busSearchParam.BusNumber = busNumber;
            busSearchParam.IsFirstSearch = false;
            HttpProcessor httpProcessor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, (byte)QueryType.ZP_SEARCH_18_REALTIMEBUSINFO, busSearchParam);
            httpProcessor.run();
            httpProcessor.RequestCompleted += new GetRequestCompletedEvent((byte[] bytes, bool isfailed) =>
            {
                if (bytes != null)
                {
                    // This local copy hides the field of the same name; only the fresh reply is
                    // used below.
                    RTimeInfo rTimeInfo = RTimeInfo.deserialize(bytes);
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        // The selected picker index is the watched stop, 0-based, and is re-read
                        // on every tick, so choosing another stop takes effect at the next poll.
                        int index = StationlistPicker.SelectedIndex;
                        // Every row is reset first, so only the current bus position keeps a
                        // highlighted background after this tick.
                        foreach (UIElement o in spStationsList.Children)
                        {
                            StationItemControl itemControl = o as StationItemControl;
                            itemControl.SetGridColor(Colors.DarkGray);
                            itemControl.SetTextBlockColor(Colors.Black);
                        }
                        (spStationsList.Children[index] as StationItemControl).SetTextBlockColor(Colors.Red);
                        // getIndex() is 1-based. With the watched stop at index 6 and distance
                        // choice 1, the alert fires when getIndex() is 5, i.e. two stops before
                        // stop 7. It needs that exact difference, so a position skipped between
                        // polls does not alert.
                        if (index - rTimeInfo.getIndex() == RemindDistancePicker.SelectedIndex)
                        {
                            if (!isPrompted)
                            {
                                Prompt();
                            }
                            isPrompted = true;
                        }
                        // An empty status maps to -1, which falls to the default case; a
                        // non-numeric status makes int.Parse throw.
                        int statusType;
                        if (rTimeInfo.getStatusType() == "")
                        {
                            statusType = -1;
                        }
                        else
                        {
                            statusType = int.Parse(rTimeInfo.getStatusType());
                        }
                        // The 1-based bus position is turned into a list index, and the stop name
                        // is cut out after ": " as in the constructor.
                        string thisStationItem = busStationList[rTimeInfo.getIndex() - 1];
                        string thisStation = thisStationItem.Substring(thisStationItem.IndexOf(": ") + 2);
                        // Counts the stops left, including the one being approached. With the
                        // watched stop at index 6 (stop 7) and the bus heading to stop 5, the
                        // count is 6-5+2 = 3: stops 5, 6 and 7.
                        int nearStationIndex = index - rTimeInfo.getIndex() + 2;
                        switch (statusType)
                        {
                            case 0:
                                #region 到达
                                // The bus has arrived at the rider's own stop, so the message
                                // names it as the boarding stop. index is zero-based, so 1 is
                                // added to it here, and a bus standing at a stop is one stop
                                // nearer than nearStationIndex counts.
                                if (index + 1 == rTimeInfo.getIndex())
                                {
                                    TbkNearBus.Text = string.Format("已到乘车站[{0}]", thisStation);
                                }
                                else
                                {
                                    // With the same numbers and the bus standing at stop 5, 3-1 =
                                    // 2 stops remain.
                                    TbkNearBus.Text = string.Format("{0}站[到达 {1}]", nearStationIndex - 1, thisStation);
                                }
                                StationItemControl stationItemControl = spStationsList.Children[rTimeInfo.getIndex() - 1] as StationItemControl;
                                // A red background marks the stop where the bus stands, and blue
                                // marks the stop it is heading to.
                                stationItemControl.SetGridColor(Colors.Red);
                                #endregion
                                break;
                            case 1:
                                #region 开往
                                TbkNearBus.Text = string.Format("{0}站[开往 {1}]", nearStationIndex, thisStation);
                                StationItemControl stationItemControl1 = spStationsList.Children[rTimeInfo.getIndex() - 1] as StationItemControl;
                                stationItemControl1.SetGridColor(Colors.Blue);

                                #endregion
                                break;
                            // Status 2 gives the same text and colour as status 1.
                            case 2:
                                TbkNearBus.Text = string.Format("{0}站[开往 {1}]", nearStationIndex, thisStation);
                                StationItemControl stationItemControl2 = spStationsList.Children[rTimeInfo.getIndex() - 1] as StationItemControl;
                                stationItemControl2.SetGridColor(Colors.Blue);
                                break;
                            default:
                                TbkNearBus.Text = "暂无信息";
                                break;
                        }
                    });
                }
                else
                {
                    // A null reply shows the no-information text rather than keeping the last
                    // position.
                    this.Dispatcher.BeginInvoke(() =>
                        {
                            TbkNearBus.Text = "暂无信息";
                        });
                }
            });
            // Every tick sets the interval, so all polls after the first run five seconds apart.
            timer.Interval = new TimeSpan(0, 0, 5);
        }

        private void RemindDistancePicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Indexes above 4 are the empty entries; setting the index raises this handler again,
            // and that call saves the clamped value.
            if(RemindDistancePicker.SelectedIndex>4)
            {
                RemindDistancePicker.SelectedIndex=4;
            }
            IsolatedStorageSettings.ApplicationSettings["RemindDistancePicker"] = RemindDistancePicker.SelectedIndex;
        }

        private void RemindWayListPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Indexes above 3 are the empty entries; the re-raised handler saves 3.
            if (RemindWayListPicker.SelectedIndex > 3)
            {
                RemindWayListPicker.SelectedIndex = 3;
            }
            IsolatedStorageSettings.ApplicationSettings["RemindWayListPicker"] = RemindWayListPicker.SelectedIndex;
        }

        private void StationlistPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// The map control currently in gridMap; MapPageClose removes it, and MapPageOpen sets a
        /// new one each time the map tab opens.
        /// </summary>
        BusMapControl busMapControl;
        /// <summary>
        /// Loads the line's stops and adds a new map control built from them, the watched stop
        /// index, the line and the direction; the loaded stations are also kept in the shared
        /// singleton.
        /// </summary>
        private void MapPageOpen()
        {
            this.progressBar.Visibility = Visibility.Collapsed;
            BusLineQueryParam busLineQueryParam = new BusLineQueryParam();
            busLineQueryParam.setCityName(CommonParameter.GetInstance().SingleCityName);
            busLineQueryParam.setRouteNumber(routeNumber);
            busLineQueryParam.setUpperOrDown(upperOrDown);
            this.progressBar.Visibility = Visibility.Visible;
            HttpProcessor httpProcessor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, (byte)QueryType.ZP_SEARCH_2_LINESBYROUTE, busLineQueryParam);
            httpProcessor.run();
            httpProcessor.RequestCompleted += new GetRequestCompletedEvent(delegate(byte[] bytes, bool isfailed)
            {
                if (bytes != null)
                {
                    BusLineStationsVer2 busLineStationsVer2 = BusLineStationsVer2.deserialize(bytes);
                    CommonParameter.GetInstance().SingleBusLineStationsVer2 = busLineStationsVer2;
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        busMapControl = new MyBus.UserControlers.BusMapControl(this, busLineStationsVer2, StationlistPicker.SelectedIndex,routeNumber,upperOrDown);
                        gridMap.Children.Add(busMapControl);
                        this.progressBar.Visibility = Visibility.Collapsed;
                    });
                }
                else
                {
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        // When isfailed is true the reply is a network failure, otherwise it is an
                        // empty result; both show a message and leave the page.
                        if (isfailed)
                        {
                            MessageBox.Show("检查您的网络连接。");
                            NavigationService.GoBack();
                        }
                        else
                        {
                            MessageBox.Show("没有相关数据。");
                            NavigationService.GoBack();
                        }
                        this.progressBar.Visibility = Visibility.Collapsed;
                    });
                }
            });
        }
        private void MapPageClose()
        {
            // The field is null until the first successful map load; it is not cleared after
            // removal.
            if (busMapControl != null)
            {
                gridMap.Children.Remove(busMapControl);
            }
        }
        #region appbar
        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }
        /// <summary>
        /// Clears the menu before adding, so calling it again when returning from the map tab
        /// rebuilds the six items without duplicates.
        /// </summary>
        private void addApplicationBarMenuItem()
        {
            this.ApplicationBar.MenuItems.Clear();
            ApplicationBarMenuItem eatDrinkPlayMenuItem = new ApplicationBarMenuItem("吃喝玩乐");
            ApplicationBarMenuItem collectMenuItem = new ApplicationBarMenuItem("添加收藏");
            ApplicationBarMenuItem sendSMSMenuItem = new ApplicationBarMenuItem("好友分享");
            ApplicationBarMenuItem ideaMenuItem = new ApplicationBarMenuItem("有话要说");
            ApplicationBarMenuItem xlQueryMenuItem = new ApplicationBarMenuItem("常规查询");
            ApplicationBarMenuItem legendMenuItem = new ApplicationBarMenuItem("小贴士");
            eatDrinkPlayMenuItem.Click += new EventHandler(delegate(object s, EventArgs e)
            {
                MessageBox.Show("暂未开放");
            });
            collectMenuItem.Click += new EventHandler(delegate(object s, EventArgs e)
            {
                // Start, end and waiting stop names are cut from the "n : name" picker entries
                // after ": ", so the saved favourite stores names without numbers.
                if (StationlistPicker.Items.Count > 0)
                {
                    string StartStationName = StationlistPicker.Items.First().ToString().Substring(StationlistPicker.Items.First().ToString().IndexOf(": ") + 2);
                    string EndStationName = StationlistPicker.Items.Last().ToString().Substring(StationlistPicker.Items.Last().ToString().IndexOf(": ") + 2);
                    string LineNumber = routeNumber;
                    string WaitStationName = StationlistPicker.SelectedItem.ToString().Substring(StationlistPicker.SelectedItem.ToString().IndexOf(": ") + 2);
                    string UpperOrDown=upperOrDown;
                    CommonFunctions.AddXLCollection(StartStationName, EndStationName, LineNumber,WaitStationName,UpperOrDown);
                }
            });
            sendSMSMenuItem.Click += new EventHandler(delegate(object s, EventArgs e)
            {
                // Sharing is allowed only when the status label holds a live result, not the
                // no-information or loading text.
                if (TbkNearBus.Text != "暂无信息" && TbkNearBus.Text != "正在加载......")
                {
                    SmsComposeTask composeSms = new SmsComposeTask();
                    // Joins the raw "n : name" entries with "-", starting from the first, so the
                    // message keeps the stop numbers.
                    string BusStationList = busStationList.First();
                    for (int i = 0; i < busStationList.Count; i++)
                    {
                        if (i != 0)
                        {
                            BusStationList = BusStationList + "-" + busStationList[i];
                        }
                    }
                    string str = string.Format("线路：{0} 方向：{1} 途径的站点为：{2}；在{3}的时候{4}的车距离等车站{5}站{6}(掌上公交http://wap.transitinfo.example)", routeNumber, TbkLineDirection.Text, BusStationList, DateTime.Now.ToString(), TbkBusNumber.Text, StationlistPicker.SelectedItem.ToString(), TbkNearBus.Text);
                    composeSms.Body = str;
                    composeSms.Show();
                }
                else
                {
                    MessageBox.Show("暂时没有可锁定的车辆。");
                }
            });
            ideaMenuItem.Click += new EventHandler(delegate(object s, EventArgs e)
            {
                // The singleton carries the prefilled feedback text to the feedback page opened
                // next.
                CommonParameter.GetInstance().SingleFeedback = string.Format("线路：{0} 方向：{1}", this.TbkLineName.Text, TbkLineDirection.Text);
                this.NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem3/FeedbackPage.xaml", UriKind.Relative));
            });
            xlQueryMenuItem.Click += new EventHandler(delegate(object s, EventArgs e)
            {
                // These singleton values carry the line, waiting stop and direction to the live
                // page opened after the search succeeds.
                CommonParameter.GetInstance().RouteNumber = this.routeNumber;
                CommonParameter.GetInstance().StationName = waitStation;
                CommonParameter.GetInstance().UpperOrDown = upperOrDown;
                BusLineQueryParam busLineQueryParam = new BusLineQueryParam();
                busLineQueryParam.setCityName(CommonParameter.GetInstance().SingleCityName);
                busLineQueryParam.setRouteNumber(this.routeNumber);
                busLineQueryParam.setUpperOrDown(upperOrDown);
                this.progressBar.Visibility = Visibility.Visible;
                BusSearchClass busSearchClass = new BusSearchClass();
                busSearchClass.ZPSearchRequest(busLineQueryParam);
                busSearchClass.ZPSearchRequestCompleted += new SearchRequestCompletedDelegate(delegate(object obj)
                {
                    // True means the search found data; false shows the no-data message, and the
                    // failure event shows the network message.
                    if ((bool)obj)
                    {
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            this.progressBar.Visibility = Visibility.Collapsed;
                            this.NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/BusLivePage.xaml", UriKind.Relative));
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
                busSearchClass.ZPSearchFailed += new SearchFailedDelegate(delegate()
                {
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        this.progressBar.Visibility = Visibility.Collapsed;
                        MessageBox.Show("检查您的网络连接。");
                    });
                });
            });
            legendMenuItem.Click += new EventHandler(delegate(object s, EventArgs e)
            {
                this.NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/BusLiveTipsPage.xaml", UriKind.Relative));
            });
                // Items are added in a fixed order, which sets their order in the menu.
                this.ApplicationBar.MenuItems.Add(eatDrinkPlayMenuItem);
                this.ApplicationBar.MenuItems.Add(collectMenuItem);
                this.ApplicationBar.MenuItems.Add(sendSMSMenuItem);
                this.ApplicationBar.MenuItems.Add(ideaMenuItem);
                this.ApplicationBar.MenuItems.Add(xlQueryMenuItem);
                this.ApplicationBar.MenuItems.Add(legendMenuItem);
            
        }
        #endregion

    }
}
