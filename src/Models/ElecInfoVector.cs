/*
 * Packs a list of ElecInfo into bytes as a count followed by length-prefixed entries, and unpacks
 * it again, decoding each entry as soon as its slice is read. Exceptions are swallowed in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBus.Common;

namespace MyBus.Models
{
    public class ElecInfoVector
    {
        private List<ElecInfo> elecInfoVector = new List<ElecInfo>();

        public byte[] serialize()
        {
            BinaryStream mSendMsg = new BinaryStream();
            try
            {
                mSendMsg.writeInt(elecInfoVector.Count);
                for (int i = 0; i < elecInfoVector.Count; i++)
                {
                    ElecInfo ei = elecInfoVector[i];
                    // The prefix and the body come from two separate serialize calls, so both must
                    // yield the same bytes for the same object.
                    mSendMsg.writeInt(ei.serialize().Length);
                    mSendMsg.writeBytes(ei.serialize());
                }
                mSendMsg.close();
            }
            catch (Exception)
            {
            }
            return mSendMsg.toBytes();
        }

        public static ElecInfoVector deserialize(byte[] data)
        {
            ElecInfoVector eiv = new ElecInfoVector();
            List<ElecInfo> tmpElecInfoVector = new List<ElecInfo>();
            BinaryStream mReadMsg = new BinaryStream(data);
            try
            {
                int size;
                size = mReadMsg.readInt();
                // Each entry carries at least a length prefix, so the count may not exceed
                // data.Length / 4; a 40-byte buffer allows at most 10.
                if (size < 0 || size > data.Length / 4)
                {
                    throw new FormatException();
                }
                for (int i = 0; i < size; i++)
                {
                    int length;
                    length = mReadMsg.readInt();
                    if (length < 0 || length > data.Length)
                    {
                        throw new FormatException();
                    }
                    byte[] byteElecInfo = mReadMsg.readBytes(length);
                    tmpElecInfoVector.Add(ElecInfo.deserialize(byteElecInfo));
                }
                // Installed only when every entry has been read, so a failure anywhere returns a
                // vector with an empty list.
                eiv.setElecInfoVector(tmpElecInfoVector);
                mReadMsg.close();
            }
            catch (Exception)
            {
            }
            return eiv;
        }

        public List<ElecInfo> getElecInfoVector()
        {
            return elecInfoVector;
        }

        public void setElecInfoVector(List<ElecInfo> elecInfoVector)
        {
            this.elecInfoVector = elecInfoVector;
        }
    }
}
