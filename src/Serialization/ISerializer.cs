using System;

namespace GeneratedCommon.Serialization
{
    public interface ISerializer : IDisposable
    {
        /// <summary>
        /// Everything written so far.
        /// </summary>
        ArraySegment<byte> Full { get; }

        void Serialize(object value);
    }
}
