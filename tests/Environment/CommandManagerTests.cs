/*
 * Tests the command manager without any window: handler order and cancelling on Execute, states
 * pushed to the tool strip items bound to a command, one execution per click, unique names and
 * prefix lookup, and separator tidying in menus. The tests that need a manager build their own, so
 * no state is shared between them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GalraLio.Environment;
using Xunit;

namespace ModelDesigner.Tests.Environment {

	public class CommandManagerTests {

		[Fact]
		public void ExecuteRunsHandlersInOrderAndCancelStopsTheRest() {
			CommandManager manager = new CommandManager();
			List<string> calls = new List<string>();
			bool cancel = false;
			// Update is raised before the executing handlers, as the expected list shows.
			manager.Update += delegate { calls.Add("update"); };
			// Each handler records the Cancel it receives; once cancel is set, the first handler
			// sets it and the second handler and CommandExecuted are skipped.
			manager.CommandExecuting += delegate(CommandManager s, CommandCancelEventArgs e) { calls.Add("first " + e.Cancel); e.Cancel = cancel; };
			manager.CommandExecuting += delegate(CommandManager s, CommandCancelEventArgs e) { calls.Add("second " + e.Cancel); };
			manager.CommandExecuted += delegate(CommandManager s, CommandEventArgs e) { calls.Add("executed " + e.Command.Name); };
			Command command = manager.Add("File.Save");

			command.Execute();
			Assert.Equal(new[] { "update", "first False", "second False", "executed File.Save" }, calls);

			calls.Clear();
			cancel = true;
			command.Execute();
			Assert.Equal(new[] { "update", "first False" }, calls);

			calls.Clear();
			// An idle before Dispose raises Update; the idle after it adds nothing, so disposing
			// unhooks the manager from Application.Idle.
			Application.RaiseIdle(EventArgs.Empty);
			manager.Dispose();
			Application.RaiseIdle(EventArgs.Empty);
			Assert.Equal(new[] { "update" }, calls);
		}

		[Fact]
		public void StatesArePushedToToolStripItems() {
			CommandManager manager = new CommandManager();
			ToolStripMenuItem menuItem = new ToolStripMenuItem();
			ToolStripButton button = new ToolStripButton();
			// The menu item and the button become clients of the command.
			Command command = manager.Add("Edit.Cut", menuItem, button);
			new ToolStrip().Items.Add(button);

			// Not available hides the menu item, while the button is disabled instead.
			command.Available = false;
			Assert.False(menuItem.Available);
			Assert.False(button.Enabled);

			// Active brings the menu item back, enabled.
			command.Active = true;
			Assert.True(menuItem.Available);
			Assert.True(menuItem.Enabled);

			command.Enabled = false;
			Assert.False(menuItem.Enabled);
			Assert.False(button.Enabled);

			command.Checked = true;
			Assert.True(menuItem.Checked);
			Assert.True(button.Checked);

			// A client added later takes the command's current state at once: Enabled is still
			// false from above.
			ToolStripMenuItem later = new ToolStripMenuItem();
			command.AddClient(later);
			Assert.False(later.Enabled);
		}

		[Fact]
		public void ClickOnAClientExecutesItsCommandOnce() {
			CommandManager manager = new CommandManager();
			ToolStripMenuItem item = new ToolStripMenuItem();
			Command command = manager.Add("View.Refresh", item);
			// The same item added twice must still run the command once per click, and e.Item is
			// the clicked client.
			command.AddClient(item);
			int executed = 0;
			manager.CommandExecuted += delegate(CommandManager s, CommandEventArgs e) { executed++; Assert.Same(item, e.Item); };
			item.PerformClick();
			Assert.Equal(1, executed);
		}

		[Fact]
		public void NamesAreUniqueAndFoundByPrefix() {
			CommandManager manager = new CommandManager();
			manager.Add("File.New");
			manager.Add("File.Open");
			manager.Add("Edit.Undo");
			// A second Add with an existing name throws ArgumentException.
			Assert.Throws<System.ArgumentException>(() => manager.Add("File.New"));
			// The prefix 'File.' returns both File commands and not Edit.Undo.
			Assert.Equal(new[] { "File.New", "File.Open" }, GetNames(manager.GetCommands("File.")));
			manager.Remove("File.New");
			// The indexer throws KeyNotFoundException for a removed name.
			Assert.Throws<KeyNotFoundException>(() => manager["File.New"]);
		}

		private static List<string> GetNames(IEnumerable<Command> commands) {
			List<string> names = new List<string>();
			foreach (Command command in commands) names.Add(command.Name);
			return names;
		}

		[Fact]
		public void HideDummySeparatorsKeepsOnlySeparatorsBetweenVisibleItems() {
			ContextMenuStrip menu = new ContextMenuStrip();
			ToolStripSeparator leading = new ToolStripSeparator();
			ToolStripMenuItem a = new ToolStripMenuItem("A");
			ToolStripSeparator first = new ToolStripSeparator();
			ToolStripSeparator doubled = new ToolStripSeparator();
			ToolStripMenuItem hidden = new ToolStripMenuItem("H") { Available = false };
			ToolStripMenuItem b = new ToolStripMenuItem("B");
			ToolStripSeparator trailing = new ToolStripSeparator();
			menu.Items.AddRange(new ToolStripItem[] { leading, a, first, doubled, hidden, b, trailing });

			// Leading and trailing separators go, one of two adjacent separators goes, and 'first'
			// stays because it sits between A and B once H is hidden.
			CommandManager.HideDummySeparators(menu);

			Assert.Equal(new[] { false, true, true, false, false, true, false },
				new[] { leading.Available, a.Available, first.Available, doubled.Available, hidden.Available, b.Available, trailing.Available });
		}

	}

}
