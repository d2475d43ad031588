/*
 * Holds one integer counter setting, defaulting to 6, and converts it to and from bytes through
 * BinaryStream; serialize writes the single int and deserialize reads it back from the same
 * position.
 */
using System;
using MyBus.Common;

namespace MyBus.Models
{
    public class CounterParam:ISendContent
    {

        /** 统计类型 */
        private int visitType = 6;

        public int getVisitType()
        {
            return visitType;
        }

        public void setVisitType(int visitType)
        {
            this.visitType = visitType;
        }

        /// <summary>
        /// Exceptions from writing are swallowed, and the stream's bytes are returned either way.
        /// </summary>
        public byte[] serialize()
        {
            BinaryStream dataOutput = new BinaryStream();
            try
            {
                dataOutput.writeInt(visitType);
                dataOutput.close();
            }
            catch (Exception e)
            {
            }
            return dataOutput.toBytes();
        }

        /// <summary>
        /// If the read fails, the exception is dropped and the returned object keeps the default 6.
        /// </summary>
        public static CounterParam deserialize(byte[] data)
        {
            CounterParam stationQueryParam = new CounterParam();
            BinaryStream dataInput = new BinaryStream(data);
            try
            {
                stationQueryParam.setVisitType(dataInput.readInt());
                dataInput.close();
            }
            catch (Exception e)
            {
            }
            return stationQueryParam;
        }
    }
}
