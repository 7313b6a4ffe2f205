namespace GalraLio.Karvonite
{
    /// <summary>
    /// Represents possible polymorphism settings for a object library.
    /// </summary>
    public enum Polymorphism
    {
        /// <summary>
        /// Polymorphism is enabled.
        /// </summary>
        Enabled,

        /// <summary>
        /// Polymorphism is disabled.
        /// </summary>
        Disabled
    }
}
