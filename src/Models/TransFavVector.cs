/*
 * Encodes a list of TransFav records as a count, followed by each record's bytes with their length
 * in front, and decodes that layout back. The length prefix lets deserialize cut each record out
 * of the stream and hand it to TransFav.deserialize.
 */
using System;
using System.Collections.Generic;
using MyBus.Common;

namespace MyBus.Models
{
    public class TransFavVector : ISendContent
    {
        private List<TransFav> transFavs = new List<TransFav>();
        public List<TransFav> getTransFavs()
        {
            return transFavs;
        }

        public void setTransFavs(List<TransFav> transFavs)
        {
            this.transFavs = transFavs;
        }


        public byte[] serialize()
        {
            BinaryStream resultBytes = new BinaryStream();

            try
            {
                int c = transFavs.Count;
                resultBytes.writeInt(c);
                for (int i = 0; i < c; i++)
                {
                    TransFav tFav = transFavs[i];
                    // Each record is serialized twice, once for its length and once for its bytes,
                    // so both calls must produce the same bytes for the prefix to match.
                    resultBytes.writeInt(tFav.serialize().Length);
                    resultBytes.writeBytes(tFav.serialize());
                }
            }

            catch (Exception e)
            {

            }

            return resultBytes.toBytes();
        }

        public static TransFavVector deserialize(Byte[] data)
        {
            BinaryStream allinputstream = new BinaryStream(data);
            TransFavVector resultMessage = new TransFavVector();


            try
            {
                int length = allinputstream.readInt();
                List<TransFav> transFavs = new List<TransFav>();
                for (int j = 0; j < length; j++)
                {
                    int childlength = allinputstream.readInt();
                    // Lengths that are negative or larger than the whole input are rejected before
                    // allocating; for example, a prefix of 5000 against 300 bytes of data throws.
                    if (childlength < 0 || childlength > data.Length)
                    {
                        throw new ArgumentOutOfRangeException("childlength");
                    }
                    Byte[] childdata = new byte[childlength];
                    childdata = allinputstream.readBytes(childlength);
                    transFavs.Add(TransFav.deserialize(childdata));
                }
                // Assigned only after every record is read, so any failure leaves the result with
                // its initial empty list rather than a partial one.
                resultMessage.setTransFavs(transFavs);
            }

            catch (Exception e)
            {

            }

            return resultMessage;

        }
    }
}
