/*
 * The class is its own undo service, so the engine gets blocks from it that copy the whole
 * document list when created and put that copy back when executed. Each test edits through undo
 * scopes, then checks the document, action names and undo/redo flags.
 */
using System.Collections.Generic;
using GalraLio.UndoSystem;
using Xunit;

namespace ModelDesigner.Tests.UndoSystem {

	/// <summary>
	/// The undo engine drives a service that snapshots a document, as the model does; here the
	/// document is a list of strings.
	/// </summary>
	public class UndoEngineTests : IUndoService {

		private List<string> document = new List<string>();
		private UndoEngine engine;

		public UndoEngineTests() {
			engine = new UndoEngine(this);
		}

		UndoBlock IUndoService.CreateUndoBlock(UndoEngine undoEngine, string actionName) {
			return new SnapshotBlock(this, actionName);
		}

		private void Edit(string actionName, params string[] items) {
			engine.BeginUndoScope(actionName);
			document.AddRange(items);
			engine.EndUndoScope();
		}

		private class SnapshotBlock : UndoBlock {
			private UndoEngineTests owner;
			private string[] snapshot;
			public SnapshotBlock(UndoEngineTests owner, string actionName) : base(owner.engine, actionName) {
				this.owner = owner;
				// ToArray copies the items, so later AddRange calls on the list leave the snapshot
				// unchanged.
				this.snapshot = owner.document.ToArray();
			}
			public override void Execute() {
				// A fresh list keeps the restored document from sharing the snapshot array, so
				// Execute can run again.
				owner.document = new List<string>(snapshot);
			}
			public override bool IsEmpty {
				get { return false; }
			}
		}

		[Fact]
		public void UndoAndRedoRestoreStatesInOrderWithActionNames() {
			Edit("Add A", "a");
			Edit("Add B", "b");
			Assert.Equal(new[] { "Add B", "Add A" }, engine.GetUndoActionNames());

			engine.Undo();
			Assert.Equal(new[] { "a" }, document);
			Assert.Equal("Add B", engine.RedoActionName);
			engine.Undo();
			Assert.Empty(document);
			Assert.False(engine.CanUndo);

			engine.Redo();
			engine.Redo();
			Assert.Equal(new[] { "a", "b" }, document);
			Assert.Equal("Add B", engine.UndoActionName);
			Assert.False(engine.CanRedo);
		}

		[Fact]
		public void NestedScopesMakeOneStepAndANewStepClearsRedo() {
			engine.BeginUndoScope("Outer");
			Edit("Inner", "a");
			document.Add("b");
			engine.EndUndoScope();
			Assert.Equal(new[] { "Outer" }, engine.GetUndoActionNames());

			engine.Undo();
			Assert.Empty(document);
			Edit("Other", "c");
			Assert.False(engine.CanRedo);
		}

		[Fact]
		public void UndoOfSeveralStepsRestoresTheOldestAndRaisesUndoneOnce() {
			Edit("1", "a");
			Edit("2", "b");
			Edit("3", "c");
			int undone = 0;
			engine.Undone += delegate { undone++; };
			// From three steps, undoing two leaves the state before step 2, which is ["a"]. The
			// handler should count one raise for the whole call.
			engine.Undo(2);
			Assert.Equal(new[] { "a" }, document);
			Assert.Equal(1, undone);
			// Only one step remains, so asking for five must throw.
			Assert.Throws<System.ArgumentOutOfRangeException>(() => engine.Undo(5));
		}

	}

}
