/*
 * Shows one category of saved search history from the local StationDataContext database and lets
 * the user reuse, delete or rerun each entry. The category is read from the shared CommonParameter
 * singleton when the page is built and stays fixed in pageType, so loading, menu handling,
 * deleting and list selection all branch on the same value. loadHistoryList turns each database
 * row into a HistoryListItemControl whose two menu events call back into this page. Both delete
 * paths submit the change and then rebuild the list from the database. Selecting an entry starts a
 * network search through BusSearchClass, and its result events are passed to the UI thread before
 * the progress bar is hidden and the page navigates to a result list.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using MyBus.Models;
using MyBus.Common;
using MyBus.UserControlers;
using MyBus.Resources;

namespace MyBus.Views.CommonView
{
    public partial class HistoryListPage : PhoneApplicationPage
    {
        /// <summary>
        /// Which history table this page works on. It is read once in the constructor and used by
        /// every handler afterwards, so one page instance never switches category.
        /// </summary>
        PageType pageType;
        /// <summary>
        /// One data context kept for the page's lifetime, used both to read rows for display and to
        /// submit deletions.
        /// </summary>
        StationDataContext MyBusDB;//数据库
        //构造方法
        public HistoryListPage()
        {
            InitializeComponent();
            
            // Hidden until a selected entry starts a search, which makes it visible again.
            this.progressBar.Visibility = Visibility.Collapsed;
            //初始化数据库
            MyBusDB = new StationDataContext(StationDataContext.DBConnectionString);
            // The page type must be read from the singleton before loading, since it decides which
            // table loadHistoryList reads.
            this.pageType = CommonParameter.GetInstance().SinglePageType;
            loadHistoryList(this.pageType);                    
        }

        //历史记录列表
        void loadHistoryList(PageType pageType)
        {
            //展示整体搜索历史
            switch (pageType)
            { 
                // Station-to-station history passes only the begin and end stations. The line,
                // station and plate slots get empty strings.
                case PageType.ZZSerachView:
                    this.lbHistory.Items.Clear();
                    // Display numbers start at 1 and follow table enumeration order, so three rows
                    // show as 1, 2 and 3. They are separate from the database ID, which is passed
                    // on for deletion.
                    int i1 = 1;
                    foreach (var item in MyBusDB.ZZHistory)
                    {
                        HistoryListItemControl historyListItemControl = new HistoryListItemControl();
                        // Each new control gets its own subscriptions, and the earlier controls
                        // were removed by the Clear above, so the visible items never carry
                        // handlers twice after a reload.
                        historyListItemControl.MenuDelete_MouseLeave += historyListItemControl_MenuDelete_MouseLeave;//菜单删除响应事件
                        historyListItemControl.MenuForParam_MouseLeave += historyListItemControl_MenuForParam_MouseLeave;//菜单选中项
                        // AddContent takes the type, the row ID, the display number and the date,
                        // then five text slots in the order begin station, end station, bus line,
                        // bus station and plate number. Unused slots are filled with empty
                        // strings.
                        historyListItemControl.AddContent(PageType.ZZSerachView, item.ID, i1, item.Date, item.BeginStation, item.EndStation,
                                                            "", "", "");                        
                        this.lbHistory.Items.Add(historyListItemControl);
                        i1++;
                    }                            
                    break;
                case PageType.XLSerachView:
                    this.lbHistory.Items.Clear();
                    int i2 = 1;
                    // Line history fills only the bus line slot.
                    foreach (var item in MyBusDB.XLHistory)
                    {
                        HistoryListItemControl historyListItemControl = new HistoryListItemControl();
                        historyListItemControl.MenuDelete_MouseLeave += historyListItemControl_MenuDelete_MouseLeave;//菜单删除响应事件
                        historyListItemControl.MenuForParam_MouseLeave += historyListItemControl_MenuForParam_MouseLeave;//菜单选中项
                        historyListItemControl.AddContent(PageType.XLSerachView, item.ID, i2, item.Date, "", "", item.BusLine,
                                                            "", "");
                        this.lbHistory.Items.Add(historyListItemControl);                    
                        i2++;
                    }
                    break;
                case PageType.ZDSerachView:
                    this.lbHistory.Items.Clear();
                    int i3 = 1;
                    // Station history fills only the bus station slot.
                    foreach (var item in MyBusDB.ZDHistory)
                    {
                        HistoryListItemControl historyListItemControl = new HistoryListItemControl();
                        historyListItemControl.MenuDelete_MouseLeave += historyListItemControl_MenuDelete_MouseLeave;//菜单删除响应事件
                        historyListItemControl.MenuForParam_MouseLeave += historyListItemControl_MenuForParam_MouseLeave;//菜单选中项
                        historyListItemControl.AddContent(PageType.ZDSerachView, item.ID, i3, item.Date, "", "", "",
                                                            item.BusStation, "");
                        this.lbHistory.Items.Add(historyListItemControl);
                        i3++;
                    }
                    break;
                case PageType.CPSerachView:
                    this.lbHistory.Items.Clear();
                    int i4 = 1;
                    // Plate history fills only the plate number slot, the last argument.
                    foreach (var item in MyBusDB.CPHistory)
                    {
                        HistoryListItemControl historyListItemControl = new HistoryListItemControl();
                        historyListItemControl.MenuDelete_MouseLeave += historyListItemControl_MenuDelete_MouseLeave;//菜单删除响应事件
                        historyListItemControl.MenuForParam_MouseLeave += historyListItemControl_MenuForParam_MouseLeave;//菜单选中项
                        historyListItemControl.AddContent(PageType.CPSerachView, item.ID, i4, item.Date, "", "", "",
                                                            "", item.BusNumber);
                        this.lbHistory.Items.Add(historyListItemControl);
                        i4++;
                    }
                    break;
                // Any other page type leaves the list as it was, without clearing it.
                default:break;
            }

            return; 
        }

        //收藏参数按下
        void historyListItemControl_MenuForParam_MouseLeave(int id, string startStation, string EndStation,
                                                                string BusLine, string BusStation, string BusNumber)
        {            
            //跳转到上一页面
            switch (pageType)
            { 
                // Reusing an entry copies only the fields that match the current page type into
                // the shared CommonParameter instance, then returns to the previous page. The id
                // and the other string arguments are ignored. For a station-to-station entry both
                // the start and end stations are written before going back.
                case PageType.ZZSerachView:
                    CommonParameter.GetInstance().SingleStartStation = startStation;//输入起始站点
                    CommonParameter.GetInstance().SingleEndStation = EndStation;//输入终点站点
                    //跳转页面
                    this.NavigationService.GoBack();
                    break;
                case PageType.XLSerachView:
                    CommonParameter.GetInstance().SingleBusLine = BusLine;////输入线路
                    //跳转页面
                    this.NavigationService.GoBack();
                    break;
                case PageType.ZDSerachView:
                    CommonParameter.GetInstance().SingleBusStation = BusStation;//输入站点
                    //跳转页面
                    this.NavigationService.GoBack();
                    break;
                case PageType.CPSerachView:
                    CommonParameter.GetInstance().SingleBusNumber = BusNumber;//输入车牌
                    //跳转页面
                    this.NavigationService.GoBack();
                    break;
                // Other page types neither store anything nor navigate.
                default:
                    break;
            }                       
        }

        //删除菜单按下动作
        void historyListItemControl_MenuDelete_MouseLeave(int id, string startStation, string EndStation,
                                                            string BusLine, string BusStation, string BusNumber)
        {            
            // Deleting one entry removes the row with the matching ID from the current type's
            // table and commits it with SubmitChanges. It then rebuilds the whole list, so the
            // display numbers close the gap: deleting number 2 of 3 leaves entries numbered 1 and
            // 2.
            switch (pageType)
            { 
                // Every type is matched by the ID the item control was built with.
                case PageType.ZZSerachView:
                    //从数据库中删除
                    MyBusDB.ZZHistory.DeleteOnSubmit(MyBusDB.ZZHistory.Where(x => x.ID == id).FirstOrDefault());
                    //写回命令
                    MyBusDB.SubmitChanges();
                    //重刷历史记录总界面
                    this.loadHistoryList(PageType.ZZSerachView);
                    break;
                case PageType.XLSerachView:
                    // Same delete, submit and reload sequence as the station-to-station case, on
                    // the line table.
                    MyBusDB.XLHistory.DeleteOnSubmit(MyBusDB.XLHistory.Where(x=> x.ID == id).FirstOrDefault());
                    MyBusDB.SubmitChanges();
                    this.loadHistoryList(PageType.XLSerachView);
                    break;
                case PageType.ZDSerachView:
                    //从数据库中删除
                    MyBusDB.ZDHistory.DeleteOnSubmit(MyBusDB.ZDHistory.Where(x => x.ID==id).FirstOrDefault());
                    //写回命令
                    MyBusDB.SubmitChanges();
                    //重刷历史记录总界面
                    this.loadHistoryList(PageType.ZDSerachView);
                    break;
                case PageType.CPSerachView:
                    // Plate-number table, same sequence.
                    MyBusDB.CPHistory.DeleteOnSubmit(MyBusDB.CPHistory.Where(x=>x.ID==id).FirstOrDefault());
                    MyBusDB.SubmitChanges();
                    this.loadHistoryList(PageType.CPSerachView);
                    break;
                default:break;
            }  
        }

        //全部删除菜单按下动作
        void ImgDelete_MouseLeave(object sender, MouseEventArgs e)
        {
            //调用是否要删除信息
            MessageBoxResult msg_res = MessageBox.Show("确认删除全部信息么？", "提示", MessageBoxButton.OKCancel);
            // The confirmation is asked once before the switch. Only OK leads to a delete; Cancel
            // leaves the table and the list unchanged for every page type.
            switch (pageType)
            {
                case PageType.ZZSerachView:
                    if (msg_res == MessageBoxResult.OK)
                    {
                        // DeleteAllOnSubmit marks every row of the table for deletion, and nothing
                        // is removed from storage until SubmitChanges runs on the next line.
                        MyBusDB.ZZHistory.DeleteAllOnSubmit(MyBusDB.ZZHistory);//删除所有
                        MyBusDB.SubmitChanges();//写回
                        // Reloading after the submit clears the list and, with the table now
                        // empty, adds nothing back.
                        this.loadHistoryList(PageType.ZZSerachView);//布局加载
                    }
                    break;
                case PageType.XLSerachView:
                    if (msg_res == MessageBoxResult.OK)
                    {
                        MyBusDB.XLHistory.DeleteAllOnSubmit(MyBusDB.XLHistory);
                        MyBusDB.SubmitChanges();
                        this.loadHistoryList(PageType.XLSerachView);
                    }
                    break;
                case PageType.ZDSerachView:
                    if (msg_res == MessageBoxResult.OK)
                    {
                        MyBusDB.ZDHistory.DeleteAllOnSubmit(MyBusDB.ZDHistory);
                        MyBusDB.SubmitChanges();
                        this.loadHistoryList(PageType.ZDSerachView);
                    }
                    break;
                case PageType.CPSerachView:
                    if (msg_res == MessageBoxResult.OK)
                    {
                        MyBusDB.CPHistory.DeleteAllOnSubmit(MyBusDB.CPHistory);
                        MyBusDB.SubmitChanges();
                        this.loadHistoryList(PageType.CPSerachView);
                    }
                    break;
                default:break;
            }

        }

        //ListView值改变
        private void lbHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {            
            // SelectedIndex is -1 when the selection is cleared, including the reset when the page
            // unloads. That case must not start a search.
            if (this.lbHistory.SelectedIndex != -1)
            {                
                // Every item in the list is a HistoryListItemControl added by loadHistoryList,
                // which is what the cast relies on.
                HistoryListItemControl historyListItemControl = this.lbHistory.SelectedItem as HistoryListItemControl;
                switch (this.pageType)
                {
                    // A station-to-station entry is searched in two stages. The first looks for
                    // direct routes; if there are none, a second transfer search runs with the
                    // same parameters.
                    case PageType.ZZSerachView:
                        //建立搜索条件类
                        BusSearchParam param = new BusSearchParam();
                        //从全局变量中获取城市参数
                        param.CityName = CommonParameter.GetInstance().SingleCityName;
                        param.BeginStation = historyListItemControl.StartStation;
                        param.EndStation = historyListItemControl.EndStation;
                        //暂存参数
                        CommonParameter.GetInstance().SingleBusSearchParam = param;
                        ///////////////收索结果对象////////
                        this.progressBar.Visibility = Visibility.Visible;
                        // Each selection creates a new BusSearchClass, so the handlers attached
                        // here belong to this one search only.
                        BusSearchClass searchObj = new BusSearchClass();
                        searchObj.ZZSearchRequest(param);
                        // Result handlers go through Dispatcher.BeginInvoke because they touch UI
                        // elements and NavigationService, which must be used on the page's UI
                        // thread.
                        searchObj.ZZSearchFailed += () => Dispatcher.BeginInvoke(() => 
                            { 
                                MessageBox.Show("检查您的网络是否连接。");
                                this.NavigationService.GoBack();
                                this.progressBar.Visibility = Visibility.Collapsed;
                            });
                        // The isDirect flag is cast to bool and tested before any dispatch. A
                        // non-direct result therefore starts the transfer request from whichever
                        // thread raised the event.
                        searchObj.ZZSearchRequestCompleted += (isDirect) =>
                            {
                                //如果是直达公交
                                if ((bool)isDirect)
                                    Dispatcher.BeginInvoke(() =>
                                    {
                                        this.progressBar.Visibility = Visibility.Collapsed;
                                        this.NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/ZZSearchDirectBusListPage.xaml", UriKind.Relative)); 
                                    });
                                else//换乘公交
                                {
                                    // The transfer search uses a separate BusSearchClass but the
                                    // same param object that was stored as SingleBusSearchParam.
                                    BusSearchClass transferObj = new BusSearchClass();
                                    transferObj.ZZTransferSearchRequest(param);
                                    transferObj.ZZTransferSearchFailed += () => Dispatcher.BeginInvoke(() =>
                                        {
                                            MessageBox.Show("服务器没有响应");
                                            this.NavigationService.GoBack();
                                            this.progressBar.Visibility = Visibility.Collapsed;
                                        });
                                    transferObj.ZZTransferSearchRequestCompleted += (isResult) => Dispatcher.BeginInvoke(() =>
                                        {
                                            if ((bool)isResult)
                                            {
                                                this.progressBar.Visibility = Visibility.Collapsed;
                                                this.NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/ZZSearchTransferBusListPage.xaml", UriKind.Relative));
                                            }
                                            else
                                            {
                                                // With no transfer result the page stays where it is
                                                // and names the two stations of the selected entry
                                                // in the message.
                                                this.progressBar.Visibility = Visibility.Collapsed;
                                                MessageBox.Show(string.Format("没有从{0}到{1}的换乘方案", historyListItemControl.StartStation, historyListItemControl.EndStation));
                                            }

                                        });
                                }
                                    
                            };
                        break;
                    // A line entry is searched by route number and the shared city name.
                    case PageType.XLSerachView:
                        //信息封装
                        BusLineQueryParam param1 = new BusLineQueryParam();
                        param1.setRouteNumber(historyListItemControl.BusLine);
                        param1.setCityName(CommonParameter.GetInstance().SingleCityName);
                        ///////////////收索结果对象////////
                        this.progressBar.Visibility = Visibility.Visible;
                        BusSearchClass searchObj1 = new BusSearchClass();
                        searchObj1.XLSearchRequest(param1);
                        searchObj1.XLSearchRequestCompleted += (isExist1) =>
                        {
                            if ((bool)isExist1)
                            {
                                //////成功跳转/////
                                Dispatcher.BeginInvoke(() =>
                                {
                                    this.progressBar.Visibility = Visibility.Collapsed;
                                    CommonParameter.GetInstance().SingleBusLinePageTitle = string.Format("{0}的相关线路", historyListItemControl.BusLine);
                                    this.NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/XLSearchBusLineListPage.xaml", UriKind.Relative));
                                });
                            }
                            else
                            {
                                Dispatcher.BeginInvoke(() =>
                                {
                                    MessageBox.Show("没有相关数据。");
                                    this.NavigationService.GoBack();
                                });
                            }
                        };
                        searchObj1.XLSearchFailed += () => Dispatcher.BeginInvoke(() => 
                        { 
                            MessageBox.Show("检查您的网络连接。"); 
                            this.NavigationService.GoBack();
                        });
                        break;
                    // A station entry is searched by station name and city.
                    case PageType.ZDSerachView:
                        BusLineQueryParam param2 = new BusLineQueryParam();
                        param2.setStationName(historyListItemControl.BusStation);
                        param2.setCityName(CommonParameter.GetInstance().SingleCityName);
                        ///////////////收索结果对象////////
                        this.progressBar.Visibility = Visibility.Visible;
                        BusSearchClass searchObj2 = new BusSearchClass();
                        searchObj2.ZDSearchRequest(param2);
                        searchObj2.ZDSearchRequestCompleted += (isExist2) =>
                        {
                            if ((bool)isExist2)
                            {
                                //////成功跳转/////
                                Dispatcher.BeginInvoke(() =>
                                {
                                    this.progressBar.Visibility = Visibility.Collapsed;
                                    // Both the page title and SingleSearchedStation are set from
                                    // the entry before navigation.
                                    CommonParameter.GetInstance().SingleBusLinePageTitle = string.Format("经过{0}的线路", historyListItemControl.BusStation);
                                    CommonParameter.GetInstance().SingleSearchedStation = historyListItemControl.BusStation;
                                    this.NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem1/ZDSearchBuslineListPage.xaml", UriKind.Relative));
                                });
                            }
                            else
                            {
                                Dispatcher.BeginInvoke(() =>
                                {
                                    MessageBox.Show("没有相关数据。");
                                    this.NavigationService.GoBack();
                                });
                            }
                        };
                        searchObj2.ZDSearchFailed += () => Dispatcher.BeginInvoke(() =>
                        {
                            MessageBox.Show("检查您的网络连接。");
                            this.NavigationService.GoBack();
                        });
                        break;
                    // Plate-number entries and any other type fall through here, so selecting them
                    // starts no search.
                    default:break;
                }
           }        
        }


        //界面关闭
        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            //清空ListView选中项
            this.lbHistory.SelectedIndex = -1;
        }

        //Home
        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            // Returns to the main page through the shared helper, whatever the current page type.
            CommonFunctions.GoBackMainPage(this);
        }
    }
}
