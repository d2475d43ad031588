// Stand-in for the Xiamen bus server's commands (MyGoServer.HttpPool.HttpHandlerServlet): one reply per cmd.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MyBus.Common;
using MyBus.Models;

namespace BusServer
{
    /// <summary>
    /// Answers the app's commands from the data. Requests are read and replies written with the
    /// app's own Models classes; null means an empty reply body ("nothing").
    /// </summary>
    public class Commands
    {
        private readonly BusData data;
        private readonly Func<DateTimeOffset> clock;
        private static readonly string[] Directions = { "0", "1" };

        public Commands(BusData data, Func<DateTimeOffset> clock)
        {
            this.data = data;
            this.clock = clock;
        }

        public byte[] Answer(int cmd, byte[] payload)
        {
            switch (cmd)
            {
                case HttpRequestType.RequestTypeSyncStation: return SyncStations(VersionParam.deserialize(payload));
                case CommonDefs.HttpCmdType_New_Get_All: return AllNews();
                case CommonDefs.HttpCmdType_Help_Content: return Help(CommonParam.deserialize(payload));
                case CommonDefs.HttpCmdType_Advice_POST: return Feedback(Advice.deserialize(payload));
                case CommonDefs.HttpCmdType_Visit_Count: return null; // a visit counted: nothing to say back
                case CommonDefs.HttpCmdType_BusElecPlateSearch: return DirectLines(BusSearchParam.deserialize(payload));
                case CommonDefs.HttpCmdType_BusTransferWebService: return Transfers(BusSearchParam.deserialize(payload));
                case CommonDefs.HttpCmdType_BusRouteQuery_Route: return LinesByNumber(BusLineQueryParam.deserialize(payload));
                case CommonDefs.HttpCmdType_BusRouteQuery_BlurRoute: return LinesAtStation(BusLineQueryParam.deserialize(payload));
                case CommonDefs.HttpCmdType_BusRouteQuery_Station: return LineStops(BusLineQueryParam.deserialize(payload));
                case CommonDefs.HttpCmdType_BusRouteQuery_Panel: return ComingBuses(BusLineQueryParam.deserialize(payload));
                case CommonDefs.HttpCmdType_BusRTimePlateSearch: return BusByPlate(BusSearchParam.deserialize(payload));
                case CommonDefs.HttpCmdType_BusRouteQuery_Map: return BusesWithGps(BusLineQueryParam.deserialize(payload));
                case CommonDefs.HTTPCMDTYPE_BUS_STATION_SEARCH: return StationsInside(BusStationParam.deserialize(payload));
                default: return null;
            }
        }

        // BusLineQueryParam has getters for the route and the stop order only; its other fields
        // are read by name.
        private static string Field(BusLineQueryParam p, string name)
        {
            return (string)typeof(BusLineQueryParam).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p) ?? "";
        }

        private static string Direction(string d)
        {
            return d == "1" ? "1" : "0";
        }

        // 88: the station version and every station name.
        private byte[] SyncStations(VersionParam request)
        {
            UserVersionInfo info = new UserVersionInfo();
            User user = data.FindUser(request.getUserphone(), request.getPassword());
            info.set_UserValidationFlag(user != null ? 1 : 0);
            info.set_UserName(user != null ? user.Name : "");
            info.set_VersionValidationFlag(1);
            info.set_ServerVersion(request.getAndroidVersion());
            info.setStationVersion(data.StationVersion());
            OnlineStationVector stations = new OnlineStationVector();
            stations.setStations(data.Stations.Select(s => (object)s.Name).ToList());
            info.setStations(stations);
            return info.serialize();
        }

        private static NewsItem ToNewsItem(Item item)
        {
            NewsItem n = new NewsItem();
            n.setId(item.Id);
            n.setType(item.Type ?? "");
            n.setTitle(item.Title ?? "");
            n.setContent(item.Content ?? "");
            n.setImgdata(item.Imgdata ?? "");
            n.setClickurl(item.Clickurl ?? "");
            n.setImgtype(item.Imgtype ?? "0");
            return n;
        }

        // 1010: all news items.
        private byte[] AllNews()
        {
            NewsVector v = new NewsVector();
            v.setNewsVector(data.News.Select(ToNewsItem).ToList());
            return v.serialize();
        }

        // 1020: the help item with that id; nothing when there is none.
        private byte[] Help(CommonParam request)
        {
            Item help = data.Help.FirstOrDefault(h => h.Id == request.getId());
            return help == null ? null : ToNewsItem(help).serialize();
        }

        // 77: log the feedback and echo it.
        private static byte[] Feedback(Advice advice)
        {
            Console.WriteLine("feedback [{0}] {1}: {2}", advice.getFrom_type(), advice.getAdvice_type(), advice.getContent());
            return advice.serialize();
        }

        // 18: every line and direction that goes from Begin to End without a change.
        private byte[] DirectLines(BusSearchParam request)
        {
            string begin = (request.BeginStation ?? "").Trim();
            string end = (request.EndStation ?? "").Trim();
            DateTimeOffset now = clock();
            List<ElecInfo> found = new List<ElecInfo>();
            // An unknown station has order 0 on every line, and Begin = End fails from < to.
            foreach (Line line in data.Lines)
                foreach (string d in Directions)
                {
                    int from = line.OrderOf(d, begin), to = line.OrderOf(d, end);
                    if (from == 0 || to == 0 || from >= to)
                        continue;
                    List<string> stops = line.StopsOf(d);
                    ElecInfo e = new ElecInfo();
                    e.setCityName(data.City);
                    e.setRouteNumber(line.Number);
                    e.setFrom(stops.First());
                    e.setTo(stops.Last());
                    e.setUpperOrDown(d);
                    var coming = data.Coming(line, d, from, now);
                    if (coming.Count > 0)
                    {
                        e.setBusNumber(coming[0].pos.Bus.Plate);
                        e.setCount(BusData.StopsAway(coming[0].pos, from));
                    }
                    else
                    {
                        e.setCount(-1);
                    }
                    found.Add(e);
                }
            if (found.Count == 0)
                return null;
            ElecInfoVector v = new ElecInfoVector();
            v.setElecInfoVector(found);
            return v.serialize();
        }

        // 40: one-change plans, fewest stops first.
        private byte[] Transfers(BusSearchParam request)
        {
            string begin = (request.BeginStation ?? "").Trim();
            string end = (request.EndStation ?? "").Trim();
            var plans = new List<(int stops, Transfer t)>();
            // An unknown station has order 0 on every line, so it gives no plan.
            if (begin != end)
            {
                for (int i = 0; i < data.Lines.Count; i++)
                    foreach (string d1 in Directions)
                    {
                        Line first = data.Lines[i];
                        int boardAt = first.OrderOf(d1, begin);
                        // A line that already goes on to End needs no change.
                        if (boardAt == 0 || first.OrderOf(d1, end) > boardAt)
                            continue;
                        List<string> firstStops = first.StopsOf(d1);
                        for (int j = 0; j < data.Lines.Count; j++)
                            foreach (string d2 in Directions)
                            {
                                Line second = data.Lines[j];
                                int leaveAt = second.OrderOf(d2, end);
                                // Nor does a second line that already passes Begin before End.
                                int passBegin = second.OrderOf(d2, begin);
                                if (i == j || leaveAt == 0 || (passBegin > 0 && passBegin < leaveAt))
                                    continue;
                                List<string> secondStops = second.StopsOf(d2);
                                // A change station comes after Begin on the first leg and before End
                                // on the second.
                                for (int k = boardAt; k < firstStops.Count; k++)
                                {
                                    string change = firstStops[k];
                                    int changeOn2 = second.OrderOf(d2, change);
                                    if (changeOn2 == 0 || changeOn2 >= leaveAt)
                                        continue;
                                    Transfer t = new Transfer();
                                    t.setTransferType(1);
                                    t.setStartStationName(begin);
                                    t.setEndStationName(end);
                                    t.setChangeStatioName(change);
                                    t.setStartRouteNumber(string.Format("{0}({1}-{2})", first.Number, firstStops.First(), firstStops.Last()));
                                    t.setEndRouteNumber(string.Format("{0}({1}-{2})", second.Number, secondStops.First(), secondStops.Last()));
                                    t.setStartStationOrder(boardAt);
                                    t.setEndStationOrder(leaveAt);
                                    t.setStartUpperOrDown(d1);
                                    t.setEndUpperOrDown(d2);
                                    t.setChangeStationOrderInStartRouteNumber(k + 1);
                                    t.setChangeStationOrderInEndRouteNumber(changeOn2);
                                    t.setStartRouteId(i + 1);
                                    t.setEndRouteId(j + 1);
                                    plans.Add((k + 1 - boardAt + leaveAt - changeOn2, t));
                                }
                            }
                    }
            }
            if (plans.Count == 0)
                return null;
            TransferVector v = new TransferVector();
            v.setTransferVector(plans.OrderBy(p => p.stops).Take(5).Select(p => (object)p.t).ToList());
            return v.serialize();
        }

        private BusLineVer2 ToBusLine(Line line, string direction)
        {
            List<string> stops = line.StopsOf(direction);
            int d = direction == "1" ? 1 : 0;
            BusLineVer2 b = new BusLineVer2();
            b.setCityName(data.City);
            b.setBusName(line.Number);
            b.setBeginTime(line.First[d]);
            b.setEndTime(line.Last[d]);
            b.setUpperOrDown(direction);
            b.setFrom(stops.First());
            b.setTo(stops.Last());
            return b;
        }

        private static byte[] LineResult(List<BusLineVer2> lines)
        {
            if (lines.Count == 0)
                return null;
            BusLineQueryResultVer2 r = new BusLineQueryResultVer2();
            r.setLines(lines);
            return r.serialize();
        }

        // 25: the line with that number, both directions.
        private byte[] LinesByNumber(BusLineQueryParam request)
        {
            Line line = data.FindLine(request.getRouteNumber());
            List<BusLineVer2> lines = new List<BusLineVer2>();
            if (line != null)
            {
                lines.Add(ToBusLine(line, "0"));
                lines.Add(ToBusLine(line, "1"));
            }
            return LineResult(lines);
        }

        // 30: every line and direction that stops at the station.
        private byte[] LinesAtStation(BusLineQueryParam request)
        {
            string station = Field(request, "stationName").Trim();
            List<BusLineVer2> lines = new List<BusLineVer2>();
            foreach (Line line in data.Lines)
                foreach (string d in Directions)
                    if (line.OrderOf(d, station) > 0)
                        lines.Add(ToBusLine(line, d));
            return LineResult(lines);
        }

        // 26: the stops of a line in one direction.
        private byte[] LineStops(BusLineQueryParam request)
        {
            Line line = data.FindLine(request.getRouteNumber());
            if (line == null)
                return null;
            string d = Direction(Field(request, "upperOrDown"));
            List<string> stops = line.StopsOf(d);
            List<BusLineStationVer2> list = new List<BusLineStationVer2>();
            for (int i = 0; i < stops.Count; i++)
            {
                Station s = data.FindStation(stops[i]);
                BusLineStationVer2 st = new BusLineStationVer2();
                st.setId((short)(data.Stations.IndexOf(s) + 1));
                st.setOrder((short)(i + 1));
                st.setUpperOrDown(short.Parse(d));
                st.setStationName(s.Name);
                st.setX(s.Lng);
                st.setY(s.Lat);
                list.Add(st);
            }
            BusLineStationsVer2 v = new BusLineStationsVer2();
            v.setStations(list);
            return v.serialize();
        }

        /// <summary>The stop a request means: its order when valid, else its name.</summary>
        private static int StopOrder(Line line, string direction, string order, string name)
        {
            int count = line.Stops.Count;
            if (int.TryParse(order, out int o) && o >= 1 && o <= count)
                return o;
            return line.OrderOf(direction, name.Trim());
        }

        /// <summary>The wait for a bus `steps` half-stop steps away.</summary>
        private string WaitText(int steps)
        {
            if (steps == 0)
                return "车辆已到站";
            int minutes = (int)Math.Ceiling(steps * data.SecondsPerStop / 2 / 60);
            return string.Format("约{0}分钟后到站", minutes);
        }

        private RTimeInfo ToRTimeInfo(BusPosition pos)
        {
            RTimeInfo r = new RTimeInfo();
            r.setRouteNumber(pos.Line.Number);
            r.setBusNumber(pos.Bus.Plate);
            r.setAllStations(string.Join(" - ", pos.Stops));
            r.setUpperOrDown(pos.Bus.Direction);
            r.setStationName(pos.Stops[pos.Index - 1]);
            r.setStatusType(pos.Status);
            r.setIndex(pos.Index);
            return r;
        }

        // 133: the buses still to reach a stop, nearest first.
        private byte[] ComingBuses(BusLineQueryParam request)
        {
            Line line = data.FindLine(request.getRouteNumber());
            if (line == null)
                return null;
            string d = Direction(Field(request, "upperOrDown"));
            int order = StopOrder(line, d, request.getStationOrder(), Field(request, "stationName"));
            if (order == 0)
                return null;
            var coming = data.Coming(line, d, order, clock());
            if (coming.Count == 0)
                return null;
            string stop = line.StopsOf(d)[order - 1];
            List<RTimeInfo> list = new List<RTimeInfo>();
            foreach (var c in coming)
            {
                RTimeInfo r = ToRTimeInfo(c.pos);
                r.setWaitStation(stop);
                r.setWaitIndex(order);
                r.setParam1(WaitText(c.steps));
                list.Add(r);
            }
            RTimeVector v = new RTimeVector();
            v.setRTimeVectorVector(list);
            return v.serialize();
        }

        // 19: one bus by its plate.
        private byte[] BusByPlate(BusSearchParam request)
        {
            Bus bus = data.FindBus(request.BusNumber);
            if (bus == null)
                return null;
            BusPosition pos = data.PositionOf(bus, clock());
            RTimeInfo r = ToRTimeInfo(pos);
            int steps = 2 * (pos.Stops.Count - 1) - pos.Phase;
            r.setParam1(WaitText(steps).Replace("到站", "到终点站"));
            return r.serialize();
        }

        // 28: the buses of a line in one direction with their GPS; those coming to the chosen stop
        // first, nearest first.
        private byte[] BusesWithGps(BusLineQueryParam request)
        {
            Line line = data.FindLine(request.getRouteNumber());
            if (line == null)
                return null;
            string d = Direction(Field(request, "upperOrDown"));
            DateTimeOffset now = clock();
            int order = StopOrder(line, d, request.getStationOrder(), Field(request, "stationName"));
            // Order 0 (no such stop) has no bus coming to it.
            List<BusPosition> coming = data.Coming(line, d, order, now).Select(c => c.pos).ToList();
            List<BusPosition> all = coming.Concat(data.BusesOn(line, d, now).Where(p => !coming.Any(c => c.Bus == p.Bus))
                                                                         .OrderByDescending(p => p.Phase)).ToList();
            if (all.Count == 0)
                return null;
            string upper = string.Join("-", line.StopsOf("1"));
            string down = string.Join("-", line.StopsOf("0"));
            List<BusInfoAndPos> list = new List<BusInfoAndPos>();
            foreach (BusPosition p in all)
            {
                var gps = data.GpsOf(p);
                list.Add(new BusInfoAndPos(gps.lng, gps.lat, p.Bus.Plate, "", line.Number, p.Bus.Plate,
                                           p.Bus.Crowded ?? "", data.City, d, upper, down));
            }
            return new BusInfoAndPosVector(list).serialize();
        }

        // 13: the stations inside a rectangle, whichever corners it is given by.
        private byte[] StationsInside(BusStationParam request)
        {
            double west = Math.Min(request.minX, request.maxX), east = Math.Max(request.minX, request.maxX);
            double south = Math.Min(request.minY, request.maxY), north = Math.Max(request.minY, request.maxY);
            List<BusStationInfo> list = new List<BusStationInfo>();
            for (int i = 0; i < data.Stations.Count; i++)
            {
                Station s = data.Stations[i];
                if (s.Lng >= west && s.Lng <= east && s.Lat >= south && s.Lat <= north)
                    list.Add(new BusStationInfo(i + 1, s.Name, s.Lng, s.Lat, 0));
            }
            BusStationsVector v = new BusStationsVector();
            v.setBusStationsInfoVector(list);
            return v.serialize();
        }
    }
}
