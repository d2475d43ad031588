/*
 * Sends bus queries to the shared service URL and reports each outcome through a pair of events
 * per query kind. Every request method builds an HttpProcessor from CommonParameter's
 * SingleServiceUrl, a command code from CommonDefs and a parameter object, calls run(), and
 * attaches a handler to its RequestCompleted event. The handler parses a non-null reply into a
 * model type, stores it on the CommonParameter singleton, and raises the matching completed event.
 * A null reply raises the failed event when isfailed is set, and completed(false) otherwise.
 * Subscribers read the parsed result from CommonParameter, so that singleton is the state this
 * class shares with its callers.
 */
using MyBus.Models;

namespace MyBus.Common
{
    /// <summary>
    /// Each call uses a new HttpProcessor, so two overlapping calls of one method fire the same
    /// events, and whichever reply is handled last overwrites the stored result.
    /// </summary>
    public class BusSearchClass
    {
        /// <summary>
        /// Raised with false when the request ended with no body and was not flagged as failed. The
        /// handler invokes these events directly with no null check, so each one needs a subscriber
        /// before the reply is handled.
        /// </summary>
        public event SearchRequestCompletedDelegate ZZSearchRequestCompleted; //直达查询请求完成
        public event SearchFailedDelegate ZZSearchFailed;
        //直达查询
        public void ZZSearchRequest(BusSearchParam param)
        {       
            HttpProcessor processor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_BusElecPlateSearch, param);
            processor.run();
            processor.RequestCompleted += delegate(byte[] bytes, bool isfailed)
            {
                // A body counts as a reply whatever isfailed says, because it is tested first;
                // isfailed only matters when no body came back.
                if (bytes != null)
                {
                    ElecInfoVector Single_ElecInfoVector = ElecInfoVector.deserialize(bytes);
                    // The new vector is stored before the event fires, so subscribers already see
                    // it when they read SingleElecInfoVector.
                    CommonParameter.GetInstance().SingleElecInfoVector = Single_ElecInfoVector;                 
                    ZZSearchRequestCompleted(true);
                }
                else if (isfailed)
                {
                    ZZSearchFailed();
                }else
                {
                    ZZSearchRequestCompleted(false);
                }
            };
        }

        public event SearchRequestCompletedDelegate ZZTransferSearchRequestCompleted; //换乘查询请求完成
        public event SearchFailedDelegate ZZTransferSearchFailed;
        public void ZZTransferSearchRequest(BusSearchParam param)
        {
            // The request content is CommonParameter's SingleBusSearchParam, not the param
            // argument, so callers must fill that shared value before calling.
            HttpProcessor processor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_BusTransferWebService, CommonParameter.GetInstance().SingleBusSearchParam);
            processor.run();
            processor.RequestCompleted += delegate(byte[] bytes, bool isfailed)
            {
                if (bytes != null)
                {
                    TransferVector Single_TransferVector = TransferVector.deserialize(bytes);
                    CommonParameter.GetInstance().SingleTransferVector = Single_TransferVector;
                    // Reports true for any body. TransferVector.deserialize returns an object even
                    // for unreadable data, so the stored vector may hold no transfers.
                    ZZTransferSearchRequestCompleted(true);
                }
                else if (isfailed)
                {
                    ZZTransferSearchFailed();
                }
                else
                {
                    ZZTransferSearchRequestCompleted(false);
                }
            };
        }

        public event SearchRequestCompletedDelegate XLSearchRequestCompleted; //线路查询请求完成
        public event SearchFailedDelegate XLSearchFailed;
        //线路查询
        public void XLSearchRequest(BusLineQueryParam param)
        {
            HttpProcessor processor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_BusRouteQuery_Route, param);
            processor.run();
            processor.RequestCompleted += delegate(byte[] bytes, bool isfailed)
            {
                if (bytes != null)
                {
                    BusLineQueryResultVer2 Single_BusLineQueryResultVer2 = BusLineQueryResultVer2.deserialize(bytes);
                    CommonParameter.GetInstance().SingleBusLineQueryResultVer2 = Single_BusLineQueryResultVer2;
                    // The result is stored even when it has no lines. For example, a reply with
                    // zero lines leaves that empty result in SingleBusLineQueryResultVer2 and
                    // raises XLSearchRequestCompleted(false).
                    if (Single_BusLineQueryResultVer2.getLines().Count > 0)
                        XLSearchRequestCompleted(true);
                    else
                        XLSearchRequestCompleted(false);
                }
                else if (isfailed)
                {
                    XLSearchFailed();
                }
                else
                {
                    XLSearchRequestCompleted(false);
                }
            };
        }

        public event SearchRequestCompletedDelegate ZDSearchRequestCompleted; //站点查询请求完成
        public event SearchFailedDelegate ZDSearchFailed;
        //站点查询
        public void ZDSearchRequest(BusLineQueryParam param)
        {
            // Uses command 30 instead of 25 but the same result type and CommonParameter slot as
            // XLSearchRequest, so each of the two searches overwrites the other's last result.
            HttpProcessor processor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_BusRouteQuery_BlurRoute, param);
            processor.run();
            processor.RequestCompleted += delegate(byte[] bytes, bool isfailed)
            {
                if (bytes != null)
                {
                    BusLineQueryResultVer2 Single_BusLineQueryResultVer = BusLineQueryResultVer2.deserialize(bytes);
                    CommonParameter.GetInstance().SingleBusLineQueryResultVer2 = Single_BusLineQueryResultVer;
                    // No line count is checked here, unlike XLSearchRequest: any body reports
                    // true.
                    ZDSearchRequestCompleted(true);
                }
                else if (isfailed)
                {
                    ZDSearchFailed();
                }
                else
                {
                    ZDSearchRequestCompleted(false);
                }
                    
            };
        }

        public event SearchRequestCompletedDelegate CPSearchRequestCompleted; //车牌查询请求完成
        public event SearchFailedDelegate CPSearchFailed;
        //车牌查询
        public void CPSearchRequest(BusSearchParam param)
        {
            HttpProcessor processor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_BusRTimePlateSearch, param);
            processor.run();
            processor.RequestCompleted += delegate(byte[] bytes, bool isfailed)
            {
                if (bytes != null)
                {
                    RTimeInfo Single_RTimeInfo = RTimeInfo.deserialize(bytes);
                    CommonParameter.GetInstance().SingleRTimeInfo = Single_RTimeInfo;
                    // Success needs both getUpperOrDown() and getRouteNumber() to be non-empty.
                    // The RTimeInfo is stored on CommonParameter in either case.
                    if (Single_RTimeInfo.getUpperOrDown() != "" && Single_RTimeInfo.getRouteNumber() != "")
                        CPSearchRequestCompleted(true);
                    else
                        CPSearchRequestCompleted(false);
                }
                else if (isfailed)
                {
                    CPSearchFailed();
                }
                else
                {
                    CPSearchRequestCompleted(false);
                }
            };
        }

       public event SearchRequestCompletedDelegate ZPSearchRequestCompleted; //站牌查询请求完成
        public event SearchFailedDelegate ZPSearchFailed;
        //站牌查询
        public void ZPSearchRequest(BusLineQueryParam param)
        {
             HttpProcessor processor = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_BusRouteQuery_Station, param);
            processor.run();
            processor.RequestCompleted += delegate(byte[] bytes, bool isfailed)
            {
                if (bytes != null)
                {
                    BusLineStationsVer2 Single_BusLineStationsVer2 = BusLineStationsVer2.deserialize(bytes);
                    // The result is stored only when it has stations. An empty reply leaves the
                    // previous SingleBusLineStationsVer2 in place while reporting false.
                    if (Single_BusLineStationsVer2.getStations().Count > 0)
                    {
                        CommonParameter.GetInstance().SingleBusLineStationsVer2 = Single_BusLineStationsVer2;
                        ZPSearchRequestCompleted(true);
                    }
                    else
                    {
                        ZPSearchRequestCompleted(false);
                    }
                }
                else if (isfailed)
                {
                    ZPSearchFailed();
                }
                else
                {
                    ZPSearchRequestCompleted(false);
                }
            };
        }
    }


}
