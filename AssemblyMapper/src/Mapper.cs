/*
 * Public entry point that loads an assembly file into the reflection-only context and returns its
 * complete description. Deriving from MarshalByRefObject lets callers use it through a proxy from
 * another application domain.
 */
using System;
using System.Reflection;

namespace GalraLio.Karvonite.Modeling
{
    public sealed class Mapper : MarshalByRefObject
    {
        #region Constructors

        public Mapper()
        {
#pragma warning disable BCL0001 // Application defines an assembly load event, which interferes with Visual Studio. Recommend setting CurrentDomain.AssemblyResolve instead.
            // Reflection-only loads do not resolve dependencies by themselves; this handler loads
            // each requested dependency by its display name, also reflection-only.
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += new ResolveEventHandler(ModelReflectionOnlyResolveEventHandler);
        }

        private Assembly ModelReflectionOnlyResolveEventHandler(object sender, ResolveEventArgs e)
        {
            return Assembly.ReflectionOnlyLoad(e.Name);
#pragma warning restore BCL0001 // Application defines an assembly load event, which interferes with Visual Studio. Recommend setting CurrentDomain.AssemblyResolve instead.
        }
        #endregion

        #region Public Methods

        public IMappedAssembly Load(string assemblyFile, Language language)
        {
            if (assemblyFile == null)
            {
                throw new ArgumentNullException("assemblyFile");
            }

            // Reflection-only loading lets the assembly's types be inspected without running its
            // code.
            Assembly assembly = Assembly.ReflectionOnlyLoadFrom(assemblyFile);

            return new MappedAssembly(assembly, language);
        }

        #endregion
    }
}
