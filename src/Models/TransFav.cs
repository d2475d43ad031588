/*
 * Stores an integer id with a start and an end string, serialized through BinaryStream as id,
 * start, end and read back in that same order. Both strings default to empty and id to 0, so a
 * failed read returns those values for any field it did not reach.
 */
using System;
using MyBus.Common;

namespace MyBus.Models
{
    /// <summary>
    /// 历史纪录 
    /// </summary>
    public class TransFav : ISendContent
    {
        private int id = 0;
        private string start = "";
        private string end = "";

        /// <summary>
        /// Write errors are swallowed, and the stream's bytes are returned either way.
        /// </summary>
        public byte[] serialize()
        {
            BinaryStream dataOutput = new BinaryStream();
            try
            {
                dataOutput.writeInt(id);
                dataOutput.writeUTF(start);
                dataOutput.writeUTF(end);
                dataOutput.close();
            }
            catch (Exception intent)
            {

            }
            return dataOutput.toBytes();
        }

        /// <summary>
        /// Each setter runs only after its read succeeds, so on failure the remaining fields keep
        /// their defaults.
        /// </summary>
        public static TransFav deserialize(byte[] data)
        {
            TransFav stationQueryParam = new TransFav();
            BinaryStream dataInput = new BinaryStream(data);
            try
            {
                stationQueryParam.setId(dataInput.readInt());
                stationQueryParam.setStart(dataInput.readUTF());
                stationQueryParam.setEnd(dataInput.readUTF());
                dataInput.close();
            }
            catch (Exception intent)
            {
            }
            return stationQueryParam;
        }

        public String getEnd()
        {
            return end;
        }

        public void setEnd(String end)
        {
            this.end = end;
        }

        public int getId()
        {
            return id;
        }

        public void setId(int id)
        {
            this.id = id;
        }

        public String getStart()
        {
            return start;
        }

        public void setStart(String start)
        {
            this.start = start;
        }
    }
}
