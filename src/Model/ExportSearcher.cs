/*
 * Finds the types carrying ExportAttribute, by default in the assembly that contains this code.
 * The filter runs lazily over the array returned by GetTypes, which throws
 * ReflectionTypeLoadException if any type fails to load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SyviTec.IEF;

namespace SyviTec.Model
{
    internal class ExportSearcher
    {
        public IEnumerable<Type> Search()
        {
            return Search(Assembly.GetExecutingAssembly());
        }

        public IEnumerable<Type> Search(Assembly assembly)
        {
            var allTypes = assembly.GetTypes();
            return allTypes.Where(t => HasExportedType(t));
        }

        private static bool HasExportedType(Type testedType)
        {
            return Attribute.GetCustomAttribute(testedType, typeof(ExportAttribute)) is ExportAttribute;
        }
    }
}
