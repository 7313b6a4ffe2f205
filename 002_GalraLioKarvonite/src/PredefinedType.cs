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
        Char = -3,
        Color = -4,
        DateTime = -5,
        Decimal = -6,
        Double = -7,
        Guid = -8,
        Int16 = -9,
        Int32 = -10,
        Int64 = -11,
        Point = -12,
        Rectangle = -13,
        Single = -14,
        Size = -15,
        String = -16,
        TimeSpan = -17,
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
