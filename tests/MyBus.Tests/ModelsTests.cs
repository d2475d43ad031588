/*
 * Builds sample news, line, real-time bus, transfer-plan, bus-position, station and version
 * models; serializes them; walks the bytes to check the count-then-length-prefixed framing; and
 * reads each vector back to compare the last item field by field. A second fact shows that
 * deserializing a buffer one byte short yields an empty list rather than a partial one. The last
 * two facts check the CommonFunctions distance and link-extraction helpers on fixed inputs. The
 * private builders feed the facts, and each fact makes fresh objects, so nothing is shared between
 * them.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using MyBus.Common;
using MyBus.Models;
using Xunit;

namespace MyBus.Tests
{
    public class ModelsTests
    {
        private static NewsItem News(int id, string title, string content)
        {
            NewsItem n = new NewsItem();
            n.setId(id);
            n.setType("1");
            n.setTitle(title);
            n.setContent(content);
            n.setImgtype("1");
            n.setImgdata("http://img.example/" + id + ".jpg");
            n.setClickurl("http://news.example/" + id + ".html");
            return n;
        }

        /// <summary>
        /// The city, empty bus number and direction "1" are fixed; only the route, both ends and
        /// the count vary, which are the fields the round trip checks.
        /// </summary>
        private static ElecInfo Elec(string route, string from, string to, int count)
        {
            ElecInfo e = new ElecInfo();
            e.setCityName("厦门市");
            e.setRouteNumber(route);
            e.setBusNumber("");
            e.setFrom(from);
            e.setTo(to);
            e.setCount(count);
            e.setUpperOrDown("1");
            return e;
        }

        /// <summary>
        /// The route "1" and the text "约3分钟" are fixed; the plate, index and status type
        /// distinguish one bus from the other.
        /// </summary>
        private static RTimeInfo Bus(string plate, int index, string statusType)
        {
            RTimeInfo r = new RTimeInfo();
            r.setRouteNumber("1");
            r.setBusNumber(plate);
            r.setIndex(index);
            r.setStatusType(statusType);
            r.setParam1("约3分钟");
            return r;
        }

        /// <summary>
        /// Start station, end station, start route, both directions and start order are fixed, so
        /// two plans differ only in change station, end route and end order.
        /// </summary>
        private static Transfer Plan(string change, string endRoute, int endOrder)
        {
            Transfer t = new Transfer();
            t.setStartStationName("轮渡");
            t.setChangeStatioName(change);
            t.setEndStationName("高崎机场");
            t.setStartRouteNumber("1(轮渡-厦门火车站)");
            t.setEndRouteNumber(endRoute);
            t.setStartUpperOrDown("1");
            t.setEndUpperOrDown("0");
            t.setStartStationOrder(1);
            t.setEndStationOrder(endOrder);
            return t;
        }

        /// <summary>
        /// Each Two* builder yields exactly two items, so Framed must return 2 and index [1] reads
        /// the last item, the one a shortened read would lose first.
        /// </summary>
        private static NewsVector TwoNews()
        {
            NewsVector v = new NewsVector();
            v.setNewsVector(new List<NewsItem> { News(101, "BRT快速公交夜间延长运营", "详情见 http://a.example"), News(103, "掌上公交新增车牌搜索", "输入车牌号") });
            return v;
        }

        private static ElecInfoVector TwoLines()
        {
            ElecInfoVector v = new ElecInfoVector();
            v.setElecInfoVector(new List<ElecInfo> { Elec("1", "厦门火车站", "轮渡", 2), Elec("22", "高崎机场", "厦门火车站", 4) });
            return v;
        }

        private static RTimeVector TwoBuses()
        {
            RTimeVector v = new RTimeVector();
            v.setRTimeVectorVector(new List<RTimeInfo> { Bus("闽D-10001", 2, "0"), Bus("闽D-10002", 5, "2") });
            return v;
        }

        private static TransferVector TwoPlans()
        {
            TransferVector v = new TransferVector();
            // The transfer vector holds a List<object>, which is why its deserialized items are
            // cast back to Transfer further down.
            v.setTransferVector(new List<object> { Plan("厦门火车站", "22(厦门火车站-高崎机场)", 6), Plan("江头", "27(江头-何厝)", 3) });
            return v;
        }

        private static BusInfoAndPosVector TwoPositions()
        {
            // The first two constructor arguments are longitude then latitude (118… then 24…);
            // they come back as _GPSX and _GPSY.
            return new BusInfoAndPosVector(new List<BusInfoAndPos> {
                new BusInfoAndPos(118.1160, 24.4690, "s1", "", "1", "闽D-10001", "1", "厦门市", "0", "厦门火车站-金榜公园", "金榜公园-厦门火车站"),
                new BusInfoAndPos(118.0920, 24.4620, "s2", "", "1", "闽D-10002", "3", "厦门市", "1", "厦门火车站-金榜公园", "金榜公园-厦门火车站") });
        }

        // Walks the vector layout: int count, then per item int length + that many bytes, to the
        // very end of the buffer.
        private static int Framed(byte[] bytes)
        {
            BinaryStream s = new BinaryStream(bytes);
            // used starts at 4 to count the leading item-count int.
            int count = s.readInt(), used = 4;
            for (int i = 0; i < count; i++)
            {
                int n = s.readInt();
                s.readBytes(n);
                // Each item adds its 4-byte length plus its body; for bodies of 30 and 40 bytes
                // this gives 4 + 34 + 44 = 82, which must equal the buffer length, so no bytes are
                // left over.
                used += 4 + n;
            }
            Assert.Equal(bytes.Length, used);
            return count;
        }

        // The replies the app reads (1010, 18, 133, 40, 28, 13, 88) keep the vector layout and
        // give back every field of every item, the last one included.
        [Fact]
        public void VectorsCarryEachItemThroughTheWire()
        {
            byte[] news = TwoNews().serialize();
            Assert.Equal(2, Framed(news));
            // Index 1 is the last of the two items, so a reader that stops one item early would
            // fail here.
            NewsItem n = NewsVector.deserialize(news).getNewsVector()[1];
            Assert.Equal((103, "1", "掌上公交新增车牌搜索", "输入车牌号", "http://img.example/103.jpg", "http://news.example/103.html", "1"),
                (n.getId(), n.getType(), n.getTitle(), n.getContent(), n.getImgdata(), n.getClickurl(), n.getImgtype()));

            byte[] lines = TwoLines().serialize();
            Assert.Equal(2, Framed(lines));
            ElecInfo e = ElecInfoVector.deserialize(lines).getElecInfoVector()[1];
            Assert.Equal(("厦门市", "22", "高崎机场", "厦门火车站", 4, "1"),
                (e.getCityName(), e.getRouteNumber(), e.getFrom(), e.getTo(), e.getCount(), e.getUpperOrDown()));

            byte[] buses = TwoBuses().serialize();
            Assert.Equal(2, Framed(buses));
            RTimeInfo r = RTimeVector.deserialize(buses).getRTimeVectorVector()[1];
            Assert.Equal(("1", "闽D-10002", 5, "2", "约3分钟"), (r.getRouteNumber(), r.getBusNumber(), r.getIndex(), r.getStatusType(), r.getParam1()));

            byte[] plans = TwoPlans().serialize();
            Assert.Equal(2, Framed(plans));
            // The element type is object, so the item is cast before its getters are used.
            Transfer t = (Transfer)TransferVector.deserialize(plans).getTransferVector()[1];
            Assert.Equal(("轮渡", "江头", "高崎机场", "1(轮渡-厦门火车站)", "27(江头-何厝)", 1, 3, "1", "0"),
                (t.getStartStationName(), t.getChangeStatioName(), t.getEndStationName(), t.getStartRouteNumber(), t.getEndRouteNumber(),
                 t.getStartStationOrder(), t.getEndStationOrder(), t.getStartUpperOrDown(), t.getEndUpperOrDown()));

            byte[] positions = TwoPositions().serialize();
            Assert.Equal(2, Framed(positions));
            BusInfoAndPos p = BusInfoAndPosVector.deserialize(positions).get_BusInfoAndPosVector()[1];
            Assert.Equal((118.0920, 24.4620, "闽D-10002", "3", "1", "厦门火车站-金榜公园", "金榜公园-厦门火车站"),
                (p._GPSX, p._GPSY, p._busNumber, p._crowdedStatus, p._upperOrDownLine, p._strUpperLine, p._strDownLine));

            // BusStationInfo also takes longitude before latitude; only the last station's name
            // and coordinates are compared after the framing check.
            BusStationsVector stations = new BusStationsVector();
            stations.setBusStationsInfoVector(new List<BusStationInfo> { new BusStationInfo(0, "厦门火车站", 118.1160, 24.4690, 0), new BusStationInfo(0, "轮渡", 118.0745, 24.4575, 0) });
            byte[] inside = stations.serialize();
            Assert.Equal(2, Framed(inside));
            BusStationInfo s = BusStationsVector.deserialize(inside).getBusStationsInfoVector()[1];
            Assert.Equal(("轮渡", 118.0745, 24.4575), (s.getStationName(), s.getStation_lon(), s.getStation_lat()));

            // The version info carries a nested OnlineStationVector; the round trip checks both
            // the version string and the nested list of station names.
            UserVersionInfo version = new UserVersionInfo();
            version.setStationVersion("20240101");
            OnlineStationVector names = new OnlineStationVector();
            names.setStations(new List<object> { "厦门火车站", "轮渡" });
            version.setStations(names);
            UserVersionInfo back = UserVersionInfo.deserialize(version.serialize());
            Assert.Equal("20240101", back.getStationVersion());
            Assert.Equal(new object[] { "厦门火车站", "轮渡" }, back.getStations().getStations());
        }

        // A reply cut short gives no items at all, never the first ones: the app keeps its stored
        // news on an empty list, asks for transfers when no direct line came, shows 暂无信息.
        [Fact]
        public void ACutReplyGivesNoItems()
        {
            // Each entry pairs a full serialized vector with a function that deserializes bytes
            // and returns the item count.
            var vectors = new (byte[] bytes, Func<byte[], int> count)[] {
                (TwoNews().serialize(), b => NewsVector.deserialize(b).getNewsVector().Count),
                (TwoLines().serialize(), b => ElecInfoVector.deserialize(b).getElecInfoVector().Count),
                (TwoBuses().serialize(), b => RTimeVector.deserialize(b).getRTimeVectorVector().Count),
                (TwoPlans().serialize(), b => TransferVector.deserialize(b).getTransferVector().Count),
                (TwoPositions().serialize(), b => BusInfoAndPosVector.deserialize(b).get_BusInfoAndPosVector().Count),
            };
            foreach (var v in vectors)
            {
                Assert.Equal(2, v.count(v.bytes));
                // Dropping only the final byte cuts the second item's body short; the expected
                // count is 0, not 1, so the first item is not kept either.
                Assert.Equal(0, v.count(v.bytes.Take(v.bytes.Length - 1).ToArray()));
            }
        }

        // GetDistance: great-circle km on a 6378.137 km earth, rounded to 0.1 m, either way round
        // (the live detail's and the map reminder's distances).
        [Fact]
        public void DistanceIsGreatCircleKilometres()
        {
            // One degree of latitude on a 6378.137 km sphere is 6378.137 × π / 180 ≈ 111.31949 km,
            // which rounds to 111.3195 at four decimals (0.1 m).
            Assert.Equal(111.3195, CommonFunctions.GetDistance(new GeoCoordinate(24, 118), new GeoCoordinate(25, 118)));
            GeoCoordinate station = new GeoCoordinate(24.4690, 118.1160), ferry = new GeoCoordinate(24.4575, 118.0745);
            Assert.Equal(4.3956, CommonFunctions.GetDistance(station, ferry));
            // The arguments are swapped to show that the result does not depend on their order.
            Assert.Equal(4.3956, CommonFunctions.GetDistance(ferry, station));
            // The same point twice gives exactly zero.
            Assert.Equal(0, CommonFunctions.GetDistance(ferry, ferry));
        }

        // GetURLFromContent (the news detail's links): each address once, in order of first
        // appearance, ending at a space or full-width punctuation; none in plain text.
        [Fact]
        public void FindsTheLinksInNewsText()
        {
            // The third address repeats the first and is dropped; each address ends at the space
            // before the next Chinese text.
            Assert.Equal(new[] { "http://bus.citybus-two.example/help/plate.html", "http://bus.citybus-two.example/feedback.html" },
                CommonFunctions.GetURLFromContent("使用说明：http://bus.citybus-two.example/help/plate.html 意见反馈：http://bus.citybus-two.example/feedback.html 再看 http://bus.citybus-two.example/help/plate.html"));
            // No space comes before the address here; it ends at the full-width comma, and https
            // is found as well as http.
            Assert.Equal(new[] { "https://a.example/x?id=1" }, CommonFunctions.GetURLFromContent("详情见https://a.example/x?id=1，欢迎"));
            // Text without any address gives an empty result, not null.
            Assert.Empty(CommonFunctions.GetURLFromContent("因道路施工，22路临时绕行。"));
        }
    }
}
