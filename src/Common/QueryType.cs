using System;

namespace MyBus.Common
{
    /// <summary>
    /// Command codes of the bus lock page's requests, sent as a byte.
    /// </summary>
    public enum QueryType
    {
        ZP_SEARCH_2_LINESARRIVALTIME = 25, //线路首末班时间
        ZP_SEARCH_18_REALTIMEBUSINFO = 19, //车牌实时信息
        ZP_SEARCH_2_LINESBYROUTE = 26, //线路站点
    }
}
