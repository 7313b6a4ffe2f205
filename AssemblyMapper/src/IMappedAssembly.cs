/*
 * Read-only description of one loaded assembly: its name, runtime version, whether it is
 * strong-named, and a lookup of its types by full name.
 */
using System.Reflection;

namespace GalraLio.Karvonite.Modeling
{
    public interface IMappedAssembly
    {
        AssemblyName AssemblyName
        {
            get;
        }

        string FullName
        {
            get;
        }

        IMappedType GetType(string name);

        string ImageRuntimeVersion
        {
            get;
        }

        bool StrongName
        {
            get;
        }
    }
}
