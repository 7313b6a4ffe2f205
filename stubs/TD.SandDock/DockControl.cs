// Stand-in for TD.SandDock, written from the Model Designer's own calls: the dockable tool windows
// and the tabbed documents.
using System;
using System.Drawing;
using System.Windows.Forms;
using TD.SandDock.Docking;

namespace TD.SandDock {
	/// <summary>A control the manager places: Controls[0] is the control it hosts.</summary>
	public abstract class DockControl : ContainerControl {
		Guid guid = Guid.NewGuid();
		Image tabImage;
		string tabText;
		Rendering.BorderStyle borderStyle;
		DockControlCloseAction closeAction = DockControlCloseAction.HideOnly;
		bool persistState = true;

		protected DockControl() {
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		internal SandDockManager Manager { get; set; }

		/// <summary>The tab group showing this control, null while it is closed or auto hidden.</summary>
		internal ControlLayoutSystem Group { get; set; }

		/// <summary>Identifies the control to FindControl and in layouts.</summary>
		public Guid Guid {
			get { return guid; }
			set { guid = value; }
		}

		public Image TabImage {
			get { return tabImage; }
			set {
				tabImage = value;
				if (Group != null)
					Group.UpdateTab(this);
			}
		}

		/// <summary>The text of the tab; Text until set.</summary>
		public string TabText {
			get { return tabText ?? Text; }
			set {
				tabText = value;
				if (Group != null)
					Group.UpdateTab(this);
			}
		}

		/// <summary>Flat draws a one pixel line around the hosted control.</summary>
		public Rendering.BorderStyle BorderStyle {
			get { return borderStyle; }
			set {
				borderStyle = value;
				Padding = new Padding(value == Rendering.BorderStyle.Flat ? 1 : 0);
				Invalidate();
			}
		}

		public DockControlCloseAction CloseAction {
			get { return closeAction; }
			set { closeAction = value; }
		}

		/// <summary>Whether GetLayout records this control.</summary>
		public bool PersistState {
			get { return persistState; }
			set { persistState = value; }
		}

		public abstract void Open();

		/// <summary>Takes the control off screen; with CloseAction Dispose it is disposed too.</summary>
		public void Close() {
			bool wasActive = Manager != null && Manager.Active == this;
			Detach();
			if (wasActive)
				Manager.ActiveClosed();
			if (closeAction == DockControlCloseAction.Dispose)
				Dispose();
		}

		internal virtual void Detach() {
			if (Group != null)
				Group.Remove(this);
		}

		/// <summary>Brings the control's tab forward, gives it the focus and reports it active.</summary>
		internal void Activate() {
			if (Group != null)
				Group.Select(this);
			if (!ContainsFocus)
				FocusInside();
			if (Manager != null)
				Manager.SetActive(this);
		}

		internal void FocusInside() {
			if (!SelectNextControl(null, true, true, true, true))
				Focus();
		}

		protected override void OnEnter(EventArgs e) {
			base.OnEnter(e);
			if (Manager != null)
				Manager.SetActive(this);
		}

		protected override void OnTextChanged(EventArgs e) {
			base.OnTextChanged(e);
			if (Group != null)
				Group.UpdateTab(this);
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if (borderStyle == Rendering.BorderStyle.Flat)
				ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
		}

		protected override void Dispose(bool disposing) {
			if (disposing && Manager != null)
				Manager.Unregister(this);
			base.Dispose(disposing);
		}
	}

	/// <summary>A tool window: docked at an edge of the main form, floating, auto hidden or closed.</summary>
	public class DockableWindow : DockControl {
		int dockedSize = 250;
		bool collapsed;
		bool wasFloating;
		Rectangle floatingBounds;
		ControlLayoutSystem lastGroup;

		public bool AllowDockLeft { get; set; } = true;
		public bool AllowDockRight { get; set; } = true;
		public bool AllowDockTop { get; set; } = true;
		public bool AllowDockBottom { get; set; } = true;

		/// <summary>The edge the window was last docked at, where Open and Collapsed bring it back.</summary>
		internal ContainerDockLocation LastLocation { get; set; }

		DockContainer DockContainer {
			get { return Group == null ? null : Group.DockContainer; }
		}

		/// <summary>Width (left, right) or height (top, bottom) of the docked container.</summary>
		public int DockedSize {
			get { return DockContainer != null ? DockContainer.Extent : dockedSize; }
			set {
				dockedSize = value;
				if (DockContainer != null)
					DockContainer.Extent = value;
			}
		}

		/// <summary>Docked at an edge, auto hidden included.</summary>
		public bool IsDocked {
			get { return collapsed || DockContainer != null; }
		}

		public bool IsFloating {
			get { return Group != null && Group.Parent is FloatingForm; }
		}

		/// <summary>Auto hide: a docked window folds to a tab on a bar at its edge; clicking the tab brings it back.</summary>
		public bool Collapsed {
			get { return collapsed; }
			set {
				if (value == collapsed || (value && DockContainer == null))
					return;
				if (value) {
					Detach();
					Fold();
				} else {
					Unfold();
					DockBack();
				}
			}
		}

		internal void Fold() {
			collapsed = true;
			ToolStrip bar = Manager.GetBar(LastLocation);
			ToolStripButton tab = new ToolStripButton(TabText, TabImage);
			tab.Tag = this;
			tab.Click += delegate {
				Collapsed = false;
				Activate();
			};
			bar.Items.Add(tab);
			bar.Visible = true;
		}

		void Unfold() {
			ToolStrip bar = Manager.GetBar(LastLocation);
			foreach (ToolStripItem item in bar.Items) {
				if (item.Tag == this) {
					bar.Items.Remove(item);
					break;
				}
			}
			bar.Visible = bar.Items.Count > 0;
			collapsed = false;
		}

		/// <summary>Takes the window from where it is, remembering that place for Open.</summary>
		internal override void Detach() {
			if (collapsed) {
				Unfold();
				return;
			}
			if (Group == null)
				return;
			DockContainer container = DockContainer;
			wasFloating = container == null;
			if (container != null) {
				LastLocation = container.DockLocation;
				dockedSize = container.Extent;
				lastGroup = Group;
			} else {
				floatingBounds = FindForm().Bounds;
			}
			base.Detach();
		}

		/// <summary>Back into the tab group it left if that is still docked, else at its last edge.</summary>
		void DockBack() {
			if (lastGroup != null && lastGroup.DockContainer != null && lastGroup.DockContainer.Parent != null) {
				lastGroup.Add(this);
				lastGroup.Select(this);
			} else {
				Manager.Dock(this, LastLocation, false);
			}
		}

		/// <summary>Shows the window where it last was (an auto hidden one comes back docked) and activates it.</summary>
		public override void Open() {
			if (collapsed)
				Collapsed = false;
			else if (Group == null && wasFloating)
				OpenFloating();
			else if (Group == null)
				DockBack();
			Activate();
		}

		/// <summary>Docks the window in a new tab group at the given edge.</summary>
		public void OpenDocked(ContainerDockLocation location) {
			Detach();
			LastLocation = location;
			Manager.Dock(this, location, true);
		}

		/// <summary>Moves the window into a small form of its own, owned by the manager's OwnerForm.</summary>
		public void OpenFloating() {
			if (IsFloating)
				return;
			Rectangle bounds = floatingBounds;
			if (Group != null && Visible)
				bounds = RectangleToScreen(ClientRectangle);
			else if (bounds.IsEmpty && Manager.OwnerForm != null)
				bounds = new Rectangle(Manager.OwnerForm.Left + 100, Manager.OwnerForm.Top + 100, 250, 300);
			bounds.Size = new Size(Math.Max(bounds.Width, 150), Math.Max(bounds.Height, 150));
			Detach();
			new FloatingForm(Manager, new ControlLayoutSystem(bounds.Width, bounds.Height, new DockControl[] { this }, this), bounds);
		}

		/// <summary>Double click on the caption: a docked window floats, a floating one docks back where its edge allows.</summary>
		internal void ToggleFloating() {
			if (IsDocked) {
				OpenFloating();
			} else if (IsFloating && AllowDock(LastLocation)) {
				Detach();
				DockBack();
				Activate();
			}
		}

		bool AllowDock(ContainerDockLocation location) {
			switch (location) {
				case ContainerDockLocation.Left: return AllowDockLeft;
				case ContainerDockLocation.Right: return AllowDockRight;
				case ContainerDockLocation.Top: return AllowDockTop;
				default: return AllowDockBottom;
			}
		}
	}

	/// <summary>A document: a tab in the area the docked containers leave.</summary>
	public class TabbedDocument : DockControl {
		public TabbedDocument(SandDockManager manager, Control control, string text) {
			Text = text;
			Controls.Add(control);
			manager.Register(this);
		}

		/// <summary>Adds the tab if it is not there, selects it and activates the document.</summary>
		public override void Open() {
			Manager.DocumentGroup.Add(this);
			Activate();
		}
	}
}
