/*
 * Keeps two stacks of undo blocks and moves entries between them. Undo pops a block, pushes a
 * fresh service-made counterpart onto the redo stack, then executes and disposes the popped block,
 * and Redo mirrors this in the other direction. Blocks come from the IUndoService, which receives
 * this engine and the action name. Undo scopes gather work into one block that is pushed only when
 * the outermost scope ends. A batch counter lets multi-step Undo and Redo skip executing all but
 * the last block, and an in-progress flag makes re-entrant Undo and Redo return without effect and
 * makes Clear throw.
 */
using System;
using System.Collections.Generic;

namespace GalraLio.UndoSystem
{
    public class UndoEngine
    {
        /// <summary>
        /// Above zero only during the first count-1 steps of Undo(int) or Redo(int). While it is
        /// set, blocks are popped and disposed without Execute, and Undone is not raised.
        /// </summary>
        private int batchActionCounter;
        private bool enabled = true;
        private IUndoService service;
        private bool undoInProgress;
        private UndoBlock undoScopeBlock;
        /// <summary>
        /// Nesting depth of BeginUndoScope calls; undoScopeBlock is set only while this is above
        /// zero.
        /// </summary>
        private int undoScopeCounter;
        /// <summary>
        /// The top of each stack is the most recent entry; recording through CreateUndoBlock or
        /// BeginUndoScope empties redoBlocks.
        /// </summary>
        private Stack<UndoBlock> redoBlocks = new Stack<UndoBlock>();
        private Stack<UndoBlock> undoBlocks = new Stack<UndoBlock>();
        public UndoEngine(IUndoService service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            this.service = service;
        }
        private void BeginBatchAction()
        {
            this.batchActionCounter++;
        }
        private void CheckUndoInProgress()
        {
            if (UndoInProgress)
            {
                throw new InvalidOperationException("Undo in progress.");
            }
        }

        private void CreateUndoBlock()
        {
            CreateUndoBlock("");
        }

        private void CreateUndoBlock(string actionName)
        {
            if (actionName == null)
            {
                actionName = "";
            }

            // Records only outside an undo or redo run and outside any scope, because inside a
            // scope the scope's single block stands for the work; a recorded action also empties
            // the redo stack.
            if (!UndoInProgress && (undoScopeCounter == 0))
            {
                undoBlocks.Push(service.CreateUndoBlock(this, actionName));
                redoBlocks.Clear();
            }
        }

        private void EndBatchAction()
        {
            // Never drops below zero, so an unmatched call is ignored.
            if (batchActionCounter > 0)
            {
                batchActionCounter--;
            }
        }

        public void BeginUndoScope()
        {
            BeginUndoScope(string.Empty);
        }

        public void BeginUndoScope(string actionName)
        {
            // Only the outermost call creates the block and clears redo, while nested calls only
            // deepen the count. Begin("a"), Begin("b"), End, End therefore records one block named
            // "a".
            if (undoScopeCounter == 0)
            {
                undoScopeBlock = service.CreateUndoBlock(this, actionName);
                redoBlocks.Clear();
            }
            undoScopeCounter++;
        }

        public bool CanRedo
        {
            get
            {
                return (redoBlocks.Count > 0);
            }
        }

        public bool CanUndo
        {
            get
            {
                return (undoBlocks.Count > 0);
            }
        }

        /// <summary>
        /// Throws when called while a block is executing, for example from inside Execute.
        /// </summary>
        public void Clear()
        {
            CheckUndoInProgress();
            undoBlocks.Clear();
            redoBlocks.Clear();
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }

        public void EndUndoScope()
        {
            EndUndoScope(false);
        }

        public void EndUndoScope(bool cancel)
        {
            // A true cancel makes the outermost end discard the scope block instead of pushing it,
            // and ends without a matching begin are ignored.
            if (undoScopeCounter > 0)
            {
                undoScopeCounter--;
                if (undoScopeCounter == 0)
                {
                    if (!cancel)
                    {
                        undoBlocks.Push(undoScopeBlock);
                    }
                    undoScopeBlock = null;
                }
            }
        }

        public string[] GetRedoActionNames()
        {
            string[] names = new string[redoBlocks.Count];
            int index = 0;
            // Stack enumeration runs from top to bottom, so names[0] is the next block to redo.
            foreach (UndoBlock block in redoBlocks)
            {
                names[index] = block.ActionName;
                index++;
            }
            return names;
        }

        public string[] GetUndoActionNames()
        {
            string[] names = new string[undoBlocks.Count];
            int index = 0;
            // names[0] is the next block to undo, since enumeration starts at the top.
            foreach (UndoBlock block in undoBlocks)
            {
                names[index] = block.ActionName;
                index++;
            }
            return names;
        }

        /// <summary>
        /// With 4 redo blocks, Redo(3) makes two batched Redo calls that move and dispose blocks
        /// without executing them, then a normal Redo that executes the third block and raises
        /// Undone. A count of zero or less still performs one Redo.
        /// </summary>
        public void Redo(int count)
        {
            if (count > redoBlocks.Count)
            {
                throw new ArgumentOutOfRangeException("count", "Not enough redo blocks.");
            }
            BeginBatchAction();
            try
            {
                for (int i = 0; i < (count - 1); i++)
                {
                    Redo();
                }
            }
            finally
            {
                EndBatchAction();
            }
            // EndBatchAction sits in finally so a throwing step cannot leave the counter raised,
            // and this last Redo runs after it so its block really executes.
            Redo();
        }

        public void Redo()
        {
            if (!Enabled || UndoInProgress)
            {
                return;
            }

            if (redoBlocks.Count > 0)
            {
                UndoBlock block = redoBlocks.Pop();
                // The counterpart comes from the service before the popped block executes, and it
                // goes onto the undo stack without clearing redo.
                undoBlocks.Push(service.CreateUndoBlock(this, block.ActionName));

                try
                {
                    // Set before Execute so that Undo and Redo called from inside the block return
                    // and Clear throws; the finally resets it even if Execute throws.
                    undoInProgress = true;
                    if (batchActionCounter == 0)
                    {
                        block.Execute();
                    }
                    // Disposed whether or not it was executed, because it is now on neither stack.
                    block.Dispose();

                    // Redo raises the same Undone event as Undo.
                    if ((Undone != null) && (batchActionCounter == 0))
                    {
                        Undone(this, EventArgs.Empty);
                    }
                }
                finally
                {
                    undoInProgress = false;

                }
            }
        }

        public string RedoActionName
        {
            get
            {
                // Returns an empty string rather than null when nothing is stacked.
                if (redoBlocks.Count == 0)
                {
                    return "";
                }
                return redoBlocks.Peek().ActionName;
            }
        }

        public UndoBlock RedoBlock
        {
            get
            {
                if (redoBlocks.Count == 0)
                {
                    // Returns null rather than throwing when the stack is empty.
                    return null;
                }
                return redoBlocks.Peek();
            }
        }

        public IUndoService Service
        {
            get
            {
                return service;
            }
        }

        public void Undo()
        {
            Undo(false);
        }

        public void Undo(bool ignoreRedo)
        {
            // Disabled or re-entrant calls return silently rather than throwing.
            if (!Enabled || UndoInProgress)
            {
                return;
            }

            if (undoBlocks.Count > 0)
            {
                UndoBlock block = undoBlocks.Pop();

                // With ignoreRedo true the block is dropped with no redo counterpart, so it cannot
                // be redone.
                if (!ignoreRedo)
                {
                    redoBlocks.Push(service.CreateUndoBlock(this, block.ActionName));
                }

                try
                {
                    undoInProgress = true;
                    if (batchActionCounter == 0)
                    {
                        block.Execute();
                    }
                    block.Dispose();
                    if ((Undone != null) && (batchActionCounter == 0))
                    {
                        Undone(this, EventArgs.Empty);
                    }
                }
                finally
                {
                    undoInProgress = false;
                }
            }
        }

        /// <summary>
        /// With 5 undo blocks, Undo(3) pops two blocks unexecuted and then executes the third,
        /// leaving 2 undo blocks and 3 new redo blocks. The check rejects counts above the stack
        /// size before anything moves.
        /// </summary>
        public void Undo(int count)
        {
            if (count > undoBlocks.Count)
            {
                throw new ArgumentOutOfRangeException("count", "Not enough undo blocks.");
            }
            BeginBatchAction();
            try
            {
                for (int i = 0; i < (count - 1); i++)
                {
                    Undo();
                }
            }
            finally
            {
                EndBatchAction();
            }
            Undo();
        }

        public string UndoActionName
        {
            get
            {
                if (undoBlocks.Count == 0)
                {
                    return "";
                }
                return undoBlocks.Peek().ActionName;
            }
        }

        public UndoBlock UndoBlock
        {
            get
            {
                if (undoBlocks.Count == 0)
                {
                    return null;
                }
                return undoBlocks.Peek();
            }
        }

        /// <summary>
        /// Raised after a lone Undo or Redo executes, and for a multi-step call only after its
        /// final step.
        /// </summary>
        public event EventHandler Undone;

        public bool UndoInProgress
        {
            get
            {
                return undoInProgress;
            }
        }
    }
}
