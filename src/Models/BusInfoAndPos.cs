/*
 * Holds one bus's position and status and converts it to and from bytes through BinaryStream, in
 * two layouts. serialize and deserialize carry the coordinates, identifiers, crowding, direction
 * flag and both line station strings. serialize1 and deserialize1 carry the same first nine fields
 * but end with distance and time instead of the line strings. Fields are read back purely by
 * position, so each writer must be paired with its own reader. Every converter swallows
 * exceptions: a failed write returns the bytes written so far, and a failed read returns an object
 * holding only the fields read so far.
 */
using System;
using MyBus.Common;

namespace MyBus.Models
{
    public class BusInfoAndPos
    {
        /// <summary>
        /// Coordinates are stored as doubles. LiveDetailPage builds a GeoCoordinate with _GPSY as
        /// latitude and _GPSX as longitude.
        /// </summary>
        public double _GPSX = 0;
        public double _GPSY = 0;
        public String _serialNumber = "";
        public String _simNumber = "";//terminal
        public String _cityName = "";
        public String _routeNumber = "";
        public String _busNumber = "";
        public String _crowdedStatus = "";
        public String _upperOrDownLine = "";//0：下行，1：上行
        /// <summary>
        /// Station names for each direction, joined by '-'. LiveDetailPage splits them on that
        /// character, so "A-B-C" becomes three stations ending at C.
        /// </summary>
        public String _strUpperLine = "";
        public String _strDownLine = "";

        /// <summary>
        /// Only the serialize1 layout carries _distance and _time. After the full constructor or
        /// deserialize, they keep their "0" defaults.
        /// </summary>
        public String _distance = "0";
        public String _time = "0";

        /// <summary>
        /// Sets every field except _distance and _time, which keep their "0" defaults.
        /// </summary>
        public BusInfoAndPos(double GPSX, double GPSY, string serialNumber, string simNumber, string routeNumber, string busNumber, string crowdedStatus, string cityName, string upperOrDownLine, String strUpperLine, String strDownLine)
        {
            this._GPSX = GPSX;
            this._GPSY = GPSY;
            this._serialNumber = serialNumber;
            this._simNumber = simNumber;
            this._routeNumber = routeNumber;
            this._busNumber = busNumber;
            this._crowdedStatus = crowdedStatus;
            this._cityName = cityName;
            this._upperOrDownLine = upperOrDownLine;
            this._strUpperLine = strUpperLine;
            this._strDownLine = strDownLine;
        }

        /// <summary>
        /// Used by the deserializers, which fill the fields one by one; any field not read keeps
        /// its initializer value.
        /// </summary>
        public BusInfoAndPos() { }

        public byte[] serialize()
        {
            // Writes two doubles, then nine strings, in a fixed order that deserialize reads back
            // in the same order. Moving or adding a field means changing both methods together.
            BinaryStream os = new BinaryStream();
            try
            {

                os.writeDouble(_GPSX);
                os.writeDouble(_GPSY);
                os.writeUTF(_serialNumber);
                os.writeUTF(_simNumber);
                os.writeUTF(_routeNumber);
                os.writeUTF(_busNumber);
                os.writeUTF(_crowdedStatus);
                os.writeUTF(_cityName);
                os.writeUTF(_upperOrDownLine);
                os.writeUTF(_strUpperLine);
                os.writeUTF(_strDownLine);

                os.close();
            }
            catch (Exception e)
            {
            }
            // Runs even after a swallowed exception, so a partial buffer can be returned instead
            // of an error.
            return os.toBytes();
        }

        public static BusInfoAndPos deserialize(byte[] data)
        {
            BusInfoAndPos busInfoAndPos = new BusInfoAndPos();

            BinaryStream istream = new BinaryStream(data);
            try
            {
                // If a read throws part-way, the later fields stay at "" (or 0 for the
                // coordinates) and the partly filled object is still returned.
                busInfoAndPos._GPSX = istream.readDouble();
                busInfoAndPos._GPSY = istream.readDouble();
                busInfoAndPos._serialNumber = istream.readUTF();
                busInfoAndPos._simNumber = istream.readUTF();
                busInfoAndPos._routeNumber = istream.readUTF();
                busInfoAndPos._busNumber = istream.readUTF();
                busInfoAndPos._crowdedStatus = istream.readUTF();
                busInfoAndPos._cityName = istream.readUTF();
                busInfoAndPos._upperOrDownLine = istream.readUTF();
                busInfoAndPos._strUpperLine = istream.readUTF();
                busInfoAndPos._strDownLine = istream.readUTF();

                istream.close();
            }
            catch (Exception e)
            {
            }
            return busInfoAndPos;
        }

        public byte[] serialize1()
        {
            BinaryStream os = new BinaryStream();
            try
            {

                // The first nine fields match serialize, but the last two are _distance and _time
                // instead of the line strings. Bytes from serialize read with deserialize1 would
                // therefore put the up-line string into _distance.
                os.writeDouble(_GPSX);
                os.writeDouble(_GPSY);
                os.writeUTF(_serialNumber);
                os.writeUTF(_simNumber);
                os.writeUTF(_routeNumber);
                os.writeUTF(_busNumber);
                os.writeUTF(_crowdedStatus);
                os.writeUTF(_cityName);
                os.writeUTF(_upperOrDownLine);
                os.writeUTF(_distance);
                os.writeUTF(_time);

                os.close();
            }
            catch (Exception e)
            {
            }
            return os.toBytes();
        }

        public static BusInfoAndPos deserialize1(byte[] data)
        {
            BusInfoAndPos busInfoAndPos = new BusInfoAndPos();

            BinaryStream istream = new BinaryStream(data);
            try
            {
                // Mirrors serialize1 exactly. The line string fields are not in this layout and
                // stay "".
                busInfoAndPos._GPSX = istream.readDouble();
                busInfoAndPos._GPSY = istream.readDouble();
                busInfoAndPos._serialNumber = istream.readUTF();
                busInfoAndPos._simNumber = istream.readUTF();
                busInfoAndPos._routeNumber = istream.readUTF();
                busInfoAndPos._busNumber = istream.readUTF();
                busInfoAndPos._crowdedStatus = istream.readUTF();
                busInfoAndPos._cityName = istream.readUTF();
                busInfoAndPos._upperOrDownLine = istream.readUTF();
                busInfoAndPos._distance = istream.readUTF();
                busInfoAndPos._time = istream.readUTF();

                istream.close();
            }
            catch (Exception e)
            {
            }
            return busInfoAndPos;
        }


        public String get_time()
        {
            return this._time;
        }

        public String get_distance()
        {
            return this._distance;
        }

        public String get_serialNumber()
        {
            return this._serialNumber;
        }

        public void set_serialNumber(String serialNumber)
        {
            this._serialNumber = serialNumber;
        }

        public void set_distance(String distance)
        {
            this._distance = distance;
        }

        public void set_time(String time)
        {
            this._time = time;
        }

        public String get_simNumber()
        {
            return this._simNumber;
        }

        public void set_simNumber(String simNumber)
        {
            this._simNumber = simNumber;
        }

        public String get_cityName()
        {
            return this._cityName;
        }

        public void set_cityName(String cityName)
        {
            this._cityName = cityName;
        }

        public String get_routeNumber()
        {
            return this._routeNumber;
        }

        public void set_routeNumber(String routeNumber)
        {
            this._routeNumber = routeNumber;
        }

        public String get_busNumber()
        {
            return this._busNumber;
        }

        public void set_busNumber(String busNumber)
        {
            this._busNumber = busNumber;
        }

        public String get_crowdedStatus()
        {
            return this._crowdedStatus;
        }

        public void set_crowdedStatus(String crowdedStatus)
        {
            this._crowdedStatus = crowdedStatus;
        }

        public String get_upperOrDownLine()
        {
            return this._upperOrDownLine;
        }
        public void set_upperOrDownLine(String upperOrDownLine)
        {
            this._upperOrDownLine = upperOrDownLine;
        }
        public double get_GPSX()
        {
            return this._GPSX;
        }
        public void set_GPSX(double GPSX)
        {
            this._GPSX = GPSX;
        }
        public double get_GPSY()
        {
            return this._GPSY;
        }
        public void set_GPSY(double GPSY)
        {
            this._GPSY = GPSY;
        }
        /// <summary>
        /// Returns the up-direction station string, which LiveDetailPage chooses when
        /// _upperOrDownLine is "1".
        /// </summary>
        public String get_upperLine()
        {
            return this._strUpperLine;
        }
        public String get_downLine()
        {
            return this._strDownLine;
        }
        public void setStrDownLine(String _strDownLine)
        {
            this._strDownLine = _strDownLine;
        }
        public void setStrUpperLine(String _strUpperLine)
        {
            this._strUpperLine = _strUpperLine;
        }
    }
}
