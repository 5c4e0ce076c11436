/*
 * Writes objects as line-oriented text, one line for each scalar, array count, field key or
 * discriminator, and recurses through nested objects using metadata from TypeRepository. The
 * factory creates a new serializer on each call and wraps incoming bytes in a StreamReader for the
 * matching deserializer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GeneratedCommon.Reflection;

namespace GeneratedCommon.Serialization
{
    public class SampleSerializerFactory : ISerializerFactory
    {
        public IDeserializer GetDeserializer(ArraySegment<byte> data) => new SampleDeserializer(new StreamReader(new MemoryStream(data.Array, data.Offset, data.Count)));

        public ISerializer GetSerializer() => new SampleSerializer();
    }

    class SampleSerializer : ISerializer
    {
        private MemoryStream _m;
        private StreamWriter _s;

        public SampleSerializer()
        {
            this._m = new MemoryStream();
            // AutoFlush pushes each WriteLine into the MemoryStream at once, so Full sees all text
            // written so far without an explicit flush.
            this._s = new StreamWriter(this._m) { AutoFlush = true };
        }

        public ArraySegment<byte> Full => new ArraySegment<byte>(_m.ToArray());

        public void Dispose()
        {
            _s.Dispose();
        }
        
        public void Serialize(object value)
        {
            // A null writes no line at all, so a null array element or field value leaves nothing
            // after its count or key.
            if (value == null) return;
            
            var data = TypeRepository.Get(value.GetType());

            if (data.IsSimple)
            {
                _s.WriteLine(value.ToString());
            }
            else if (data.IsArray())
            {
                var array = (IList) value;
                _s.WriteLine(array.Count);
                foreach (var e in array)
                {
                    Serialize(e);
                }
            }
            else
            {
                if (data.IsChild)
                {
                    // A derived type writes its discriminator before any of its field lines.
                    _s.WriteLine(data.Discriminator!.Value);
                }
                
                var accessor = data.GetAccessor(value);
                var complex = (ComplexTypeInfo)data;

                foreach (var f in complex.Fields)
                {
                    // Each field is written as its key line followed by its value lines, in the
                    // order of Fields.
                    _s.WriteLine(f.Key);
                    var v = accessor.Get(f.Index);
                    Serialize(v);
                }
            }
        }
    }
}
