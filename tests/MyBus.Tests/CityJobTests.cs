using System.Text.RegularExpressions;
using Xunit;

namespace MyBus.Tests
{
    public class CityJobTests
    {
        // A fresh store opens the city list; a prefix filters it; 厦门市 syncs the stations
        // and opens the main page; another city is not open yet; Back and 首页 wait for a city.
        [Fact]
        public void FirstStartChoosesTheCity()
        {
            string screen = Phone.Run(Phone.NewStore(),
                "back", "bar 首页", "pick lbCityList 福州市", "type txbCity 厦", "pick lbCityList 厦门市");
            Assert.Contains("[Screen] MyBus.Views.PanoramaItem3.CityListPage", screen);
            Assert.Equal(2, Regex.Matches(screen, @"\[MessageBox\] 提示: 请输入或选择一个城市。\n\[Screen\] MyBus.Views.PanoramaItem3.CityListPage").Count);
            foreach (string city in new[] { "福州市", "厦门市", "龙岩市", "南昌市", "九江市", "赣州市", "南宁市", "柳州市", "桂林市", "潮州市" })
                Assert.Contains("] " + city, screen);
            string filtered = Phone.After(screen, "type txbCity 厦");
            Assert.Contains("ListBox lbCityList [0] 厦门市", filtered);
            Assert.DoesNotContain("[1]", filtered);
            Assert.Contains("[MessageBox] 该城市暂时还未开通。", screen);
            Assert.Contains("[MessageBox] 站点数据同步成功。", screen);
            Assert.Contains("TextBlock tbkCityName: 厦门市", screen);
        }
    }
}
