/*
 * Builds the news screen request: serialize writes the single string "OK" into a BinaryStream and
 * returns its bytes, and any exception thrown while writing is ignored.
 */
using System;
using MyBus.Common;

namespace MyBus.Models
{
    /// <summary>
    /// 消息界面请求
    /// </summary>
    public class NewsParam : ISendContent
    {
        public byte[] serialize()
        {
            BinaryStream binaryStream = new BinaryStream();
            try
            {
                binaryStream.writeUTF("OK");
                binaryStream.close();
            }
            catch (Exception ex)
            {
            }
            return binaryStream.toBytes();
        }
    }
}
