using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

namespace Mitevo.Common.Reflection
{
    /// <summary>
    /// Helpers for walking interface inheritance and producing the default value of a runtime type.
    /// </summary>
    public static class ReflectionHelper
    {

        /// <summary>
        /// The dictionary is only created once some interface has bases, so a null result means
        /// nothing below the inputs was found.
        /// </summary>
        private static void ExtractBaseInterfaces(Type[] interfaceTypes, ref IDictionary<Type, object> found)
        {
            foreach (var interfaceType in interfaceTypes)
            {
                var baseInterfaces = interfaceType.GetInterfaces();

                if (baseInterfaces != null && baseInterfaces.Length > 0)
                {
                    if (found == null)
                    {
                        found = new Dictionary<Type, object>();
                    }

                    ExtractBaseInterfaces(baseInterfaces, ref found);
                }
            }

            // Inputs are added after their bases are walked, and only when something was found, so
            // a flat set of leaf interfaces is returned unchanged.
            if (found != null)
            {
                foreach (var interfaceType in interfaceTypes)
                {
                    found[interfaceType] = null;
                }
            }

        }

        public static Type[] ExtractBaseInterfaces(Type interfaceType)
        {
            return ExtractBaseInterfaces(new[] { interfaceType });
        }

        public static Type[] ExtractBaseInterfaces(Type[] interfaces)
        {
            if (interfaces == null)
            {
                throw new ArgumentNullException("interfaces");
            }

            IDictionary<Type, object> found = null;

            ExtractBaseInterfaces(interfaces, ref found);

            // With no base interfaces the input array itself is returned, not a copy.
            return found != null ? found.Keys.ToArray() : interfaces;
        }

        public static object GetDefaultValue(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // For value types this gives the zero-initialised instance, for example 0 for int;
            // reference types give null.
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }

            return null;
        }
    }
}
