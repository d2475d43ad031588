using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace MyBus.Tests
{
    public class MapWebJobsTests
    {
        // Line 22 towards 高崎机场, stop 4 (江头): the live page the line search opens.
        private static readonly string[] ToLivePage =
            { "tap 线路搜索", "type txbBusLine 22", "tap 搜索", "pick lbBusLineList 0", "pick lbBusStationList 3" };

        private const string Hotapps = "http://bus.citybus-two.example/out/hotapps.jsp";
        private const string Weibo = "http://m.weibo.com/dpool/ttt/home.php?uid=YOUR_WEIBO_UID";

        // The way to the live page, then the given actions.
        private static string[] Lines(params string[] more)
        {
            return ToLivePage.Concat(more).ToArray();
        }

        // The map shows the line's stops (26) and the bus (28) with a line from the chosen stop
        // to it; 我在哪儿 / 车在哪儿 / 站在哪儿 move the map; the reminder, with the way picked on
        // 距离提醒, stays silent at 0 km and vibrates once (no sound) at 50 km.
        [Fact]
        public void LiveMapShowsStopsBusAndReminds()
        {
            string screen = Phone.Run(Phone.XiamenStore(), Lines(
                "tap 地图", "bar 距离提醒", "pick RemindWayListPicker 只震动", "type txbRemindersDistance 0", "tap 保存",
                "back", "wait 4", "gps 24.48 118.12", "bar 我在哪儿", "bar 车在哪儿", "bar 站在哪儿",
                "bar 距离提醒", "type txbRemindersDistance 50", "tap 保存", "back", "wait 7"));
            string map = Phone.After(screen, "tap 地图");
            Assert.Contains("Pushpin: 江头 {fg=Red} {bg=Transparent} @ 24.500500,118.140000", map);
            foreach (string stop in new[] { "24.469000,118.116000", "24.479500,118.129000", "24.490500,118.134000",
                                            "24.500500,118.140000", "24.522500,118.109500", "24.536000,118.133000" })
                Assert.Contains("Image /Resources/Images/busstation.png @ " + stop + "\n", map);
            foreach (string menu in new[] { "车在哪儿", "站在哪儿", "我在哪儿", "实时属性", "距离提醒", "小贴士" })
                Assert.Contains("AppBar menu: " + menu + "\n", map);
            string ticked = Phone.After(screen, "wait 4");
            string bus = Regex.Match(ticked, @"Image /Resources/Images/busImg\.png @ (\S+)\n").Groups[1].Value;
            Assert.Contains("MapPolyline: 24.500500,118.140000 -> " + bus + "\n", ticked);
            Assert.Contains("Map map center=24.480000,118.120000 ", Phone.After(screen, "bar 我在哪儿"));
            Assert.Contains("Pushpin: 您的位置 {bg=Red} @ 24.480000,118.120000", Phone.After(screen, "bar 我在哪儿"));
            Assert.Contains("Map map center=24.500500,118.140000 ", Phone.After(screen, "bar 站在哪儿"));
            string center = Regex.Match(Phone.After(screen, "bar 车在哪儿"), @"Map map center=(\S+) ").Groups[1].Value;
            Assert.Contains("busImg.png @ " + center + "\n", screen);
            Assert.Equal(2, Regex.Matches(screen, @"\[MessageBox\] 保存成功。").Count);
            int back0 = screen.IndexOf("> back\n"), back50 = screen.LastIndexOf("> back\n");
            string at0 = screen.Substring(back0, screen.LastIndexOf("> bar 距离提醒\n") - back0);
            string at50 = screen.Substring(back50);
            Assert.DoesNotContain("[Vibrate]", at0);
            Assert.Single(Regex.Matches(at50, @"\[Vibrate\] 1000 ms"));
            Assert.DoesNotContain("[Sound]", at50);
            Assert.DoesNotContain("[Unhandled]", screen);
        }

        // 实时属性 shows the line, direction and stops of the bus the map follows (28), its
        // plate and crowding, its distance to the stop, the nearest-bus text (19; 暂无信息 once that
        // bus has passed the stop) and, with a fix, my distance to the stop.
        [Fact]
        public void LiveDetailShowsTheBusAndDistances()
        {
            string screen = Phone.After(Phone.Run(Phone.XiamenStore(), Lines("tap 地图", "gps 24.48 118.12", "bar 实时属性", "wait 3")), "wait 3");
            Assert.Contains("TextBlock tbkBusLineName: 22\n", screen);
            Assert.Contains("TextBlock tbkDirection: 下行\n", screen);
            Assert.Contains("TextBlock tbkEndStation: 高崎机场\n", screen);
            Assert.Contains("TextBlock tbkWaitStation: 江头\n", screen);
            Assert.Contains("TextBlock tbkUpStations: 高崎机场-殿前-江头-莲花路口-莲坂-厦门火车站\n", screen);
            Assert.Contains("TextBlock tbkDownStations: 厦门火车站-莲坂-莲花路口-江头-殿前-高崎机场\n", screen);
            string plate = Regex.Match(screen, @"TextBlock tbkBusNumber: 闽DY220(\d)\n").Groups[1].Value;
            Assert.Contains("TextBlock tbkCrowdStatus: " + new[] { "", "空闲", "一般", "拥挤", "暂无" }[int.Parse(plate)] + "\n", screen);
            Assert.Matches(@"TextBlock tbkBusDistance: \d\.\d\d公里\n", screen);
            Assert.Contains("TextBlock tbkSelfDistance: 3.05公里\n", screen);
            Assert.Matches(@"TextBlock tbkNearBus: (\d站\[(开往|到达) \S+\]|已到乘车站\[江头\]|暂无信息)\n", screen);
        }

        // 距离提醒 shows the stored distance (0.9 by default); a blank way snaps to 静音; 保存
        // refuses a distance that is no number, and stores way and distance: on a later start the
        // live page and the reminder page show them.
        [Fact]
        public void ReminderSettingsAreSaved()
        {
            string store = Phone.XiamenStore();
            string screen = Phone.Run(store, Lines("tap 地图", "bar 距离提醒", "pick RemindWayListPicker 6",
                "pick RemindWayListPicker 只响铃", "type txbRemindersDistance abc", "tap 保存", "type txbRemindersDistance 3", "tap 保存"));
            Assert.Contains("TextBox txbRemindersDistance: 0.9\n", Phone.After(screen, "bar 距离提醒"));
            Assert.Contains("ListPicker RemindWayListPicker: [3] 静音\n", Phone.After(screen, "pick RemindWayListPicker 6"));
            Assert.Contains("[MessageBox] 请输入正确的提醒距离。", Phone.After(screen, "tap 保存"));
            Assert.Contains("[MessageBox] 保存成功。", Phone.After(screen, "tap 保存", 1));
            Assert.DoesNotContain("[Unhandled]", screen);
            string later = Phone.Run(store, Lines("tap 地图", "bar 距离提醒"));
            Assert.Contains("ListPicker RemindWayListPicker: [1] 只响铃\n", Phone.After(later, "pick lbBusStationList 3"));
            Assert.Contains("TextBox txbRemindersDistance: 3.0\n", Phone.After(later, "bar 距离提醒"));
        }

        // Each of the four buttons opens its address; 前往 a typed address (http when it has
        // no scheme), 后退, 主页; 收藏 saves the page once; 分享 sends the shown address by SMS; 刷新
        // and 退出 work.
        [Fact]
        public void WebPagesBrowseSaveAndShare()
        {
            string screen = Phone.Run(Phone.XiamenStore(),
                "tap 热门应用", "type TxbUrl http://www.example.com/a", "tap 前往", "tap 分享", "tap 后退", "tap 收藏", "tap 收藏",
                "type TxbUrl www.example.com/b", "tap 前往", "tap 主页", "tap 刷新", "tap 退出", "tap 无线城市", "back", "tap 网址大全", "back", "tap 官方微博");
            Assert.Contains("WebBrowser webBrowser: " + Hotapps + "\n", Phone.After(screen, "tap 热门应用"));
            Assert.Contains("WebBrowser webBrowser: http://www.example.com/a\n", Phone.After(screen, "tap 前往"));
            Assert.Contains("[SmsComposeTask] to= body=http://www.example.com/a(掌上公交http://wap.busportal.example)\n", screen);
            Assert.Contains("WebBrowser webBrowser: " + Hotapps + "\n", Phone.After(screen, "tap 后退"));
            Assert.Contains("[MessageBox] 成功增加一条收藏。", Phone.After(screen, "tap 收藏"));
            Assert.Contains("[MessageBox] 已在收藏目录。", Phone.After(screen, "tap 收藏", 1));
            Assert.Contains("WebBrowser webBrowser: http://www.example.com/b\n", Phone.After(screen, "tap 前往", 1));
            Assert.Contains("WebBrowser webBrowser: " + Hotapps + "\n", Phone.After(screen, "tap 主页"));
            Assert.Contains("WebBrowser webBrowser: " + Hotapps + "\n", Phone.After(screen, "tap 刷新"));
            Assert.Contains("[Screen] MyBus.MainPage", Phone.After(screen, "tap 退出"));
            Assert.Contains("WebBrowser webBrowser: http://wap.portal-two.example\n", Phone.After(screen, "tap 无线城市"));
            Assert.Contains("WebBrowser webBrowser: http://bus.citybus-two.example/out/links.jsp\n", Phone.After(screen, "tap 网址大全"));
            Assert.Contains("WebBrowser webBrowser: " + Weibo + "\n", Phone.After(screen, "tap 官方微博"));
            Assert.DoesNotContain("[Unhandled]", screen);
        }

        // The saved URLs in the order saved; a row opens the in-app page, its menu the
        // browser task; 删除 removes one and renumbers; delete all asks, and only OK deletes.
        [Fact]
        public void SavedUrlsOpenAndDelete()
        {
            string screen = Phone.Run(Phone.XiamenStore(),
                "tap 热门应用", "tap 收藏", "back", "tap 官方微博", "tap 收藏", "back", "tap 网址收藏",
                "pick lbUrlCollection 1", "back", "tap 在浏览器中打开 0", "tap 删除 0",
                "answer cancel", "tap ImgDelete", "answer ok", "tap ImgDelete");
            string list = Phone.After(screen, "tap 网址收藏");
            Assert.Contains("ListBox lbUrlCollection: 2 items", list);
            Assert.Contains("ListBox lbUrlCollection [0] 1 | 网址 ：" + Hotapps + " | ", list);
            Assert.Contains("ListBox lbUrlCollection [1] 2 | 网址 ：" + Weibo + " | ", list);
            Assert.Contains("WebBrowser webBrowser: " + Weibo + "\n", Phone.After(screen, "pick lbUrlCollection 1"));
            Assert.Contains("[WebBrowserTask] " + Hotapps + "\n", Phone.After(screen, "tap 在浏览器中打开 0"));
            string deleted = Phone.After(screen, "tap 删除 0");
            Assert.Contains("ListBox lbUrlCollection: 1 items", deleted);
            Assert.Contains("ListBox lbUrlCollection [0] 1 | 网址 ：" + Weibo + " | ", deleted);
            Assert.Contains("-> Cancel\n[Screen] MyBus.Views.PanoramaItem2.UrlCollectionPage", Phone.After(screen, "tap ImgDelete"));
            Assert.Contains("ListBox lbUrlCollection: 1 items", Phone.After(screen, "tap ImgDelete"));
            Assert.Contains("ListBox lbUrlCollection: 0 items", Phone.After(screen, "tap ImgDelete", 1));
        }
    }
}
