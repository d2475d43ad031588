using System;

namespace MyBus.Common
{
    /// <summary>
    /// Command codes of the live map and live detail requests.
    /// </summary>
    public class QueryParamType
    {
        public const int LiveDetail = 28; //线路上车辆及位置
        public const int BusRealTimeInfo = 19; //车牌实时信息
    }
}
