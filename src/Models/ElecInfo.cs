/*
 * Holds one set of route and bus details in seven fields and converts them to and from bytes
 * through BinaryStream. serialize writes five strings, then the count as an int, then the last
 * string, and deserialize reads them back in exactly that order through the setters. A read
 * failure is swallowed, so a short buffer yields an object whose unread fields keep their
 * defaults.
 */
using System;
using System.Linq;
using MyBus.Common;

namespace MyBus.Models
{
    public class ElecInfo : ISendContent
    {
        
	    private String cityName = "";
	    private String routeNumber = "";
        private String busNumber = "";
	    private String from = "";
	    private String to = "";
	    /// <summary>
	    /// -1 stays in place when the read stops before the count; the string fields default to
	    /// empty text rather than null.
	    /// </summary>
	    private int count = -1;
	    private String upperOrDown = "";


        public byte[] serialize()
        {
            BinaryStream mSendMsg = new BinaryStream();
            try
            {
                // The write order here is the wire format; any reordering or new field must be
                // matched in deserialize.
                mSendMsg.writeUTF(cityName);
                mSendMsg.writeUTF(routeNumber);
                mSendMsg.writeUTF(busNumber);
                mSendMsg.writeUTF(from);
                mSendMsg.writeUTF(to);
                mSendMsg.writeInt(count);
                mSendMsg.writeUTF(upperOrDown);
                mSendMsg.close();
            }
            catch (Exception)
            {
            }
            return mSendMsg.toBytes();
        }

        public static ElecInfo deserialize(byte[] data)
        {
            ElecInfo ei = new ElecInfo();
            BinaryStream mReadMsg = new BinaryStream(data);
            try
            {
                ei.setCityName(mReadMsg.readUTF());
                ei.setRouteNumber(mReadMsg.readUTF());
                ei.setBusNumber(mReadMsg.readUTF());
                ei.setFrom(mReadMsg.readUTF());
                ei.setTo(mReadMsg.readUTF());
                // The count sits between the destination and the last string, so it is read as an
                // int at this position.
                ei.setCount(mReadMsg.readInt());
                ei.setUpperOrDown(mReadMsg.readUTF());
                mReadMsg.close();
            }
            catch (Exception)
            {
            }
            // Returned even after an exception; a buffer holding only the first three strings
            // gives empty from, to and last string and a count of -1.
            return ei;
        }


        public String getRouteNumber()
        {
            return routeNumber;
        }

        public void setRouteNumber(String routeNumber)
        {
            this.routeNumber = routeNumber;
        }

        public String getCityName()
        {
            return cityName;
        }

        public void setCityName(String cityName)
        {
            this.cityName = cityName;
        }

        public  int getCount()
        {
            return count;
        }

        public  void setCount(int count)
        {
            this.count = count;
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

        public String getUpperOrDown()
        {
            return upperOrDown;
        }

        public void setUpperOrDown(String upperOrDown)
        {
            this.upperOrDown = upperOrDown;
        }

        public String getBusNumber()
        {
            return busNumber;
        }

        public void setBusNumber(String busNumber)
        {
            this.busNumber = busNumber;
        }

    }
}
