namespace GalraLio.Karvonite.Mapping
{
    /// <summary>
    /// Represents possible mapping kinds.
    /// </summary>
    public enum MappingKind
    {
        /// <summary>
        /// Unknown mapping kind.
        /// </summary>
        None,

        /// <summary>
        /// Predefined type mapping kind.
        /// </summary>
        PredefinedType,

        /// <summary>
        /// Enumeration mapping kind.
        /// </summary>
        Enumeration,

        /// <summary>
        /// Domain class mapping kind.
        /// </summary>
        DomainClass,

        /// <summary>
        /// Collection of domain classes mapping kind.
        /// </summary>
        Collection
    }
}
