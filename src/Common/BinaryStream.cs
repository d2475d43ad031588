/*
 * Encodes values into bytes and decodes them back. The no-argument constructor writes into an
 * in-memory buffer that toBytes copies out, while the byte-array and stream constructors read from
 * the given source. Each read method takes an exact byte count from the private read helper and
 * builds the value most significant byte first, and each write method emits bytes in that same
 * order, so a value reads back with its matching read method. toBytes needs a stream made by the
 * no-argument constructor, since only that one sets written.
 */
using System;
using System.IO;
using System.Text;

namespace MyBus.Common
{
    /// <summary>
    /// The server's binary format, which follows Java's DataInput/DataOutput: ints, shorts and
    /// doubles big-endian, a boolean as one byte, and UTF as a two-byte byte count followed by the
    /// UTF-8 bytes. Reading past the end throws, which is how the deserializers stop.
    /// </summary>
    public class BinaryStream
    {
        private Stream stream;
        private MemoryStream written;

        public BinaryStream()
        {
            written = new MemoryStream();
            stream = written;
        }

        public BinaryStream(byte[] data)
            : this(new MemoryStream(data))
        {
        }

        public BinaryStream(Stream input)
        {
            stream = input;
        }

        private byte[] read(int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                // Stream.Read may return fewer bytes than asked, so the loop keeps filling the
                // rest of the buffer until count bytes have arrived.
                int n = stream.Read(buffer, offset, count - offset);
                if (n <= 0)
                    throw new EndOfStreamException();
                offset += n;
            }
            return buffer;
        }

        private long readLong()
        {
            byte[] b = read(8);
            long value = 0;
            for (int i = 0; i < 8; i++)
                value = (value << 8) | b[i];
            return value;
        }

        public int readInt()
        {
            byte[] b = read(4);
            return b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3];
        }

        public short readShort()
        {
            byte[] b = read(2);
            // The short cast restores the sign: bytes FF FE give 65534, which becomes -2.
            return (short)(b[0] << 8 | b[1]);
        }

        public double readDouble()
        {
            return BitConverter.Int64BitsToDouble(readLong());
        }

        public bool readBoolean()
        {
            return read(1)[0] != 0;
        }

        public string readUTF()
        {
            // The ushort cast undoes writeShort's wrap for long strings: a 40000-byte string is
            // stored as the short -25536 and reads back as 40000.
            int length = (ushort)readShort();
            return Encoding.UTF8.GetString(read(length), 0, length);
        }

        public byte[] readBytes(int count)
        {
            return read(count);
        }

        public void writeInt(int value)
        {
            stream.Write(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
        }

        public void writeShort(short value)
        {
            stream.Write(new byte[] { (byte)(value >> 8), (byte)value }, 0, 2);
        }

        public void writeDouble(double value)
        {
            long bits = BitConverter.DoubleToInt64Bits(value);
            // The high 32 bits go first, then the low 32, matching readLong's order.
            writeInt((int)(bits >> 32));
            writeInt((int)bits);
        }

        public void writeBoolean(bool value)
        {
            stream.WriteByte(value ? (byte)1 : (byte)0);
        }

        public void writeUTF(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            if (bytes.Length > ushort.MaxValue)
                throw new IOException("UTF string too long");
            writeShort((short)bytes.Length);
            writeBytes(bytes);
        }

        public void writeBytes(byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }

        public void close()
        {
            stream.Close();
        }

        /// <summary>
        /// Every byte written so far; a closed writer still gives them.
        /// </summary>
        public byte[] toBytes()
        {
            return written.ToArray();
        }
    }
}
