/*
 * Describes one assembly eagerly. The constructor copies its identity facts and builds a
 * MappedType for every type it defines, so later queries only read stored values. Types are held
 * in a dictionary keyed by full type name, which GetType consults.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GalraLio.Karvonite.Modeling
{
    [Serializable]
    internal sealed class MappedAssembly : IMappedAssembly
    {
        #region Instance Variables

        private AssemblyName assemblyName = null;
        private string fullName = null;
        private string imageRuntimeVersion = null;
        private bool strongName;
        /// <summary>
        /// Keyed by Type.FullName and compared case-sensitively, so GetType needs the exact full
        /// name, e.g. Outer+Inner for a nested type.
        /// </summary>
        private Dictionary<string, MappedType> mappedTypes = new Dictionary<string, MappedType>();
        #endregion

        #region Constructors

        internal MappedAssembly(Assembly assembly, Language language)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }

            this.Populate(assembly, language);
        }

        #endregion

        #region Public Properties

        public AssemblyName AssemblyName
        {
            get { return assemblyName; }
        }

        public string FullName
        {
            get { return fullName; }
        }

        public IMappedType GetType(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            MappedType mappedType;
            // TryGetValue leaves mappedType null on a miss, so an unknown name returns null rather
            // than throwing.
            mappedTypes.TryGetValue(name, out mappedType);

            return mappedType;
        }

        public string ImageRuntimeVersion
        {
            get { return imageRuntimeVersion; }
        }

        public bool StrongName
        {
            get { return strongName; }
        }

        #endregion

        #region Private Methods

        private void Populate(Assembly assembly, Language language)
        {
            this.assemblyName = assembly.GetName();
            this.imageRuntimeVersion = assembly.ImageRuntimeVersion;
            this.fullName = assembly.FullName;
            // An assembly counts as strong-named when its name carries a non-empty public key.
            this.strongName = this.assemblyName.GetPublicKey().Length > 0;

            this.PopulateTypes(assembly, language);
        }

        private void PopulateTypes(Assembly assembly, Language language)
        {
            // GetTypes includes non-public and nested types; if any type fails to load, it throws
            // ReflectionTypeLoadException and construction fails.
            Type[] types = assembly.GetTypes();
            foreach (Type type in types)
            {
                this.mappedTypes.Add(type.FullName, new MappedType(type, language));
            }
        }
        #endregion
    }
}
