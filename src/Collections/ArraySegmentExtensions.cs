/*
 * Copies byte ranges between arrays and reads fixed-size little-endian integers and floats that
 * start at a given index, whatever the machine's own byte order.
 */
using System;
using System.Buffers.Binary;

namespace GeneratedCommon.Collections
{
    /// <summary>
    /// Copies between byte arrays and reads little-endian values at an index of one.
    /// </summary>
    public static class ArraySegmentExtensions
    {
        /// <summary>
        /// Buffer.BlockCopy counts in bytes. Both ranges must lie inside their arrays, or it throws
        /// instead of copying part.
        /// </summary>
        public static void Copy(byte[] source, int sourceOffset, byte[] destination, int destinationOffset, int count)
        {
            Buffer.BlockCopy(source, sourceOffset, destination, destinationOffset, count);
        }

        /// <summary>
        /// Each reader spans from index to the array's end and uses only the first 2, 4 or 8 bytes.
        /// Fewer bytes remaining throws ArgumentOutOfRangeException. For example, bytes 02 01 at
        /// index read as 0x0102.
        /// </summary>
        public static ushort ReadUInt16(this byte[] array, int index) => BinaryPrimitives.ReadUInt16LittleEndian(array.AsSpan(index));

        public static uint ReadUInt32(this byte[] array, int index) => BinaryPrimitives.ReadUInt32LittleEndian(array.AsSpan(index));

        public static ulong ReadUInt64(this byte[] array, int index) => BinaryPrimitives.ReadUInt64LittleEndian(array.AsSpan(index));

        public static short ReadInt16(this byte[] array, int index) => BinaryPrimitives.ReadInt16LittleEndian(array.AsSpan(index));

        public static int ReadInt32(this byte[] array, int index) => BinaryPrimitives.ReadInt32LittleEndian(array.AsSpan(index));

        public static long ReadInt64(this byte[] array, int index) => BinaryPrimitives.ReadInt64LittleEndian(array.AsSpan(index));

        public static float ReadSingle(this byte[] array, int index) => BinaryPrimitives.ReadSingleLittleEndian(array.AsSpan(index));

        public static double ReadDouble(this byte[] array, int index) => BinaryPrimitives.ReadDoubleLittleEndian(array.AsSpan(index));
    }
}
