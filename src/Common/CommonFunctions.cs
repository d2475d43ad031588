/*
 * Stores search history and favourites in the local database, refreshes station and news data from
 * the server, turns URLs in text into links, returns to the main page and measures the distance
 * between two coordinates. Each database helper opens its own StationDataContext on the shared
 * connection string, inserts a row only when no matching row exists, submits and then disposes the
 * context. The server helpers build an HttpProcessor on CommonParameter's SingleServiceUrl, start
 * it, and handle the reply in a RequestCompleted delegate. The station and news tables are then
 * cleared and rebuilt inside that callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using MyBus.Models;
using MyBus.Resources;
using System.Device.Location;
using System.Text.RegularExpressions;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;

namespace MyBus.Common
{
    public class CommonFunctions
    {
        static GetRequestCompletedEvent mDelegateFun; 
        /// <summary>
        /// Earth radius in kilometres; GetDistance multiplies its central angle by this, so
        /// distances come out in kilometres.
        /// </summary>
        private const double EARTH_RADIUS = 6378.137;
        

        //增加最近查询客运站名称
        public static void AddZZHistory(string beginStation, string endStation)
        {
            // The filter below is an exact, case-sensitive match on both names, so A->B and B->A
            // count as separate entries. Date is DateTime.Now.ToString(), which uses the current
            // culture's format.
            StationDataContext stationDB = new StationDataContext(StationDataContext.DBConnectionString);

            //如果在搜索记录中没有此记录，则添加
            if (stationDB.ZZHistory.Where(x => x.BeginStation == beginStation && x.EndStation==endStation).Count() <= 0)
            {
                stationDB.ZZHistory.InsertOnSubmit(
                    new ZZSearchHistory { BeginStation = beginStation, Date = DateTime.Now.ToString(), EndStation = endStation });

                stationDB.SubmitChanges();
            }
            stationDB.Dispose();
        }


        //增加最近查询公交路名
        public static void AddXLHistory(string busLine)
        {
            // Same pattern as AddZZHistory: a new context per call, inserted only if no row has
            // this exact BusLine, and disposed at the end.
            StationDataContext stationDB = new StationDataContext(StationDataContext.DBConnectionString);

            //如果在搜索记录中没有此记录，则添加
            if (stationDB.XLHistory.Where(x => x.BusLine == busLine).Count() <= 0)
            {
                stationDB.XLHistory.InsertOnSubmit(
                   new XLSearchHistory { BusLine = busLine, Date = DateTime.Now.ToString() });

                stationDB.SubmitChanges();
            }
            stationDB.Dispose();
        }


        

        //增加最近查询站点名称
        public static void AddZDHistory(string busStation)
        {
            // A station name already in ZDHistory is left as it is; its Date is not refreshed.
            StationDataContext stationDB = new StationDataContext(StationDataContext.DBConnectionString);

            //如果在搜索记录中没有此记录，则添加
            if (stationDB.ZDHistory.Where(x => x.BusStation == busStation).Count() <= 0)
            {
                stationDB.ZDHistory.InsertOnSubmit(
                   new ZDSearchHistory { BusStation = busStation, Date = DateTime.Now.ToString() });

                stationDB.SubmitChanges();
            }
            stationDB.Dispose();
        }
        

        //增加最近查询车牌号
        public static void AddCPHistory(string busNumber)
        {
            // Only one row per exact BusNumber string is kept; calling this again with the same
            // value adds nothing.
            StationDataContext stationDB = new StationDataContext(StationDataContext.DBConnectionString);

            //如果在搜索记录中没有此记录，则添加
            if (stationDB.CPHistory.Where(x => x.BusNumber == busNumber).Count() <= 0)
            {
                stationDB.CPHistory.InsertOnSubmit(
                   new CPSearchHistory { BusNumber = busNumber, Date = DateTime.Now.ToString() });

                stationDB.SubmitChanges();
            }
            stationDB.Dispose();
        }

        /// <summary>
        /// Unlike the history helpers, this reports the outcome to the user in a MessageBox, both
        /// on success and when the pair is already stored.
        /// </summary>
        public static void AddZZCollection(string beginStation, string endStation)
        {
            StationDataContext stationDB = new StationDataContext(StationDataContext.DBConnectionString);

            //如果在搜索记录中没有此班车，则添加
            if (stationDB.ZZCollection.Where(x => x.BeginStation == beginStation && x.EndStation == endStation).Count() <= 0)
            {
                stationDB.ZZCollection.InsertOnSubmit(
                   new ZZSearchCollection { BeginStation = beginStation, EndStation = endStation });

                stationDB.SubmitChanges();
                string s_succ = string.Format("成功增加一条收藏：{0}->{1}", beginStation, endStation);
                System.Windows.MessageBox.Show(s_succ);
            }
            else
            {
                string s_succ = string.Format("{0}->{1} 已在收藏目录。", beginStation, endStation);
                System.Windows.MessageBox.Show(s_succ);
            }
            stationDB.Dispose();
        }

        /// <summary>
        /// A favourite is a duplicate only if all five fields match. The same line with a different
        /// waiting station or direction is stored as a new row.
        /// </summary>
        public static void AddXLCollection(string beginStation, string endStation, string busLine, string waitStation, string upperOrDown)
        {
            StationDataContext stationDB = new StationDataContext(StationDataContext.DBConnectionString);

            //如果在搜索记录中没有此班车，则添加
            if (stationDB.XLCollection.Where(x => x.BeginStation == beginStation && x.BusLine == busLine
                &&x.EndStation==endStation&&x.WaitStation==waitStation&&x.UpperOrDown==upperOrDown).Count() <= 0)
            {
                stationDB.XLCollection.InsertOnSubmit(
                   new XLSearchCollection { BeginStation = beginStation, BusLine = busLine, EndStation = endStation, 
                       WaitStation = waitStation, UpperOrDown = upperOrDown });

                stationDB.SubmitChanges();
                System.Windows.MessageBox.Show("成功增加一条收藏。");
            }
            else
            {
                System.Windows.MessageBox.Show("已在收藏目录。");
            }
            stationDB.Dispose();
        }

        /// <summary>
        /// Duplicate check is on the exact URL string; Date records when it was first added.
        /// </summary>
        public static void addWebAddressCollection(string urlAddress)
        {
            StationDataContext stationDB = new StationDataContext(StationDataContext.DBConnectionString);

            //如果在收藏中没有此网址，则添加
            if (stationDB.UrlAddress.Where(x => x.UrlAddress == urlAddress).Count() <= 0)
            {
                stationDB.UrlAddress.InsertOnSubmit(
                   new UrlCollection { UrlAddress = urlAddress, Date = DateTime.Now.ToString() });

                stationDB.SubmitChanges();
                System.Windows.MessageBox.Show("成功增加一条收藏。");
            }
            else
            {
                System.Windows.MessageBox.Show("已在收藏目录。");
            }
            stationDB.Dispose();
        }

        //更新站点信息
        public static void updataStations()
        {
            // The context is not disposed at the end of this method. It stays open until the
            // RequestCompleted callback disposes it after the server reply.
            StationDataContext stationDB = new StationDataContext(StationDataContext.DBConnectionString);
            VersionParam verParam = new VersionParam();
            try
            {
                // If the StationVersion key has never been saved, the indexer throws. The catch
                // then stores an empty string so the callback below can read the key. In that case
                // verParam keeps its default version.
                verParam.setStationVersion(IsolatedStorageSettings.ApplicationSettings["StationVersion"].ToString());
            }
            catch
            {
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["StationVersion"] = "";
            }
            HttpProcessor processor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, HttpRequestType.RequestTypeSyncStation,verParam);
            processor.run();
            processor.RequestCompleted += delegate(byte[] bytes, bool isfailed)
                {
                    // A null reply changes nothing; the context is still disposed below.
                    if (bytes != null)
                    {
                        UserVersionInfo userVersionInfo = UserVersionInfo.deserialize(bytes);
                        
                        // Any difference from the saved version triggers a full reload. Old rows
                        // are deleted and submitted first, then every station from the reply is
                        // inserted as a LocalStation.
                        if(userVersionInfo.getStationVersion()!=IsolatedStorageSettings.ApplicationSettings["StationVersion"].ToString())
                        {
                            if (stationDB.Stations.Count() > 0)
                            {
                                stationDB.Stations.DeleteAllOnSubmit(stationDB.Stations);
                                stationDB.SubmitChanges();
                            }

                            foreach (object busStation in userVersionInfo.getStations().getStations())
                            {
                                LocalStation station = new LocalStation() { StationName = busStation.ToString() };
                                stationDB.Stations.InsertOnSubmit(station);
                            }
                            stationDB.SubmitChanges();
                            //将版本号保存到本地
                            IsolatedStorageSettings.ApplicationSettings["StationVersion"] = userVersionInfo.getStationVersion();
                            IsolatedStorageSettings.ApplicationSettings.Save();
                        }
                    }
                    stationDB.Dispose();
                };
        }

        //更新新闻信息
        public static void updataNews(Object mainPage)
        {
            NewsParam newParam = new NewsParam();
            HttpProcessor processor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_New_Get_All, newParam);
            processor.run();
            processor.RequestCompleted += delegate(byte[] bytes, bool isfailed)
            {
                if (bytes != null)
                {
                    NewsVector newVector = NewsVector.deserialize(bytes);

                    // An empty news list leaves the stored news untouched. Old items are deleted
                    // only when there is something to replace them with.
                    if (newVector.getNewsVector().Count > 0)
                    {
                        StationDataContext stationDB = new StationDataContext(StationDataContext.DBConnectionString);

                        //清空旧的新闻信息
                        stationDB.NewsList.DeleteAllOnSubmit(stationDB.NewsList);

                        //更新新的新闻信息
                        foreach (NewsItem ni in newVector.getNewsVector())
                        {
                            stationDB.NewsList.InsertOnSubmit(new News()
                            {
                                id_ = ni.getId(),
                                title = ni.getTitle(),
                                type = ni.getType(),
                                content = ni.getContent(),
                                imgdata = ni.getImgdata(),
                                clickurl = ni.getClickurl(),
                                imgtype = ni.getImgtype()
                            });
                        }
                        stationDB.SubmitChanges();
                        // The context is disposed before the image refresh, so addImage reads the
                        // new items from its own source.
                        stationDB.Dispose();

                        //刷新图片
                        if (mainPage != null)
                        {
                            (mainPage as MainPage).Dispatcher.BeginInvoke(() =>
                            {
                                (mainPage as MainPage).newsImageControl.addImage();
                            });
                        }
                    }
                }
            };
        }

        //更新访问times
        public static void RegUserVisit()
        {
            // Sends a visit count request; the handler is empty, so the reply and any failure are
            // ignored.
            CounterParam counterParam = new CounterParam();
            HttpProcessor processor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_Visit_Count, counterParam);
            processor.run();
            processor.RequestCompleted += delegate(byte[] bytes, bool isfailed)
            {
            };
        }


        public static String ShowUrls(String text)
        {
            //匹配 href=... 这种形式的所有链接
            Regex _str = new Regex(" href\\s*=\\s*(?:(?:\\\"(?<url>[^\\\"]*)\\\")|(?<url>[^\\s]* ))", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // ms holds every href attribute already in the text. A URL found inside one of them is
            // not wrapped again.
            MatchCollection ms = _str.Matches(text);
            //定义一个URL匹配正则表达式
            String regexpStr = @"(http|ftp|https):\/\/[\w]+(.[\w]+)([\w\-\.,@?^=%&amp;:/~\+#]*[\w\-\@?^=%&amp;/~\+#])";
            MatchCollection mc;
            //去掉html标记
            String _newstr = Regex.Replace(text, @"<[^>]*>", String.Empty, RegexOptions.Compiled);
            //匹配字符串中的URl
            mc = Regex.Matches(_newstr, regexpStr, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            bool _b = true;//当未发现重复链接时为true
            foreach (Match m in mc)
            {
                _b = true;
                //必须处理匹配URL相同的字符,否则当匹配比他长的相同URL时会出现错差.            
                String rp = "<a href=\"" + m + "\" target=\"_new\">" + m + "</a>";
                if (ms.Count > 0)
                {
                    foreach (Match m1 in ms)
                    {
                        if (m1.Value.IndexOf(m.Value) > -1)
                        {
                            _b = false;
                            break;
                        }
                    }
                }
                if (_b)
                {
                    // Replaces every bare occurrence of this URL: one already inside an anchor
                    // (after '"' or '>'), or part of a longer URL, is left alone.
                    text = Regex.Replace(text, "(?<![\">])" + Regex.Escape(m.ToString()) + "(?![\\w\\-\\.,@?^=%&;:/~\\+#]*[\\w\\-\\@?^=%&;/~\\+#])", rp);
                }
            }
            return text;
        }

        public static List<string> GetURLFromContent(string content) 
        { 
	// Returns each distinct URL in the order it first appears. The Contains check is ordinal and
	// case-sensitive, so URLs that differ only in case are both kept.
	string strRegex =	@"(http|ftp|https):\/\/[\w]+(.[\w]+)([\w\-\.,@?・^=%&:/~\+#]*[\w\-\@?^=%&/~\+#])";
		MatchCollection urls= Regex.Matches(content, strRegex,RegexOptions.IgnoreCase); 
		List<string> newUrls=new List<string>(); 
		for (int a=0;a<urls.Count;a++) 
		{ 
			if (!newUrls.Contains(urls[a].ToString())) 
				newUrls.Add(urls[a].ToString()); 
		} 	 
		return newUrls; 
} 
        //返回主页
        public static void GoBackMainPage(PhoneApplicationPage page)
        {
            // count is read once before the loop. With 5 back entries, 3 of the most recent are
            // removed, so GoBack lands on the newer of the two oldest pages. With 2 or fewer
            // entries nothing is removed.
            for (int count = page.NavigationService.BackStack.Count(), i = 0; i < count - 2; i++)
            {
                page.NavigationService.RemoveBackEntry();
            }
            page.NavigationService.GoBack();
        }

        private static double rad(double d)
        {
            // Converts degrees to radians, for example 180 gives π.
            return d * Math.PI / 180.0;
        }
        /// <summary>
        /// 通过two coordinate
        /// 计算两点位置的距离，返回两点的距离，单位 公里
        /// </summary>
        public static double GetDistance(GeoCoordinate geoBegin,GeoCoordinate geoEnd)
        {
            double radLat1 = rad(geoBegin.Latitude);
            double radLat2 = rad(geoEnd.Latitude);
            double a = radLat1 - radLat2;
            double b = rad(geoBegin.Longitude) - rad(geoEnd.Longitude);
            // Haversine formula for the central angle between the two points. Example: one degree
            // of latitude apart on the same meridian gives b = 0 and an angle of about 0.0174533
            // radians, so about 111.3195 km.
            double result = 2 * Math.Asin(Math.Sqrt(Math.Pow(Math.Sin(a / 2), 2) + Math.Cos(radLat1) * Math.Cos(radLat2) * Math.Pow(Math.Sin(b / 2), 2)));
            result = result * EARTH_RADIUS;
            // Rounds to four decimal places (0.1 m): 1.23456 becomes 12345.6, then 12346, then
            // 1.2346.
            result = Math.Round(result * 10000) / 10000;
            return result;
        }
    }
}
