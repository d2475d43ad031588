/// <summary>
/// Declares shared callback signatures and PageType, which numbers four search views 0 to 3.
/// GetRequestCompletedEvent passes a reply body plus a failure flag to its listener; BusMapControl
/// draws only from non-null bytes.
/// </summary>
public delegate void GetRequestCompletedEvent(byte[] bytes, bool isfailed);

public delegate void MouseLeaveDelegage(int id, string startStation, string EndStation, string BusLine, string BusStation, string BusNumber);

public delegate void MouseLeaveEvent(string startStation, string EndStation);

public enum PageType
{
    ZZSerachView = 0,
    XLSerachView = 1,
    ZDSerachView = 2,
    CPSerachView = 3,
}

public delegate void SearchFailedDelegate();

public delegate void SearchRequestCompletedDelegate(object obj);

public delegate void UrlCollectioDelegage(int index, int id, string urlstr, string date);

public delegate void XLCollectionMouseLeaveDelegate(int id, string waitStation, string busLine, string startStation, string EndStation);
