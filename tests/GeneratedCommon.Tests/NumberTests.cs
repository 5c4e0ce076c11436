/*
 * Checks that each kind round trips through Number's constructor and explicit cast. Integer casts
 * keep the low-order bytes, while a float cast of an integer throws. A null nullable gives a
 * Number that is null and reads as nothing.
 */
using System;
using GeneratedCommon.Serialization;
using Xunit;

namespace GeneratedCommon.Tests
{
    public class NumberTests
    {
        [Fact]
        public void EachKind_RoundTripsThroughItsConstructorAndCast()
        {
            var date = new DateTime(2026, 12, 13, 19, 21, 6);
            var offsetDate = new DateTimeOffset(date, TimeSpan.FromHours(9));

            Assert.True((bool)new Number(true));
            Assert.Equal((byte)200, (byte)new Number((byte)200));
            Assert.Equal((sbyte)-5, (sbyte)new Number((sbyte)-5));
            Assert.Equal((short)-300, (short)new Number((short)-300));
            Assert.Equal((ushort)60000, (ushort)new Number((ushort)60000));
            Assert.Equal(-70000, (int)new Number(-70000));
            Assert.Equal(4000000000u, (uint)new Number(4000000000u));
            Assert.Equal(long.MinValue, (long)new Number(long.MinValue));
            Assert.Equal(ulong.MaxValue, (ulong)new Number(ulong.MaxValue));
            Assert.Equal(1.5f, (float)new Number(1.5f));
            Assert.Equal(2.25, (double)new Number(2.25));
            Assert.Equal(date, (DateTime)new Number(date));
            Assert.Equal(TimeSpan.FromTicks(-12345), (TimeSpan)new Number(TimeSpan.FromTicks(-12345)));

            var offsetBack = (DateTimeOffset)new Number(offsetDate);
            // DateTimeOffset equality compares only the instant, so the offset is checked on its
            // own just below.
            Assert.Equal(offsetDate, offsetBack);
            Assert.Equal(TimeSpan.FromHours(9), offsetBack.Offset);
        }

        [Fact]
        public void IntegerCasts_ReadTheLowBytes_AndAFloatCastOfAnIntegerThrows()
        {
            // 300 is 0x12C, and its low byte 0x2C is 44.
            Assert.Equal((byte)44, (byte)new Number(300));
            // The expected value has all 64 bits set, so sbyte -1 is held sign-extended.
            Assert.Equal(18446744073709551615UL, (ulong)new Number((sbyte)-1));
            // A Number built from an int is not converted to float, and the cast throws.
            Assert.Throws<InvalidCastException>(() => (float)new Number(1));
        }

        [Fact]
        public void NullNullable_IsNull()
        {
            var n = (Number)(int?)null;

            Assert.True(n.IsNull);
            Assert.False(n.TryGet(out int _));
            // A null Number formats as the empty string.
            Assert.Equal("", n.ToString());
        }
    }
}
