/*
 * Shows live arrival status for buses on one route and direction at a chosen boarding station, and
 * alerts the user once the nearest bus is a chosen number of stops away. The constructor reads the
 * route, station, direction and station list from the CommonParameter singleton, fills the station
 * picker and station stack, and asks the server for first and last bus times. A DispatcherTimer
 * polls the server while the station tab is shown and the page is loaded; each reply recolors the
 * stack, fills the front and next bus texts and may call Prompt. The isRemind flag limits the
 * alert to once per setting, and picker changes and page loads clear it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Collections.Generic;
using System.Linq;
using MyBus.Common;
using System.Windows.Threading;
using MyBus.Models;
using System.Threading;
using System.Windows.Resources;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using System.IO;
using System.Device.Location;
using System.Device;
using Microsoft.Devices;
using Microsoft.Phone.Shell;
using MyBus.UserControlers;
using Microsoft.Phone.Tasks;
using Microsoft.Phone;
using System.IO.IsolatedStorage;


namespace MyBus.Views.CommonView
{
    public partial class BusLivePage : PhoneApplicationPage
    {
        /// <summary>
        /// Picker source entries in the form "order : name", for example "7 : Park Road";
        /// timer_Tick and the menu handlers parse these strings back into order and name.
        /// </summary>
        List<string> busLineStationList = new List<string>();
        /// <summary>
        /// Reminder modes for RemindWayListPicker; Prompt switches on the picker index, so the
        /// order here must match its cases 0 to 3, and the trailing empty entries are blocked by
        /// the clamp in RemindWayListPicker_SelectionChanged.
        /// </summary>
        string[] remindWayList = new string[] { "响铃+震动", "只响铃", "只震动", 
                                                "静音", "", "", "", "" };
        /// <summary>
        /// Entry at index i means "remind at i + 1 stops"; timer_Tick compares the stop count with
        /// SelectedIndex + 1, and indexes above 4 are clamped away.
        /// </summary>
        string[] remindDistanceList = new string[] { "距离1站提醒", "距离2站提醒", "距离3站提醒", 
                                                "距离4站提醒", "距离5站提醒", "", "", "" };

        string routeNumber = "";
        string stationName = "";
        /// <summary>
        /// Direction code sent with every query and matched against each line's getUpperOrDown when
        /// reading first and last times.
        /// </summary>
        string upperOrDown = "";


        /// <summary>
        /// True once Prompt has run for the current settings, so later ticks at the same distance
        /// stay silent until a picker change or page load clears it.
        /// </summary>
        private bool isRemind = false;
        /// <summary>
        /// Plate number of the front bus from the last reply, used only in the share message.
        /// </summary>
        private string BusNumber = "";
        private DispatcherTimer timer;
        /// <summary>
        /// Ordered stations of the route, shared with the previous page; the stack child at index
        /// order - 1 stands for the station with that order.
        /// </summary>
        private BusLineStationsVer2 busLineStationsVer2=null;
        private RTimeVector rTimeVector=null;
        /// <summary>
        /// Stops between the chosen station and the front bus, last set by timer_Tick and used in
        /// the share message.
        /// </summary>
        private int StationNumber=0;
        /// <summary>
        /// True while the station tab is visible; the timer runs only in this state.
        /// </summary>
        private bool isSatationTab = true;
        private BusMapControl busMapControl;

        //提示
        void Prompt()
        {
            // Uses the reminder mode the user saved: index 0 vibrates and plays the sound, 1 plays
            // only the sound, 2 only vibrates, 3 does nothing.
            switch (RemindWayListPicker.SelectedIndex)
            {
                case 0:
                    VibrateController controller = VibrateController.Default;
                    // Vibrates for one second while the sound plays.
                    controller.Start(TimeSpan.FromMilliseconds(1000));
                    Stream soundStream = TitleContainer.OpenStream("Resources/Raw/gps.wav");
                    SoundEffect soundEffect = SoundEffect.FromStream(soundStream);
                    // XNA audio needs FrameworkDispatcher.Update before a SoundEffect plays
                    // outside an XNA game loop.
                    FrameworkDispatcher.Update();
                    soundEffect.Play();
                    // Plays the clip three times, 500 ms apart, and blocks the calling thread for
                    // about one second in total.
                    System.Threading.Thread.Sleep(500);
                    soundEffect.Play();
                    System.Threading.Thread.Sleep(500);
                    soundEffect.Play();
                    soundStream.Close();
                    break;
                case 1:
                    Stream soundStream2 = TitleContainer.OpenStream("Resources/Raw/gps.wav");
                    SoundEffect soundEffect2 = SoundEffect.FromStream(soundStream2);
                    FrameworkDispatcher.Update();
                    soundEffect2.Play();
                    System.Threading.Thread.Sleep(500);
                    soundEffect2.Play();
                    System.Threading.Thread.Sleep(500);
                    soundEffect2.Play();
                    soundStream2.Close();
                    break;
                case 2:
                    VibrateController controller2 = VibrateController.Default;
                    controller2.Start(TimeSpan.FromMilliseconds(1000));
                    break;
                case 3:
                    break;
                default:
                    break;
            }
        }

        //获取首班车和末班车
        void getBeginTimeAndEndTime()
        {
            // Query keyed by city, route number and direction only; no station is needed for first
            // and last times.
            BusLineQueryParam busLineQueryParam = new BusLineQueryParam();
            busLineQueryParam.setCityName(CommonParameter.GetInstance().SingleCityName);
            busLineQueryParam.setRouteNumber(routeNumber);
            busLineQueryParam.setUpperOrDown(upperOrDown);
            HttpProcessor myProcessor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_BusRouteQuery_Route, busLineQueryParam);

            // The reply handler is attached on the next statement; the result arrives through
            // RequestCompleted as raw bytes, which are null when no data came back.
            myProcessor.run();
            myProcessor.RequestCompleted += (bytes, isfailed) =>
            {
                if (bytes != null)
                {
                    // Placeholder kept when no returned line matches this direction.
                    string BeginAndEnd = "暂无";
                    //反序列化
                    BusLineQueryResultVer2 resultOfQuery = BusLineQueryResultVer2.deserialize(bytes);

                    // Each line whose direction equals upperOrDown overwrites BeginAndEnd, so with
                    // several matches the last one wins.
                    for (int i = 0; i < resultOfQuery.getLines().Count; i ++)
                    {
                        BusLineVer2 bl = resultOfQuery.getLines()[i];

                        if (bl.getUpperOrDown() == upperOrDown)
                        {
                            // An exception while reading the times is ignored and leaves the
                            // earlier value or the placeholder.
                            try
                            {
                                BeginAndEnd = String.Format("{0}--{1}", bl.getBeginTime(), bl.getEndTime());

                            }
                            catch
                            {
                            }
                        }
                    }

                    // Dispatcher.BeginInvoke sets the text block on the UI thread, whatever thread
                    // raises RequestCompleted.
                    Dispatcher.BeginInvoke(() =>
                    {
                        TbkBeginAndEnd.Text = BeginAndEnd;
                    });
                }
            };
        }



        public BusLivePage()
        {
            InitializeComponent();
            // Fills the application bar menu; the method clears the menu first, so calling it
            // again on a tab switch does not add duplicates.
            addApplicationBarMenuItem();
            
            this.RemindWayListPicker.DataContext = remindWayList;
            // The handler is attached before the saved index is restored, so restoring also runs
            // the clamp and writes the same value back.
            RemindWayListPicker.SelectionChanged += new SelectionChangedEventHandler(RemindWayListPicker_SelectionChanged);
            this.RemindDistancePicker.DataContext = remindDistanceList;
            RemindDistancePicker.SelectionChanged += new SelectionChangedEventHandler(RemindDistancePicker_SelectionChanged);
            
            // Restores the saved picker indexes; reading a key that was never saved throws, and
            // the catch keeps the XAML defaults.
            try
            {
                RemindWayListPicker.SelectedIndex = (int)IsolatedStorageSettings.ApplicationSettings["RemindWayListPicker"];
                RemindDistancePicker.SelectedIndex = (int)IsolatedStorageSettings.ApplicationSettings["RemindDistancePicker"];
            }
            catch
            { }
            // Attached before the constructor sets the start station, so that selection also
            // clears isRemind.
            StationlistPicker.SelectionChanged += new SelectionChangedEventHandler(StationlistPicker_SelectionChanged);

            //线路号,修改为直接传递即可
            routeNumber = CommonParameter.GetInstance().RouteNumber;
            //路线的某一站点
            stationName = CommonParameter.GetInstance().StationName;

            upperOrDown = CommonParameter.GetInstance().UpperOrDown;

            busLineStationsVer2 = CommonParameter.GetInstance().SingleBusLineStationsVer2;

            TbkLineName.Text = routeNumber;

            getBeginTimeAndEndTime();

            //构建界面
            short currentStation = 0;
            foreach (BusLineStationVer2 station in busLineStationsVer2.getStations())
            {
                busLineStationList.Add(String.Format("{0} : {1}", station.getOrder(), station.getStationName()));
                // Each station also gets a StationItemControl, so stack child order - 1 and picker
                // entry order - 1 describe the same station.
                spStationsList.Children.Add(new StationItemControl(station.getOrder(), station.getStationName()));
                if (stationName == station.getStationName())
                {
                    currentStation = station.getOrder();
                }
            }
            this.StationlistPicker.DataContext = busLineStationList;

            // Example: station order 4 selects picker index 3 and turns stack child 3 red; with no
            // match (0) nothing is selected.
            if (currentStation - 1 >= 0)
            {
                StationlistPicker.SelectedIndex = currentStation - 1;
                ((StationItemControl)spStationsList.Children[currentStation - 1]).SetTextBlockColor(Colors.Red);
            }
            //toEnd
            this.progressBar.Visibility = System.Windows.Visibility.Collapsed;
            // The direction label shows the last station of the list, which is the end of the
            // route in this direction.
            TbkLineDirection.Text = busLineStationsVer2.getStations().Last().getStationName();

            timer = new DispatcherTimer();
            // The first tick comes one second after Start; timer_Tick then sets the interval to
            // five seconds.
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += new EventHandler(timer_Tick);
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Polling runs only if the station tab is showing; on the map tab the timer stays
            // stopped.
            if (isSatationTab)
            {
                timer.Start();
            }
            // Coming back to the page allows a fresh reminder.
            isRemind = false;
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops polling when the page leaves the visual tree; Loaded starts it again.
            timer.Stop();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            //用户设置的要乘坐的站点
            string stationNa = StationlistPicker.SelectedItem.ToString().Substring(StationlistPicker.SelectedItem.ToString().IndexOf(": ") + 2);
            // The picker entry "7 : Park Road" yields stationNa "Park Road" after ": " and
            // stationNu "7" before " :".
            string stationNu = StationlistPicker.SelectedItem.ToString().Substring(0, StationlistPicker.SelectedItem.ToString().IndexOf(" :"));
            // Keeps stationName in step with the picker, because the share message reads this
            // field.
            stationName = stationNa;
            BusLineQueryParam myBusLineQueryParam = new BusLineQueryParam();
            myBusLineQueryParam.setRouteNumber(routeNumber);
            myBusLineQueryParam.setCityName(CommonParameter.GetInstance().SingleCityName);
            myBusLineQueryParam.setStationName(stationNa);
            myBusLineQueryParam.setUpperOrDown(upperOrDown);
            // The station order is sent as SelectedIndex + 1, the same 1-based order as in the
            // entry text.
            myBusLineQueryParam.setStationOrder((StationlistPicker.SelectedIndex+1).ToString());
            HttpProcessor myProcessor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_BusRouteQuery_Panel, myBusLineQueryParam);

            myProcessor.run();
            // Each tick makes a new processor and handler; every reply updates the shared texts
            // and fields on its own.
            myProcessor.RequestCompleted += (bytes, isfailed) =>
                {
                    if (bytes != null)
                    {
                        //反序列化
                        rTimeVector = RTimeVector.deserialize(bytes);

                        // Stores the newest reply in the singleton so other pages can read the
                        // same data.
                        CommonParameter.GetInstance().SingleRTimeVector = rTimeVector;
                        
                        Dispatcher.BeginInvoke(() =>
                        {
                            //将所有站点的颜色恢复
                            foreach (UIElement item in spStationsList.Children)
                            {
                                StationItemControl myStationItemControl = item as StationItemControl;
                                myStationItemControl.SetGridColor(Colors.DarkGray);
                                myStationItemControl.SetTextBlockColor(Colors.Black);
                            }
                            ((StationItemControl)spStationsList.Children[int.Parse(stationNu) - 1]).SetTextBlockColor(Colors.Red);
                            if (rTimeVector.getRTimeVectorVector().Count >= 1)
                            {
                                // The first entry of the reply is treated as the front bus, the
                                // one nearest the boarding station.
                                RTimeInfo frontInfo = rTimeVector.getRTimeVectorVector().First();
                                BusNumber = frontInfo.getBusNumber();
                                // Stops between boarding station and front bus; example: station 7
                                // with the bus at index 5 gives 2.
                                StationNumber = int.Parse(stationNu)-frontInfo.getIndex();
                                TbkNextBusTime.Text = frontInfo.getParam1();

                                //根据设置 进行数值判断
                                // Picker index 0 is "距离1站提醒", so the stop count is compared with the
                                // index plus one, as on the lock page.
                                if (int.Parse(stationNu) - frontInfo.getIndex() == RemindDistancePicker.SelectedIndex + 1)
                                {
                                    if (isRemind == false)
                                    {
                                        Prompt();
                                      
                                    }
                                    // Stays true after the bus passes the threshold, so the alert
                                    // does not repeat until a picker change or page load.
                                    isRemind = true;
                                   
                                }

                                // An empty status string becomes -1 and falls to the default
                                // branch; any other value must parse as an integer.
                                int statasTypeOfFront = frontInfo.getStatusType() == "" ? -1 : int.Parse(frontInfo.getStatusType());
                                
                                switch (statasTypeOfFront)
                                {
                                    // Status 0: the count is stationNu - index, and the bus's
                                    // station is filled red; when the index equals the chosen
                                    // station the arrived text is shown.
                                    case 0:
                                        if (int.Parse(stationNu) == frontInfo.getIndex())
                                        {
                                            TbkNearBus.Text = String.Format("已到乘车站[{0}]", stationNa);
                                        }
                                        else
                                        {
                                            // Index is a 1-based order, so the station name comes
                                            // from element index - 1; example: index 5 reads
                                            // element 4.
                                            TbkNearBus.Text = String.Format("{0}站[到达 {1}]", int.Parse(stationNu) - frontInfo.getIndex(), busLineStationsVer2.getStations()[frontInfo.getIndex() - 1].getStationName());
                                        }
                                        StationItemControl myStationItemControl  = spStationsList.Children[frontInfo.getIndex()-1] as StationItemControl;
                                        myStationItemControl.SetGridColor(Colors.Red);

                                        break;
                                    // Statuses 1 and 2 give the same text and blue fill, with the
                                    // count one higher than in case 0; example: station 7, index 5
                                    // shows 3.
                                    case 1:
                                        TbkNearBus.Text = String.Format("{0}站[开往 {1}]", int.Parse(stationNu) - frontInfo.getIndex() + 1, busLineStationsVer2.getStations()[frontInfo.getIndex() - 1].getStationName());
                                        StationItemControl myStationItemControl1 = spStationsList.Children[frontInfo.getIndex()-1] as StationItemControl;
                                        myStationItemControl1.SetGridColor(Colors.Blue);

                                        break;
                                    case 2:
                                        TbkNearBus.Text = String.Format("{0}站[开往 {1}]", int.Parse(stationNu) - frontInfo.getIndex() + 1, busLineStationsVer2.getStations()[frontInfo.getIndex() - 1].getStationName());
                                        StationItemControl myStationItemControl2 = spStationsList.Children[frontInfo.getIndex()-1] as StationItemControl;
                                        myStationItemControl2.SetGridColor(Colors.Blue);


                                        break;
                                    // Any other status, including -1 for an empty string, shows
                                    // the no-information text and marks no station.
                                    default:
                                        TbkNearBus.Text = "暂无信息";
                                        break;
                                }
                            }
                            else
                            {
                                // A reply with no buses also shows the no-information text.
                                TbkNearBus.Text = "暂无信息";
                            }
                            // The front bus text is stored for use outside this page.
                            CommonParameter.GetInstance().SingleNearBus = TbkNearBus.Text;
                            // The second entry, if present, is the following bus; it gets the same
                            // status handling as the front bus but never triggers a reminder.
                            if (rTimeVector.getRTimeVectorVector().Count >= 2)
                            {
                                RTimeInfo behindInfo = rTimeVector.getRTimeVectorVector()[1];
                                int statasTypeOfBehind = behindInfo.getStatusType() == "" ? -1 : int.Parse(behindInfo.getStatusType());
                               
                                switch (statasTypeOfBehind)
                                {
                                    case 0:
                                        if (int.Parse(stationNu) == behindInfo.getIndex())
                                        {
                                            TbkNextBus.Text = String.Format("已到乘车站[{0}]", stationNa);
                                        }
                                        else
                                        {
                                            TbkNextBus.Text = String.Format("{0}站[到达 {1}]", int.Parse(stationNu) - behindInfo.getIndex(), busLineStationsVer2.getStations()[behindInfo.getIndex() - 1].getStationName());
                                        }
                                        StationItemControl myStationItemControl = spStationsList.Children[behindInfo.getIndex()-1] as StationItemControl;
                                        myStationItemControl.SetGridColor(Colors.Red);
                                        break;
                                    case 1:
                                        TbkNextBus.Text = String.Format("{0}站[开往 {1}]", int.Parse(stationNu) - behindInfo.getIndex() + 1, busLineStationsVer2.getStations()[behindInfo.getIndex() - 1].getStationName());
                                        StationItemControl myStationItemControl1 = spStationsList.Children[behindInfo.getIndex()-1] as StationItemControl;
                                        myStationItemControl1.SetGridColor(Colors.Blue);
                                        break;
                                    case 2:
                                        TbkNextBus.Text = String.Format("{0}站[开往 {1}]", int.Parse(stationNu) - behindInfo.getIndex() + 1, busLineStationsVer2.getStations()[behindInfo.getIndex() - 1].getStationName());
                                        StationItemControl myStationItemControl2 = spStationsList.Children[behindInfo.getIndex()-1] as StationItemControl;
                                        myStationItemControl2.SetGridColor(Colors.Blue);
                                        break;
                                    default:
                                        TbkNextBus.Text = "暂无信息";
                                        break;
                                }
                            }
                            else
                            {
                                TbkNextBus.Text = "暂无信息";
                            }
                            // The next-bus text is stored in the singleton as well, like the front
                            // bus text above.
                            CommonParameter.GetInstance().SingleNextBus = TbkNextBus.Text;
                        });
                    }else{
                        // Null bytes from the server clear both bus texts to the placeholder; the
                        // station colors stay as they were.
                        Dispatcher.BeginInvoke(() =>
                        {
                            TbkNearBus.Text = "暂无信息";
                            TbkNextBus.Text = "暂无信息";
                        });
                        
                    }
                };
            // After the first tick the timer polls every five seconds.
            timer.Interval = new TimeSpan(0, 0, 5);
        }

        //根据设置提醒方式和提醒距离
        private void RemindDistancePicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Entries past index 4 are empty strings; setting SelectedIndex here raises this
            // handler again, which then saves 4.
            if (RemindDistancePicker.SelectedIndex > 4)
            {
                RemindDistancePicker.SelectedIndex = 4;
            }
            // A new distance allows the reminder to fire again for the same bus.
            isRemind = false;
            // Saved right away so the constructor can restore it on the next visit.
            IsolatedStorageSettings.ApplicationSettings["RemindDistancePicker"] = RemindDistancePicker.SelectedIndex;
            IsolatedStorageSettings.ApplicationSettings.Save(); 
        }

        private void RemindWayListPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only indexes 0 to 3 map to Prompt cases; the empty entries after them are clamped to
            // 3.
            if (RemindWayListPicker.SelectedIndex > 3)
            {
                RemindWayListPicker.SelectedIndex = 3;
            }
            isRemind = false;
            IsolatedStorageSettings.ApplicationSettings["RemindWayListPicker"] = RemindWayListPicker.SelectedIndex;
            IsolatedStorageSettings.ApplicationSettings.Save(); 
        }

        /// <summary>
        /// Changing the boarding station changes the distance count, so the reminder is allowed
        /// again.
        /// </summary>
        private void StationlistPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //更改提醒计数
            isRemind = false;
        }

        #region Map 部分

        //地图控件
        private void MapPageOpen()
        {
            // A new map control is built on each open from the current boarding index, so it
            // reflects the picker at that time.
            busMapControl = new BusMapControl(this, busLineStationsVer2, StationlistPicker.SelectedIndex, routeNumber, upperOrDown);
            this.gridMap.Children.Add(busMapControl);
        }

        private void MapPageClose()
        {
            // Removes the control added by MapPageOpen; the next open builds a fresh one.
            this.gridMap.Children.Remove(busMapControl);
        }

        #endregion

        #region 自定义的选项卡
        //选项卡
        private void ChangeTabColour(bool b)
        {
            // Vertical gradient from top (0) to bottom (1); the stops are placed by their offsets,
            // not by the order they are added.
            LinearGradientBrush gradient = new LinearGradientBrush();
            gradient.EndPoint = new Point(.5, 1);
            gradient.StartPoint = new Point(.5, 0);

            GradientStop g1 = new GradientStop { Color = Color.FromArgb(255, 88, 88, 88), Offset = 0 };
            GradientStop g2 = new GradientStop { Color = Color.FromArgb(255, 29, 29, 29), Offset = 1 };
            GradientStop g3 = new GradientStop { Color = Color.FromArgb(255, 108, 108, 108), Offset = 0.469 };

            gradient.GradientStops.Add(g1);
            gradient.GradientStops.Add(g2);
            gradient.GradientStops.Add(g3);
            // With b true (station tab) the map button gets the gradient and the station button
            // none; with b false it is the other way round.
            GridMapBtn.Background = b ? gradient : null;
            GridStationBtn.Background = b ? null : gradient;

            gridStation.Visibility = b ? Visibility.Visible : Visibility.Collapsed;
            gridMap.Visibility = b ? Visibility.Collapsed : Visibility.Visible;
        }

        private void GridStation_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Does nothing if the station tab is already active, so repeat taps do not restart the
            // timer or rebuild the menu.
            if (!isSatationTab)
            {
                isSatationTab = true;//站台
                ChangeTabColour(isSatationTab);
                // Removes the map control, rebuilds the menu and starts polling again.
                MapPageClose();
                addApplicationBarMenuItem();
                timer.Start();
            }
        }

        private void GridMap_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Switching to the map adds the map control and stops polling, so no server queries
            // run while the map is shown.
            if (isSatationTab)
            {
                isSatationTab = false;//地图
                ChangeTabColour(isSatationTab);
                MapPageOpen();
                timer.Stop();
            }
        }

        #endregion

        /// <summary>
        /// Returns to the main page through the shared helper in CommonFunctions.
        /// </summary>
        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            //根据主页面participagetyName，确定返回那个panragmaItem
            CommonFunctions.GoBackMainPage(this);
        }

        /// <summary>
        /// Builds six menu items whose handlers read the picker and the bus texts at the moment
        /// they are clicked.
        /// </summary>
        private void addApplicationBarMenuItem()
        {
            // Clearing first keeps a second call from duplicating the items.
            this.ApplicationBar.MenuItems.Clear();

            //吃喝玩乐
            ApplicationBarMenuItem appBarMenuItem_EatDrinkPlay = new ApplicationBarMenuItem("吃喝玩乐");
            //添加收藏
            ApplicationBarMenuItem appBarMenuItem_Collect = new ApplicationBarMenuItem("添加收藏");
            //好友分享
            ApplicationBarMenuItem appBarMenuItem_FriendShare = new ApplicationBarMenuItem("好友分享");
            //有话要说
            ApplicationBarMenuItem appBarMenuItem_WantToTalk = new ApplicationBarMenuItem("有话要说");
            //锁定车辆
            ApplicationBarMenuItem appBarMenuItem_LockCar = new ApplicationBarMenuItem("锁定车辆");
            //小贴士
            ApplicationBarMenuItem appBarMenuItem_Tips = new ApplicationBarMenuItem("小贴士");

            //吃喝玩乐
            appBarMenuItem_EatDrinkPlay.Click += (s, e) =>
                {
                    MessageBox.Show("暂未开放。");
                };

            //添加收藏
            appBarMenuItem_Collect.Click += (s, e) =>
            {
                // Origin and destination are the first and last picker entries, and the boarding
                // station is the selected one, all parsed after ": ".
                if(this.StationlistPicker.Items.Count >0){
                string originStation = this.StationlistPicker.Items.First().ToString().Substring(this.StationlistPicker.Items.First().ToString().IndexOf(": ") + 2);
                string destinationStation = this.StationlistPicker.Items.Last().ToString().Substring(this.StationlistPicker.Items.Last().ToString().IndexOf(": ") + 2);
                string routeNumber = this.routeNumber;
                string stationName = this.StationlistPicker.SelectedItem.ToString().Substring(StationlistPicker.SelectedItem.ToString().IndexOf(": ") + 2);
                string upperOrDown = this.upperOrDown;
                CommonFunctions.AddXLCollection(originStation, destinationStation, routeNumber, stationName, upperOrDown);
                }
            };

            //站点分享
            appBarMenuItem_FriendShare.Click += (s, e) =>
            {
                // Sharing needs real data: the front bus text must be neither the placeholder nor
                // the loading text.
                if (this.TbkNearBus.Text != "暂无信息" && this.TbkNearBus.Text != "正在加载......")
                {
                    SmsComposeTask smsComposeTask = new SmsComposeTask();
                    // Joins all entries with "-"; the loop skips index 0 because the first entry
                    // seeds the string.
                    string stationListStr = busLineStationList.First();
                    for (int i = 0; i < busLineStationList.Count; i++)
                    {
                        if (i != 0)
                        {
                            stationListStr += "-" + busLineStationList[i];
                        }
                    }
                    // The message uses BusNumber, StationNumber and stationName as last set by
                    // timer_Tick, plus the current time.
                    string messageBody = String.Format("线路：{0} 方向：{1} 途径的站点为：{2}；在{3}的时候车牌号为{4}的车距离等车站{5}{6}站{7}(掌上公交http://wap.busapp.example)", routeNumber, TbkLineDirection.Text, stationListStr,DateTime.Now.ToString(), BusNumber, stationName, StationNumber, this.TbkNearBus.Text);
                    smsComposeTask.Body = messageBody;
                    smsComposeTask.Show();

                }
                else
                {
                    MessageBox.Show("暂时没有可锁定的车辆。");
                }
            };
            //有话要说
            appBarMenuItem_WantToTalk.Click += (s, e) =>
            {
                // The line and direction are stored in the singleton so the feedback page can fill
                // them in before it is opened.
                CommonParameter.GetInstance().SingleFeedback = String.Format("线路：{0} 方向：{1}", TbkLineName.Text, TbkLineDirection.Text);
                this.NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem3/FeedbackPage.xaml", UriKind.Relative));
            };
            //锁定车辆
            appBarMenuItem_LockCar.Click += (s, e) =>
            {
                // Locking needs the same real front bus data as sharing.
                if (TbkNearBus.Text != "暂无信息" && TbkNearBus.Text != "正在加载......")
                {
                    //保存当前点击的线路信息
                    CommonParameter.GetInstance().SingleSelectIndex = this.StationlistPicker.SelectedIndex;
                    base.NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/CPSelectPage.xaml", UriKind.Relative));
                }
                else
                {
                    MessageBox.Show("暂时没有可锁定的车辆。");
                }
            };

            //小贴士
            appBarMenuItem_Tips.Click += (s, e) =>
            {
                NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/BusLiveTipsPage.xaml", UriKind.Relative));
            };
            

            // Menu order follows the order of these Add calls.
            this.ApplicationBar.MenuItems.Add(appBarMenuItem_EatDrinkPlay);
            this.ApplicationBar.MenuItems.Add(appBarMenuItem_Collect);
            this.ApplicationBar.MenuItems.Add(appBarMenuItem_FriendShare);
            this.ApplicationBar.MenuItems.Add(appBarMenuItem_WantToTalk);
            this.ApplicationBar.MenuItems.Add(appBarMenuItem_LockCar);
            this.ApplicationBar.MenuItems.Add(appBarMenuItem_Tips);

        }
    }
}
