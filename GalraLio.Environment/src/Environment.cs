using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.ObjectModel;

namespace GalraLio.Environment {
	#region Properties Window

	/// <summary>
	/// Provides an interface to a properties window.
	/// </summary>
	public interface IPropertiesWindow {

		/// <summary>
		/// Gets or sets the client for this properties window.
		/// </summary>
		IPropertiesWindowClient Client { get; set; }

	}

	/// <summary>
	/// Provides an interface to a client of a properties window.
	/// </summary>
	public interface IPropertiesWindowClient {

		/// <summary>
		/// Gets all objects for which to show properties.
		/// </summary>
		/// <returns></returns>
		object[] GetObjectList();

		/// <summary>
		/// Gets the name of the specified object as shown in the object combo box.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		string GetObjectName(object item);

		/// <summary>
		/// Gets the kind of the specified object as shown in the object combo box.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		string GetObjectKind(object item);

		/// <summary>
		/// Gets a list of the objects for which the properties must be shown in the properties window.
		/// </summary>
		/// <returns></returns>
		object[] GetSelectedObjects();

		/// <summary>
		/// Indicates that the specified object is now selected.
		/// </summary>
		/// <param name="item"></param>
		void SelectObject(object item);

	}

	#endregion

	#region Observers

	/// <summary>
	/// Represents a collection of observers.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public sealed class ObserverCollection<T> : System.Collections.Generic.IEnumerable<T> {

		private Collection<T> items = new Collection<T>();

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		/// <summary>
		/// Removes all observers from this collection.
		/// </summary>
		public void Clear() {
			items.Clear();
		}

		/// <summary>
		/// Returns an enumerator to enumerate through this collection.
		/// </summary>
		/// <returns></returns>
		public System.Collections.Generic.IEnumerator<T> GetEnumerator() {
			// Enumerating the live collection fails if an observer registers or unregisters during
			// the loop; GetObservers gives a copy that allows that.
			foreach (T current in items) {
				yield return current;
			}
		}

		/// <summary>
		/// Copies all observers in this collection to a new array.
		/// </summary>
		/// <returns></returns>
		public T[] GetObservers() {
			T[] array = new T[items.Count];
			items.CopyTo(array, 0);
			return array;
		}

		/// <summary>
		/// Registers an observer.
		/// </summary>
		/// <param name="observer"></param>
		public void Register(T observer) {
			if (observer == null) throw new ArgumentNullException("observer");
			// Duplicate registrations are ignored, so an observer appears once no matter how often
			// it is added.
			if (!items.Contains(observer)) items.Add(observer);
		}

		/// <summary>
		/// Unregisters an observer.
		/// </summary>
		/// <param name="observer"></param>
		public void Unregister(T observer) {
			if (observer == null) throw new ArgumentNullException("observer");
			// Unregistering an observer that is not present does nothing.
			items.Remove(observer);
		}

	}

	#endregion

	#region Commands

	// Command events raised by a Command Manager.
	public delegate void CommandManagerEventHandler(CommandManager sender, EventArgs e);
	public delegate void CommandEventHandler(CommandManager sender, CommandEventArgs e);
	public delegate void CommandCancelEventHandler(CommandManager sender, CommandCancelEventArgs e);

	/// <summary>
	/// Provides a mechanism for binding user interface elements to logical function.
	/// </summary>
	public class Command {

		private bool available = true;
		private bool enabled = true;
		private bool checked_;
		private Collection<ToolStripItem> items;
		private Image image;
		private CommandManager manager;
		private string name;
		private object tag;

		/// <summary>
		/// Initializes a new instance of the Command class.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="owner"></param>
		/// <param name="image"></param>
		internal Command(CommandManager owner, string name, Image image) {
			if (owner == null) throw new ArgumentNullException("owner");
			if (name == null) throw new ArgumentNullException("name");
			this.manager = owner;
			this.name = name;
			this.image = image;
			this.items = new System.Collections.ObjectModel.Collection<ToolStripItem>();
		}

		public bool Active {
			get { return (Available && Enabled); }
			set {
				// Setting Active writes both flags, so making it true also sets Available and
				// Enabled that were set apart before; it is only true when both are.
				if (Active != value) {
					Available = value;
					Enabled = value;
				}
			}
		}

		public void AddClient(ToolStripItem client) {
			if (client == null) throw new ArgumentNullException("client");
			// Duplicate clients are ignored so the Click handler is attached only once and a click
			// runs the command once.
			if (!items.Contains(client)) {
				items.Add(client);
				client.Click += new EventHandler(ItemClickedHandler);
				// A client added later, such as a new document's context menu, takes the command's
				// current state, which the setters push only when it changes.
				if (!available) {
					if (client is ToolStripMenuItem || manager.HideButtons)
						client.Available = false;
					else
						client.Enabled = false;
				}
				if (!enabled) client.Enabled = false;
			}
		}

		public void AddClients(params ToolStripItem[] clients) {
			foreach (ToolStripItem client in clients) this.AddClient(client);
		}

		public bool Available {
			get { return available; }
			set {
				if (Available != value) {
					available = value;
					foreach (ToolStripItem item in items) {
						// Menu items are always hidden; toolbar items are hidden only when the
						// manager hides buttons, and otherwise they stay visible but are disabled.
						if (item is ToolStripMenuItem || manager.HideButtons)
							item.Available = value;
						else
							item.Enabled = value;
					}
				}
			}
		}

		public bool Checked {
			get { return checked_; }
			set {
				// Unlike Available and Enabled, this always pushes the value to every client even
				// when it is unchanged; item types other than buttons and menu items are left
				// alone.
				checked_ = value;
				foreach (ToolStripItem item in items) {
					if (item is ToolStripButton)
						 ((ToolStripButton)item).Checked = value;
					else if (item is ToolStripMenuItem)
						 ((ToolStripMenuItem)item).Checked = value;
				}
			}
		}

		public bool Enabled {
			get { return enabled; }
			set {
				if (Enabled != value) {
					enabled = value;
					foreach (ToolStripItem item in items) {
						item.Enabled = value;
					}
				}
			}
		}

		public void Execute() {
			manager.ExecuteCommand(this, null);
		}

		public void Execute(ToolStripItem clickedItem) {
			manager.ExecuteCommand(this, clickedItem);
		}

		/// <summary>
		/// Gets the image associated with this object.
		/// </summary>
		public Image Image {
			get { return image; }
		}

		internal bool IsClient(ToolStripItem item) {
			return items.Contains(item);
		}

		private void ItemClickedHandler(object sender, EventArgs e) {
			// A sender that is not a ToolStripItem gives a null item, the same as calling Execute
			// with no item.
			this.Execute(sender as ToolStripItem);
		}

		/// <summary>
		/// Gets the manager for this command.
		/// </summary>
		public CommandManager Manager {
			get { return manager; }
		}

		/// <summary>
		/// Gets the name for this command.
		/// </summary>
		public string Name {
			get { return name; }
		}

		/// <summary>
		/// Gets or sets the tag object property for this command.
		/// </summary>
		public object Tag {
			get { return tag; }
			set { tag = value; }
		}

	}

	/// <summary>
	/// Provides data for command events.
	/// </summary>
	public class CommandEventArgs : EventArgs {

		private Command command;
		private ToolStripItem item;

		/// <summary>
		/// Initializes a new instance of the CommandEventArgs class.
		/// </summary>
		/// <param name="command"></param>
		/// <param name="item"></param>
		public CommandEventArgs(Command command, ToolStripItem item) {
			if (command == null) throw new ArgumentNullException("command");
			this.command = command;
			this.item = item;
		}

		/// <summary>
		/// Gets the command associated with this event.
		/// </summary>
		public Command Command {
			get { return command; }
		}

		/// <summary>
		/// Gets the toolstrip item that was responsible for raising this event.
		/// </summary>
		public ToolStripItem Item {
			get { return item; }
		}

	}

	public class CommandCancelEventArgs : CancelEventArgs {

		private Command command;
		private ToolStripItem item;

		/// <summary>
		/// Initializes a new instance of the CommandCancelEventArgs class.
		/// </summary>
		/// <param name="command"></param>
		/// <param name="item"></param>
		public CommandCancelEventArgs(Command command, ToolStripItem item) {
			if (command == null) throw new ArgumentNullException("command");
			this.command = command;
			this.item = item;
		}

		public Command Command {
			get { return command; }
		}

		public ToolStripItem Item {
			get { return item; }
		}

	}

	/// <summary>
	/// Manages commands.
	/// </summary>
	public sealed class CommandManager : IDisposable {

		private static Collection<ToolStripItem> keptItems = new Collection<ToolStripItem>();

		private bool hideButtons;
		private Collection<Command> commands = new Collection<Command>();
		private SortedDictionary<string, Command> commandsDictionary = new SortedDictionary<string, Command>();

		public CommandManager()
			: this(false) {
		}

		public CommandManager(bool hideButtons) {
			this.hideButtons = hideButtons;
			// The manager subscribes to the static Application.Idle event until it is disposed, so
			// Update is raised on every idle pass until then.
			Application.Idle += new EventHandler(OnIdle);
		}

		/// <summary>
		/// Stops the updates on idle; the form that owns the manager calls it when it is disposed.
		/// </summary>
		public void Dispose() {
			Application.Idle -= new EventHandler(OnIdle);
		}

		public Command Add(string name, params ToolStripItem[] clients) {
			return Add(name, null, clients);
		}

		public Command Add(string name, Image image, params ToolStripItem[] clients) {
			if (name == null) throw new ArgumentNullException("name");
			// Names are unique within a manager, and lookups by name are case-sensitive.
			if (commandsDictionary.ContainsKey(name)) throw new ArgumentException("Command name already exists.", "name");
			Command command = new Command(this, name, image);
			command.AddClients(clients);
			this.commands.Add(command);
			this.commandsDictionary.Add(name, command);
			return command;
		}

		/// <summary>
		/// Raised when a command has been executed.
		/// </summary>
		public event CommandEventHandler CommandExecuted;

		/// <summary>
		/// Raised when a command is about to execute. A client handler may cancel further command execution.
		/// </summary>
		public event CommandCancelEventHandler CommandExecuting;

		internal void ExecuteCommand(Command command, ToolStripItem clickedItem) {
			if (command == null) throw new ArgumentNullException("command");
			// Update handlers run first so command states are current when the executing handlers
			// look at them.
			this.RaiseUpdate();
			CommandCancelEventArgs ev = new CommandCancelEventArgs(command, clickedItem);
			if (this.CommandExecuting != null) {
				foreach (CommandCancelEventHandler handler in this.CommandExecuting.GetInvocationList()) {
					// Cancel is reset before each handler so one handler's decision does not carry
					// over; the first handler that cancels stops the remaining handlers and
					// CommandExecuted is not raised.
					ev.Cancel = false;
					handler(this, ev);
					if (ev.Cancel)
						return;
				}
			}
			if (this.CommandExecuted != null) {
				this.CommandExecuted(this, new CommandEventArgs(command, clickedItem));
			}
		}

		private Command FindCommand(ToolStripItem item) {
			foreach (Command command in commands) {
				if (command.IsClient(item))
					return command;
			}
			return null;
		}

		public IEnumerable<Command> GetCommands(string startsWith) {
			if (startsWith == null) throw new ArgumentNullException("startsWith");
			foreach (Command command in this.commands) {
				// Uses the culture-sensitive, case-sensitive StartsWith overload; an empty prefix
				// returns every command in the order they were added.
				if (command.Name.StartsWith(startsWith)) {
					yield return command;
				}
			}
		}

		public bool HideButtons {
			get { return hideButtons; }
		}

		public static void HideDummySeparators(ContextMenuStrip menuStrip) {
			if (menuStrip == null) throw new ArgumentNullException("menuStrip");
			HideDummySeparators(menuStrip.Items);
		}

		/// <summary>
		/// Hides any dummy separators.
		/// </summary>
		/// <param name="items"></param>
		public static void HideDummySeparators(ToolStripItemCollection items) {
			if (items == null) throw new ArgumentNullException("items");

			if (items.Count == 0) return;
			// The list is static, so this method shares one buffer across all callers and must
			// only run on the UI thread, one call at a time.
			keptItems.Clear();
			ToolStripItem previous = null;

			// Keeps a separator only after a visible non-separator, so leading separators and runs
			// of separators are dropped; hidden items are skipped and do not count as "previous".
			foreach (ToolStripItem item in items) {
				if (item is ToolStripSeparator) {
					if (previous != null && !(previous is ToolStripSeparator)) {
						keptItems.Add(item);
						previous = item;
					}
				} else if (item.Available) {
					keptItems.Add(item);
					previous = item;
				}
			}

			if (keptItems.Count == 0) return;
			// A trailing separator is removed; for example visible items A, sep, B, sep keep only
			// A, sep, B.
			if (keptItems[keptItems.Count - 1] is ToolStripSeparator)
				keptItems.RemoveAt(keptItems.Count - 1);

			// Everything is hidden first and then only the kept items are shown, so an item's own
			// Available state is overwritten by this pass.
			foreach (ToolStripItem item in items) item.Available = false;
			foreach (ToolStripItem item in keptItems) item.Available = true;
		}

		public Command this[string name] {
			// An unknown name throws KeyNotFoundException from the dictionary instead of returning
			// null.
			get { return commandsDictionary[name]; }
		}

		private void OnIdle(object sender, EventArgs args) {
			RaiseUpdate();
		}

		private void RaiseUpdate() {
			if (Update != null) Update(this, EventArgs.Empty);
		}

		public void Remove(string name) {
			if (name == null) throw new ArgumentNullException("name");
			Command command = null;
			commandsDictionary.TryGetValue(name, out command);
			if (command != null) {
				// Removing a command leaves the Click handlers on its clients, so those items
				// still execute it; a missing name is ignored.
				commands.Remove(command);
				commandsDictionary.Remove(name);
			}
		}

		public event CommandManagerEventHandler Update;

		public void UpdateCommands() {
			this.RaiseUpdate();
		}

	}

	#endregion

	#region Recent Files

	/// <summary>
	/// Manages a list of recently opened files.
	/// </summary>
	public sealed class RecentFilesManager {

		private int capacity;
		private Collection<string> fileNames = new Collection<string>();

		/// <summary>
		/// Initializes a new instance of the RecentFilesManager class.
		/// </summary>
		public RecentFilesManager()
			: this(5) {
		}

		/// <summary>
		/// Initializes a new instance of the RecentFilesManager class.
		/// </summary>
		/// <param name="capacity"></param>
		public RecentFilesManager(int capacity) {
			this.capacity = capacity;
		}

		/// <summary>
		/// Adds a file name.
		/// </summary>
		/// <param name="fileName"></param>
		public void Add(string fileName) {
			if (fileName == null) throw new ArgumentNullException("fileName");
			// Blank or whitespace-only names are ignored and raise no Modified event.
			if (fileName.Trim() == "") return;
			// remove file name if already in the list
			int index = IndexOf(fileName);
			// A name that is already in the list moves to the front instead of being added twice,
			// matched without regard to case.
			if (index >= 0) fileNames.RemoveAt(index);
			// add file name
			fileNames.Insert(0, fileName);
			// trim
			while (fileNames.Count > capacity)
				fileNames.RemoveAt(fileNames.Count - 1);
			// notify
			RaiseModified();
		}

		/// <summary>
		/// Gets the capacity of the recent files manager.
		/// </summary>
		public int Capacity {
			get { return capacity; }
		}

		/// <summary>
		/// Clears all file names from this manager.
		/// </summary>
		public void Clear() {
			// Clearing does not raise Modified.
			fileNames.Clear();
		}

		/// <summary>
		/// Indicates whether the specified file name is in this manager.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public bool Contains(string fileName) {
			return (IndexOf(fileName) >= 0);
		}

		/// <summary>
		/// Gets the number of file names in this manager.
		/// </summary>
		public int Count {
			get { return fileNames.Count; }
		}

		/// <summary>
		/// Returns a list of all file names in this manager.
		/// </summary>
		/// <returns></returns>
		public string[] GetFileNames() {
			string[] list = new string[fileNames.Count];
			fileNames.CopyTo(list, 0);
			return list;
		}

		/// <summary>
		/// Finds the index of the specified file name in this manager.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public int IndexOf(string fileName) {
			for (int i = 0; i < fileNames.Count; i++) {
				// The comparison ignores case, so "A.txt" and "a.TXT" count as the same file.
				if (String.Compare(fileNames[i], fileName, true) == 0) return i;
			}
			return -1;
		}

		/// <summary>
		/// Raised when the list of file names has been modified.
		/// </summary>
		public event EventHandler Modified;
		private void RaiseModified() {
			if (this.Modified != null) this.Modified(this, EventArgs.Empty);
		}

		/// <summary>
		/// Removes a file name.
		/// </summary>
		/// <param name="fileName"></param>
		public void Remove(string fileName) {
			if (fileName == null) throw new ArgumentNullException("fileName");
			int index = IndexOf(fileName);
			if (index >= 0) {
				fileNames.RemoveAt(index);
				RaiseModified();
			}
		}

	}

	#endregion

}
