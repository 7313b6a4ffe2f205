using System;

namespace GalraLio.Karvonite.Modeling
{
    /// <summary>
    /// Produces member and modifier text in the syntax of the model's current language.
    /// </summary>
    internal sealed class DisplayManager
    {
        Model model;

        internal DisplayManager(Model model)
        {
            if (model == null) {
                throw new ArgumentNullException("model");
            }

            this.model = model;
        }

        /// <summary>
        /// Any language other than CSharp gets the Visual Basic form, so " As " is the fallback.
        /// </summary>
        string GetMemberTypeSeparator()
        {
            if (model.Language == Language.CSharp) {
                return " : ";
            } else {
                return " As ";
            }
        }

        string GetTypeArgumentClosedToken()
        {
            if (model.Language == Language.CSharp) {
                return ">";
            } else {
                return ")";
            }
        }

        string GetTypeArgumentOpenToken()
        {
            if (model.Language == Language.CSharp) {
                return "<";
            } else {
                return "(Of ";
            }
        }

        /// <summary>
        /// Any format other than NameOnly appends the type, e.g. "Count : Int32" in CSharp or "Count As
        /// Int32" in Visual Basic.
        /// </summary>
        internal string GetDisplayName(MemberDisplayFormat displayFormat, IMappedProperty property)
        {
            if (displayFormat == MemberDisplayFormat.NameOnly) {
                return property.Name;
            }

            return property.Name + GetMemberTypeSeparator() + property.PropertyType.DisplayName;
        }

        /// <summary>
        /// Visual Basic has no separate static class modifier here, so Static and Sealed both map
        /// to NotInheritable.
        /// </summary>
        internal string GetInheritanceModifier(InheritanceModifier inheritanceModifier)
        {
            if (model.Language == Language.CSharp) {
                if (inheritanceModifier == InheritanceModifier.Static) {
                    return "Static";
                } else if (inheritanceModifier == InheritanceModifier.Sealed) {
                    return "Sealed";
                } else if (inheritanceModifier == InheritanceModifier.Abstract) {
                    return "Abstract";
                }
            } else if (model.Language == Language.VisualBasic) {
                if (inheritanceModifier == InheritanceModifier.Static) {
                    return "NotInheritable";
                } else if (inheritanceModifier == InheritanceModifier.Sealed) {
                    return "NotInheritable";
                } else if (inheritanceModifier == InheritanceModifier.Abstract) {
                    return "MustInherit";
                }
            }

            // Reached for None, for an unlisted modifier, or when the language is neither CSharp nor
            // VisualBasic.
            return "None";
        }
    }
}
