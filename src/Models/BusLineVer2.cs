/*
 * Holds one bus line's city, line name, first and last times, direction and end stations as
 * strings, and converts them to and from bytes. serialize and deserialize must stay in step,
 * because both walk the same seven fields in the same order through BinaryStream. Both swallow any
 * exception and return what they have rather than failing.
 */
using MyBus.Common;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace MyBus.Models
{
    public class BusLineVer2
    {
        /// <summary>
        /// All fields start empty, so an instance that was never filled still serializes as seven
        /// empty strings.
        /// </summary>
        private String cityName = "";
        private String busName = "";
        private String beginTime = "";
        private String endTime = "";
        private String upperOrDown = "";     //上下行
        private String from = "";            //起点站
        private String to = "";              //终点站

        /// <summary>
        /// The field order here defines the byte layout; a reader that expects a different order or
        /// count would assign values to the wrong fields.
        /// </summary>
        public byte[] serialize()
        {
            BinaryStream bs = new BinaryStream();
            try
            {
                bs.writeUTF(this.cityName);
                bs.writeUTF(this.busName);
                bs.writeUTF(this.beginTime);
                bs.writeUTF(this.endTime);
                bs.writeUTF(this.upperOrDown);
                bs.writeUTF(this.from);
                bs.writeUTF(this.to);
                bs.close();
            }
            catch (Exception e) { }
            // Reached even after an exception, so the caller gets whatever bs.toBytes() returns
            // with no sign that writing failed.
            return bs.toBytes();
        }

        /// <summary>
        /// Reads in the same order serialize writes. When a read throws, the fields not yet read
        /// keep their empty-string defaults, so a failed read yields a partly filled object instead
        /// of an error.
        /// </summary>
        public static BusLineVer2 deserialize(byte[] data)
        {
            BinaryStream bs = new BinaryStream(data);
            BusLineVer2 busLineVer2 = new BusLineVer2();
            try
            {
                busLineVer2.setCityName(bs.readUTF());
                busLineVer2.setBusName(bs.readUTF());
                busLineVer2.setBeginTime(bs.readUTF());
                busLineVer2.setEndTime(bs.readUTF());
                busLineVer2.setUpperOrDown(bs.readUTF());
                busLineVer2.setFrom(bs.readUTF());
                busLineVer2.setTo(bs.readUTF());
                bs.close();
            }
            catch (Exception e) { }
            return busLineVer2;
        }

        public String getBeginTime()
        {
            return beginTime;
        }
        public void setBeginTime(String beginTime)
        {
            this.beginTime = beginTime;
        }
        public String getBusName()
        {
            return busName;
        }
        public void setBusName(String busName)
        {
            this.busName = busName;
        }

        public String getEndTime()
        {
            return endTime;
        }
        public void setEndTime(String endTime)
        {
            this.endTime = endTime;
        }

        public String getCityName()
        {
            return cityName;
        }
        public void setCityName(String cityName)
        {
            this.cityName = cityName;
        }
        public String getUpperOrDown()
        {
            return upperOrDown;
        }
        public void setUpperOrDown(String upperOrDown)
        {
            this.upperOrDown = upperOrDown;
        }

        public String getFrom()
        {
            return from;
        }
        public void setFrom(String from)
        {
            this.from = from;
        }
        public String getTo()
        {
            return to;
        }
        public void setTo(String to)
        {
            this.to = to;
        }
    }
}
