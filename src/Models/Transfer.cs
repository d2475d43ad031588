/*
 * Holds one transfer record (a type code, start, end and change station names, start and end route
 * numbers, station orders, direction strings and route ids) and converts it to and from bytes.
 * serialize and deserialize walk all fourteen fields in the same fixed order: one int, five
 * strings, two ints, two strings and four ints. TransferVector wraps each record's bytes in a
 * length prefix and keeps a list of them.
 */
using System;
using MyBus.Common;

namespace MyBus.Models
{
    /// <summary>
    /// The setters store values as given, with no checks, so a null string can replace an empty
    /// default.
    /// </summary>
    public class Transfer : ISendContent
    {
        private int transferType;
        /// <summary>
        /// String fields start as empty strings, not null. A Transfer made with new and serialized
        /// untouched writes empty strings, and deserialize leaves any unread strings empty.
        /// </summary>
        private string startStationName = "";
        private string endStationName = "";
        private string changeStatioName = "";
        private string startRouteNumber = "";
        private string endRouteNumber = "";
        private int startStationOrder;
        private int endStationOrder;
        private string startUpperOrDown = "";
        private string endUpperOrDown = "";
        /// <summary>
        /// Stored and sent as plain ints; no code here checks them against startStationOrder or
        /// endStationOrder.
        /// </summary>
        private int changeStationOrderInStartRouteNumber;
        private int changeStationOrderInEndRouteNumber;
        private int startRouteId;
        private int endRouteId;

        /// <summary>
        /// Each accessor maps to one field and has no side effects. deserialize bypasses them and
        /// assigns the fields directly.
        /// </summary>
        public int getTransferType()
        {
            return transferType;
        }
        public void setTransferType(int transferType)
        {
            this.transferType = transferType;
        }
        public string getStartStationName()
        {
            return startStationName;
        }
        public void setStartStationName(string startStationName)
        {
            this.startStationName = startStationName;
        }
        public string getEndStationName()
        {
            return endStationName;
        }
        public void setEndStationName(string endStationName)
        {
            this.endStationName = endStationName;
        }
        public string getChangeStatioName()
        {
            return changeStatioName;
        }
        public void setChangeStatioName(string changeStatioName)
        {
            this.changeStatioName = changeStatioName;
        }
        public string getStartRouteNumber()
        {
            return startRouteNumber;
        }
        public void setStartRouteNumber(string startRouteNumber)
        {
            this.startRouteNumber = startRouteNumber;
        }
        public string getEndRouteNumber()
        {
            return endRouteNumber;
        }
        public void setEndRouteNumber(string endRouteNumber)
        {
            this.endRouteNumber = endRouteNumber;
        }
        public int getStartStationOrder()
        {
            return startStationOrder;
        }
        public void setStartStationOrder(int startStationOrder)
        {
            this.startStationOrder = startStationOrder;
        }
        public int getEndStationOrder()
        {
            return endStationOrder;
        }
        public void setEndStationOrder(int endStationOrder)
        {
            this.endStationOrder = endStationOrder;
        }
        public string getStartUpperOrDown()
        {
            return startUpperOrDown;
        }
        public void setStartUpperOrDown(string startUpperOrDown)
        {
            this.startUpperOrDown = startUpperOrDown;
        }
        public string getEndUpperOrDown()
        {
            return endUpperOrDown;
        }
        public void setEndUpperOrDown(string endUpperOrDown)
        {
            this.endUpperOrDown = endUpperOrDown;
        }
        public int getChangeStationOrderInStartRouteNumber()
        {
            return changeStationOrderInStartRouteNumber;
        }
        public void setChangeStationOrderInStartRouteNumber(int changeStationOrderInStartRouteNumber)
        {
            this.changeStationOrderInStartRouteNumber = changeStationOrderInStartRouteNumber;
        }
        public int getChangeStationOrderInEndRouteNumber()
        {
            return changeStationOrderInEndRouteNumber;
        }
        public void setChangeStationOrderInEndRouteNumber(int changeStationOrderInEndRouteNumber)
        {
            this.changeStationOrderInEndRouteNumber = changeStationOrderInEndRouteNumber;
        }
        public int getStartRouteId()
        {
            return startRouteId;
        }
        public void setStartRouteId(int startRouteId)
        {
            this.startRouteId = startRouteId;
        }
        public int getEndRouteId()
        {
            return endRouteId;
        }
        public void setEndRouteId(int endRouteId)
        {
            this.endRouteId = endRouteId;
        }
        /// <summary>
        /// Each write must be matched by a read at the same position in deserialize, because adding
        /// a field on one side only shifts every later field on the other. Exceptions are
        /// swallowed, so the bytes may end partway.
        /// </summary>
        public byte[] serialize()
        {
            BinaryStream os = new BinaryStream();
            try
            {
                os.writeInt(transferType);
                os.writeUTF(startStationName);
                os.writeUTF(endStationName);
                os.writeUTF(changeStatioName);
                os.writeUTF(startRouteNumber);
                os.writeUTF(endRouteNumber);
                os.writeInt(startStationOrder);
                os.writeInt(endStationOrder);
                os.writeUTF(startUpperOrDown);
                os.writeUTF(endUpperOrDown);
                os.writeInt(changeStationOrderInStartRouteNumber);
                os.writeInt(changeStationOrderInEndRouteNumber);
                os.writeInt(startRouteId);
                os.writeInt(endRouteId);
                os.close();
            }
            catch (Exception)
            {

            }
            return os.toBytes();
        }
        /// <summary>
        /// Reads the fields in the order serialize wrote them. If a read throws, the exception is
        /// swallowed and the object comes back with the fields read so far plus defaults. For
        /// example, data that ends after startRouteNumber gives an empty endRouteNumber and 0 in
        /// every later int.
        /// </summary>
        public static Transfer deserialize(byte[] data)
        {
            Transfer transferObj = new Transfer();
            BinaryStream inf = new BinaryStream(data);
            try
            {
                transferObj.transferType = inf.readInt();
                transferObj.startStationName = inf.readUTF();
                transferObj.endStationName = inf.readUTF();
                transferObj.changeStatioName = inf.readUTF();
                transferObj.startRouteNumber = inf.readUTF();
                transferObj.endRouteNumber = inf.readUTF();
                transferObj.startStationOrder = inf.readInt();
                transferObj.endStationOrder = inf.readInt();
                transferObj.startUpperOrDown = inf.readUTF();
                transferObj.endUpperOrDown = inf.readUTF();
                transferObj.changeStationOrderInStartRouteNumber = inf.readInt();
                transferObj.changeStationOrderInEndRouteNumber = inf.readInt();
                transferObj.startRouteId = inf.readInt();
                transferObj.endRouteId = inf.readInt();
                inf.close();
            }
            catch (Exception)
            {

            }

            return transferObj;
        }
    }
}
