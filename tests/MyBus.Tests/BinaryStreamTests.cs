/*
 * Checks BinaryStream against a fixed big-endian byte layout, then round-trips values through it,
 * and finally checks that short input and a null string throw. Each value is written with one call
 * and, in the round trip, read back in the same order, because the stream has no markers between
 * values.
 */
using System;
using System.IO;
using MyBus.Common;
using Xunit;

namespace MyBus.Tests
{
    public class BinaryStreamTests
    {
        [Fact]
        public void WritesJavaDataOutputLayout()
        {
            BinaryStream os = new BinaryStream();
            os.writeInt(0x01020304);
            os.writeShort(-2);
            os.writeDouble(1.5);
            os.writeBoolean(true);
            os.writeUTF("厦门a");
            os.close();
            // Expected bytes, traced: 0x01020304 is written high byte first. -2 as a 16-bit two's
            // complement value is FF FE. 1.5 as an IEEE 754 double is 3FF8 followed by six zero
            // bytes. true is a single 1. The string gets a two-byte length prefix of 7 (two 3-byte
            // UTF-8 characters plus 'a'), then its UTF-8 bytes.
            Assert.Equal(new byte[] {
                1, 2, 3, 4,
                0xFF, 0xFE,
                0x3F, 0xF8, 0, 0, 0, 0, 0, 0,
                1,
                0, 7, 0xE5, 0x8E, 0xA6, 0xE9, 0x97, 0xA8, (byte)'a' }, os.toBytes());
        }

        [Fact]
        public void ReadsWhatItWrites()
        {
            BinaryStream os = new BinaryStream();
            os.writeInt(-7);
            os.writeShort(300);
            os.writeDouble(118.0891);
            os.writeBoolean(false);
            os.writeUTF("火车站");
            os.writeBytes(new byte[] { 9, 8 });
            BinaryStream istream = new BinaryStream(new MemoryStream(os.toBytes()));
            Assert.Equal(-7, istream.readInt());
            Assert.Equal(300, istream.readShort());
            Assert.Equal(118.0891, istream.readDouble());
            Assert.False(istream.readBoolean());
            Assert.Equal("火车站", istream.readUTF());
            Assert.Equal(new byte[] { 9, 8 }, istream.readBytes(2));
            // Any nonzero byte reads as true, not only 1.
            Assert.True(new BinaryStream(new byte[] { 2 }).readBoolean());
        }

        [Fact]
        public void ReadingPastTheEndOrWritingNullThrows()
        {
            // Only three bytes are given for a four-byte int. On the next line, the string's
            // length prefix says 5 bytes, but only one byte follows it.
            Assert.ThrowsAny<Exception>(() => new BinaryStream(new byte[] { 0, 0, 1 }).readInt());
            Assert.ThrowsAny<Exception>(() => new BinaryStream(new byte[] { 0, 5, 65 }).readUTF());
            Assert.ThrowsAny<Exception>(() => new BinaryStream(new byte[0]).readBoolean());
            Assert.ThrowsAny<Exception>(() => new BinaryStream().writeUTF(null));
        }
    }
}
