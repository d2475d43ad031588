/*
 * Turns a list of BusInfoAndPos entries into one byte array and back. The layout is a count
 * followed by each entry as a length prefix and the bytes of its own serialize, so deserialize can
 * slice the buffer before handing each slice to BusInfoAndPos.deserialize. Both directions swallow
 * any exception and return what they have so far.
 */
using System;
using System.Collections.Generic;
using MyBus.Common;

namespace MyBus.Models
{
    public class BusInfoAndPosVector
    {
        private List<BusInfoAndPos> _busInfoAndPosVector = new List<BusInfoAndPos>();

        public BusInfoAndPosVector(List<BusInfoAndPos> busInfoAndPosVector)
        {
            // Keeps the caller's list itself rather than a copy, so later changes to that list
            // show up here.
            this._busInfoAndPosVector = busInfoAndPosVector;
        }

        public BusInfoAndPosVector()
        { }

        /*
         * 序列化
        */
        public byte[] serialize()
        {
            BusInfoAndPos busInfoAndPos;
            byte[] tempData;
            int busInfoAndPosVectorSize;
            // Each entry is serialized first so its length is known before its prefix is written.
            List<byte[]> tempDataArray = new List<byte[]>();

            busInfoAndPosVectorSize = this._busInfoAndPosVector.Count;
            for (int i = 0; i < busInfoAndPosVectorSize; i++)
            {
                busInfoAndPos = this._busInfoAndPosVector[i];
                tempData = busInfoAndPos.serialize();
                tempDataArray.Add(tempData);
            }

            BinaryStream mSendMsg = new BinaryStream();
            try
            {
                mSendMsg.writeInt(busInfoAndPosVectorSize);
                for (int i = 0; i < busInfoAndPosVectorSize; i++)
                {
                    tempData = tempDataArray[i];
                    mSendMsg.writeInt(tempData.Length);
                    mSendMsg.writeBytes(tempData);
                }
                mSendMsg.close();
            } catch (Exception)
            { }
            return mSendMsg.toBytes();
        }

        /*
         * 反序列化
        */
        public static BusInfoAndPosVector deserialize(byte[] data)
        {
            BusInfoAndPosVector busInfoAndPosVector = new BusInfoAndPosVector();
            List<byte[]> tempDataArray = new List<byte[]>();
            List<BusInfoAndPos> busInfoAndPosVectorTemp = new List<BusInfoAndPos>();
            int busInfoAndPosVectorSize;
            byte[] tempData;
            BusInfoAndPos busInfoAndPos = new BusInfoAndPos();

            try
            {
                BinaryStream mReadMsg = new BinaryStream(data);
                busInfoAndPosVectorSize = mReadMsg.readInt();
                // Every entry needs at least a length prefix, so the count is bounded by
                // data.Length / 4; a 20-byte buffer admits at most 5 entries, and a larger or
                // negative count is rejected as malformed.
                if (busInfoAndPosVectorSize < 0 || busInfoAndPosVectorSize > data.Length / 4)
                {
                    throw new FormatException();
                }
                for (int i = 0; i < busInfoAndPosVectorSize; i++)
                {
                    int size = mReadMsg.readInt();
                    // No entry can be longer than the whole buffer, so a larger or negative length
                    // stops the read.
                    if (size < 0 || size > data.Length)
                    {
                        throw new FormatException();
                    }
                    tempData = mReadMsg.readBytes(size);
                    tempDataArray.Add(tempData);
                }

                // All slices are cut before any entry is decoded, so a bad length anywhere stops
                // the read before BusInfoAndPos.deserialize is ever called.
                for (int i = 0; i < busInfoAndPosVectorSize; i++)
                {
                    tempData = tempDataArray[i];
                    busInfoAndPos = BusInfoAndPos.deserialize(tempData);
                    busInfoAndPosVectorTemp.Add(busInfoAndPos);
                }
                // Installed only after every entry decodes; on any exception the returned vector
                // keeps its empty default list.
                busInfoAndPosVector.set_BusInfoAndPosVector(busInfoAndPosVectorTemp);
                mReadMsg.close();
            }
            catch (Exception)
            { }
            return busInfoAndPosVector;
        } 

        public void set_BusInfoAndPosVector(List<BusInfoAndPos> busInfoAndPosVector)
        {
            _busInfoAndPosVector = busInfoAndPosVector;
        }

        public List<BusInfoAndPos> get_BusInfoAndPosVector()
        {
            return _busInfoAndPosVector;
        }
    }
}
