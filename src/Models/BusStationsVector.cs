/*
 * Holds a list of bus station records and converts it to and from bytes with BinaryStream.
 * Serialization writes a count and then each station as a length-prefixed block. Deserialization
 * reads those blocks back and hands each one to BusStationInfo.deserialize. MapStationsListPage
 * takes this object from the shared parameters to show station names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBus.Common;

namespace MyBus.Models
{
    public class BusStationsVector
    {
        //公交车站信息集合
        private List<BusStationInfo> busStationsInfoVector = new List<BusStationInfo>();
        /// <summary>
        /// 序列化
        /// </summary>
        /// <returns></returns>
        public byte[] serialize()
        {
            BinaryStream os = new BinaryStream();
            try
            {
                // Layout is an int count, then for each station an int byte length followed by
                // that many bytes. For example, two stations of 20 and 25 bytes give: count 2,
                // then 20 and 20 bytes, then 25 and 25 bytes.
                os.writeInt(busStationsInfoVector.Count);
                for (int i = 0; i < busStationsInfoVector.Count; i++)
                {
                    BusStationInfo busStationInfo = busStationsInfoVector[i];
                    os.writeInt(busStationInfo.serialize().Length);
                    os.writeBytes(busStationInfo.serialize());
                }
                os.close();
            }
            catch (Exception e)
            {
            }
            return os.toBytes();
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static BusStationsVector deserialize(byte[] data)
        {
            int count;
            BusStationsVector busStationsInfoVector = new BusStationsVector();
            List<BusStationInfo> BusStationInfoVector = new List<BusStationInfo>();
            BinaryStream istream = new BinaryStream(data);
            try
            {
                count = istream.readInt();
                for (int i = 0; i < count; i++)
                {
                    int BusStationInfoVectorLength = istream.readInt();
                    // A negative length, or one larger than the whole input, cannot be a real
                    // block, so the loop stops and keeps the stations already decoded.
                    if (BusStationInfoVectorLength < 0 || BusStationInfoVectorLength > data.Length)
                    {
                        break;
                    }
                    byte[] BusStationInfoVectorBytes = istream.readBytes(BusStationInfoVectorLength);
                    BusStationInfoVector.Add(BusStationInfo.deserialize(BusStationInfoVectorBytes));
                }
                // Stores every station decoded before the loop ended, whether it finished normally
                // or stopped on a bad length.
                busStationsInfoVector.setBusStationsInfoVector(BusStationInfoVector);
                istream.close();
            }
            catch (Exception e)
            {
                // A read that fails part-way also keeps the stations read so far.
                busStationsInfoVector.setBusStationsInfoVector(BusStationInfoVector);
            }
            return busStationsInfoVector;
        }

        public List<BusStationInfo> getBusStationsInfoVector()
        {
            return busStationsInfoVector;
        }

        public void setBusStationsInfoVector(List<BusStationInfo> busStationsInfoVector)
        {
            this.busStationsInfoVector = busStationsInfoVector;
        }
    }
}
