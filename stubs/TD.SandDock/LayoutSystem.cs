// Stand-in for TD.SandDock, written from the Model Designer's own calls: the dock containers at the
// edges of the main form, the split and tab group layouts inside them, and the floating form.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TD.SandDock.Docking;

namespace TD.SandDock {
	/// <summary>
	/// Docked to an edge of the manager's DockSystemContainer; holds a SplitLayoutSystem of tab
	/// groups. Its inner edge is a grip that resizes it.
	/// </summary>
	public class DockContainer : ScrollableControl {
		const int Grip = 4;
		SandDockManager manager;
		SplitLayoutSystem layoutSystem;
		int dragStart = -1;
		int dragExtent;

		public SandDockManager Manager {
			get { return manager; }
			set {
				manager = value;
				Register();
			}
		}

		public SplitLayoutSystem LayoutSystem {
			get { return layoutSystem; }
			set {
				if (layoutSystem != null)
					Controls.Remove(layoutSystem);
				layoutSystem = value;
				layoutSystem.Dock = DockStyle.Fill;
				// Set, so the windows inside do not show the grip's cursor they would inherit.
				layoutSystem.Cursor = Cursors.Default;
				Controls.Add(layoutSystem);
				Register();
			}
		}

		void Register() {
			if (manager == null || layoutSystem == null)
				return;
			foreach (ControlLayoutSystem group in layoutSystem.Groups()) {
				foreach (DockControl control in group.Windows)
					manager.Register(control);
			}
		}

		bool Upright {
			get { return Dock == DockStyle.Left || Dock == DockStyle.Right; }
		}

		internal ContainerDockLocation DockLocation {
			get {
				switch (Dock) {
					case DockStyle.Left: return ContainerDockLocation.Left;
					case DockStyle.Right: return ContainerDockLocation.Right;
					case DockStyle.Top: return ContainerDockLocation.Top;
					default: return ContainerDockLocation.Bottom;
				}
			}
		}

		/// <summary>The size across the edge it is docked to.</summary>
		internal int Extent {
			get { return Upright ? Width : Height; }
			set {
				if (Upright)
					Width = value;
				else
					Height = value;
			}
		}

		protected override void OnDockChanged(EventArgs e) {
			base.OnDockChanged(e);
			Padding = new Padding(Dock == DockStyle.Right ? Grip : 0, Dock == DockStyle.Bottom ? Grip : 0,
				Dock == DockStyle.Left ? Grip : 0, Dock == DockStyle.Top ? Grip : 0);
			Cursor = Upright ? Cursors.VSplit : Cursors.HSplit;
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left) {
				dragStart = Upright ? MousePosition.X : MousePosition.Y;
				dragExtent = Extent;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			if (dragStart < 0)
				return;
			int delta = (Upright ? MousePosition.X : MousePosition.Y) - dragStart;
			if (Dock == DockStyle.Right || Dock == DockStyle.Bottom)
				delta = -delta;
			Extent = Math.Max(Grip + 20, dragExtent + delta);
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			dragStart = -1;
		}
	}

	/// <summary>A node of the layout inside a dock container or floating form.</summary>
	public abstract class LayoutSystemBase : Control {
		/// <summary>The dock container this layout is in, null when floating or taken out.</summary>
		internal DockContainer DockContainer {
			get {
				Control parent = Parent;
				while (parent != null && !(parent is DockContainer))
					parent = parent.Parent;
				return (DockContainer)parent;
			}
		}
	}

	/// <summary>
	/// Lays its children one after another with splitters between them: a Horizontal split stacks
	/// them top to bottom, a Vertical one side by side. An emptied child is disposed, and an
	/// emptied split leaves its parent (an emptied container leaves the form and is disposed).
	/// </summary>
	public class SplitLayoutSystem : LayoutSystemBase {
		Orientation splitMode;
		List<LayoutSystemBase> children = new List<LayoutSystemBase>();

		public SplitLayoutSystem(int width, int height, Orientation splitMode, LayoutSystemBase[] children) {
			Size = new Size(width, height);
			this.splitMode = splitMode;
			this.children.AddRange(children);
			Arrange();
		}

		internal Orientation SplitMode {
			get { return splitMode; }
		}

		internal List<LayoutSystemBase> Children {
			get { return children; }
		}

		internal IEnumerable<ControlLayoutSystem> Groups() {
			foreach (LayoutSystemBase child in children) {
				if (child is ControlLayoutSystem)
					yield return (ControlLayoutSystem)child;
				else
					foreach (ControlLayoutSystem group in ((SplitLayoutSystem)child).Groups())
						yield return group;
			}
		}

		internal ControlLayoutSystem FirstGroup() {
			foreach (ControlLayoutSystem group in Groups())
				return group;
			return null;
		}

		internal void AddChild(LayoutSystemBase child) {
			children.Add(child);
			Share();
			Arrange();
		}

		internal void RemoveChild(LayoutSystemBase child) {
			children.Remove(child);
			Controls.Remove(child);
			child.Dispose();
			if (children.Count > 0) {
				Share();
				Arrange();
			} else if (Parent is SplitLayoutSystem) {
				((SplitLayoutSystem)Parent).RemoveChild(this);
			} else if (Parent is DockContainer && Parent.Parent != null) {
				Control container = Parent;
				container.Parent.Controls.Remove(container);
				container.Dispose();
			}
		}

		/// <summary>Gives the children equal parts after one came or went.</summary>
		void Share() {
			foreach (LayoutSystemBase child in children) {
				if (splitMode == Orientation.Horizontal)
					child.Height = Height / children.Count;
				else
					child.Width = Width / children.Count;
			}
		}

		/// <summary>The first child docks first, the last fills what is left; docking runs from the highest index down.</summary>
		void Arrange() {
			SuspendLayout();
			List<Control> old = new List<Control>();
			foreach (Control control in Controls)
				old.Add(control);
			Controls.Clear();
			foreach (Control control in old) {
				if (control is Splitter)
					control.Dispose();
			}
			DockStyle side = splitMode == Orientation.Horizontal ? DockStyle.Top : DockStyle.Left;
			for (int i = children.Count - 1; i >= 0; i--) {
				if (i < children.Count - 1) {
					Splitter splitter = new Splitter();
					splitter.Dock = side;
					Controls.Add(splitter);
				}
				children[i].Dock = i == children.Count - 1 ? DockStyle.Fill : side;
				Controls.Add(children[i]);
			}
			ResumeLayout();
		}
	}

	/// <summary>
	/// A tab group: a caption naming the selected window, the selected window, and a tab strip at
	/// the bottom when there are several. The documents area is one too, with its tabs on top and
	/// no caption.
	/// </summary>
	public class ControlLayoutSystem : LayoutSystemBase {
		List<DockControl> windows = new List<DockControl>();
		DockControl selected;
		Label caption;
		ToolStrip strip;
		SandDockManager documentsOf;

		public ControlLayoutSystem(int width, int height, DockControl[] controls, DockControl selected) {
			Size = new Size(width, height);
			Build();
			foreach (DockControl control in controls)
				Add(control);
			Select(selected ?? (windows.Count > 0 ? windows[0] : null));
		}

		/// <summary>The documents area of a manager.</summary>
		internal ControlLayoutSystem(SandDockManager manager) {
			documentsOf = manager;
			Dock = DockStyle.Fill;
			BackColor = SystemColors.AppWorkspace;
			Build();
		}

		void Build() {
			strip = new ToolStrip();
			strip.GripStyle = ToolStripGripStyle.Hidden;
			strip.Visible = false;
			if (documentsOf != null) {
				strip.Dock = DockStyle.Top;
				ToolStripButton close = new ToolStripButton("\u00d7");
				close.Alignment = ToolStripItemAlignment.Right;
				close.ToolTipText = "Close";
				close.Click += delegate {
					if (selected != null)
						selected.Close();
				};
				strip.Items.Add(close);
				Controls.Add(strip);
				return;
			}
			strip.Dock = DockStyle.Bottom;
			// Tabs that do not fit wrap to another row rather than into an overflow menu.
			strip.LayoutStyle = ToolStripLayoutStyle.Flow;
			Controls.Add(strip);
			caption = new Label();
			caption.Dock = DockStyle.Top;
			caption.Height = Font.Height + 6;
			caption.TextAlign = ContentAlignment.MiddleLeft;
			caption.MouseDown += delegate {
				if (selected != null)
					selected.Activate();
			};
			caption.MouseUp += delegate(object sender, MouseEventArgs e) {
				if (e.Button == MouseButtons.Right && selected != null)
					selected.Manager.OnShowContextMenu(selected);
			};
			caption.DoubleClick += delegate {
				if (selected is DockableWindow)
					((DockableWindow)selected).ToggleFloating();
			};
			Controls.Add(caption);
		}

		internal List<DockControl> Windows {
			get { return windows; }
		}

		internal DockControl Selected {
			get { return selected; }
		}

		internal void Add(DockControl control) {
			if (control.Group == this)
				return;
			// A hidden window with a handle moved into a group without one keeps a native parent of its
			// own under Mono's X11 driver, and errors when moved again; so the group gets its handle first.
			if (control.IsHandleCreated && !IsHandleCreated)
				CreateHandle();
			windows.Add(control);
			control.Group = this;
			control.Dock = DockStyle.Fill;
			control.Visible = false;
			Controls.Add(control);
			// Index 0 docks last, so the window fills what the caption and tab strip leave.
			control.BringToFront();
			ToolStripButton tab = new ToolStripButton(control.TabText, control.TabImage);
			tab.Tag = control;
			tab.MouseDown += delegate {
				control.Activate();
			};
			tab.MouseUp += delegate(object sender, MouseEventArgs e) {
				if (e.Button == MouseButtons.Right)
					control.Manager.OnShowContextMenu(control);
			};
			strip.Items.Add(tab);
			strip.Visible = windows.Count > (documentsOf != null ? 0 : 1);
		}

		/// <summary>Takes a window out to the manager's hidden parking; the next tab is selected. An emptied tool window group leaves its parent.</summary>
		internal void Remove(DockControl control) {
			int index = windows.IndexOf(control);
			if (index < 0)
				return;
			windows.Remove(control);
			control.Group = null;
			strip.Items.Remove(TabOf(control));
			strip.Visible = windows.Count > (documentsOf != null ? 0 : 1);
			if (selected == control) {
				selected = null;
				if (windows.Count > 0)
					Select(windows[Math.Min(index, windows.Count - 1)]);
				else
					Changed();
			}
			control.Manager.Park(control);
			if (windows.Count > 0 || documentsOf != null)
				return;
			if (Parent is SplitLayoutSystem)
				((SplitLayoutSystem)Parent).RemoveChild(this);
			else if (Parent is FloatingForm)
				((FloatingForm)Parent).Empty();
		}

		/// <summary>Shows the window; the focus moves along with the selection when the group held it.</summary>
		internal void Select(DockControl control) {
			if (control == selected)
				return;
			DockControl old = selected;
			selected = control;
			if (control != null)
				control.Visible = true;
			if (old != null) {
				if (old.ContainsFocus && control != null)
					control.FocusInside();
				old.Visible = false;
			}
			foreach (ToolStripItem item in strip.Items) {
				if (item is ToolStripButton)
					((ToolStripButton)item).Checked = item.Tag != null && item.Tag == control;
			}
			Changed();
		}

		void Changed() {
			UpdateCaption();
			if (documentsOf != null)
				documentsOf.OnActiveTabbedDocumentChanged();
		}

		ToolStripItem TabOf(DockControl control) {
			foreach (ToolStripItem item in strip.Items) {
				if (item.Tag == control)
					return item;
			}
			return null;
		}

		internal void UpdateTab(DockControl control) {
			ToolStripItem tab = TabOf(control);
			if (tab != null) {
				tab.Text = control.TabText;
				tab.Image = control.TabImage;
			}
			UpdateCaption();
		}

		/// <summary>The caption names the selected window and is highlighted while it is the active one.</summary>
		internal void UpdateCaption() {
			if (Parent is FloatingForm && selected != null)
				Parent.Text = selected.Text;
			if (caption == null)
				return;
			bool active = selected != null && selected.Manager != null && selected.Manager.Active == selected;
			caption.Text = selected == null ? "" : selected.Text;
			caption.BackColor = active ? SystemColors.Highlight : SystemColors.ControlDark;
			caption.ForeColor = active ? SystemColors.HighlightText : SystemColors.ControlText;
		}
	}
}

namespace TD.SandDock.Docking {
	/// <summary>The small owned form a floating window lives in; closing it closes its windows.</summary>
	class FloatingForm : Form {
		ControlLayoutSystem group;
		bool closing;

		public FloatingForm(SandDockManager manager, ControlLayoutSystem group, Rectangle bounds) {
			this.group = group;
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Bounds = bounds;
			group.Dock = DockStyle.Fill;
			Controls.Add(group);
			group.UpdateCaption();
			Activated += delegate {
				if (group.Selected != null)
					manager.SetActive(group.Selected);
			};
			Show(manager.OwnerForm);
		}

		internal void Empty() {
			if (!closing)
				Close();
		}

		protected override void OnFormClosing(FormClosingEventArgs e) {
			base.OnFormClosing(e);
			// Only the user's close hides the windows; when the owner closes they stay for its layout.
			if (e.Cancel || e.CloseReason != CloseReason.UserClosing)
				return;
			closing = true;
			foreach (DockControl control in group.Windows.ToArray())
				control.Close();
		}
	}
}
