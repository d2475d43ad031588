using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MyBus.Models;
using Xunit;

namespace MyBus.Tests
{
    public class LineJobsTests
    {
        // Line 22 towards 高崎机场 (data.json).
        private static readonly string[] Line22 = { "厦门火车站", "莲坂", "莲花路口", "江头", "殿前", "高崎机场" };

        // What the named TextBlock shows on the screen.
        private static string Text(string screen, string name)
        {
            return Regex.Match(screen, "TextBlock " + name + ": (.*)").Groups[1].Value;
        }

        // The stop names of a live or lock page, in order, with their marks.
        private static string Stops(string screen)
        {
            return string.Join(" ", Regex.Matches(screen, "TbkStationName: (.*)").Select(m => m.Groups[1].Value));
        }

        // A bus text of the live and lock pages: 已到乘车站[the chosen stop], or N站[到达 X] with N the
        // stops from X to the chosen stop (1-based), or N站[开往 X] with one more.
        private static void AssertBusText(string text, int chosen)
        {
            if (text == "已到乘车站[" + Line22[chosen - 1] + "]")
                return;
            Match m = Regex.Match(text, @"^(\d+)站\[(到达|开往) (.+)\]$");
            Assert.True(m.Success, text);
            int at = Array.IndexOf(Line22, m.Groups[3].Value) + 1;
            Assert.InRange(at, 1, chosen);
            Assert.Equal(chosen - at + (m.Groups[2].Value == "开往" ? 1 : 0), int.Parse(m.Groups[1].Value));
        }

        // Empty input and an unknown line are refused; line 22 lists both directions with their
        // first/last times (25); a direction lists its stops (26); a stop opens the live page on it.
        [Fact]
        public void LineSearchListsDirectionsStopsAndOpensTheLivePage()
        {
            string screen = Phone.Run(Phone.XiamenStore(),
                "tap 线路搜索", "tap btnSearch", "type txbBusLine 99", "tap btnSearch",
                "type txbBusLine 22", "tap btnSearch", "pick lbBusLineList 1", "pick lbBusStationList 3");
            Assert.Contains("[MessageBox] 请输入线路！", Phone.After(screen, "tap btnSearch"));
            Assert.Contains("[MessageBox] 没有相关数据。", Phone.After(screen, "tap btnSearch", 1));
            string lines = Phone.After(screen, "tap btnSearch", 2);
            Assert.Contains("ListBox lbBusLineList [0] 22（厦门火车站 - 高崎机场） | 06:10 | 21:30", lines);
            Assert.Contains("ListBox lbBusLineList [1] 22（高崎机场 - 厦门火车站） | 06:40 | 22:00", lines);
            string stops = Phone.After(screen, "pick lbBusLineList 1");
            Assert.Contains("ListBox lbBusStationList [0] 1 : 高崎机场\nListBox lbBusStationList [1] 2 : 殿前", stops);
            Assert.Contains("ListBox lbBusStationList [5] 6 : 厦门火车站", stops);
            string live = Phone.After(screen, "pick lbBusStationList 3");
            Assert.Contains("[Screen] MyBus.Views.CommonView.BusLivePage", live);
            Assert.Contains("TextBlock TbkBeginAndEnd: 06:40--22:00", live);
            Assert.Contains("ListPicker StationlistPicker: [3] 4 : 莲花路口", live);
        }

        // A prefix with several stations asks which one; a name matching nothing is refused; an
        // exact name lists the lines through it (30) and a line opens the live page on that station.
        [Fact]
        public void StationSearchChoosesTheStationAndOpensTheLivePage()
        {
            string screen = Phone.Run(Phone.XiamenStore(),
                "tap 站点搜索", "type txbBusStation 湖", "tap BtnSearch", "pick lbSelectStationList 1", "back", "back",
                "type txbBusStation 鼓浪屿", "tap BtnSearch", "type txbBusStation 莲花路口", "tap BtnSearch", "pick lbBusLineList 2");
            string choose = Phone.After(screen, "tap BtnSearch");
            Assert.Contains("TextBlock tbkTitle: 共有2个选择", choose);
            Assert.Contains("ListBox lbSelectStationList [0] 1:湖滨南路\nListBox lbSelectStationList [1] 2:湖滨东路", choose);
            string chosen = Phone.After(screen, "pick lbSelectStationList 1");
            Assert.Contains("TextBlock tbkBusLineTitle: 经过湖滨东路的线路", chosen);
            Assert.Contains("ListBox lbBusLineList: 4 items", chosen);
            Assert.Contains("[MessageBox] 没有鼓浪屿相关的线路", Phone.After(screen, "tap BtnSearch", 1));
            string exact = Phone.After(screen, "tap BtnSearch", 2);
            Assert.Contains("TextBlock tbkBusLineTitle: 经过莲花路口的线路", exact);
            Assert.Contains("ListBox lbBusLineList [2] 43（湖滨东路 - 殿前） | 06:15 | 22:00", exact);
            string live = Phone.After(screen, "pick lbBusLineList 2");
            Assert.Contains("TextBlock TbkLineName: 43", live);
            Assert.Contains("ListPicker StationlistPicker: [2] 3 : 莲花路口", live);
        }

        // An unknown plate is refused; a known one opens the lock page on its bus (19): line,
        // direction, first/last times and stops of its direction, the last stop chosen.
        [Fact]
        public void PlateSearchOpensTheLockPage()
        {
            string screen = Phone.Run(Phone.XiamenStore(),
                "tap 车牌搜索", "type TxbBusNumber 闽DY9999", "tap btnSearch", "type TxbBusNumber 闽DY0105", "tap btnSearch");
            Assert.Contains("[MessageBox] 没有相关数据。", Phone.After(screen, "tap btnSearch"));
            string page = Phone.After(screen, "tap btnSearch", 1);
            Assert.Contains("[Screen] MyBus.Views.CommonView.BusLockPage", page);
            Assert.Contains("TextBlock TbkLineName: 1\n", page);
            Assert.Contains("TextBlock TbkLineDirection: 厦门火车站", page);
            Assert.Contains("TextBlock TbkBeginAndEnd: 06:20--22:50", page);
            Assert.Contains("TextBlock TbkBusNumber: 车牌号：闽DY0105", page);
            Assert.Contains("ListPicker StationlistPicker: [5] 6 : 厦门火车站", page);
            Assert.Equal("轮渡 思明南路 中山公园 湖滨南路 金榜公园 厦门火车站 {fg=Red}", Stops(page));
        }

        // The live page of line 22 at 莲花路口: stops, first/last times (25), the chosen stop in
        // red, the nearest and next bus (133) polled every 5 s; the menu shares, prefills
        // feedback, offers the two buses to lock, shows tips and adds a favourite; the pickers
        // are kept (the distance clamped to its last real entry) for the next start. There, on
        // line 27 at 湖滨东路, 只震动 and 距离1站提醒 vibrate once, when the front bus stands one stop
        // before (within 45 s: its three buses run 3 half-stops apart).
        [Fact]
        public void LivePageShowsBusesRemindsAndKeepsThePickers()
        {
            string store = Phone.XiamenStore();
            string[] toLive = { "tap 线路搜索", "type txbBusLine 22", "tap btnSearch", "pick lbBusLineList 0", "pick lbBusStationList 2" };
            string screen = Phone.Run(store, toLive.Concat(new[] {
                "pick RemindWayListPicker 2", "wait 6", "bar 添加收藏", "bar 好友分享", "bar 有话要说", "back",
                "bar 锁定车辆", "back", "bar 小贴士", "back", "pick RemindDistancePicker 7" }).ToArray());
            string live = Phone.After(screen, "pick lbBusStationList 2");
            Assert.Contains("TextBlock TbkLineDirection: 高崎机场", live);
            Assert.Contains("TextBlock TbkBeginAndEnd: 06:10--21:30", live);
            Assert.Equal("厦门火车站 莲坂 莲花路口 {fg=Red} 江头 殿前 高崎机场", Stops(live));
            string polled = Phone.After(screen, "wait 6");
            AssertBusText(Text(polled, "TbkNearBus"), 3);
            if (Text(polled, "TbkNextBus") != "暂无信息")
                AssertBusText(Text(polled, "TbkNextBus"), 3);
            Assert.Matches("^(约\\d+分钟后到站|车辆已到站)$", Text(polled, "TbkNextBusTime"));
            Assert.Contains("[MessageBox] 成功增加一条收藏。", screen);
            Assert.Contains("body=线路：22 方向：高崎机场 途径的站点为：1 : 厦门火车站-2 : 莲坂-3 : 莲花路口-4 : 江头-5 : 殿前-6 : 高崎机场；", screen);
            Assert.Contains("TextBox txbFeedback: 线路：22 方向：高崎机场", Phone.After(screen, "bar 有话要说"));
            string lockCar = Phone.After(screen, "bar 锁定车辆");
            Assert.Contains("ListPicker StationlistPicker: [2] 3 : 莲花路口", lockCar);
            Assert.Matches("TextBlock tbkBusNumber1: 闽DY220[1-4]\n", lockCar);
            Assert.Contains("[Screen] MyBus.Views.CommonView.BusLiveTipsPage", Phone.After(screen, "bar 小贴士"));
            string[] toLine27 = { "tap 线路搜索", "type txbBusLine 27", "tap btnSearch", "pick lbBusLineList 0", "pick lbBusStationList 2" };
            string later = Phone.Run(store, toLine27.Concat(new[] { "pick RemindDistancePicker 0" }).Concat(Enumerable.Repeat("wait 3", 16)).ToArray());
            string again = Phone.After(later, "pick lbBusStationList 2");
            Assert.Contains("ListPicker RemindWayListPicker: [2] 只震动", again);
            Assert.Contains("ListPicker RemindDistancePicker: [4] 距离5站提醒", again);
            Assert.Single(Regex.Matches(later, @"\[Vibrate\] 1000 ms"));
            int vibrated = later.IndexOf("[Vibrate]");
            Assert.Equal("1站[到达 嘉禾路]", Text(later.Substring(vibrated, later.IndexOf("[Screen end]", vibrated) - vibrated), "TbkNearBus"));
            Assert.DoesNotContain("[Sound]", later);
        }

        // 锁定车辆 → the second bus: the lock page follows that bus (19) for the chosen stop,
        // polled over 20 s (so seen both at a stop and on the way); its map tab shows the line's
        // stops (26) and the bus; 常规查询 goes back to the live page.
        [Fact]
        public void LockPageFollowsTheChosenBus()
        {
            string screen = Phone.Run(Phone.XiamenStore(),
                "tap 线路搜索", "type txbBusLine 22", "tap btnSearch", "pick lbBusLineList 0", "pick lbBusStationList 4", "wait 2",
                "bar 锁定车辆", "tap btnBus2", "wait 2", "wait 5", "wait 5", "wait 5", "wait 5", "tap 地图", "tap 站点", "bar 常规查询");
            string plate = Regex.Match(Phone.After(screen, "bar 锁定车辆"), "tbkBusNumber2: (闽DY22\\d\\d)").Groups[1].Value;
            string locked = Phone.After(screen, "tap btnBus2");
            Assert.Contains("TextBlock TbkBusNumber: 车牌号：" + plate + "\n", locked);
            Assert.Contains("TextBlock tbkIsWaitStation: 等车站", locked);
            Assert.Contains("ListPicker StationlistPicker: [4] 5 : 殿前", locked);
            AssertBusText(Text(Phone.After(screen, "wait 2", 1), "TbkNearBus"), 5);
            for (int i = 0; i < 4; i++)
                AssertBusText(Text(Phone.After(screen, "wait 5", i), "TbkNearBus"), 5);
            string map = Phone.After(screen, "tap 地图");
            Assert.Equal(6, Regex.Matches(map, "Image /Resources/Images/busstation.png @ ").Count);
            Assert.Contains("Image /Resources/Images/busImg.png @ ", map);
            string back = Phone.After(screen, "bar 常规查询");
            Assert.Contains("[Screen] MyBus.Views.CommonView.BusLivePage", back);
            Assert.Contains("ListPicker StationlistPicker: [4] 5 : 殿前", back);
        }

        // The line replies (25, 30) are read all or nothing: a reply cut short, or with a bad
        // length, gives no lines, so the search says 没有相关数据。 instead of listing part of them.
        [Fact]
        public void CutLineReplyGivesNoLines()
        {
            BusLineVer2 line = new BusLineVer2();
            line.setBusName("22");
            line.setEndTime("21:30");
            BusLineQueryResultVer2 result = new BusLineQueryResultVer2();
            result.setLines(new List<BusLineVer2> { line, line });
            byte[] bytes = result.serialize();
            Assert.Equal("21:30", BusLineQueryResultVer2.deserialize(bytes).getLines()[1].getEndTime());
            Assert.Empty(BusLineQueryResultVer2.deserialize(bytes[..^3]).getLines());
            Assert.Empty(BusLineQueryResultVer2.deserialize(new byte[] { 0, 0, 0, 1, 0xFF, 0xFF, 0xFF, 0xFF }).getLines());
        }
    }
}
