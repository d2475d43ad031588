/*
 * Wraps a single integer id that is written to and read from a byte array through BinaryStream,
 * serving the ISendContent serialize contract and a matching static deserialize.
 */
using System;
using MyBus.Models;
using MyBus.Common;

namespace MyBus.Models
{
    public class CommonParam : ISendContent
    {
        private int id;

        public int getId()
        {
            return id;
        }

        public void setId(int id)
        {
            this.id = id;
        }

        #region ISendContent 成员

        public byte[] serialize()
        {
            BinaryStream bs = new BinaryStream();
            try
            {
                bs.writeInt(id);
                bs.close();
            }
            catch (Exception)
            {
            }
            return bs.toBytes();
        }

        public static CommonParam deserialize(byte[] data)
        {
            CommonParam request = new CommonParam();
            BinaryStream bs = new BinaryStream(data);
            try
            {
                // If reading throws, the exception is swallowed and the returned object keeps the
                // default id of 0.
                request.setId(bs.readInt());
                bs.close();
            }
            catch (Exception)
            {
            }
            return request;
        }

        #endregion
    }
}
