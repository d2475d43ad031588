/*
 * Holds one bus station's id, name, coordinates and order, and converts it to and from bytes. Only
 * the name, longitude and latitude pass through serialize and deserialize, in that order.
 * stationId and stationOrder are not written, so an object rebuilt by deserialize has both at 0.
 */
using System;
using System.Device.Location;
using MyBus.Common;

namespace MyBus.Models
{
    public class BusStationInfo
    {
        private int stationId;
        private string stationName;
        private double station_lon;
        private double station_lat;
        private int stationOrder;

        public BusStationInfo(int stationId, string stationName, double station_lon, double station_lat, int stationOrder)
        {
            this.stationId = stationId;
            this.stationName = stationName;
            this.station_lon = station_lon;
            this.station_lat = station_lat;
            this.stationOrder = stationOrder;
        }
        /// <summary>
        /// Used by deserialize, which fills fields through the setters. Fields it doesn't reach
        /// keep their defaults: a null name and 0 for the numbers.
        /// </summary>
        public BusStationInfo()
        {

        }

        public byte[] serialize()
        {
            BinaryStream os = new BinaryStream();
            try
            {
                // The reads in deserialize must follow these three writes in the same order. Since
                // both coordinates are doubles, swapping them on one side would silently swap
                // longitude and latitude on a round trip.
                os.writeUTF(stationName);
                os.writeDouble(station_lon);
                os.writeDouble(station_lat);
                os.close();
            }
            catch (Exception)
            {

            }
            return os.toBytes();
        }

        public static BusStationInfo deserialize(byte[] data)
        {
            BusStationInfo busStationInfoObj = new BusStationInfo();
            BinaryStream inf = new BinaryStream(data);
            try
            {
                busStationInfoObj.setStationName(inf.readUTF());
                busStationInfoObj.setStation_lon(inf.readDouble());
                busStationInfoObj.setStation_lat(inf.readDouble());
                inf.close();
            }
            catch (Exception)
            {

            }

            // The object is returned even after a read failure, holding whatever fields were set
            // before the exception.
            return busStationInfoObj;
        }
        public string getStationName()
        {
            return stationName;
        }

        public void setStationName(string stationName)
        {
            this.stationName = stationName;
        }

        public double getStation_lon()
        {
            return station_lon;
        }

        public void setStation_lon(double station_lon)
        {
            this.station_lon = station_lon;
        }

        public double getStation_lat()
        {
            return station_lat;
        }

        public void setStation_lat(double station_lat)
        {
            this.station_lat = station_lat;
        }
        public int getStationOrder()
        {
            return stationOrder;
        }

        public void setStationOrder(int stationOrder)
        {
            this.stationOrder = stationOrder;
        }

        public int getStationId()
        {
            return stationId;
        }

        public void setStationId(int stationId)
        {
            this.stationId = stationId;
        }

    }
}
