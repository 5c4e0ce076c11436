using System;

namespace GeneratedCommon.Reflection
{
    /// <summary>
    /// A field or property of a ComplexTypeInfo, found under Key, the member's name, and Index,
    /// its position in Fields.
    /// </summary>
    public class ComplexFieldInfo
    {
        private readonly Func<object, object> _get;
        private readonly Action<object, object> _set;

        internal ComplexFieldInfo(int index, string key, Type type, Func<object, object> get, Action<object, object> set)
        {
            Index = index;
            Key = key;
            Type = type;
            _get = get;
            _set = set;
        }

        public int Index { get; }

        public string Key { get; }

        public Type Type { get; }

        internal object GetValue(object instance) => _get(instance);

        internal void SetValue(object instance, object value) => _set(instance, value);
    }
}
