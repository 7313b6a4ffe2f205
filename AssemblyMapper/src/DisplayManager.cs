/*
 * Turns reflection data into C# or Visual Basic display text: access levels become language
 * keywords, and generic type names lose their arity suffix and gain the language's type-argument
 * brackets, built recursively for nested arguments.
 */
using System;

namespace GalraLio.Karvonite.Modeling
{
    internal static class DisplayManager
    {
        /// <summary>
        /// Only Visual Basic renames anything, turning Internal into Friend and ProtectedInternal
        /// into Protected Friend; every other case returns the enum member name, so C# shows
        /// ProtectedInternal as one word.
        /// </summary>
        internal static string GetAccessModifierDisplayName(MemberVisibility visibility, Language language)
        {
            if (language == Language.VisualBasic)
            {
                if (visibility == MemberVisibility.Internal)
                {
                    return "Friend";
                }
                else if (visibility == MemberVisibility.ProtectedInternal)
                {
                    return "Protected Friend";
                }
            }
            return visibility.ToString();
        }

        internal static string GetDisplayName(Type type, Language language, bool fullName)
        {
            string name = type.Name;

            if (fullName)
            {
                name = type.Namespace + "." + name;
            }

            if (!type.IsGenericType)
            {
                return name;
            }

            else
            {
                // Strips the arity suffix, e.g. Dictionary`2 becomes Dictionary; any namespace
                // prefix added above stays in place.
                int arityIndex = name.LastIndexOf('`');
                if (arityIndex >= 0)
                {
                    name = name.Substring(0, arityIndex);
                }

                string typeArgumentOpenToken = GetTypeArgumentOpenToken(language);
                string typeArgumentClosedToken = GetTypeArgumentClosedToken(language);

                string[] genericNames = new string[type.GetGenericArguments().Length];
                int i = 0;
                foreach (Type genericType in type.GetGenericArguments())
                {
                    // Each argument is formatted with the same language and fullName flag, so
                    // Dictionary<string, int> yields Dictionary<String, Int32> in C# and
                    // Dictionary(Of String, Int32) in Visual Basic.
                    genericNames[i] = GetDisplayName(genericType, language, fullName);
                    i++;
                }

                return name + typeArgumentOpenToken + string.Join(", ", genericNames) + typeArgumentClosedToken;
            }
        }

        private static string GetTypeArgumentClosedToken(Language language)
        {
            if (language == Language.CSharp)
            {
                return ">";
            }
            else
            {
                return ")";
            }
        }

        private static string GetTypeArgumentOpenToken(Language language)
        {
            if (language == Language.CSharp)
            {
                return "<";
            }
            else
            {
                return "(Of ";
            }
        }

    }
}
