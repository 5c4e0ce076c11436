namespace GeneratedCommon.Reflection
{
    /// <summary>
    /// Reads and writes the fields of one value by their index in ComplexTypeInfo.Fields.
    /// </summary>
    public class TypeAccessor
    {
        private readonly ComplexTypeInfo _type;
        private readonly object _value;

        internal TypeAccessor(ComplexTypeInfo type, object value)
        {
            _type = type;
            _value = value;
        }

        public object Get(int index) => _type.Fields[index].GetValue(_value);

        public void Set(int index, object value) => _type.Fields[index].SetValue(_value, value);
    }
}
