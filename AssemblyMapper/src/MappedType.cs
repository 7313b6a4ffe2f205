/*
 * Extends the full, non-leaf type description with its base type and whether a parameterless
 * instance constructor exists.
 */
using System;
using System.Reflection;

namespace GalraLio.Karvonite.Modeling
{
    [Serializable]
    internal sealed class MappedType : ReflectedType, IMappedType
    {
        private IReflectedType baseType;
        private bool hasDefaultConstructor;

        #region Constructors

        internal MappedType(Type type, Language language)
            : base(type, language)
        {
            if (type.BaseType != null)
            {
                // Types with no base, such as System.Object and interfaces, leave baseType null;
                // any other base is stored as a leaf description.
                baseType = new ReflectedType(type.BaseType, language, true);
            }

            // Non-public constructors count too, so a private parameterless constructor still sets
            // this true.
            hasDefaultConstructor = (type.GetConstructor(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
        }
        #endregion

        #region Public Properties

        public IReflectedType BaseType
        {
            get { return baseType; }
        }

        public bool HasDefaultConstructor
        {
            get { return hasDefaultConstructor; }
        }
        #endregion
    }
}
