/*
 * Carries a city name and a rectangle given by its minimum and maximum X and Y, encoded as one UTF
 * string followed by four doubles. deserialize reads them back in exactly the order serialize
 * writes them. A failed read returns the object with whatever fields were filled, and the rest are
 * left at zero or null.
 */
using System;
using MyBus.Common;

namespace MyBus.Models
{
    public class BusStationParam : ISendContent
    {
        /// <summary>
        /// All four bounds start at 0, so an unset rectangle serializes as a single point at the
        /// origin.
        /// </summary>
        public double minX = 0;
        public double minY = 0;
        public double maxX = 0;
        public double maxY = 0;

        public string cityName;
        public byte[] serialize()
        {
            BinaryStream resultBytes = new BinaryStream();

            try
            {
                resultBytes.writeUTF(cityName);
                resultBytes.writeDouble(minX);
                resultBytes.writeDouble(minY);
                resultBytes.writeDouble(maxX);
                resultBytes.writeDouble(maxY);
                resultBytes.close();
            }
            catch (Exception e)
            {

            }

            return resultBytes.toBytes();
        }

        public static BusStationParam deserialize(Byte[] data)
        {
            BusStationParam resultMessage = new BusStationParam();
            BinaryStream allinput = new BinaryStream(data);
            try
            {
                resultMessage.cityName = allinput.readUTF();
                resultMessage.minX = allinput.readDouble();
                resultMessage.minY = allinput.readDouble();
                resultMessage.maxX = allinput.readDouble();
                resultMessage.maxY = allinput.readDouble();
                allinput.close();
            }

            catch (Exception e)
            {

            }

            return resultMessage;
        }
    }
}
