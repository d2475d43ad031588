/*
 * Holds a list of RTimeInfo records and converts it to and from bytes. The layout is a record
 * count, then each record's byte length followed by its bytes. deserialize reads that same layout
 * back.
 */
using global::System;
using System.Collections.Generic;
using MyBus.Common;

namespace MyBus.Models
{
    public class RTimeVector : ISendContent
    {
        private List<RTimeInfo> rTimeVector = new List<RTimeInfo>();

        public byte[] serialize()
        {
            BinaryStream obj = new BinaryStream();
            try
            {
                obj.writeInt(rTimeVector.Count);
                //写入数据
                for (int i = 0; i < rTimeVector.Count; i++)
                {
                    RTimeInfo rt = rTimeVector[i];
                    // The length prefix lets the reader cut out each record's bytes.
                    obj.writeInt(rt.serialize().Length);
                    obj.writeBytes(rt.serialize());
                }
                obj.close();
            }
            catch (Exception e) { }
            return obj.toBytes();
        }

        public static RTimeVector deserialize(byte[] data)
        {
            int cout;
            RTimeVector ret = new RTimeVector();
            List<RTimeInfo> rtv = new List<RTimeInfo>();
            BinaryStream strm = new BinaryStream(data);
            try
            {
                //读取数据
                cout = strm.readInt();
                // Each entry needs at least a four-byte length, so a count above data.Length / 4
                // is rejected; 40 bytes allow at most 10.
                if (cout < 0 || cout > data.Length / 4)
                {
                    throw new FormatException();
                }
                for (int j = 0; j < cout; j++)
                {
                    int lenth = strm.readInt();
                    // A length outside 0 to data.Length is rejected before any bytes are read.
                    if (lenth < 0 || lenth > data.Length)
                    {
                        throw new FormatException();
                    }
                    byte[] bytes = strm.readBytes(lenth);
                    RTimeInfo rtfo = RTimeInfo.deserialize(bytes);
                    rtv.Add(rtfo);
                }
                
                // The list replaces the empty default only after every record parses, so a failed
                // read returns an empty vector.
                ret.setRTimeVectorVector(rtv);
                strm.close();
            }
            catch (Exception e) { }
            return ret;
        }

        public List<RTimeInfo> getRTimeVectorVector()
        {   
            return rTimeVector;
        }

        public void setRTimeVectorVector(List<RTimeInfo> rTimeVector)
        {
            this.rTimeVector = rTimeVector;
        }
        
    }
}
