/*
 * Converts a list of NewsItem to bytes and back, writing the item count and then each item as a
 * length prefix followed by the bytes its own serialize returns. Any exception in either direction
 * is swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBus.Common;

namespace MyBus.Models
{
    public class NewsVector
    {
        private List<NewsItem> newsVector = new List<NewsItem>();

        public byte[] serialize()
        {
            BinaryStream mSendMsg = new BinaryStream();
            try
            {
                mSendMsg.writeInt(newsVector.Count);
                for (int i = 0; i < newsVector.Count; i++)
                {
                    NewsItem ni = newsVector[i];
                    // serialize is called once for the length and again for the bytes, so the two
                    // calls must agree or the prefixes no longer match the data.
                    mSendMsg.writeInt(ni.serialize().Length);
                    mSendMsg.writeBytes(ni.serialize());
                }
                mSendMsg.close();
            }
            catch (Exception)
            {
            }
            return mSendMsg.toBytes();
        }

        public static NewsVector deserialize(byte[] data)
        {
            NewsVector nv = new NewsVector();
            List<NewsItem> tmpNewsVector = new List<NewsItem>();
            BinaryStream mReadMsg = new BinaryStream(data);
            try
            {
                int size;
                size = mReadMsg.readInt();
                if (size < 0 || size > data.Length / 4)
                {
                    throw new FormatException();
                }
                for (int i = 0; i < size; i++)
                {
                    int length;
                    length = mReadMsg.readInt();
                    // No single item can be longer than the whole buffer; a negative or larger
                    // length stops the read as malformed.
                    if (length < 0 || length > data.Length)
                    {
                        throw new FormatException();
                    }
                    byte[] byteNewsItem = mReadMsg.readBytes(length);
                    tmpNewsVector.Add(NewsItem.deserialize(byteNewsItem));
                }
                nv.setNewsVector(tmpNewsVector);
                mReadMsg.close();
            }
            catch (Exception)
            {
            }
            // After a failure this is still the fresh vector with its empty list, since
            // setNewsVector is reached only on success.
            return nv;
        }

        public List<NewsItem> getNewsVector()
        {
            return newsVector;
        }

        public void setNewsVector(List<NewsItem> newsVector)
        {
            this.newsVector = newsVector;
        }
    }
}
