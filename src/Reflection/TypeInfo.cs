using System;
using System.Collections.Generic;

namespace GeneratedCommon.Reflection
{
    /// <summary>
    /// How a type is serialized: as a simple value, as an array or list of ElementType, or, in
    /// ComplexTypeInfo, field by field.
    /// </summary>
    public class TypeInfo
    {
        internal TypeInfo(Type type)
        {
            Type = type;

            var t = Nullable.GetUnderlyingType(type) ?? type;
            IsSimple = t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid);

            if (type.IsArray)
                ElementType = type.GetElementType();
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                ElementType = type.GetGenericArguments()[0];
        }

        public Type Type { get; }

        /// <summary>
        /// Primitives, enums, string, decimal, DateTime, DateTimeOffset, TimeSpan, Guid, and
        /// Nullable of these.
        /// </summary>
        public bool IsSimple { get; }

        /// <summary>
        /// The element type of an array or List&lt;T&gt;, otherwise null.
        /// </summary>
        public Type ElementType { get; }

        public bool IsArray() => ElementType != null;

        public bool IsChild => Discriminator != null;

        /// <summary>
        /// For a subtype, its position among the [KnownType] types of its base class.
        /// </summary>
        public int? Discriminator { get; protected set; }

        public virtual TypeAccessor GetAccessor(object value) => throw new NotSupportedException(Type + " is not read field by field.");
    }
}
