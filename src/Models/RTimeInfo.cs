/*
 * Carries one record of strings and two integer positions, and converts it to and from bytes
 * through BinaryStream. serialize writes the twelve fields in a fixed order of UTF strings and
 * ints. deserialize reads them back in that same order into a new instance. The stream carries no
 * field names, so reading and writing must stay in step field by field; the remaining methods are
 * plain accessors.
 */
using System;
using MyBus.Common;

namespace MyBus.Models
{
    public class RTimeInfo
    {
        private string routeNumber = "";
        private string busNumber = "";
        private string allStations = "";
        private string upperOrDown = "";
        private string stationName = "";
        private string statusType = "";
        /// <summary>
        /// Defaults to 999, as waitIndex does, so a record that was never set or whose read stopped
        /// before this field reports 999 rather than 0.
        /// </summary>
        private int index = 999;
        private string waitStation = "";
        private int waitIndex = 999;
        private string param1 = "";
        private string param2 = "";
        private string param3 = "";
       
        /// <summary>
        /// The write order is six strings, the int index, waitStation, the int waitIndex, then
        /// param1 to param3. Any change of order or any added field here needs the same change in
        /// deserialize.
        /// </summary>
        public byte[] serialize()
        {
            BinaryStream bs = new BinaryStream();
            try
            {
                bs.writeUTF(routeNumber);
                bs.writeUTF(busNumber);
                bs.writeUTF(allStations);
                bs.writeUTF(upperOrDown);
                bs.writeUTF(stationName);
                bs.writeUTF(statusType);
                bs.writeInt(index);
                bs.writeUTF(waitStation);
                bs.writeInt(waitIndex);
                bs.writeUTF(param1);
                bs.writeUTF(param2);
                bs.writeUTF(param3);
                bs.close();

            }
            catch (System.Exception e)
            {

            }
            // Exceptions from the writes above are dropped, so this always returns whatever
            // toBytes yields, even after a failed write.
            return bs.toBytes();
        }
        /// <summary>
        /// Fields are filled one by one as they are read. If the data ends early or a read throws,
        /// the exception is dropped and every field not yet reached keeps its default. For example,
        /// data holding only two strings gives routeNumber and busNumber, empty strings elsewhere,
        /// and 999 for both positions.
        /// </summary>
        public static RTimeInfo deserialize(byte[] data)
        {
            RTimeInfo rTimeInfo = new RTimeInfo();
            try
            {
                BinaryStream bs = new BinaryStream(data);
                rTimeInfo.routeNumber = bs.readUTF();
                rTimeInfo.busNumber = bs.readUTF();
                rTimeInfo.allStations = bs.readUTF();
                rTimeInfo.upperOrDown = bs.readUTF();
                rTimeInfo.stationName = bs.readUTF();
                rTimeInfo.statusType = bs.readUTF();
                rTimeInfo.index = bs.readInt();
                rTimeInfo.waitStation = bs.readUTF();
                rTimeInfo.waitIndex = bs.readInt();
                rTimeInfo.param1 = bs.readUTF();
                rTimeInfo.param2 = bs.readUTF();
                rTimeInfo.param3 = bs.readUTF();
                bs.close();

            }
            catch (System.Exception e)
            {

            }


            return rTimeInfo;
        }
        public string getBusNumber()
        {
            return busNumber;
        }
        public void setBusNumber(string busNumber)
        {
            this.busNumber = busNumber;

        }
        public string getAllStations()
        {
            return allStations;
        }
        public void setAllStations(string allStations)
        {
            this.allStations = allStations;
        }
        /// <summary>
        /// Returns 999 until a value has been set or successfully read.
        /// </summary>
        public int getIndex()
        {

            return index;
        }
        public void setIndex(int index)
        {
            this.index = index;
        }
        public string getRouteNumber()
        {
            return routeNumber;
        }
        public void setRouteNumber(string routeNumber)
        {
            this.routeNumber = routeNumber;
        }
        public string getStationName()
        {
            return stationName;
        }
        public void setStationName(string stationName)
        {
            this.stationName = stationName;
        }
        public string getStatusType()
        {
            return statusType;
        }
        public void setStatusType(string statusType)
        {
            this.statusType = statusType;
        }
        public string getUpperOrDown()
        {
            return upperOrDown;
        }
        public void setUpperOrDown(string upperOrDown)
        {
            this.upperOrDown = upperOrDown;
        }
        /// <summary>
        /// Like getIndex, this returns 999 when the record never received a waiting position.
        /// </summary>
        public int getWaitIndex()
        {
            return waitIndex;
        }
        public void setWaitIndex(int waitIndex)
        {
            this.waitIndex = waitIndex;
        }
        public string getWaitStation()
        {
            return waitStation;
        }
        public void setWaitStation(string waitStation)
        {
            this.waitStation = waitStation;
        }
        public string getParam1()
        {
            return param1;
        }
        public void setParam1(string param1)
        {
            this.param1 = param1;
        }
        public string getParam2()
        {
            return param2;
        }
        public void setParam2(string param2)
        {
            this.param2 = param2;
        }
        public string getParam3()
        {
            return param3;
        }
        public void setParam3(string param3)
        {
            this.param3 = param3;
        }
      


      
    }
}
