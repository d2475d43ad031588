/*
 * Holds a line or station query of five strings and a flag, and turns it into BinaryStream bytes
 * and back, writing and reading the fields in one fixed order.
 */
using System;
using MyBus.Common;

namespace MyBus.Models
{
    /// <summary>
    /// A line or station query. Field order in serialize and deserialize must match exactly,
    /// because the stream carries no field names.
    /// </summary>
    public class BusLineQueryParam : ISendContent
    {
        /// <summary>
        /// Empty defaults let serialize write every string; a null set through a setter makes
        /// writeUTF throw at that field, and the catch then keeps only the fields written before
        /// it.
        /// </summary>
        private string cityName = "";
        private string routeNumber = "";
        private string upperOrDown = "";
        private string stationName = "";
        private string stationOrder = "";
        private bool isFirst;

        public void setCityName(string cityName)
        {
            this.cityName = cityName;
        }

        public string getRouteNumber()
        {
            return routeNumber;
        }

        public void setRouteNumber(string routeNumber)
        {
            this.routeNumber = routeNumber;
        }

        public void setUpperOrDown(string upperOrDown)
        {
            this.upperOrDown = upperOrDown;
        }

        public void setStationName(string stationName)
        {
            this.stationName = stationName;
        }

        public string getStationOrder()
        {
            return stationOrder;
        }

        public void setStationOrder(string stationOrder)
        {
            this.stationOrder = stationOrder;
        }

        public void setIsFirst(bool isFirst)
        {
            this.isFirst = isFirst;
        }

        public byte[] serialize()
        {
            BinaryStream os = new BinaryStream();
            // Any write failure, such as a string over 65535 UTF-8 bytes, is swallowed, and the
            // bytes written up to that field are returned.
            try
            {
                os.writeUTF(cityName);
                os.writeUTF(routeNumber);
                os.writeUTF(upperOrDown);
                os.writeUTF(stationName);
                os.writeUTF(stationOrder);
                os.writeBoolean(isFirst);
                os.close();
            }
            catch (Exception)
            {
            }
            return os.toBytes();
        }

        public static BusLineQueryParam deserialize(byte[] data)
        {
            BusLineQueryParam param = new BusLineQueryParam();
            BinaryStream istream = new BinaryStream(data);
            // Data that ends early stops reading at that field: for input holding only two
            // strings, cityName and routeNumber are set, the other strings stay empty and isFirst
            // stays false.
            try
            {
                param.cityName = istream.readUTF();
                param.routeNumber = istream.readUTF();
                param.upperOrDown = istream.readUTF();
                param.stationName = istream.readUTF();
                param.stationOrder = istream.readUTF();
                param.isFirst = istream.readBoolean();
                istream.close();
            }
            catch (Exception)
            {
            }
            return param;
        }
    }
}
