using System;

namespace GeneratedCommon.Serialization
{
    public interface IDeserializer
    {
        /// <summary>
        /// Reads the next value, written as the given type or one of its subtypes.
        /// </summary>
        object Deserialize(Type type);
    }
}
