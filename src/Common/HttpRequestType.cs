using System;

namespace MyBus.Common
{
    /// <summary>
    /// Command codes of requests named by purpose.
    /// </summary>
    public class HttpRequestType
    {
        public const int RequestTypeSyncStation = 88; //同步站点
    }
}
