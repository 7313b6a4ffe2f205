namespace GalraLio.Karvonite
{
    /// <summary>
    /// The ids of the predefined type mappers, stored in library files as the type of a value.
    /// Each id is unique and must never change.
    /// </summary>
    internal enum PredefinedType
    {
        Boolean = -1,
        Byte = -2,
        Point = -12,
        String = -16,
    }

    /// <summary>
    /// The ids of <see cref="PredefinedType"/> as integer constants.
    /// </summary>
    internal static class PredefinedTypeId
    {
        internal const int Byte = (int) PredefinedType.Byte;
        internal const int String = (int) PredefinedType.String;
    }
}
