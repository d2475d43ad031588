/*
 * Holds a list of Transfer objects and converts it to and from bytes, using the same
 * count-then-length-prefixed layout as BusLineStationsVer2. ZZTransferSearchRequest parses the
 * server reply with deserialize and stores the result on CommonParameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBus.Common;

namespace MyBus.Models
{
    public class TransferVector : ISendContent
    {
        /// <summary>
        /// Typed as List&lt;object&gt;, but serialize casts every element to Transfer. It starts
        /// empty, so getTransferVector on a fresh object returns an empty list, not null.
        /// </summary>
        private List<object> transferVector = new List<object>();
        public byte[] serialize()
        {
            BinaryStream os = new BinaryStream();
            try
            {
                os.writeInt(transferVector.Count);
                for (int i = 0; i < transferVector.Count; i++)
                {
                    // A non-Transfer element throws InvalidCastException here, which the catch
                    // swallows, cutting the output off at that element.
                    Transfer transfer = (Transfer)transferVector[i];
                    os.writeInt(transfer.serialize().Length);
                    os.writeBytes(transfer.serialize());
                }
                os.close();
            }
            catch (Exception)
            {

            }
            return os.toBytes();
        }
         
        public static TransferVector deserialize(byte[] data)
        {
            TransferVector transferVectorObj = new TransferVector();
            List<object> _transferVector = new List<object>();
            BinaryStream inf = new BinaryStream(data);
            try
            {
                int _transferVector_count = inf.readInt();
                // The same bound as in BusLineStationsVer2: every entry needs a four-byte prefix,
                // so a count above data.Length / 4 is rejected and the initial empty list stays.
                if (_transferVector_count > data.Length / 4)
                {
                    throw new FormatException();
                }
                for (int i = 0; i < _transferVector_count; i++)
                {
                    int _transfer_size = inf.readInt();
                    if (_transfer_size < 0 || _transfer_size > data.Length)
                    {
                        throw new FormatException();
                    }
                    byte[] _transfer = inf.readBytes(_transfer_size);
                    // Transfer.deserialize catches its own errors, so a damaged item still adds a
                    // Transfer with default fields instead of stopping the loop.
                    _transferVector.Add(Transfer.deserialize(_transfer));
                }
                // The list is replaced only after every item is parsed; an exception before this
                // point keeps the initial empty list.
                transferVectorObj.setTransferVector(_transferVector);
                inf.close();
            }
            catch (Exception)
            {

            }

            return transferVectorObj;
        }
        public List<object> getTransferVector()
        {
            return transferVector;
        }

        public void setTransferVector(List<object> transferVector)
        {
            this.transferVector = transferVector;
        }
    }
}
