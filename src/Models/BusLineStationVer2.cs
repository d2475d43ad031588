/*
 * Holds one stop of a bus line (id, sequence number, direction flag, name and X/Y coordinates) and
 * converts it to and from a byte array through BinaryStream. serialize writes the six fields in a
 * fixed order, and deserialize reads them back in that same order through the setters, so the two
 * methods must always change together. Both swallow any exception, so a failed write or a short
 * buffer still produces a result rather than an error.
 */
using System;
using MyBus.Common;

namespace MyBus.Models
{
    //公交线路站点集合
    public class BusLineStationVer2
    {
        //站点Id
        private short id;
        //站点序号
        private short order;
        //上行或下行（0表示上行，1表示下行）
        private short upperOrDown;
        //站点名称
        private String stationName;
        //坐标点X
        private double x;
        //坐标点Y
        private double y;

        //序列化
        public byte[] serialize()
        {
            BinaryStream Bw = new BinaryStream();
            try
            {
                // The write order (three shorts, a UTF name, then two doubles) is the wire format
                // that deserialize mirrors. Reordering or inserting a field here without matching
                // the reads breaks every round trip.
                Bw.writeShort(id);
                Bw.writeShort(order);
                Bw.writeShort(upperOrDown);
                Bw.writeUTF(stationName);
                Bw.writeDouble(x);
                Bw.writeDouble(y);
            }
            catch (Exception)
            {
            }
            // This is reached even after an exception, so the bytes returned then hold only the
            // fields written before the failure.
            return Bw.toBytes();
        }

        //反序列化
        public static BusLineStationVer2 deserialize(byte[] data)
        {
            BinaryStream In = new BinaryStream(data);
            BusLineStationVer2 busLineStationVer2 = new BusLineStationVer2();
            try{
            // Each read consumes the next value from the buffer, so these calls must stay in the
            // same order as the writes in serialize.
            busLineStationVer2.setId(In.readShort());
            busLineStationVer2.setOrder(In.readShort());
            busLineStationVer2.setUpperOrDown(In.readShort());
            busLineStationVer2.setStationName(In.readUTF());
            busLineStationVer2.setX(In.readDouble());
            busLineStationVer2.setY(In.readDouble());
                    }
            catch (Exception)
            {
            }
     
            // The object is returned even when reading stopped early. For example, a buffer
            // holding only the three shorts yields a null station name and X and Y of 0.
            return busLineStationVer2;
        }

        //访问器
        public string getStationName()
        {
            return stationName;
        }

        //访问器
        public void setStationName(string stationName)
        {
            this.stationName = stationName;
        }
        //访问器
        public double getX()
        {
            return x;
        }
        //访问器
        public void setX(double x)
        {
            this.x = x;
        }
        //访问器
        public double getY()
        {
            return y;
        }
        //访问器
        public void setY(double y)
        {
            this.y = y;
        }
        //访问器
        public short getId()
        {
            return id;
        }
        //访问器
        public void setId(short id)
        {
            this.id = id;
        }
        //访问器
        public short getOrder()
        {
            return order;
        }
        //访问器
        public void setOrder(short order)
        {
            this.order = order;
        }
        //访问器
        public short getUpperOrDown()
        {
            return upperOrDown;
        }
        //访问器
        public void setUpperOrDown(short upperOrDown)
        {
            this.upperOrDown = upperOrDown;
        }

    }
}
