using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace MyBus.Tests
{
    public class SearchJobsTests
    {
        // Suggestions from the local stations; the direct lines (18) with their distance;
        // 收藏 saves the pair; picking a line opens the live page on that line and station; back
        // on the list it refreshes again (the distances change within 40 s).
        [Fact]
        public void DirectSearchListsLinesAndOpensTheLivePage()
        {
            string[] waits = Enumerable.Repeat("wait 5", 8).ToArray();
            string screen = Phone.Run(Phone.XiamenStore(), new[] {
                "tap 站站搜索", "type txbStartStation 莲", "type txbStartStation 莲坂", "type txbEndStation 江头",
                "tap 查询", "bar 收藏", "pick lbDirectBus 0", "back" }.Concat(waits).ToArray());
            string typed = Phone.After(screen, "type txbStartStation 莲");
            Assert.Contains("AutoCompleteBox txbStartStation [0] 莲坂", typed);
            Assert.Contains("AutoCompleteBox txbStartStation [1] 莲花路口", typed);
            Assert.DoesNotContain("txbStartStation [2]", typed);
            string list = Phone.After(screen, "tap 查询");
            Assert.Contains("TextBlock tbkFromTo: 莲坂->江头", list);
            Assert.Contains("ListBox lbDirectBus: 2 items", list);
            Assert.Matches(@"ListBox lbDirectBus \[0\] 22 \| 距离\d+站\n", list);
            Assert.Matches(@"ListBox lbDirectBus \[1\] 43 \| 距离\d+站\n", list);
            Assert.Contains("[MessageBox] 成功增加一条收藏：莲坂->江头", screen);
            string live = Phone.After(screen, "pick lbDirectBus 0");
            Assert.Contains("[Screen] MyBus.Views.CommonView.BusLivePage", live);
            Assert.Contains("TextBlock TbkLineName: 22", live);
            Assert.Contains("ListPicker StationlistPicker: [1] 2 : 莲坂", live);
            int states = Enumerable.Range(0, 8).Select(i => string.Concat(Regex.Matches(Phone.After(screen, "wait 5", i),
                @"lbDirectBus \[\d\] .*\n").Select(m => m.Value))).Distinct().Count();
            Assert.True(states > 1, "the direct list did not refresh after coming back");
        }

        // No direct line gives the one-change plans (40) and a plan's two legs; a leg opens
        // the live page where that leg boards; a pair with no plan says so.
        [Fact]
        public void TransferSearchShowsPlansLegsAndNoPlanMessage()
        {
            string screen = Phone.Run(Phone.XiamenStore(),
                "tap 站站搜索", "type txbStartStation 轮渡", "type txbEndStation 江头", "tap 查询",
                "pick lbTransferBus 0", "pick lbTransferDetail 1", "back", "back", "back",
                "type txbStartStation 轮渡", "type txbEndStation 何厝", "tap 查询");
            Assert.Contains("ListBox lbTransferBus [0] 方案1 | 1->22 | 乘车：8站", screen);
            string legs = Phone.After(screen, "pick lbTransferBus 0");
            Assert.Contains("[0] 乘坐 | 1(轮渡-厦门火车站) | 上车： | 轮渡 | 经过 | 5站 | 下车： | 厦门火车站", legs);
            Assert.Contains("[1] 换乘 | 22(厦门火车站-高崎机场) | 上车： | 厦门火车站 | 经过 | 3站 | 下车： | 江头", legs);
            string live = Phone.After(screen, "pick lbTransferDetail 1");
            Assert.Contains("TextBlock TbkLineName: 22", live);
            Assert.Contains("ListPicker StationlistPicker: [0] 1 : 厦门火车站", live);
            Assert.Contains("[MessageBox] 没有从轮渡到何厝的换乘方案", screen);
        }

        // A location fix brings the nearby stations (13) as pins, each once however often 定位
        // asks; a pin tapped twice fills the start box (the first tap leaves 您的位置 as it is),
        // 列表 → pick fills the end box.
        [Fact]
        public void MapPicksStartAndEndStations()
        {
            string screen = Phone.Run(Phone.XiamenStore(),
                "tap 站站搜索", "tap btnMapSelectStart", "gps 24.4795 118.1290", "tap btnLocation", "tap 莲坂", "tap 莲坂",
                "tap btnMapSelectEnd", "gps 24.5005 118.1400", "tap 列表", "pick lbBusStationList 江头");
            Assert.Contains("Pushpin {bg=Orange} tag=莲坂 @ 24.479500,118.129000", Phone.After(screen, "gps 24.4795 118.1290"));
            Assert.Single(Regex.Matches(Phone.After(screen, "tap btnLocation"), "tag=莲坂"));
            Assert.Contains("Pushpin: 您的位置 {bg=Red} @ ", Phone.After(screen, "tap 莲坂"));
            Assert.Contains("ListBox lbBusStationList [0] 江头", Phone.After(screen, "tap 列表"));
            string back = Phone.After(screen, "pick lbBusStationList 江头");
            Assert.Contains("[Screen] MyBus.Views.PanoramaItem1.ZZSearchSubmitPage", back);
            Assert.Contains("AutoCompleteBox txbStartStation: 莲坂", back);
            Assert.Contains("AutoCompleteBox txbEndStation: 江头", back);
        }

        // Each search kind keeps its own history; a row re-runs the search (站站, 站点, whose
        // line then opens the live page on that station),
        // 以此为参考查询 refills the search page (线路, 车牌), delete one and delete all (confirmed).
        [Fact]
        public void HistoryKeepsEachSearchKind()
        {
            string screen = Phone.Run(Phone.XiamenStore(),
                "tap 站站搜索", "type txbStartStation 莲坂", "type txbEndStation 江头", "tap 查询", "back",
                "tap 历史查询", "pick lbHistory 0", "back", "tap 删除 0", "bar 首页",
                "tap 线路搜索", "type txbBusLine 22", "tap 搜索", "back", "tap 历史查询", "tap 以此为参考查询 0", "bar 主页",
                "tap 站点搜索", "type txbBusStation 莲坂", "tap 搜索", "back", "type txbBusStation 江头", "tap 搜索", "back",
                "tap 历史查询", "pick lbHistory 0", "pick lbBusLineList 0", "bar 首页",
                "tap 车牌搜索", "type TxbBusNumber 闽DY2201", "tap 搜索", "back", "tap 历史查询", "tap 以此为参考查询 0",
                "tap 历史查询", "answer ok", "tap ImgDelete");
            Assert.Matches(@"ListBox lbHistory: 1 items\nListBox lbHistory \[0\] 1 \| 莲坂->江头 \| ", Phone.After(screen, "tap 历史查询", 0));
            Assert.Contains("TextBlock tbkFromTo: 莲坂->江头", Phone.After(screen, "pick lbHistory 0", 0));
            Assert.Contains("ListBox lbHistory: 0 items", Phone.After(screen, "tap 删除 0"));
            Assert.Matches(@"ListBox lbHistory: 1 items\nListBox lbHistory \[0\] 1 \| 线路 ：22 \| ", Phone.After(screen, "tap 历史查询", 1));
            Assert.Contains("TextBox txbBusLine: 22", Phone.After(screen, "tap 以此为参考查询 0", 0));
            Assert.Matches(@"ListBox lbHistory: 2 items\nListBox lbHistory \[0\] 1 \| 站点 ：莲坂 \| ", Phone.After(screen, "tap 历史查询", 2));
            Assert.Contains("TextBlock tbkBusLineTitle: 经过莲坂的线路", Phone.After(screen, "pick lbHistory 0", 1));
            Assert.Contains("ListPicker StationlistPicker: [1] 2 : 莲坂\n", Phone.After(screen, "pick lbBusLineList 0"));
            Assert.Matches(@"ListBox lbHistory: 1 items\nListBox lbHistory \[0\] 1 \| 车牌 : 闽DY2201 \| ", Phone.After(screen, "tap 历史查询", 3));
            Assert.Contains("TextBox TxbBusNumber: 闽DY2201", Phone.After(screen, "tap 以此为参考查询 0", 1));
            string cleared = Phone.After(screen, "tap ImgDelete");
            Assert.Contains("[MessageBox] 提示: 确认删除全部信息么？ -> OK", cleared);
            Assert.Contains("ListBox lbHistory: 0 items", cleared);
        }

        // The saved station pair and line are listed; tapping them runs the search / opens
        // the live page; delete removes one.
        [Fact]
        public void FavouritesListRunAndDelete()
        {
            string screen = Phone.Run(Phone.XiamenStore(),
                "tap 站站搜索", "type txbStartStation 莲坂", "type txbEndStation 江头", "tap 查询", "bar 收藏",
                "pick lbDirectBus 0", "bar 添加收藏", "bar 首页",
                "tap 公交关注", "pick lbZZCollection 0", "back", "pick lbXLCollection 0", "back", "tap 删除 0");
            Assert.Contains("[MessageBox] 成功增加一条收藏。", screen);
            string list = Phone.After(screen, "tap 公交关注");
            Assert.Contains("ListBox lbZZCollection [0] 莲坂->江头", list);
            Assert.Contains("ListBox lbXLCollection [0] 莲坂 | 22（厦门火车站->高崎机场）", list);
            Assert.Matches(@"lbDirectBus \[0\] 22 \| 距离\d+站", Phone.After(screen, "pick lbZZCollection 0"));
            string live = Phone.After(screen, "pick lbXLCollection 0");
            Assert.Contains("TextBlock TbkLineName: 22", live);
            Assert.Contains("ListPicker StationlistPicker: [1] 2 : 莲坂", live);
            string deleted = Phone.After(screen, "tap 删除 0");
            Assert.Contains("ListBox lbZZCollection: 0 items", deleted);
            Assert.Contains("ListBox lbXLCollection: 1 items", deleted);
        }
    }
}
