using System.Text.RegularExpressions;
using Xunit;

namespace MyBus.Tests
{
    public class MainJobsTests
    {
        private const string News101 = "http://bus.citybus-two.example/news/101.html";
        private const string Help = "站站搜索：输入起点站和终点站，可查询直达线路，没有直达时给出一次换乘方案。线路搜索：输入线路号，查看首末班时间和途经站点。" +
            "站点搜索：输入站名，查看经过该站的线路。车牌搜索：输入车牌号，锁定车辆并实时查看其位置。实时公交页面每5秒刷新一次，可设置到站提醒。";

        // A later start opens the main page at once with the city and login status; the news
        // fetched on this start (1010) fills the banner, the stored news the ticker; the banner
        // opens the browser; a closed button says so; Back asks, and Cancel stays.
        [Fact]
        public void LaterStartShowsTheMainPage()
        {
            string screen = Phone.Run(Phone.XiamenStore(),
                "wait 6", "tap 到点查询", "tap " + News101, "answer cancel", "back");
            Assert.StartsWith("[Screen] MyBus.MainPage", screen);
            string start = screen.Substring(0, screen.IndexOf("[Screen end]"));
            Assert.Contains("TextBlock tbkCityName: 厦门市", start);
            Assert.Contains("TextBlock tbkLoginStatus: 您尚未登录", start);
            Assert.Contains("Button tag=" + News101, start);
            Assert.Contains("[MessageBox] 该功能暂未开放。", screen);
            Assert.Contains("[WebBrowserTask] " + News101, screen);
            // Cancel keeps this very page: its ticker still shows a stored headline.
            string back = Phone.After(screen, "back");
            Assert.Contains("[MessageBox] 提示: 您想要彻底退出应用么？ -> Cancel\n[Screen] MyBus.MainPage", back);
            Assert.Matches("TextBlock tbkMessage: (BRT快速公交夜间延长运营|22路临时绕行通知|掌上公交新增车牌搜索)\n", back);
        }

        // A wrong password is refused, the known user is accepted and shown on the main page,
        // 立即注册 opens the browser, 注销 logs out.
        [Fact]
        public void LogsInAndOut()
        {
            string screen = Phone.Run(Phone.XiamenStore(),
                "tap BtnLogin", "type txbUsername 13800000000", "type txbPassword 000", "tap btnLogin",
                "type txbPassword 123456", "tap btnLogin", "tap BtnLogin", "tap btnReg", "tap btnCancel");
            Assert.Contains("[MessageBox] 检查您的用户名和密码。", Phone.After(screen, "tap btnLogin"));
            string accepted = Phone.After(screen, "tap btnLogin", 1);
            Assert.Contains("[Screen] MyBus.MainPage", accepted);
            Assert.Contains("TextBlock tbkLoginStatus: 13800000000", accepted);
            Assert.Contains("[WebBrowserTask] http://m.transit.example/MyPhone/jsp/reg1.jsp", screen);
            Assert.Contains("TextBlock tbkLoginStatus: 您尚未登录", Phone.After(screen, "tap btnCancel"));
        }

        // The news list, refreshed (1010); an item with its title, text with links, banner and
        // share text, another with braces in its text; the ticker opens the headline it shows.
        [Fact]
        public void ShowsTheNews()
        {
            string screen = Phone.Run(Phone.XiamenStore(),
                "tap BtnEvents", "bar 刷新", "pick lbNewsList 0", "bar 短信分享", "back", "pick lbNewsList 1", "back", "back",
                "wait 6", "tap tbkMessage");
            string list = Phone.After(screen, "bar 刷新");
            Assert.Contains("ListBox lbNewsList: 3 items", list);
            Assert.Contains("ListBox lbNewsList [2] 掌上公交新增车牌搜索 | 1", list);
            string item = Phone.After(screen, "pick lbNewsList 0");
            Assert.Contains("TextBlock tbkTitle: BRT快速公交夜间延长运营", item);
            Assert.Contains("RichTextBox richTextBox: 自本月起，快速公交夜间末班车延长至23:00，详情见 " + News101 + " ，欢迎市民搭乘。\n", item);
            Assert.Contains("Hyperlink: " + News101 + " -> " + News101, item);
            Assert.Contains("Button tag=" + News101, item);
            Assert.Contains("[SmsComposeTask] to= body=自本月起，快速公交夜间末班车延长至23:00，详情见 " + News101 + " ，欢迎市民搭乘。\n", Phone.After(screen, "bar 短信分享"));
            Assert.Contains("RichTextBox richTextBox: 因道路施工，22路在莲坂至江头路段临时绕行，站点不变{详见站牌公告}。\n", Phone.After(screen, "pick lbNewsList 1"));
            string shown = Regex.Match(Phone.After(screen, "wait 6"), "TextBlock tbkMessage: (.+)").Groups[1].Value;
            string ticker = Phone.After(screen, "tap tbkMessage");
            Assert.Contains("[Screen] MyBus.Views.PanoramaItem3.NewsDetailPage", ticker);
            Assert.Contains("TextBlock tbkTitle: " + shown + "\n", ticker);
        }

        // The type picker stops at the last real type; the feedback is sent (77).
        [Fact]
        public void SendsFeedback()
        {
            string screen = Phone.Run(Phone.XiamenStore(),
                "tap BtnFeedback", "pick lpFeedbackType 7", "type txbFeedback 希望增加夜班车", "tap btnSubmit");
            Assert.Contains("ListPicker lpFeedbackType: [4] 咨询", Phone.After(screen, "pick lpFeedbackType 7"));
            Assert.Contains("[MessageBox] 提交成功。", Phone.After(screen, "tap btnSubmit"));
        }

        // The help text (1020) split over two blocks; about us opens the site and the call;
        // the live page's and the map's tips pages show their text.
        [Fact]
        public void ShowsHelpAboutUsAndTips()
        {
            string screen = Phone.Run(Phone.XiamenStore(),
                "tap BtnOnLineHepl", "back", "tap BtnAboutUs", "tap hlb", "tap btnPhoneCall", "bar 首页",
                "tap BtnXLSerach", "type txbBusLine 1", "tap 搜索", "pick lbBusLineList 0", "pick lbBusStationList 2",
                "bar 小贴士", "back", "tap 地图", "bar 小贴士");
            string first = Regex.Match(screen, "TextBlock tbkContent1: (.+)").Groups[1].Value;
            string second = Regex.Match(screen, "TextBlock tbkContent2: (.+)").Groups[1].Value;
            Assert.Equal(Help, first + second);
            Assert.Equal(Help.Length / 2, first.Length);
            Assert.Contains("[WebBrowserTask] http://wap.busportal.example", screen);
            Assert.Contains("[PhoneCallTask] 5550100", screen);
            Assert.Contains("[Screen] MyBus.Views.CommonView.BusLiveTipsPage\nGrid LayoutRoot\nTextBlock: 小贴士\nTextBlock: 站点列表", screen);
            Assert.Contains("[Screen] MyBus.Views.CommonView.MapTipsPage\nGrid LayoutRoot\nTextBlock: 小贴士\nTextBlock: 地图", screen);
        }

        // 专区分享 opens the SMS task with the recommendation, 数据专区 the browser on the
        // city's data zone.
        [Fact]
        public void SharesTheAppAndOpensTheDataZone()
        {
            string screen = Phone.Run(Phone.XiamenStore(), "tap BtnShare", "tap btnDataSet");
            Assert.Contains("[SmsComposeTask] to= body=我向你推荐一款非常棒的出行工具软件，叫无线城市掌上公交MyBus，你可以登录这个地址：http://app.example\n", screen);
            Assert.Contains("[WebBrowserTask] http://wap.portal-two.example/zt/datastat/\n", screen);
        }
    }
}
