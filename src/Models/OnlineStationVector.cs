/*
 * Holds a list of station names and converts it to and from bytes. serialize writes the element
 * count as an int, then each name as a UTF string, and deserialize reads them back in that order
 * into a new instance. For two names, the stream holds the int 2 followed by both strings.
 */
using System;
using System.Collections.Generic;
using MyBus.Common;

namespace MyBus.Models
{
    public class OnlineStationVector : ISendContent
    {
        private List<Object> stations = new List<Object>();

        public List<Object> getStations()
        {
            return stations;
        }

        public void setStations(List<Object> stations)
        {
            this.stations = stations;
        }

        public byte[] serialize()
        {
            BinaryStream binaryStream = new BinaryStream();
            try
            {
                binaryStream.writeInt(stations.Count);
                for (int i = 0; i < stations.Count; ++i)
                {
                    // Each element is cast to String. A non-string element throws, the catch below
                    // swallows it, and toBytes is still called on the stream as written so far.
                    String online = (String)stations[i];
                    binaryStream.writeUTF(online);
                }
            }
            catch (Exception)
            {
            }
            return binaryStream.toBytes();
        }

        public static OnlineStationVector deserialize(byte[] data)
        {
            BinaryStream binaryStream = new BinaryStream(data);
            OnlineStationVector vec = new OnlineStationVector();
            try
            {
                int size = binaryStream.readInt();
                List<Object> lss = new List<Object>();
                for (int i = 0; i < size; ++i)
                {
                    lss.Add(binaryStream.readUTF());
                }
                // setStations runs only after every name has been read, so any read failure leaves
                // vec with its empty initial list.
                vec.setStations(lss);
            }
            catch (Exception)
            {
            }
            return vec;
        }
    }
}
