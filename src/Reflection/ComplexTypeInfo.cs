using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace GeneratedCommon.Reflection
{
    /// <summary>
    /// A type read field by field: its public instance fields, then its public read/write
    /// properties.
    /// </summary>
    public class ComplexTypeInfo : TypeInfo
    {
        private readonly Type[] _subtypes;

        internal ComplexTypeInfo(Type type) : base(type)
        {
            var fields = new List<ComplexFieldInfo>();
            foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                fields.Add(new ComplexFieldInfo(fields.Count, f.Name, f.FieldType, f.GetValue, f.SetValue));
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite))
                fields.Add(new ComplexFieldInfo(fields.Count, p.Name, p.PropertyType, p.GetValue, p.SetValue));
            Fields = fields;

            _subtypes = KnownTypes(type);
            var position = type.BaseType == null ? -1 : Array.IndexOf(KnownTypes(type.BaseType), type);
            if (position >= 0)
                Discriminator = position;
        }

        public IReadOnlyList<ComplexFieldInfo> Fields { get; }

        public override TypeAccessor GetAccessor(object value) => new TypeAccessor(this, value);

        /// <summary>
        /// The type to create for a discriminator: the known type at that position, or this type
        /// when it names none.
        /// </summary>
        public Type GetSubtype(int discriminator) => _subtypes.Length == 0 ? Type : _subtypes[discriminator];

        private static Type[] KnownTypes(Type type) => type.GetCustomAttributes<KnownTypeAttribute>(false).Select(a => a.Type).ToArray();
    }
}
