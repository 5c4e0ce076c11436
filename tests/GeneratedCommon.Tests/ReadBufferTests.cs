/*
 * Checks that ReadBuffer reads little-endian values, strings and byte runs in order from a segment
 * that starts past the array's first byte. It also checks that a read running past the end throws
 * FormatException and leaves the position where it was.
 */
using System;
using System.IO;
using System.Text;
using GeneratedCommon.Serialization;
using Xunit;

namespace GeneratedCommon.Tests
{
    public class ReadBufferTests
    {
        [Fact]
        public void Reads_LittleEndianValues_FromASegmentAtAnOffset()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // 0xEE sits before the segment's offset of 1, so a read that ignored the offset would
            // return it instead of 7.
            writer.Write((byte)0xEE);
            writer.Write((byte)7);
            // BinaryWriter always writes little-endian, so these bytes are 02 01.
            writer.Write((ushort)0x0102);
            writer.Write(0x01020304u);
            writer.Write(0x0102030405060708ul);
            writer.Write((short)-2);
            writer.Write(-3);
            writer.Write(-4L);
            writer.Write(1.5f);
            writer.Write(2.25);
            // Write(byte[]) writes raw bytes with no length prefix, so ReadString is given the
            // count 2.
            writer.Write(Encoding.UTF8.GetBytes("hi"));
            writer.Write(new byte[] { 9, 8 });
            var data = stream.ToArray();

            var buffer = new ReadBuffer(new ArraySegment<byte>(data, 1, data.Length - 1));

            Assert.Equal(7, buffer.ReadByte());
            Assert.Equal(0x0102, buffer.ReadUInt16());
            Assert.Equal(0x01020304u, buffer.ReadUInt32());
            Assert.Equal(0x0102030405060708ul, buffer.ReadUInt64());
            Assert.Equal(-2, buffer.ReadInt16());
            Assert.Equal(-3, buffer.ReadInt32());
            Assert.Equal(-4L, buffer.ReadInt64());
            Assert.Equal(1.5f, buffer.ReadSingle());
            Assert.Equal(2.25, buffer.ReadDouble());
            Assert.Equal("hi", buffer.ReadString(Encoding.UTF8, 2));
            Assert.Equal(new byte[] { 9, 8 }, buffer.ReadBytes(2));
            // Every byte after the offset has been read, so the buffer is empty.
            Assert.True(buffer.IsEmpty);
        }

        [Fact]
        public void ReadPastLast_ThrowsFormatException_AndLeavesThePosition()
        {
            // The reads below show that only bytes 2 and 3 are readable here: ReadUInt16 takes
            // both, and then even one more byte fails.
            var buffer = new ReadBuffer(new byte[] { 1, 2, 3, 4 }, 1, 3);

            Assert.Throws<FormatException>(() => buffer.ReadUInt32());
            Assert.Throws<FormatException>(() => buffer.ReadBytes(3));
            // Byte 2 is the low byte and byte 3 the high one. Getting them shows the failed reads
            // above did not advance the position.
            Assert.Equal(0x0302, buffer.ReadUInt16());
            Assert.Throws<FormatException>(() => buffer.ReadByte());
        }
    }
}
