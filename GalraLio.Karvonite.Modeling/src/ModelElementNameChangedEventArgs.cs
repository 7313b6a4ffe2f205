/*
 * Event data for a rename, carrying the element with its names before and after the change; unlike
 * its base, it can be built outside this assembly.
 */
namespace GalraLio.Karvonite.Modeling
{
    public sealed class ModelElementNameChangedEventArgs : ModelElementEventArgs
    {
        string newName;
        string oldName;

        public ModelElementNameChangedEventArgs(ModelElement element, string oldName, string newName)
            : base(element)
        {
            this.oldName = oldName;
            this.newName = newName;
        }

        public string NewName
        {
            get { return newName; }
        }

        public string OldName
        {
            get { return oldName; }
        }
    }
}
