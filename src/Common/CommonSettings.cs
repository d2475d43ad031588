/*
 * Holds process-wide configuration as public static fields. These cover city identity, server host
 * names, update package names, service URLs, ports and directories, alert modes and the phone's
 * last position. Nothing here loads or saves values. Fields without an initializer stay null or
 * zero until other code assigns them, and every reader sees the same shared values.
 */
using MyBus.UserControlers;

namespace MyBus.Common
{
    public class CommonSettings
    {
        //城市名
        public static string CityName;
        public static string CityNamePY;

        //城市代码
        public static string CityCode;

        //公交路线编号示例
        public static string BusNumberSample;

        //省公交服务器域名
        public static string MyBusServerHostName;

        //省出租车服务器域名
        public static string MyTaxiServerHostName;

        //手机上网打包服务器域名
        public static string MyBusWapServerHostName;

        //数据更新
        public static string UPDATE_SERVER = "http://m.busapp.example/dl/";
        public static string UPDATE_NAME = "MyBus.apk";
        public static string UPDATE_VERJSON = "Ver.json";

        //资讯服务器域名
        public static string AdvicesServer;

        //挖行程web
        public static string WXCS;
        public static string DATASTATURL;

        // 热门手机上网
        public static string HotWapsUrl;

        //热门应用下载
        public static string HotApplicationsUrl;

        //随便听听微博
        public static string weibo = "http://m.weibo.com/dpool/ttt/home.php?uid=YOUR_WEIBO_UID";
        
        //服务器端口
        public static string ServerPort = "8081";
        public static string ServerPort2 = "8082";

        //服务器Web目录
        public static string ServerDir;
        public static string InitServer_Dir = "XMSysaVelWeb";

        //公交服务器Servlet
        public static string HttpHandler_MyBusServletAddress;

        //初始化服务器
        public static string InitLocation_Server = "http://m.busapp.example:" + ServerPort + "/" + InitServer_Dir +
                                            "/servlet/SysaVelServer.HttpPool.HttpHandlerServlet";

        //预警服务器
        public static string ADVICE_SERVER;

        //出租车服务器Servlet
        public static string HttpHandler_MyTaxiServletAddress;

        public static int display_register_count = 0;
        public static int display_register_max_count = 0;

        public static int alert_mode = 0;
        //到站提醒：0表示订阅方式提示，1表示频率震动方式提示
        public static int stationsAlert = 1;
        //定时到站
        public static int distant_alert_mode = 3;
        //定时距离
        public static double distantAlert=1;
        //手机定位纬度坐标
        public static double? Lat =null;
        //手机定位经度坐标
        public static double? Lng =null;
    }
}
