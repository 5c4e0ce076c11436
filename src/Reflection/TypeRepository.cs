/*
 * Keeps one TypeInfo per Type: a plain TypeInfo for simple, array and list types, and a
 * ComplexTypeInfo otherwise.
 */
using System;
using System.Collections.Concurrent;

namespace GeneratedCommon.Reflection
{
    /// <summary>
    /// Describes each type once and keeps the description.
    /// </summary>
    public static class TypeRepository
    {
        private static readonly ConcurrentDictionary<Type, TypeInfo> _types = new ConcurrentDictionary<Type, TypeInfo>();

        /// <summary>
        /// Concurrent first calls may each run Describe, but every caller gets the single stored
        /// result.
        /// </summary>
        public static TypeInfo Get(Type type) => _types.GetOrAdd(type, Describe);

        private static TypeInfo Describe(Type type)
        {
            var info = new TypeInfo(type);

            return info.IsSimple || info.IsArray() ? info : new ComplexTypeInfo(type);
        }
    }
}
