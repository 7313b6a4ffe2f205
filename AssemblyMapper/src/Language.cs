/*
 * Selects which language's keywords and generic-type syntax display strings use.
 */
namespace GalraLio.Karvonite.Modeling
{
    public enum Language
    {
        CSharp,
        VisualBasic
    }
}
