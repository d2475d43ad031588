/*
 * Maps a city name to a fixed set of server hosts, web addresses, a city code and map coordinates,
 * then publishes the chosen set for the rest of the app. InitByCityName fills local values from a
 * chain of exact string comparisons, and only afterwards decides whether to commit them.
 * Committing copies every value into the static CommonSettings, writes each one under a matching
 * key into IsolatedStorageSettings.ApplicationSettings, saves, and then sets the shared
 * CommonParameter instance's city name and service URL. That commit runs only for the Xiamen
 * input, so every other input leaves the settings untouched and returns false.
 */
using System;
using System.IO.IsolatedStorage;
using MyBus.Common;

namespace MyBus.Models
{
    public class CityInitParam
    {
        /// <summary>
        /// Returns true only when the settings were committed; a false result means this call
        /// changed no shared setting and no stored key.
        /// </summary>
        public static bool InitByCityName(String inputCityName)
        {
            // Set by each branch that fills in values; branches with empty bodies leave it false.
            bool bIsTrue = false;
            String cityName = "", cityNamePY = "", cityCode = "";
            // Nullable, and left null when the input matches no filled branch; the committed
            // values are stored as nullable doubles.
            double? lat = null, lng = null;
            // Every value starts empty so the commit block below reads only definitely assigned
            // values, as C# requires for locals.
            String serverDir = "",
                    busNumberSample = "",
                    myBusServerHostName ="",
                    adviceServer ="",
                    myTaxiServerHostName="",
                    myBusWapServerHostName = "",
                    wxsc = "",datastatUrl = "",
                    hotWapApplicationUrl = "",
                    hotApplicationUrl = "";

            // Comparisons are exact string equality with no trimming or partial match, so the
            // input must equal the literal character for character.
            if (inputCityName == "福州市")
            {
                cityName = "福州市";
                cityNamePY = "fuzhou";
                cityCode = "0591";
                lat = 26.086889;
                lng = 119.30809;
                serverDir = "MyBusServer";
                busNumberSample = "车牌号（如：闽AY****）";
                myBusServerHostName = "wap.citybus-one.example";
                adviceServer = "wap.citybus-one.example";
                myTaxiServerHostName = "wap.citybus-one.example";
                myBusWapServerHostName = "http://wap.citybus-one.example";
                wxsc = "http://wap.portal-one.example";
                datastatUrl = "http://wap.portal-one.example";
                hotWapApplicationUrl = "http://wap.citybus-one.example/out/links.jsp";
                hotApplicationUrl = "http://wap.citybus-one.example/out/hotapps.jsp";

                bIsTrue = true;
            }
            else if (inputCityName == "厦门市")
            {
                cityName = "厦门市";
                cityNamePY = "xiamen";
                cityCode = "0592";
                lat = 24.491835;
                lng = 118.135643;
                // The Xiamen branch uses its own server directory, which becomes a path segment of
                // the service URL at commit time.
                serverDir = "XMMyGoWeb";
                busNumberSample = "车牌号（如：闽DY****）";
                myBusServerHostName = "bus.citybus-two.example";
                adviceServer = "bus.citybus-two.example";
                // The taxi host is the same as in the first branch; only the bus-related hosts
                // change per city.
                myTaxiServerHostName = "wap.citybus-one.example";
                myBusWapServerHostName = "http://bus.citybus-two.example";
                wxsc = "http://wap.portal-two.example";
                datastatUrl = "http://wap.portal-two.example/zt/datastat/";
                hotWapApplicationUrl = "http://bus.citybus-two.example/out/links.jsp";
                hotApplicationUrl = "http://bus.citybus-two.example/out/hotapps.jsp"; 
                
                bIsTrue = true;
            }
            else if (inputCityName == "龙岩市")
            {
            }
            else if (inputCityName == "南昌市")
            {
                cityName = "南昌市";
                cityNamePY = "nanchang";
                cityCode = "0791";
                lat = 28.683002;
                lng = 115.855336;
                serverDir = "MyBusServer";
                busNumberSample = "车牌号（如：赣A*****）";
                myBusServerHostName = "bus.citybus-three.example";
                adviceServer = "bus.citybus-three.example";
                myTaxiServerHostName = "wap.citybus-one.example";
                myBusWapServerHostName = "http://bus.citybus-three.example";
                wxsc = "http://city.portal-three.example";
                datastatUrl = "http://city.portal-three.example";
                hotWapApplicationUrl = "http://bus.citybus-three.example/out/links.jsp";
                hotApplicationUrl = "http://bus.citybus-three.example/out/hotapps.jsp";
                
                bIsTrue = true;
            }
            else if (inputCityName == "九江市")
            {
            }
            else if (inputCityName == "赣州市")
            {
            }
            else if (inputCityName == "南宁市")
            {
                cityName = "南宁市";
                cityNamePY = "nanning";
                cityCode = "0771";
                lat = 22.816976;
                lng = 108.347586;
                serverDir = "MyBusServer";
                busNumberSample = "车牌号（如：桂AY****）";
                // Here the host is a bare IP address, which fits the host slot of the service URL
                // just as a host name does.
                myBusServerHostName = "203.0.113.10";
                adviceServer = "203.0.113.10";
                myTaxiServerHostName = "wap.citybus-one.example";
                // Unlike the first three filled branches, the WAP address here adds a /MyBus path
                // after the host.
                myBusWapServerHostName = "http://203.0.113.10/MyBus";
                wxsc = "http://wap.portal-four.example/wxcs/wap/index.jsp";
                datastatUrl = "http://wap.portal-four.example/wxcs/wap/index.jsp";
                hotWapApplicationUrl = "http://203.0.113.10/out/links.jsp";
                hotApplicationUrl = "http://203.0.113.10/out/hotapps.jsp"; 
                
                bIsTrue = true;
            }
            else if (inputCityName == "柳州市")
            {
                cityName = "柳州市";
                cityNamePY = "liuzhou";
                cityCode = "0772";
                lat = 24.316195;
                lng = 109.411168;
                serverDir = "MyBusServer";
                busNumberSample = "车牌号（如：桂BY****）";
                myBusServerHostName = "203.0.113.20";
                adviceServer = "203.0.113.20";
                myTaxiServerHostName = "wap.citybus-one.example";
                myBusWapServerHostName = "http://203.0.113.20/MyBus";
                wxsc = "http://wap.portal-four.example/wxcs/wap/index.jsp";
                datastatUrl = "http://wap.portal-four.example/wxcs/wap/index.jsp";
                hotWapApplicationUrl = "http://203.0.113.20/out/links.jsp";
                hotApplicationUrl = "http://203.0.113.20/out/hotapps.jsp"; 

                bIsTrue = true;
            }
            else if (inputCityName == "桂林市")
            {
            }
            else if (inputCityName == "潮州市")
            {
            }

            // Commits only when a branch filled the values and the input is the Xiamen name; every
            // other outcome, including filled branches for other cities, falls through to the
            // false result.
            if (bIsTrue && inputCityName == "厦门市")
            {
                // The static CommonSettings values are set first because the storage writes and
                // the service URL below read them back instead of the locals.
                CommonSettings.CityName = cityName;
                CommonSettings.CityNamePY = cityNamePY;
                CommonSettings.CityCode = cityCode;
                CommonSettings.Lat = lat;
                CommonSettings.Lng = lng;
                CommonSettings.ServerDir = serverDir;
                CommonSettings.BusNumberSample = busNumberSample;
                CommonSettings.MyBusServerHostName = myBusServerHostName;
                CommonSettings.AdvicesServer = adviceServer;
                CommonSettings.MyTaxiServerHostName = myTaxiServerHostName;
                CommonSettings.MyBusWapServerHostName = myBusWapServerHostName;
                CommonSettings.WXCS = wxsc;
                CommonSettings.DATASTATURL = datastatUrl;
                CommonSettings.HotWapsUrl = hotWapApplicationUrl;
                CommonSettings.HotApplicationsUrl = hotApplicationUrl;

                // Each value is also written under a key equal to its CommonSettings member name,
                // so the chosen set is kept in the application's isolated storage.
                IsolatedStorageSettings.ApplicationSettings["CityName"] = CommonSettings.CityName;
                IsolatedStorageSettings.ApplicationSettings["CityNamePY"] = CommonSettings.CityNamePY;
                IsolatedStorageSettings.ApplicationSettings["CityCode"] = CommonSettings.CityCode;
                IsolatedStorageSettings.ApplicationSettings["Lat"] = CommonSettings.Lat;
                IsolatedStorageSettings.ApplicationSettings["Lng"] = CommonSettings.Lng;
                IsolatedStorageSettings.ApplicationSettings["ServerDir"] = CommonSettings.ServerDir;
                IsolatedStorageSettings.ApplicationSettings["BusNumberSample"] = CommonSettings.BusNumberSample;
                IsolatedStorageSettings.ApplicationSettings["MyBusServerHostName"] = CommonSettings.MyBusServerHostName;
                IsolatedStorageSettings.ApplicationSettings["AdvicesServer"] = CommonSettings.AdvicesServer;
                IsolatedStorageSettings.ApplicationSettings["MyTaxiServerHostName"] = CommonSettings.MyTaxiServerHostName;
                IsolatedStorageSettings.ApplicationSettings["MyBusWapServerHostName"] = CommonSettings.MyBusWapServerHostName;
                IsolatedStorageSettings.ApplicationSettings["WXCS"] = CommonSettings.WXCS;
                IsolatedStorageSettings.ApplicationSettings["DATASTATURL"] = CommonSettings.DATASTATURL;
                IsolatedStorageSettings.ApplicationSettings["HotWapsUrl"] = CommonSettings.HotWapsUrl;
                IsolatedStorageSettings.ApplicationSettings["HotApplicationsUrl"] = CommonSettings.HotApplicationsUrl;
                // Save writes the dictionary out to isolated storage now, rather than leaving the
                // changes only in memory.
                IsolatedStorageSettings.ApplicationSettings.Save();

                // Reads the name back from the setting just saved, so it equals cityName.
                CommonParameter.GetInstance().SingleCityName = IsolatedStorageSettings.ApplicationSettings["CityName"].ToString();
                CommonParameter.GetInstance().SingleServiceUrl = "http://" + CommonSettings.MyBusServerHostName + ":" + CommonSettings.ServerPort + "/" + CommonSettings.ServerDir + "/servlet/MyGoServer.HttpPool.HttpHandlerServlet";
            }
            else
            {
                // Also reached for inputs whose branch did set values, which makes the return
                // value false for them.
                bIsTrue = false;
            }
            return bIsTrue;
        }
    }
}
