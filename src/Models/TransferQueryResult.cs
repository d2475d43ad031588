/*
 * Keeps a list of Transfer results and converts it to and from bytes through BinaryStream.
 * serialize writes the count, then each transfer's serialized length followed by its bytes.
 * deserialize reads that sequence back and rebuilds each entry with Transfer.deserialize, so the
 * two sides must keep the same layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBus.Common;

namespace MyBus.Models
{
    public class TransferQueryResult
    {
        private List<Transfer> transfers = new List<Transfer>();

        public List<Transfer> getTransfers()
        {
            return transfers;
        }
       

        public void setTransfers(List<Transfer> transfers)
        {
            this.transfers = transfers;
        }
        

        public byte[] serialize()
        {
            BinaryStream bs = new BinaryStream();
            try
            {
                bs.writeInt(transfers.Count);
                for(int i=0;i<transfers.Count;i++)
                {
				   Transfer item=transfers[i];
				   // The length prefix lets deserialize slice out exactly one transfer's bytes.
				   // item.serialize() is called twice, and both calls must return the same bytes.
				   bs.writeInt(item.serialize().Length);
				   bs.writeBytes(item.serialize());
                }
                bs.close();
            }
            catch (System.Exception e)
            {
               
            }
            return bs.toBytes();

        }
        public static TransferQueryResult deserialize(byte[] data)
        {

            BinaryStream bs = new BinaryStream(data);
            TransferQueryResult transferqueryresult=new TransferQueryResult();
            try
            {
                int count = bs.readInt();
                List<Transfer> translist = new List<Transfer>();
                for (int i = 0; i < count; i++)
                {

                    int length = bs.readInt();
                    byte[] item = new byte[length];
                    item = bs.readBytes(length);
                    translist.Add(Transfer.deserialize(item));

                }
                // The list is assigned only after all entries are read, so a read that throws
                // returns a result holding its empty initial list.
                transferqueryresult.setTransfers(translist);
                bs.close();
            }
            catch (System.Exception e)
            {

            }

            return transferqueryresult;


        }
    }
}
