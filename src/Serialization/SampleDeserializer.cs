using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using GeneratedCommon.Reflection;

namespace GeneratedCommon.Serialization
{
    /// <summary>
    /// Reads back what SampleSerializer writes, one value per text line.
    /// </summary>
    class SampleDeserializer : IDeserializer
    {
        private readonly StreamReader _r;

        public SampleDeserializer(StreamReader r)
        {
            this._r = r;
        }

        public object Deserialize(Type type)
        {
            // A null value was written as no line at all.
            if (_r.Peek() < 0) return null;

            var data = TypeRepository.Get(type);

            if (data.IsSimple)
            {
                return Parse(type, _r.ReadLine());
            }

            if (data.IsArray())
            {
                var count = int.Parse(_r.ReadLine());
                var array = type.IsArray ? Array.CreateInstance(data.ElementType, count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < count; i++)
                {
                    var e = Deserialize(data.ElementType);
                    if (array.IsFixedSize)
                        array[i] = e;
                    else
                        array.Add(e);
                }

                return array;
            }

            var complex = (ComplexTypeInfo)data;

            // A field key never starts with a digit, so a line that does is a subtype's
            // discriminator.
            if (char.IsDigit((char)_r.Peek()))
            {
                complex = (ComplexTypeInfo)TypeRepository.Get(complex.GetSubtype(int.Parse(_r.ReadLine())));
            }

            var value = Activator.CreateInstance(complex.Type);
            var accessor = complex.GetAccessor(value);

            // Each field is a key line followed by its value; the key picks the field.
            for (int i = 0; i < complex.Fields.Count; i++)
            {
                var key = _r.ReadLine();
                var f = complex.Fields.First(x => x.Key == key);
                accessor.Set(f.Index, Deserialize(f.Type));
            }

            return value;
        }

        /// <summary>
        /// Parses with the current culture, as ToString wrote the value.
        /// </summary>
        private static object Parse(Type type, string line)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;

            if (type.IsEnum) return Enum.Parse(type, line);
            if (type == typeof(Guid)) return Guid.Parse(line);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(line, CultureInfo.CurrentCulture);
            if (type == typeof(DateTimeOffset)) return DateTimeOffset.Parse(line, CultureInfo.CurrentCulture);

            return Convert.ChangeType(line, type, CultureInfo.CurrentCulture);
        }
    }
}
