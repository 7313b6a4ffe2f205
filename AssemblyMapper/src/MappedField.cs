/*
 * Captures a field's name and its access level as display text for the chosen language, computed
 * once in the constructor.
 */
using System;
using System.Reflection;

namespace GalraLio.Karvonite.Modeling
{
    [Serializable]
    internal sealed class MappedField : IMappedField
    {
        private string accessModifier;

        private string name;

        internal MappedField(FieldInfo fieldInfo, Language language)
        {
            // The visibility is converted straight to text, e.g. an assembly-only field in Visual
            // Basic stores Friend.
            this.accessModifier = DisplayManager.GetAccessModifierDisplayName(GetAccessModifier(fieldInfo), language);
            this.name = fieldInfo.Name;
        }

        /// <summary>
        /// Tests run in a fixed order and the first match wins; any visibility that none of the
        /// four checks matches is reported as Public.
        /// </summary>
        private MemberVisibility GetAccessModifier(FieldInfo fieldInfo)
        {
            if (fieldInfo.IsFamily)
            {
                return MemberVisibility.Protected;
            }
            if (fieldInfo.IsFamilyOrAssembly)
            {
                return MemberVisibility.ProtectedInternal;
            }
            if (fieldInfo.IsPrivate)
            {
                return MemberVisibility.Private;
            }
            if (fieldInfo.IsAssembly)
            {
                return MemberVisibility.Internal;
            }
            return MemberVisibility.Public;            
        }

        public string AccessModifier
        {
            get { return accessModifier; }
        }

        public string Name
        {
            get { return name; }
        }
    }
}
