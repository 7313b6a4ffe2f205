namespace GalraLio.Karvonite
{
    /// <summary>
    /// Enables receiving a notification that a pso has completely loaded with all references already loaded.
    /// </summary>
    public interface IObjectLoadedCallback
    {
        /// <summary>
        /// Specifies the method triggered after object has been loaded.
        /// </summary>
        /// <param name="objectSpace">This parameter is null unless changeability is supported and enabled.</param>
        void OnLoaded(ObjectSpace objectSpace);
    }
}
