using System.Collections.ObjectModel;

namespace GalraLio.Karvonite
{
    /// <summary>
    /// Holds serialization information of <see cref="object"/>
    /// </summary>
    internal sealed class PropertyInformation
    {
        #region Construction and initialization
        /// <summary>
        /// Initializes a new instance of <see cref="PropertyInformation"/>.
        /// </summary>
        public PropertyInformation()
        {
        }
        #endregion // #region Construction and initialization
    }

    /// <summary>
    /// Holds information about domain model classes.
    /// </summary>
    internal sealed class ModelInformation
    {
        /// <summary>
        /// Starts empty; entries are only ever added through this instance, never replaced.
        /// </summary>
        Collection<ClassInformation> classes = new Collection<ClassInformation>();

        /// <summary>
        /// Initialize a new instance of <see cref="ModelInformation"/>.
        /// </summary>
        public ModelInformation()
        {
        }
    }

    internal sealed class ClassInformation
    {
        // Fields
        private Collection<PropertyInformation> properties = new Collection<PropertyInformation>();

        public ClassInformation() { }
    }
}
