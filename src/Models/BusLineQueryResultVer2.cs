/*
 * Keeps a list of BusLineVer2 lines and turns it into bytes and back through BinaryStream.
 * serialize writes the line count, then each line's byte length followed by its bytes. deserialize
 * reads that same sequence and rebuilds each line with BusLineVer2.deserialize, so the two methods
 * must keep the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBus.Common;

namespace MyBus.Models
{
    // 线路结果
    public class BusLineQueryResultVer2
    {
        private List<BusLineVer2> lines = new List<BusLineVer2>();

        public List<BusLineVer2> getLines()
        {
            return lines;
        }

        public void setLines(List<BusLineVer2> lines)
        {
            this.lines = lines;
        }
     
        public byte[] serialize()
        {
            BinaryStream bs = new BinaryStream();
            try
            {
                bs.writeInt(lines.Count);
                for (int i = 0; i < lines.Count; i++)
                {
                    BusLineVer2 item = lines[i];
                    // The length prefix lets deserialize cut each line's bytes out of the stream.
                    // item.serialize() runs once for the prefix and once for the payload, and both
                    // results must match.
                    bs.writeInt(item.serialize().Length);
                    bs.writeBytes(item.serialize());
                }
            }
            catch (System.Exception e)
            {

            }
            return bs.toBytes();

        }
        public static BusLineQueryResultVer2 deserialize(byte[] data)
        {

            BinaryStream bs = new BinaryStream(data);
            BusLineQueryResultVer2 busline = new BusLineQueryResultVer2();
            try
            {
                int count = bs.readInt();
                List<BusLineVer2> buslist = new List<BusLineVer2>();

                for (int i = 0; i < count; i++)
                {

                    int length = bs.readInt();
                    byte[] item = new byte[length];
                    item = bs.readBytes(length);
                    buslist.Add(BusLineVer2.deserialize(item));

                }
                // The list is set only after every line has been read, so a read that throws
                // leaves the result with its empty initial list.
                busline.setLines(buslist);
            }
            catch (System.Exception e)
            {

            }


            return busline;


        }
    }
}
