namespace GeneratedCommon.Serialization
{
    /// <summary>
    /// The tag of a Number. _null comes first so that it is the default. The underlying type is
    /// byte because Number keeps the tag at byte 8, clear of _offset at byte 10.
    /// </summary>
    public enum NumberType : byte
    {
        _null,
        _bool,
        _byte,
        _sbyte,
        _short,
        _ushort,
        _int,
        _uint,
        _long,
        _ulong,
        _float,
        _double,
        _DateTime,
        _DateTimeOffset,
        _TimeSpan,
    }
}
