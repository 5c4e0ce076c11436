/*
 * Makes serializers, and deserializers that read what they wrote.
 */
using System;

namespace GeneratedCommon.Serialization
{
    public interface ISerializerFactory
    {
        IDeserializer GetDeserializer(ArraySegment<byte> data);

        ISerializer GetSerializer();
    }
}
