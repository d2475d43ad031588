/*
 * Collects the integer command codes that select a server operation when passed to HttpProcessor;
 * BusSearchClass uses codes 18, 19, 25, 26, 30 and 40.
 */
using System;

namespace MyBus.Common
{
    /// <summary>
    /// These values are const, so C# copies them into each call site at compile time, and changing
    /// one needs the callers rebuilt. The codes are not contiguous, and their order of declaration
    /// carries no meaning.
    /// </summary>
    public class CommonDefs
    {
        // Http Cmd Type ///////////////////////
        public const int HttpCmdType_ExitHttpSession = 1; // 退出当前的Http会话
        public const int HttpCmdType_FreeBusWebService = 6; // 免费的网络服务
        public const int HttpCmdType_ModifyLeftRight = 9; // 请求修改左右线路
        public const int HTTPCMDTYPE_BUS_STATION_SEARCH = 13; // 公交站点搜索

        public const int HttpCmdType_StartStationInfoSearch = 17; // 起始站公交线路搜索

        public const int HttpCmdType_BusElecPlateSearch = 18; // 起始站公交线路搜索

        public const int HttpCmdType_BusRTimePlateSearch = 19; // 起始站公交实时搜索

        public const int HttpCmdType_BusNumberQuery_Map = 20; // 地图上按公交路数搜索线路

        public const int HttpCmdType_StartStationInfoSearch_LFS = 22; // 起始站公交线路(扩大范围后)搜索

        public const int HttpCmdType_BusRouteQuery_Route = 25; // 线路查询(车次查询)
        public const int HttpCmdType_BusRouteQuery_Station = 26; // 线路查询(站点查询)
        /// <summary>
        /// Numbered far from the neighbouring route-query codes 25 to 31, even though it is
        /// declared among them.
        /// </summary>
        public const int HttpCmdType_BusRouteQuery_Panel = 133;//站点查询之公交路牌
        public const int HttpCmdType_BusRouteQuery_Map = 28; // 线路查询(地图)
        public const int HttpCmdType_BusRouteQuery_BlurRoute = 30; // 线路查询(模糊路线查询)
        public const int HttpCmdType_BusRouteQuery_ByStationName = 31; // 线路查询(根据起止站名查询公交车次)
        public const int HttpCmdType_BusTransferWebService = 40; // 检索换乘方案
        public const int HttpCmdType_QueryRouteStation = 44; // 模糊查询路线,根据站点名称匹配
        public const int HttpCmdType_CheckVersion = 88;//检查 3g地图的版本
        public const int HttpCmdType_Visit_Count = 32;


        public const int HttpCmdType_Fav_Get = 50; // 查询收藏信息
        public const int HttpCmdType_Fav_Add = 51; // 添加收藏
        public const int HttpCmdType_Fav_Remove = 52; // 删除收藏

        public const int HttpCmdType_Advice_POST = 77; // 用户反馈
        public const int HttpCmdType_Location = 90; // 用户定位信息

        public const int HttpCmdType_GetUser_Visit_Count = 100; // 用户来访计数

        public const int HttpCmdType_SearchProposalByTwoPoints = 140; //根据起点终点进行智能查询。

        /// <summary>
        /// Has the same value, 100, as HttpCmdType_GetUser_Visit_Count, so wherever only the number
        /// is passed, the two cannot be told apart.
        /// </summary>
        public const int HttpCmdType_MyTaxi_Search = 100; /* 叫车 */

        public const int HttpCmdType_New_Get_All = 1010; /* 新鲜事 - 获取所有 */
        public const int HttpCmdType_New_Get_Id = 1011;/* 新鲜事 - 获取指定id */
        public const int HttpCmdType_Help_Content = 1020;
       
        /// <summary>
        /// This one is an instance field, not a const. It is read through a CommonDefs object, and
        /// each object holds its own writable copy, starting at 19.
        /// </summary>
        public int DrawBusStationLevel_GoogleMap = 19;
    }
}
