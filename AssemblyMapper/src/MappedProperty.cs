/*
 * Captures a property's name, readability, writability and type, and reduces its getter and setter
 * visibilities to one access-modifier string. Populate reads the accessors through reflection,
 * ranks their visibilities by MemberVisibility order, and hands the winner to DisplayManager for
 * language-specific text.
 */
using System;
using System.Reflection;

namespace GalraLio.Karvonite.Modeling
{
    [Serializable]
    internal sealed class MappedProperty : IMappedProperty
    {
        private string accessModifier;

        private bool canRead;

        private bool canWrite;

        private string name;

        private IReflectedType propertyType;

        internal MappedProperty(PropertyInfo propertyInfo, Language language)
        {
            this.Populate(propertyInfo, language);
        }

        /// <summary>
        /// Uses the same first-match order as MappedField, applied to an accessor method; unmatched
        /// visibilities fall back to Public.
        /// </summary>
        private MemberVisibility GetAccessModifier(MethodBase method)
        {
            if (method.IsFamily)
            {
                return MemberVisibility.Protected;
            }
            if (method.IsFamilyOrAssembly)
            {
                return MemberVisibility.ProtectedInternal;
            }
            if (method.IsPrivate)
            {
                return MemberVisibility.Private;
            }
            if (method.IsAssembly)
            {
                return MemberVisibility.Internal;
            }
            return MemberVisibility.Public;
        }

        private void Populate(PropertyInfo propertyInfo, Language language)
        {
            this.canRead = propertyInfo.CanRead;
            this.canWrite = propertyInfo.CanWrite;
            this.name = propertyInfo.Name;
            // The property type is described as a leaf, so it carries no member or interface
            // lists, and describing it cannot recurse through its own properties.
            this.propertyType = new ReflectedType(propertyInfo.PropertyType, language, true);

            MemberVisibility getter;
            MemberVisibility setter;
            // canRead and canWrite are assigned above, so the CanRead and CanWrite properties
            // already hold this property's values here.
            if (this.CanRead && !this.CanWrite)
            {
                // Passing true returns the accessor even when it is non-public, so a private
                // getter still yields Private.
                getter = GetAccessModifier(propertyInfo.GetGetMethod(true));
                this.accessModifier = DisplayManager.GetAccessModifierDisplayName(getter, language);
            }
            else if (!this.CanRead && this.CanWrite)
            {
                setter = GetAccessModifier(propertyInfo.GetSetMethod(true));
                this.accessModifier = DisplayManager.GetAccessModifierDisplayName(setter, language);
            }
            else
            {
                //Use whichever visibility is greater, since it might be the case 
                //that the property has a public getter but a private setter, for example.
                getter = GetAccessModifier(propertyInfo.GetGetMethod(true));
                setter = GetAccessModifier(propertyInfo.GetSetMethod(true));
                // The comparison uses enum order, e.g. a public getter (Public, 4) and a private
                // setter (Private, 0) give Public; Internal outranks Protected because it is
                // declared later.
                if (getter >= setter)
                {
                    this.accessModifier = DisplayManager.GetAccessModifierDisplayName(getter, language);
                }
                else
                {
                    this.accessModifier = DisplayManager.GetAccessModifierDisplayName(setter, language);
                }
            }
        }
        public string AccessModifier
        {
            get { return accessModifier; }
        }

        public bool CanRead
        {
            get { return canRead; }
        }

        public bool CanWrite
        {
            get { return canWrite; }
        }

        public string Name
        {
            get { return name; }
        }

        public IReflectedType PropertyType
        {
            get { return propertyType; }
        }
    }
}
