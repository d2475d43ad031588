/*
 * Converts a list of BusLineStationVer2 items to and from a length-prefixed byte layout: an int
 * count, then, for each item, an int byte length followed by that item's own serialized bytes.
 * ZPSearchRequest turns the server reply into this type through deserialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Device.Location;
using MyBus.Common;

namespace MyBus.Models
{
    public class BusLineStationsVer2
    {
        private List<BusLineStationVer2> stations;
        public byte[] serialize()
        {
            BinaryStream os = new BinaryStream();
            try
            {
                os.writeInt(stations.Count);
                for (int i = 0; i < stations.Count; i++)
                {
                    BusLineStationVer2 busLineStation = stations[i];
                    // The length prefix lets deserialize cut out each item's slice without knowing
                    // the item's inner layout.
                    os.writeInt(busLineStation.serialize().Length);
                    os.writeBytes(busLineStation.serialize());
                }
            }
            catch (Exception)
            {

            }
            // Any exception, including one from a null stations list, is swallowed, so the
            // returned bytes may stop partway.
            return os.toBytes();
        }

        public static BusLineStationsVer2 deserialize(byte[] data)
        {
            BinaryStream inf = new BinaryStream(data);
            BusLineStationsVer2 busLineStationsObj = new BusLineStationsVer2();
            try
            {
                int busLineStationVerSize = inf.readInt();
                // Each entry needs at least its four-byte length prefix, so a 40-byte reply can
                // claim at most 10 entries. A negative count skips the loop and yields an empty
                // list.
                if (busLineStationVerSize > data.Length / 4)
                {
                    throw new FormatException();
                }
                List<BusLineStationVer2> busLineStations = new List<BusLineStationVer2>();
                for (int i = 0; i < busLineStationVerSize; i++)
                {
                    int busLineStationSize = inf.readInt();
                    // An item may be empty (size 0) but may not be longer than the whole buffer.
                    if (busLineStationSize < 0 || busLineStationSize > data.Length)
                    {
                        throw new FormatException();
                    }
                    byte[] busLineStation = inf.readBytes(busLineStationSize);
                    busLineStations.Add(BusLineStationVer2.deserialize(busLineStation));
                }
                // Set only after every item is parsed, so any exception before this leaves
                // stations null rather than holding a partial list.
                busLineStationsObj.setStations(busLineStations);
            }
            catch (Exception)
            {

            }

            return busLineStationsObj;
        }

        public List<BusLineStationVer2> getStations()
        {
            return stations;
        }

        public void setStations(List<BusLineStationVer2> stations)
        {
            this.stations = stations;
        }
       
    }
}
