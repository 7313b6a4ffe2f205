namespace GalraLio.Karvonite.Modeling {
	/// <summary>
	/// Called by a collection after an item has been added or removed.
	/// </summary>
	internal delegate void NotificationCallback<T>(T item);
}
