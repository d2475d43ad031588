/*
 * Holds the state that pages pass to one another, kept on one instance returned by GetInstance. A
 * page fills a property and navigates, and the next page reads it back from the same instance. For
 * example, the station list page reads SingleBusLineVer2 and SingleBusLineStationsVer2 in its
 * constructor, and it writes RouteNumber, StationName and UpperOrDown before opening the live bus
 * page. Only SingleCityName and SingleServiceUrl go through IsolatedStorageSettings, so they
 * outlive the process; every other member lives in memory and is gone when the app restarts.
 * Nothing in this class clears old values, so a page sees whatever was last set.
 */
using System.IO.IsolatedStorage;
using System.Windows;
using MyBus.Models;
using System.Collections.Generic;
using MyBus.Resources;
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Tasks;
namespace MyBus.Common
{
    public class CommonParameter
    {
        /// <summary>
        /// Created on the first GetInstance call and never replaced after that; the constructor is
        /// private, so no other instance can be made outside this class.
        /// </summary>
        private static CommonParameter instance;
        /// <summary>
        /// Lock object used only by GetInstance while the instance is being created.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// Only holds the last value read; the getter overwrites it on every call, so its empty
        /// initial value is never returned.
        /// </summary>
        private string singleCityName = "";

        public string SingleCityName
        {
            // Reads the "CityName" setting on every call rather than caching it, so a value saved
            // elsewhere is seen at once. A missing key makes the indexer throw, and a stored null
            // makes ToString throw; both land in the catch and yield null, so callers get null
            // instead of an exception.
            get
            {
                try
                {
                    singleCityName = IsolatedStorageSettings.ApplicationSettings["CityName"].ToString();
                }
                catch
                {
                    singleCityName = null;
                }
                return singleCityName;
            }
            set
            {
                // Saves right after writing so the city survives the app being closed; storing
                // null here makes the getter report null later as well.
                IsolatedStorageSettings.ApplicationSettings["CityName"] = value;
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
        }



        private string singleServiceUrl = "";

        public string SingleServiceUrl
        {
            // Same read-through pattern as SingleCityName, on the "ServiceUrl" key: a missing or
            // null setting gives null.
            get
            {
                try
                {
                    singleServiceUrl = IsolatedStorageSettings.ApplicationSettings["ServiceUrl"].ToString();
                }
                catch
                {
                    singleServiceUrl = null;
                }
                return singleServiceUrl;
            }
            set
            {
                // Written and saved at once, like the city name.
                IsolatedStorageSettings.ApplicationSettings["ServiceUrl"] = value;
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
        }

        private Transfer singleTransfer;

        public Transfer SingleTransfer
        {
            get { return singleTransfer; }
            set { singleTransfer = value; }
        }

        private BusSearchParam singleBusSearchParam;

        public BusSearchParam SingleBusSearchParam
        {
            get { return singleBusSearchParam; }
            set { singleBusSearchParam = value; }
        }

        private ElecInfoVector singleElecInfoVector;

        public ElecInfoVector SingleElecInfoVector
        {
            get { return singleElecInfoVector; }
            set { singleElecInfoVector = value; }
        }

        private TransferVector singleTransferVector;

        public TransferVector SingleTransferVector
        {
            get { return singleTransferVector; }
            set { singleTransferVector = value; }
        }

        private BusLineQueryResultVer2 singleBusLineQueryResultVer2;

        public BusLineQueryResultVer2 SingleBusLineQueryResultVer2
        {
            get { return singleBusLineQueryResultVer2; }
            set { singleBusLineQueryResultVer2 = value; }
        }

        private string singleBusLinePageTitle;

        public string SingleBusLinePageTitle
        {
            get { return singleBusLinePageTitle; }
            set { singleBusLinePageTitle = value; }
        }



        /// <summary>
        /// The station and line strings start as empty strings rather than null, so a read before
        /// any page sets them gives "".
        /// </summary>
        private string singleStartStation = "";

        public string SingleStartStation
        {
            get { return singleStartStation; }
            set { singleStartStation = value; }
        }

        private string singleEndStation = "";

        public string SingleEndStation
        {
            get { return singleEndStation; }
            set { singleEndStation = value; }
        }

        private string singleBusLine = "";

        public string SingleBusLine
        {
            get { return singleBusLine; }
            set { singleBusLine = value; }
        }

        private string singleBusStation = "";

        public string SingleBusStation
        {
            get { return singleBusStation; }
            set { singleBusStation = value; }
        }

        private string singleBusNumber = "";

        public string SingleBusNumber
        {
            get { return singleBusNumber; }
            set { singleBusNumber = value; }
        }
        private BusLineVer2 singlebusLineVer2;

        public BusLineVer2 SingleBusLineVer2
        {
            get { return singlebusLineVer2; }
            set { singlebusLineVer2 = value; }
        }


        private BusLineStationsVer2 singleBusLineStationsVer2;

        public BusLineStationsVer2 SingleBusLineStationsVer2
        {
            get { return singleBusLineStationsVer2; }
            set { singleBusLineStationsVer2 = value; }
        }
        private List<string> singleSelectionStations;

        public List<string> SingleSelectionStations
        {
            get { return singleSelectionStations; }
            set { singleSelectionStations = value; }
        }

        private string singleSearchedStation;

        public string SingleSearchedStation
        {
            get { return singleSearchedStation; }
            set { singleSearchedStation = value; }
        }

        /// <summary>
        /// Plain public fields with no initial value; the station list page fills the first three
        /// from the selected line and station just before its live query runs.
        /// </summary>
        public string RouteNumber;
        public string StationName;
        public string UpperOrDown;

        public string BusNumber;

        private RTimeInfo singleRTimeInfo;

        public RTimeInfo SingleRTimeInfo
        {
            get { return singleRTimeInfo; }
            set { singleRTimeInfo = value; }
        }

        private string singleWebUir;

        public string SingleWebUir
        {
            get { return singleWebUir; }
            set { singleWebUir = value; }
        }

        /// <summary>
        /// Public field with no initial value, so it holds the enum's default until a page sets it.
        /// </summary>
        public PageType SinglePageType;

        private RTimeVector singleRTimeVector;

        public RTimeVector SingleRTimeVector
        {
            get { return singleRTimeVector; }
            set { singleRTimeVector = value; }
        }

        /// <summary>
        /// -1 means nothing is selected, the same convention a ListBox uses for SelectedIndex.
        /// </summary>
        private int singleSelectIndex = -1;

        public int SingleSelectIndex
        {
            get { return singleSelectIndex; }
            set { singleSelectIndex = value; }
        }

        private string singleNearBus = "";

        public string SingleNearBus
        {
            get { return singleNearBus; }
            set { singleNearBus = value; }
        }

        private string singleNextBus = "";

        public string SingleNextBus
        {
            get { return singleNextBus; }
            set { singleNextBus = value; }
        }

        private string singleIsWaitStation;

        public string SingleIsWaitStation
        {
            get { return singleIsWaitStation; }
            set { singleIsWaitStation = value; }
        }

        /// <summary>
        /// Starts as an empty list, unlike SingleSelectionStations, which starts as null.
        /// </summary>
        private List<string> dbStations = new List<string>();

        public List<string> DbStations
        {
            get { return dbStations; }
            set { dbStations = value; }
        }

        private News singleNews;

        public News SingleNews
        {
            get { return singleNews; }
            set { singleNews = value; }
        }

        private string singleFeedback = "";

        public string SingleFeedback
        {
            get { return singleFeedback; }
            set { singleFeedback = value; }
        }

        private bool singleIslogin;

        public bool SingleIslogin
        {
            get { return singleIslogin; }
            set { singleIslogin = value; }
        }

        private string singlePhoneNumber = "";

        public string SinglePhoneNumber
        {
            get { return singlePhoneNumber; }
            set { singlePhoneNumber = value; }
        }

        private string singleStationType = "";

        public string SingleStationType
        {
            get { return singleStationType; }
            set { singleStationType = value; }
        }

        private BusStationsVector singleBusStationsVector;

        public BusStationsVector SingleBusStationsVector
        {
            get { return singleBusStationsVector; }
            set { singleBusStationsVector = value; }
        }


        private BusLineQueryParam singleBusLineQueryParam;

        public BusLineQueryParam SingleBusLineQueryParam
        {
            get { return singleBusLineQueryParam; }
            set { singleBusLineQueryParam = value; }
        }

        private MapPolyline singleMapPolyline;

        public MapPolyline SingleMapPolyline
        {
            get { return singleMapPolyline; }
            set { singleMapPolyline = value; }
        }



        /// <summary>
        /// Private, so GetInstance is the only way to get the object.
        /// </summary>
        private CommonParameter()
        {
        }

        public static CommonParameter GetInstance()
        {
            // The outer test skips the lock once the instance exists; the inner test, repeated
            // under the lock, stops a second object from being built when two callers both saw
            // null before either finished creating it.
            if (instance == null)
            {
                lock (_lock)
                {
                    if (instance == null)
                    {
                        instance = new CommonParameter();
                    }
                }
            }
            return instance;
        }

    }
}
