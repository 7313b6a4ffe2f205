/*
 * Declares the factory the undo engine calls to create undo blocks.
 */
namespace GalraLio.UndoSystem
{
    public interface IUndoService
    {
        UndoBlock CreateUndoBlock(UndoEngine undoEngine, string actionName);
    }
}
