namespace GalraLio.Karvonite.Advanced
{
    /// <summary>
    /// Represents the method that will handle notification of changes in a collection.
    /// </summary>
    public delegate void KarvoniteCollectionChangeNotification();
}
