using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Telerik.Utilities
{
    /// <summary>
    /// Resolves the type names stored with persisted activities.
    /// </summary>
    public static class TypeResolutionService
    {
        private static readonly List<AssemblyName> assemblies = new List<AssemblyName>();

        /// <summary>
        /// Adds an assembly whose types are searched by full name.
        /// </summary>
        /// <param name="name">The name of the assembly.</param>
        public static void RegisterAssembly(AssemblyName name)
        {
            lock (assemblies)
            {
                if (!assemblies.Exists(a => a.FullName == name.FullName))
                    assemblies.Add(name);
            }
        }

        /// <summary>
        /// Resolves a type by its name, then by its full name in each registered assembly.
        /// </summary>
        /// <param name="typeName">An assembly-qualified or full type name.</param>
        /// <returns>The type.</returns>
        /// <exception cref="FileLoadException">When neither resolves the type.</exception>
        public static Type ResolveType(string typeName)
        {
            Type type = null;
            try
            {
                type = Type.GetType(typeName, false);
            }
            catch (IOException)
            {
            }
            if (type != null)
                return type;

            string fullName = typeName.Split(',')[0].Trim();
            lock (assemblies)
            {
                foreach (AssemblyName name in assemblies)
                {
                    type = Assembly.Load(name).GetType(fullName, false);
                    if (type != null)
                        return type;
                }
            }
            throw new FileLoadException(string.Format("Could not load type {0}.", typeName));
        }
    }
}
