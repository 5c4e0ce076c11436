/*
 * Holds one scalar (a bool, any integer width, float, double, DateTime, DateTimeOffset or
 * TimeSpan) in a fixed-size tagged struct whose value bytes overlap at offset 0, with a type tag
 * stored beside them. Values come in through the typed constructors or the explicit conversions to
 * Number, and each of these records the tag. Values go out through explicit conversions back to a
 * CLR type, which switch on the tag and throw InvalidCastException when the stored kind is not
 * accepted. All integer kinds convert to one another by reinterpreting the shared bytes, the
 * floating kinds convert only among themselves, and bool and the date and time kinds convert only
 * to themselves. TryGet wraps these conversions so that only a null tag yields false.
 */
using System;
using System.Runtime.InteropServices;

namespace GeneratedCommon.Serialization
{
    /// <summary>
    /// Every value field starts at byte 0, so all of them share one 8-byte slot: writing one field
    /// overwrites the others, and reading a narrower field returns the lowest-addressed bytes of
    /// whatever was last written. The tag sits at byte 8 and the DateTimeOffset offset at byte 10,
    /// both outside that slot, so storing a value never disturbs them.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct Number
    {
        /// <summary>
        /// Only the bool constructor writes _bool; because that constructor first runs this(), the
        /// other seven bytes of the slot stay zero.
        /// </summary>
        [FieldOffset(0)] private bool _bool;
        [FieldOffset(0)] private byte _byte;
        [FieldOffset(0)] private sbyte _sbyte;
        [FieldOffset(0)] private short _short;
        [FieldOffset(0)] private ushort _ushort;
        [FieldOffset(0)] private int _int;
        [FieldOffset(0)] private uint _uint;
        /// <summary>
        /// _long receives every signed integer, sign-extended to 64 bits, and also the tick count
        /// of DateTime, DateTimeOffset and TimeSpan.
        /// </summary>
        [FieldOffset(0)] private long _long;
        /// <summary>
        /// _ulong receives every unsigned integer, zero-extended to 64 bits, so each integer
        /// constructor writes all eight bytes and no leftover bytes show up in later narrower
        /// reads.
        /// </summary>
        [FieldOffset(0)] private ulong _ulong;
        [FieldOffset(0)] private float _float;
        /// <summary>
        /// _double, _long and _ulong span the whole 8-byte slot; the smaller fields cover only its
        /// first bytes.
        /// </summary>
        [FieldOffset(0)] private double _double;
        /// <summary>
        /// Every conversion operator, ToString and IsNull consult this tag; the raw properties
        /// below ignore it.
        /// </summary>
        [FieldOffset(8)] private NumberType _type;
        /// <summary>
        /// Offset in whole minutes, meaningful only when the tag is _DateTimeOffset; every other
        /// constructor leaves it zero through this().
        /// </summary>
        [FieldOffset(10)] private short _offset;
        
        /// <summary>
        /// Sets only the tag and leaves all value bytes zero, so internal code can build a Number
        /// of a given kind with no payload.
        /// </summary>
        internal Number(NumberType type) : this()
        {
            _type = type;
        }

        /// <summary>
        /// These properties read the shared slot through the named field with no tag check, so they
        /// reinterpret bits rather than convert: for a Number built from a double, Long returns the
        /// double's IEEE 754 bit pattern, not its truncated value.
        /// </summary>
        public bool Bool => _bool;
        public byte Byte => _byte;
        public sbyte Sbyte => _sbyte;
        public short Short => _short;
        public ushort Ushort => _ushort;
        public int Int => _int;
        public uint Uint => _uint;
        public long Long => _long;
        public ulong Ulong => _ulong;
        public float Float => _float;
        public double Double => _double;

        public Number(bool b) : this()
        {
            _bool = b;
            _type = NumberType._bool;
        }

        /// <summary>
        /// Only the low four bytes hold the float bits; this() has already zeroed the rest.
        /// </summary>
        public Number(float b) : this()
        {
            _float = b;
            _type = NumberType._float;
        }
        
        /// <summary>
        /// The double fills all eight bytes of the slot.
        /// </summary>
        public Number(double b) : this()
        {
            _double = b;
            _type = NumberType._double;
        }
        
        /// <summary>
        /// Assigning through _long sign-extends, so (Number)(sbyte)-1 fills all eight bytes with
        /// 0xFF; a later (byte) cast then returns 255 and a (ulong) cast returns
        /// 18446744073709551615.
        /// </summary>
        public Number(sbyte b) : this()
        {
            _long = b;
            _type = NumberType._sbyte;
        }
        
        public Number(short b) : this()
        {
            _long = b;
            _type = NumberType._short;
        }
        
        /// <summary>
        /// An int -2 is stored as a 64-bit -2, so (long) reads back -2 and (uint) reads back
        /// 4294967294.
        /// </summary>
        public Number(int b) : this()
        {
            _long = b;
            _type = NumberType._int;
        }
        
        public Number(long b) : this()
        {
            _long = b;
            _type = NumberType._long;
        }
        
        /// <summary>
        /// Unsigned values go through _ulong and are zero-extended, so (Number)(byte)200 reads back
        /// as -56 through (sbyte) and as 200 through (long).
        /// </summary>
        public Number(byte b) : this()
        {
            _ulong = b;
            _type = NumberType._byte;
        }
        
        public Number(ushort b) : this()
        {
            _ulong = b;
            _type = NumberType._ushort;
        }
        
        public Number(uint b) : this()
        {
            _ulong = b;
            _type = NumberType._uint;
        }
        
        /// <summary>
        /// A ulong above long.MaxValue keeps its bits, so (long) on it gives a negative number:
        /// ulong.MaxValue reads back as -1.
        /// </summary>
        public Number(ulong b) : this()
        {
            _ulong = b;
            _type = NumberType._ulong;
        }

        /// <summary>
        /// Conversions into Number are explicit and just call the matching constructor, which sets
        /// the tag.
        /// </summary>
        public static explicit operator Number(bool n) => new Number(n);
        /// <summary>
        /// A null bool? becomes new Number(), the zero-initialised struct whose tag is
        /// default(NumberType); a non-null value is stored like a plain bool.
        /// </summary>
        public static explicit operator Number(bool? n) => n == null ? new Number() : new Number(n.GetValueOrDefault());
        /// <summary>
        /// Returns false only when IsNull holds; any other kind still goes through the explicit
        /// bool conversion, which throws InvalidCastException for a non-bool tag instead of
        /// returning false.
        /// </summary>
        public bool TryGet(out bool n)
        {
            if (IsNull)
            {
                n = false;
                return false;
            }

            n = (bool) this;
            return true;
        }

        /// <summary>
        /// Uses the non-nullable bool conversion after the null check, so when the result is true
        /// the out value is never null.
        /// </summary>
        public bool TryGet(out bool? n)
        {
            if (IsNull)
            {
                n = null;
                return false;
            }

            n = (bool) this;
            return true;
        }
        
        public static explicit operator Number(byte n) => new Number(n);
        /// <summary>
        /// All the nullable conversions into Number follow one pattern: null becomes new Number(),
        /// and anything else is unwrapped and stored like the non-nullable value.
        /// </summary>
        public static explicit operator Number(byte? n) => n == null ? new Number() : new Number(n.GetValueOrDefault());
        /// <summary>
        /// Like every TryGet here, this checks only for null; a Number holding a float reaches
        /// (byte) this and throws.
        /// </summary>
        public bool TryGet(out byte n)
        {
            if (IsNull)
            {
                n = default;
                return false;
            }

            n = (byte) this;
            return true;
        }

        public bool TryGet(out byte? n)
        {
            if (IsNull)
            {
                n = default;
                return false;
            }

            n = (byte) this;
            return true;
        }
        
        public static explicit operator Number(sbyte n) => new Number(n);
        public static explicit operator Number(sbyte? n) => n == null ? new Number() : new Number(n.GetValueOrDefault());
        public bool TryGet(out sbyte n)
        {
            if (IsNull)
            {
                n = 0;
                return false;
            }

            n = (sbyte) this;
            return true;
        }

        public bool TryGet(out sbyte? n)
        {
            if (IsNull)
            {
                n = null;
                return false;
            }

            n = (sbyte) this;
            return true;
        }
        
        public static explicit operator Number(short n) => new Number(n);
        public static explicit operator Number(short? n) => n == null ? new Number() : new Number(n.GetValueOrDefault());
        public bool TryGet(out short n)
        {
            if (IsNull)
            {
                n = 0;
                return false;
            }

            n = (short) this;
            return true;
        }

        public bool TryGet(out short? n)
        {
            if (IsNull)
            {
                n = null;
                return false;
            }

            n = (short) this;
            return true;
        }
        
        public static explicit operator Number(ushort n) => new Number(n);
        public static explicit operator Number(ushort? n) => n == null ? new Number() : new Number(n.GetValueOrDefault());
        public bool TryGet(out ushort n)
        {
            if (IsNull)
            {
                n = 0;
                return false;
            }

            n = (ushort) this;
            return true;
        }

        public bool TryGet(out ushort? n)
        {
            if (IsNull)
            {
                n = null;
                return false;
            }

            n = (ushort) this;
            return true;
        }
        
        public static explicit operator Number(int n) => new Number(n);
        public static explicit operator Number(int? n) => n == null ? new Number() : new Number(n.GetValueOrDefault());
        /// <summary>
        /// For a Number built from long 4294967297 this returns true with n = 1 on little-endian
        /// hardware, because the int conversion keeps the low four bytes and does no range check.
        /// </summary>
        public bool TryGet(out int n)
        {
            if (IsNull)
            {
                n = 0;
                return false;
            }

            n = (int) this;
            return true;
        }

        public bool TryGet(out int? n)
        {
            if (IsNull)
            {
                n = null;
                return false;
            }

            n = (int) this;
            return true;
        }
        
        public static explicit operator Number(uint n) => new Number(n);
        public static explicit operator Number(uint? n) => n == null ? new Number() : new Number(n.GetValueOrDefault());
        public bool TryGet(out uint n)
        {
            if (IsNull)
            {
                n = 0;
                return false;
            }

            n = (uint) this;
            return true;
        }

        public bool TryGet(out uint? n)
        {
            if (IsNull)
            {
                n = null;
                return false;
            }

            n = (uint) this;
            return true;
        }
        
        public static explicit operator Number(long n) => new Number(n);
        public static explicit operator Number(long? n) => n == null ? new Number() : new Number(n.GetValueOrDefault());
        public bool TryGet(out long n)
        {
            if (IsNull)
            {
                n = 0;
                return false;
            }

            n = (long) this;
            return true;
        }

        public bool TryGet(out long? n)
        {
            if (IsNull)
            {
                n = null;
                return false;
            }

            n = (long) this;
            return true;
        }
        
        public static explicit operator Number(ulong n) => new Number(n);
        public static explicit operator Number(ulong? n) => n == null ? new Number() : new Number(n.GetValueOrDefault());
        /// <summary>
        /// A Number built from int -5 gives n = 18446744073709551611 here, because the int was
        /// sign-extended into _long and _ulong reads the same bits.
        /// </summary>
        public bool TryGet(out ulong n)
        {
            if (IsNull)
            {
                n = 0;
                return false;
            }

            n = (ulong) this;
            return true;
        }

        public bool TryGet(out ulong? n)
        {
            if (IsNull)
            {
                n = null;
                return false;
            }

            n = (ulong) this;
            return true;
        }
        
        /// <summary>
        /// The float keeps its own tag, so a later (double) widens it exactly, while any integer
        /// conversion throws.
        /// </summary>
        public static explicit operator Number(float n) => new Number(n);
        public static explicit operator Number(float? n) => n == null ? new Number() : new Number(n.GetValueOrDefault());
        /// <summary>
        /// A Number with an integer tag throws here, because the float conversion accepts only the
        /// _float and _double tags.
        /// </summary>
        public bool TryGet(out float n)
        {
            if (IsNull)
            {
                n = 0;
                return false;
            }

            n = (float) this;
            return true;
        }

        public bool TryGet(out float? n)
        {
            if (IsNull)
            {
                n = null;
                return false;
            }

            n = (float) this;
            return true;
        }
        
        public static explicit operator Number(double n) => new Number(n);
        public static explicit operator Number(double? n) => n == null ? new Number() : new Number(n.GetValueOrDefault());
        public bool TryGet(out double n)
        {
            if (IsNull)
            {
                n = 0;
                return false;
            }

            n = (double) this;
            return true;
        }

        public bool TryGet(out double? n)
        {
            if (IsNull)
            {
                n = null;
                return false;
            }

            n = (double) this;
            return true;
        }
        
        /// <summary>
        /// The constructor this calls is declared further down, with the other DateTime members.
        /// </summary>
        public static explicit operator Number(DateTime n) => new Number(n);
        public static explicit operator Number(DateTime? n) => n == null ? new Number() : new Number(n.GetValueOrDefault());
        /// <summary>
        /// The DateTime produced is rebuilt from the stored tick count alone; see the DateTime
        /// constructor for what that drops.
        /// </summary>
        public bool TryGet(out DateTime n)
        {
            if (IsNull)
            {
                n = default;
                return false;
            }

            n = (DateTime) this;
            return true;
        }

        public bool TryGet(out DateTime? n)
        {
            if (IsNull)
            {
                n = null;
                return false;
            }

            n = (DateTime) this;
            return true;
        }
        
        public static explicit operator Number(DateTimeOffset n) => new Number(n);
        public static explicit operator Number(DateTimeOffset? n) => n == null ? new Number() : new Number(n.GetValueOrDefault());
        public bool TryGet(out DateTimeOffset n)
        {
            if (IsNull)
            {
                n = default;
                return false;
            }

            n = (DateTimeOffset) this;
            return true;
        }

        public bool TryGet(out DateTimeOffset? n)
        {
            if (IsNull)
            {
                n = null;
                return false;
            }

            n = (DateTimeOffset) this;
            return true;
        }
        
        public static explicit operator Number(TimeSpan n) => new Number(n);
        public static explicit operator Number(TimeSpan? n) => n == null ? new Number() : new Number(n.GetValueOrDefault());
        public bool TryGet(out TimeSpan n)
        {
            if (IsNull)
            {
                n = default;
                return false;
            }

            n = (TimeSpan) this;
            return true;
        }

        public bool TryGet(out TimeSpan? n)
        {
            if (IsNull)
            {
                n = null;
                return false;
            }

            n = (TimeSpan) this;
            return true;
        }
        
        /// <summary>
        /// Accepts all eight integer tags and returns the low byte of the shared slot with no range
        /// check, so on little-endian hardware an int 300 (0x12C) converts to 44; bool, floating,
        /// date/time and null tags throw.
        /// </summary>
        public static explicit operator byte(Number n)
        {
            switch (n._type)
            {
                case NumberType._byte:
                case NumberType._sbyte:
                case NumberType._short:
                case NumberType._ushort:
                case NumberType._int:
                case NumberType._uint:
                case NumberType._long:
                case NumberType._ulong:
                    return n._byte;
            }

            throw new InvalidCastException("cannot convert to byte. actual: " + n._type);
        }
        
        /// <summary>
        /// Same rule as the byte conversion, except that a _null tag returns null instead of
        /// throwing.
        /// </summary>
        public static explicit operator byte?(Number n)
        {
            switch (n._type)
            {
                case NumberType._null:
                    return null;

                case NumberType._byte:
                case NumberType._sbyte:
                case NumberType._short:
                case NumberType._ushort:
                case NumberType._int:
                case NumberType._uint:
                case NumberType._long:
                case NumberType._ulong:
                    return n._byte;
            }

            throw new InvalidCastException("cannot convert to byte. actual: " + n._type);
        }
        
        /// <summary>
        /// Reads the low byte as signed, so a ushort 255 gives -1 and a long -129 gives 127.
        /// </summary>
        public static explicit operator sbyte(Number n)
        {
            switch (n._type)
            {
                case NumberType._byte:
                case NumberType._sbyte:
                case NumberType._short:
                case NumberType._ushort:
                case NumberType._int:
                case NumberType._uint:
                case NumberType._long:
                case NumberType._ulong:
                    return n._sbyte;
            }

            throw new InvalidCastException("cannot convert to sbyte. actual: " + n._type);
        }
        
        public static explicit operator sbyte?(Number n)
        {
            switch (n._type)
            {
                case NumberType._null:
                    return null;

                case NumberType._byte:
                case NumberType._sbyte:
                case NumberType._short:
                case NumberType._ushort:
                case NumberType._int:
                case NumberType._uint:
                case NumberType._long:
                case NumberType._ulong:
                    return n._sbyte;
            }

            throw new InvalidCastException("cannot convert to sbyte. actual: " + n._type);
        }

        /// <summary>
        /// Reads the low two bytes as signed, so an int 40000 becomes -25536.
        /// </summary>
        public static explicit operator short(Number n)
        {
            switch (n._type)
            {
                case NumberType._byte:
                case NumberType._sbyte:
                case NumberType._short:
                case NumberType._ushort:
                case NumberType._int:
                case NumberType._uint:
                case NumberType._long:
                case NumberType._ulong:
                    return n._short;
            }

            throw new InvalidCastException("cannot convert to short. actual: " + n._type);
        }

        public static explicit operator short?(Number n)
        {
            switch (n._type)
            {
                case NumberType._null:
                    return null;

                case NumberType._byte:
                case NumberType._sbyte:
                case NumberType._short:
                case NumberType._ushort:
                case NumberType._int:
                case NumberType._uint:
                case NumberType._long:
                case NumberType._ulong:
                    return n._short;
            }

            throw new InvalidCastException("cannot convert to short. actual: " + n._type);
        }

        /// <summary>
        /// Reads the low two bytes as unsigned, so a short -1 becomes 65535.
        /// </summary>
        public static explicit operator ushort(Number n)
        {
            switch (n._type)
            {
                case NumberType._byte:
                case NumberType._sbyte:
                case NumberType._short:
                case NumberType._ushort:
                case NumberType._int:
                case NumberType._uint:
                case NumberType._long:
                case NumberType._ulong:
                    return n._ushort;
            }

            throw new InvalidCastException("cannot convert to ushort. actual: " + n._type);
        }

        public static explicit operator ushort?(Number n)
        {
            switch (n._type)
            {
                case NumberType._null:
                    return null;

                case NumberType._byte:
                case NumberType._sbyte:
                case NumberType._short:
                case NumberType._ushort:
                case NumberType._int:
                case NumberType._uint:
                case NumberType._long:
                case NumberType._ulong:
                    return n._ushort;
            }

            throw new InvalidCastException("cannot convert to ushort. actual: " + n._type);
        }

        /// <summary>
        /// Reads the low four bytes as signed, so a uint 3000000000 gives -1294967296.
        /// </summary>
        public static explicit operator int(Number n)
        {
            switch (n._type)
            {
                case NumberType._byte:
                case NumberType._sbyte:
                case NumberType._short:
                case NumberType._ushort:
                case NumberType._int:
                case NumberType._uint:
                case NumberType._long:
                case NumberType._ulong:
                    return n._int;
            }

            throw new InvalidCastException("cannot convert to int. actual: " + n._type);
        }

        public static explicit operator int?(Number n)
        {
            switch (n._type)
            {
                case NumberType._null:
                    return null;

                case NumberType._byte:
                case NumberType._sbyte:
                case NumberType._short:
                case NumberType._ushort:
                case NumberType._int:
                case NumberType._uint:
                case NumberType._long:
                case NumberType._ulong:
                    return n._int;
            }

            throw new InvalidCastException("cannot convert to int. actual: " + n._type);
        }

        /// <summary>
        /// Reads the low four bytes as unsigned, so an int -1 gives 4294967295.
        /// </summary>
        public static explicit operator uint(Number n)
        {
            switch (n._type)
            {
                case NumberType._byte:
                case NumberType._sbyte:
                case NumberType._short:
                case NumberType._ushort:
                case NumberType._int:
                case NumberType._uint:
                case NumberType._long:
                case NumberType._ulong:
                    return n._uint;
            }

            throw new InvalidCastException("cannot convert to uint. actual: " + n._type);
        }
        
        public static explicit operator uint?(Number n)
        {
            switch (n._type)
            {
                case NumberType._null:
                    return null;

                case NumberType._byte:
                case NumberType._sbyte:
                case NumberType._short:
                case NumberType._ushort:
                case NumberType._int:
                case NumberType._uint:
                case NumberType._long:
                case NumberType._ulong:
                    return n._uint;
            }

            throw new InvalidCastException("cannot convert to uint. actual: " + n._type);
        }

        /// <summary>
        /// Returns all eight bytes as signed; because narrower values were widened on the way in,
        /// every stored integer that fits in a long comes back unchanged.
        /// </summary>
        public static explicit operator long(Number n)
        {
            switch (n._type)
            {
                case NumberType._byte:
                case NumberType._sbyte:
                case NumberType._short:
                case NumberType._ushort:
                case NumberType._int:
                case NumberType._uint:
                case NumberType._long:
                case NumberType._ulong:
                    return n._long;
            }

            throw new InvalidCastException("cannot convert to long. actual: " + n._type);
        }

        public static explicit operator long?(Number n)
        {
            switch (n._type)
            {
                case NumberType._null:
                    return null;

                case NumberType._byte:
                case NumberType._sbyte:
                case NumberType._short:
                case NumberType._ushort:
                case NumberType._int:
                case NumberType._uint:
                case NumberType._long:
                case NumberType._ulong:
                    return n._long;
            }

            throw new InvalidCastException("cannot convert to long. actual: " + n._type);
        }

        /// <summary>
        /// Returns all eight bytes as unsigned; a negative signed value comes back as its
        /// two's-complement bit pattern.
        /// </summary>
        public static explicit operator ulong(Number n)
        {
            switch (n._type)
            {
                case NumberType._byte:
                case NumberType._sbyte:
                case NumberType._short:
                case NumberType._ushort:
                case NumberType._int:
                case NumberType._uint:
                case NumberType._long:
                case NumberType._ulong:
                    return n._ulong;
            }

            throw new InvalidCastException("cannot convert to ulong. actual: " + n._type);
        }
        
        public static explicit operator ulong?(Number n)
        {
            switch (n._type)
            {
                case NumberType._null:
                    return null;

                case NumberType._byte:
                case NumberType._sbyte:
                case NumberType._short:
                case NumberType._ushort:
                case NumberType._int:
                case NumberType._uint:
                case NumberType._long:
                case NumberType._ulong:
                    return n._ulong;
            }

            throw new InvalidCastException("cannot convert to ulong. actual: " + n._type);
        }
        
        /// <summary>
        /// Only floating tags convert. A double is narrowed with an ordinary C# cast, so values
        /// beyond float range become infinity and extra precision is rounded. Integer tags throw
        /// even though they are numeric.
        /// </summary>
        public static explicit operator float(Number n)
        {
            switch (n._type)
            {
                case NumberType._float:
                    return n._float;

                case NumberType._double:
                    return (float) n._double;
            }

            throw new InvalidCastException("cannot convert to float. actual: " + n._type);
        }

        public static explicit operator float?(Number n)
        {
            switch (n._type)
            {
                case NumberType._null:
                    return null;

                case NumberType._float:
                    return n._float;

                case NumberType._double:
                    return (float) n._double;
            }

            throw new InvalidCastException("cannot convert to float. actual: " + n._type);
        }

        /// <summary>
        /// A float widens exactly to double; as with the float conversion, integer and all other
        /// tags throw.
        /// </summary>
        public static explicit operator double(Number n)
        {
            switch (n._type)
            {
                case NumberType._float:
                    return n._float;

                case NumberType._double:
                    return n._double;
            }

            throw new InvalidCastException("cannot convert to double. actual: " + n._type);
        }

        public static explicit operator double?(Number n)
        {
            switch (n._type)
            {
                case NumberType._null:
                    return null;

                case NumberType._float:
                    return n._float;

                case NumberType._double:
                    return n._double;
            }

            throw new InvalidCastException("cannot convert to double. actual: " + n._type);
        }
        
        /// <summary>
        /// Only the _bool tag converts; no integer is treated as true or false.
        /// </summary>
        public static explicit operator bool(Number n)
        {
            if (n._type == NumberType._bool)
                return n._bool;

            throw new InvalidCastException("cannot convert to bool. actual: " + n._type);
        }

        /// <summary>
        /// The null tag is checked before the bool tag, so a null Number yields null instead of an
        /// exception.
        /// </summary>
        public static explicit operator bool?(Number n)
        {
            if (n._type == NumberType._null)
                return null;

            if (n._type == NumberType._bool)
                return n._bool;

            throw new InvalidCastException("cannot convert to bool. actual: " + n._type);
        }
        
        /// <summary>
        /// Stores only Ticks, so DateTime.Kind is dropped, and the conversion back yields a
        /// DateTime whose Kind is Unspecified.
        /// </summary>
        public Number(DateTime b) : this()
        {
            _long = b.Ticks;
            _type = NumberType._DateTime;
        }
        
        /// <summary>
        /// Only the _DateTime tag converts; a DateTimeOffset-tagged Number throws even though it
        /// also holds ticks.
        /// </summary>
        public static explicit operator DateTime(Number n)
        {
            if (n._type == NumberType._DateTime)
                return new DateTime(n._long);
            
            throw new InvalidCastException("cannot convert to DateTime. actual: " + n._type);
        }

        /// <summary>
        /// Unlike the non-nullable DateTime operator, this returns null for a _null tag; every
        /// other tag that is not DateTime still throws.
        /// </summary>
        public static explicit operator DateTime?(Number n)
        {
            switch (n._type)
            {
                case NumberType._null:
                    return null;

                case NumberType._DateTime:
                    return new DateTime(n._long);
            }

            throw new InvalidCastException("cannot convert to DateTime. actual: " + n._type);
        }
        
        /// <summary>
        /// Stores the clock-time Ticks of the value in _long and its offset as a minute count in
        /// _offset; for 10:00 at +09:00 that is the ticks of 10:00 and 540.
        /// </summary>
        public Number(DateTimeOffset b) : this()
        {
            _long = b.Ticks;
            _offset = (short) (b.Offset.TotalMinutes); // offsetは分単位で表現可能なはず・・・
            _type = NumberType._DateTimeOffset;
        }
        
        /// <summary>
        /// Rebuilds with new DateTimeOffset(ticks, offset), so the same clock time and offset come
        /// back and the instant is preserved.
        /// </summary>
        public static explicit operator DateTimeOffset(Number n)
        {
            if (n._type == NumberType._DateTimeOffset)
                return new DateTimeOffset(n._long, TimeSpan.FromMinutes(n._offset));
            
            throw new InvalidCastException("cannot convert to DateTimeOffset. actual: " + n._type);
        }

        public static explicit operator DateTimeOffset?(Number n)
        {
            switch (n._type)
            {
                case NumberType._null:
                    return null;

                case NumberType._DateTimeOffset:
                    return new DateTimeOffset(n._long, TimeSpan.FromMinutes(n._offset));
            }

            throw new InvalidCastException("cannot convert to DateTimeOffset. actual: " + n._type);
        }
        
        /// <summary>
        /// TimeSpan ticks go into _long, so negative durations keep their sign.
        /// </summary>
        public Number(TimeSpan b) : this()
        {
            _long = b.Ticks;
            _type = NumberType._TimeSpan;
        }
        
        /// <summary>
        /// Only the _TimeSpan tag converts, and TimeSpan.FromTicks restores the exact duration.
        /// </summary>
        public static explicit operator TimeSpan(Number n)
        {
            if (n._type == NumberType._TimeSpan)
                return TimeSpan.FromTicks(n._long);
            
            throw new InvalidCastException("cannot convert to TimeSpan. actual: " + n._type);
        }
        
        public static explicit operator TimeSpan?(Number n)
        {
            switch (n._type)
            {
                case NumberType._null:
                    return null;

                case NumberType._TimeSpan:
                    return TimeSpan.FromTicks(n._long);
            }

            throw new InvalidCastException("cannot convert to TimeSpan. actual: " + n._type);
        }

        /// <summary>
        /// Formats through the typed conversion that matches the tag, so the text is that type's
        /// own ToString under the current culture; a null tag or any unlisted tag gives an empty
        /// string instead of throwing.
        /// </summary>
        public override string ToString()
        {
            switch (_type)
            {
                case NumberType._null:
                    return "";

                case NumberType._bool:
                    return ((bool) this).ToString();

                case NumberType._byte:
                    return ((byte) this).ToString();

                case NumberType._sbyte:
                    return ((sbyte) this).ToString();

                case NumberType._short:
                    return ((short) this).ToString();

                case NumberType._ushort:
                    return ((ushort) this).ToString();

                case NumberType._int:
                    return ((int) this).ToString();

                case NumberType._uint:
                    return ((uint) this).ToString();

                case NumberType._long:
                    return ((long) this).ToString();

                case NumberType._ulong:
                    return ((ulong) this).ToString();

                case NumberType._float:
                    return ((float) this).ToString();

                case NumberType._double:
                    return ((double) this).ToString();

                case NumberType._DateTime:
                    return ((DateTime) this).ToString();

                case NumberType._DateTimeOffset:
                    return ((DateTimeOffset) this).ToString();

                case NumberType._TimeSpan:
                    return ((TimeSpan) this).ToString();

                default:
                    return "";
            }
        }

        /// <summary>
        /// Exposes the tag so callers can pick a conversion that will not throw.
        /// </summary>
        public NumberType Type => _type;

        /// <summary>
        /// True only for the _null tag; every TryGet uses this as its sole failure condition.
        /// </summary>
        public bool IsNull => _type == NumberType._null;
    }
}
