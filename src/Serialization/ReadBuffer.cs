/*
 * Reads primitive values in sequence from a window of a byte array that runs from Offset up to,
 * but not including, Last, and advances Offset by the size of each value read. Every read first
 * checks that enough bytes remain and throws FormatException if they do not, leaving the position
 * unchanged. Because it is a mutable struct, each copy has its own position: reading through a
 * copy, including one passed by value, does not advance the original.
 */
using System;
using System.Buffers.Binary;
using System.Linq;
using System.Text;
using GeneratedCommon.Collections;

namespace GeneratedCommon.Serialization
{
    public struct ReadBuffer
    {
        private byte[] Array;
        private int Offset;
        private int Last;

        public bool IsEmpty => Offset == Last;

        /// <summary>
        /// Last is exclusive, so a segment at offset 4 with count 10 covers bytes 4 through 13.
        /// </summary>
        public ReadBuffer(ArraySegment<byte> a): this(a.Array, a.Offset, a.Offset + a.Count)
        {
        }
        
        public ReadBuffer(byte[] array, int offset, int last)
        {
            Array = array;
            Offset = offset;
            Last = last;
        }

        public byte ReadByte()
        {
            if (Last == Offset) throw new FormatException();
            var ret = Array[Offset];
            Offset += 1;
            return ret;
        }

        public string ReadString(Encoding enc, int length)
        {
            // The length counts bytes, not characters; a negative or overlong length throws before
            // any decoding.
            if (length < 0 || Last - Offset < length) throw new FormatException();
            var ret = enc.GetString(Array, Offset, length);
            Offset += length;
            return ret;
        }

        public byte[] ReadBytes(int length)
        {
            if (length < 0 || Last - Offset < length) throw new FormatException();
            // Allocates a fresh array of exactly length bytes, which Copy then fills from the
            // current position.
            var ret = new byte[length];
            ArraySegmentExtensions.Copy(Array, Offset, ret, 0, length);
            
            Offset += length;

            return ret;
        }

        public ushort ReadUInt16()
        {
            // Requires two bytes to remain: with Offset 10 and Last 11 this throws, while with
            // Last 12 it reads bytes 10 and 11 and leaves IsEmpty true.
            if (Last < Offset + 2) throw new FormatException();
            // Byte order is decided by the ReadUInt16 extension on the array, not by this method.
            var ret = Array.ReadUInt16(Offset);
            Offset += 2;

            return ret;
        }
        
        public uint ReadUInt32()
        {
            if (Last < Offset + 4) throw new FormatException();
            var ret = Array.ReadUInt32(Offset);
            Offset += 4;

            return ret;
        }
        
        public ulong ReadUInt64()
        {
            if (Last < Offset + 8) throw new FormatException();
            var ret = Array.ReadUInt64(Offset);
            Offset += 8;

            return ret;
        }

        public short ReadInt16()
        {
            if (Last < Offset + 2) throw new FormatException();
            var ret = Array.ReadInt16(Offset);
            Offset += 2;

            return ret;
        }
        
        public int ReadInt32()
        {
            if (Last < Offset + 4) throw new FormatException();
            var ret = Array.ReadInt32(Offset);
            Offset += 4;

            return ret;
        }
        
        public long ReadInt64()
        {
            if (Last < Offset + 8) throw new FormatException();
            var ret = Array.ReadInt64(Offset);
            Offset += 8;

            return ret;
        }
        
        public float ReadSingle()
        {
            if (Last < Offset + 4) throw new FormatException();
            var ret = Array.ReadSingle(Offset);
            Offset += 4;

            return ret;
        }
        
        public double ReadDouble()
        {
            if (Last < Offset + 8) throw new FormatException();
            var ret = Array.ReadDouble(Offset);
            Offset += 8;

            return ret;
        }
    }
}
