/*
 * Carries the criteria for a bus query and converts them to and from bytes with BinaryStream.
 * LiveDetailPage sends one on every timer tick to ask for a bus's real-time state by city name and
 * bus number. The layout is eight strings, four doubles and one boolean, and deserialize reads
 * them back in exactly that order.
 */
using System;
using MyBus.Common;

namespace MyBus.Models
{
    public class BusSearchParam : ISendContent
    {
        public string CityName = "";
        public string RouteNumber = "";
        public string BeginStation = "";
        public string EndStation = "";
        public string PassStation = "";
        public string BusNumber = "";
        public string Param1 = "";
        public string Param2 = "";
        /// <summary>
        /// minX, minY, maxX and maxY are written after all the strings and stay 0 unless a caller
        /// sets them; LiveDetailPage leaves them at 0.
        /// </summary>
        public double minX = 0;
        public double minY = 0;
        public double maxX = 0;
        public double maxY = 0;
        /// <summary>
        /// Defaults to true. LiveDetailPage sets it to false for its repeated polling requests.
        /// </summary>
        public bool IsFirstSearch = true;
        public byte[] serialize()
        {
            BinaryStream os = new BinaryStream();
            try
            {
                os.writeUTF(CityName);
                os.writeUTF(RouteNumber);
                os.writeUTF(BeginStation);
                os.writeUTF(EndStation);
                os.writeUTF(PassStation);
                os.writeUTF(BusNumber);
                os.writeUTF(Param1);
                os.writeUTF(Param2);
                os.writeDouble(minX);
                os.writeDouble(minY);
                os.writeDouble(maxX);
                os.writeDouble(maxY);
                os.writeBoolean(IsFirstSearch);

            }
            catch (Exception e)
            {
            }

            return os.toBytes();
        }

        public static BusSearchParam deserialize(byte[] data)
        {
            BusSearchParam busSearchParam = new BusSearchParam();
            BinaryStream istream = new BinaryStream(data);
            try
            {

                busSearchParam.CityName = istream.readUTF();
                busSearchParam.RouteNumber = istream.readUTF();
                busSearchParam.BeginStation = istream.readUTF();
                busSearchParam.EndStation = istream.readUTF();
                busSearchParam.PassStation = istream.readUTF();
                busSearchParam.BusNumber = istream.readUTF();
                busSearchParam.Param1 = istream.readUTF();
                busSearchParam.Param2 = istream.readUTF();
                busSearchParam.minX = istream.readDouble();
                busSearchParam.minY = istream.readDouble();
                busSearchParam.maxX = istream.readDouble();
                busSearchParam.maxY = istream.readDouble();
                // If a read throws part-way, the fields read so far are kept and the rest stay at
                // their defaults.
                busSearchParam.IsFirstSearch = istream.readBoolean();
                istream.close();
            }
            catch (Exception e)
            {
            }
            return busSearchParam;
        }
    }
}
