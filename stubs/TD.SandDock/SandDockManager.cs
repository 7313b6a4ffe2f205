// Stand-in for TD.SandDock, written from the Model Designer's own calls: a docking manager on plain
// Windows Forms (panels, splitters, tool strips as tab strips, a small form for floating windows).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using TD.SandDock.Docking;

namespace TD.SandDock {
	public enum ContainerDockLocation { Left, Right, Top, Bottom }

	/// <summary>What Close does after taking the control off screen.</summary>
	public enum DockControlCloseAction { HideOnly, Dispose }

	public class DockControlEventArgs : EventArgs {
		DockControl dockControl;

		public DockControlEventArgs(DockControl dockControl) {
			this.dockControl = dockControl;
		}

		/// <summary>The control concerned, or null when nothing is active any more.</summary>
		public DockControl DockControl {
			get { return dockControl; }
		}
	}

	public class ShowControlContextMenuEventArgs : DockControlEventArgs {
		Point position;

		public ShowControlContextMenuEventArgs(DockControl dockControl, Point position) : base(dockControl) {
			this.position = position;
		}

		/// <summary>Where the mouse was, in the client coordinates of DockControl.</summary>
		public Point Position {
			get { return position; }
		}
	}

	public delegate void DockControlEventHandler(object sender, DockControlEventArgs e);
	public delegate void ShowControlContextMenuEventHandler(object sender, ShowControlContextMenuEventArgs e);

	/// <summary>
	/// Lays the dock controls out on DockSystemContainer: DockContainers docked to its edges (each
	/// with a resize grip on its inner side), the tabbed documents in the area they leave, auto
	/// hidden windows as tabs on bars at the edges, floating windows in small owned forms.
	/// </summary>
	public class SandDockManager : Component {
		List<DockControl> controls = new List<DockControl>();
		Control dockSystemContainer;
		Form ownerForm;
		ControlLayoutSystem documentGroup;
		Control parking;
		ToolStrip[] bars = new ToolStrip[4];
		DockControl active;

		public event EventHandler ActiveTabbedDocumentChanged;
		public event DockControlEventHandler DockControlActivated;
		public event ShowControlContextMenuEventHandler ShowControlContextMenu;

		/// <summary>The control whose edges the containers dock to; documents fill what they leave.</summary>
		public Control DockSystemContainer {
			get { return dockSystemContainer; }
			set {
				dockSystemContainer = value;
				documentGroup = new ControlLayoutSystem(this);
				dockSystemContainer.Controls.Add(documentGroup);
				parking = new Control();
				parking.Visible = false;
				dockSystemContainer.Controls.Add(parking);
				Arrange();
			}
		}

		/// <summary>Owns the floating forms; its activation reports the dock control holding the focus.</summary>
		public Form OwnerForm {
			get { return ownerForm; }
			set {
				ownerForm = value;
				ownerForm.Activated += delegate {
					foreach (DockControl control in controls) {
						if (control.ContainsFocus && control.FindForm() == ownerForm)
							SetActive(control);
					}
				};
			}
		}

		/// <summary>The document whose tab is selected; setting it opens and activates it.</summary>
		public TabbedDocument ActiveTabbedDocument {
			get { return documentGroup == null ? null : (TabbedDocument)documentGroup.Selected; }
			set {
				if (value != null)
					value.Open();
			}
		}

		/// <summary>The open tabbed documents, in tab order.</summary>
		public DockControl[] Documents {
			get { return documentGroup == null ? new DockControl[0] : documentGroup.Windows.ToArray(); }
		}

		/// <summary>Every dock control this manager knows, open or closed, that is not disposed.</summary>
		public DockControl[] GetDockControls() {
			return controls.ToArray();
		}

		public DockControl FindControl(Guid guid) {
			foreach (DockControl control in controls) {
				if (control.Guid == guid)
					return control;
			}
			return null;
		}

		internal ControlLayoutSystem DocumentGroup {
			get { return documentGroup; }
		}

		/// <summary>
		/// Keeps closed and auto hidden controls in a hidden child of DockSystemContainer, so that
		/// a control taken out of its tab group never goes without a parent.
		/// </summary>
		internal void Park(DockControl control) {
			parking.Controls.Add(control);
		}

		internal void Register(DockControl control) {
			if (!controls.Contains(control))
				controls.Add(control);
			control.Manager = this;
		}

		internal void Unregister(DockControl control) {
			controls.Remove(control);
			if (active == control)
				SetActive(null);
		}

		internal DockControl Active {
			get { return active; }
		}

		internal void SetActive(DockControl control) {
			if (control == active)
				return;
			DockControl old = active;
			active = control;
			if (old != null && old.Group != null)
				old.Group.UpdateCaption();
			if (control != null && control.Group != null)
				control.Group.UpdateCaption();
			if (DockControlActivated != null)
				DockControlActivated(this, new DockControlEventArgs(control));
		}

		/// <summary>After the active control went away: the selected document takes over, else nothing is active.</summary>
		internal void ActiveClosed() {
			if (ActiveTabbedDocument != null)
				ActiveTabbedDocument.Activate();
			else
				SetActive(null);
		}

		internal void OnActiveTabbedDocumentChanged() {
			if (ActiveTabbedDocumentChanged != null)
				ActiveTabbedDocumentChanged(this, EventArgs.Empty);
		}

		internal void OnShowContextMenu(DockControl control) {
			if (ShowControlContextMenu != null)
				ShowControlContextMenu(this, new ShowControlContextMenuEventArgs(control, control.PointToClient(Control.MousePosition)));
		}

		internal static DockStyle ToDockStyle(ContainerDockLocation location) {
			switch (location) {
				case ContainerDockLocation.Left: return DockStyle.Left;
				case ContainerDockLocation.Right: return DockStyle.Right;
				case ContainerDockLocation.Top: return DockStyle.Top;
				default: return DockStyle.Bottom;
			}
		}

		internal DockContainer FindContainer(ContainerDockLocation location) {
			foreach (Control control in dockSystemContainer.Controls) {
				DockContainer container = control as DockContainer;
				if (container != null && container.Manager == this && container.Dock == ToDockStyle(location))
					return container;
			}
			return null;
		}

		/// <summary>
		/// Docks the window at an edge: as a new tab group in the container there (or as a tab of its
		/// first group when newGroup is false), or in a new container of the window's DockedSize.
		/// </summary>
		internal void Dock(DockableWindow window, ContainerDockLocation location, bool newGroup) {
			DockContainer container = FindContainer(location);
			if (container == null) {
				bool upright = location == ContainerDockLocation.Left || location == ContainerDockLocation.Right;
				container = new DockContainer();
				container.Dock = ToDockStyle(location);
				container.Size = new Size(window.DockedSize, window.DockedSize);
				container.LayoutSystem = new SplitLayoutSystem(window.DockedSize, window.DockedSize,
					upright ? Orientation.Horizontal : Orientation.Vertical,
					new LayoutSystemBase[] { new ControlLayoutSystem(window.DockedSize, window.DockedSize, new DockControl[] { window }, window) });
				container.Manager = this;
				dockSystemContainer.Controls.Add(container);
				Arrange();
			} else if (newGroup) {
				container.LayoutSystem.AddChild(new ControlLayoutSystem(0, 0, new DockControl[] { window }, window));
			} else {
				ControlLayoutSystem group = container.LayoutSystem.FirstGroup();
				group.Add(window);
				group.Select(window);
			}
		}

		/// <summary>The bar of auto hidden windows at an edge, made on first use.</summary>
		internal ToolStrip GetBar(ContainerDockLocation location) {
			ToolStrip bar = bars[(int)location];
			if (bar == null) {
				bar = new ToolStrip();
				bar.Dock = ToDockStyle(location);
				bar.GripStyle = ToolStripGripStyle.Hidden;
				if (bar.Dock == DockStyle.Left || bar.Dock == DockStyle.Right)
					bar.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
				bar.Visible = false;
				bars[(int)location] = bar;
				dockSystemContainer.Controls.Add(bar);
				Arrange();
			}
			return bar;
		}

		/// <summary>
		/// Orders the children of DockSystemContainer for docking: the documents innermost, then the
		/// dock containers in their present order, then the auto hide bars; other controls (menus,
		/// status bars) stay outside them all.
		/// </summary>
		void Arrange() {
			List<Control> order = new List<Control>();
			order.Add(documentGroup);
			foreach (Control control in dockSystemContainer.Controls) {
				if (control is DockContainer && ((DockContainer)control).Manager == this)
					order.Add(control);
			}
			foreach (ToolStrip bar in bars) {
				if (bar != null)
					order.Add(bar);
			}
			for (int i = 0; i < order.Count; i++)
				dockSystemContainer.Controls.SetChildIndex(order[i], i);
		}

		/// <summary>
		/// Writes which windows are open and where: each dock container (edge, size, its split and
		/// tab groups with their sizes and selected window), each floating form (bounds), the auto
		/// hidden and closed windows (edge and docked size) and the open documents.
		/// </summary>
		public string GetLayout() {
			StringWriter text = new StringWriter();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			using (XmlWriter writer = XmlWriter.Create(text, settings)) {
				writer.WriteStartElement("Layout");
				List<Control> children = new List<Control>();
				foreach (Control control in dockSystemContainer.Controls)
					children.Add(control);
				// Innermost first, so SetLayout adding them in this order rebuilds the same nesting.
				foreach (Control control in children) {
					DockContainer container = control as DockContainer;
					if (container == null || container.Manager != this)
						continue;
					writer.WriteStartElement("Container");
					writer.WriteAttributeString("Dock", container.DockLocation.ToString());
					writer.WriteAttributeString("Size", XmlConvert.ToString(container.Extent));
					WriteLayoutSystem(writer, container.LayoutSystem);
					writer.WriteEndElement();
				}
				foreach (DockControl control in controls) {
					DockableWindow window = control as DockableWindow;
					if (window == null || !window.PersistState || !window.IsFloating || window.Group.Selected != window)
						continue;
					Form form = window.FindForm();
					writer.WriteStartElement("Floating");
					writer.WriteAttributeString("Bounds", new RectangleConverter().ConvertToInvariantString(form.Bounds));
					WriteLayoutSystem(writer, window.Group);
					writer.WriteEndElement();
				}
				foreach (DockControl control in controls) {
					DockableWindow window = control as DockableWindow;
					if (window == null || !window.PersistState || window.Group != null)
						continue;
					writer.WriteStartElement("Window");
					writer.WriteAttributeString("Guid", XmlConvert.ToString(window.Guid));
					writer.WriteAttributeString("Collapsed", XmlConvert.ToString(window.Collapsed));
					writer.WriteAttributeString("Dock", window.LastLocation.ToString());
					writer.WriteAttributeString("Size", XmlConvert.ToString(window.DockedSize));
					writer.WriteEndElement();
				}
				foreach (DockControl control in Documents) {
					if (!control.PersistState)
						continue;
					writer.WriteStartElement("Document");
					writer.WriteAttributeString("Guid", XmlConvert.ToString(control.Guid));
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			return text.ToString();
		}

		void WriteLayoutSystem(XmlWriter writer, LayoutSystemBase layout) {
			SplitLayoutSystem split = layout as SplitLayoutSystem;
			writer.WriteStartElement(split != null ? "Split" : "Group");
			writer.WriteAttributeString("Width", XmlConvert.ToString(layout.Width));
			writer.WriteAttributeString("Height", XmlConvert.ToString(layout.Height));
			if (split != null) {
				writer.WriteAttributeString("Orientation", split.SplitMode.ToString());
				foreach (LayoutSystemBase child in split.Children)
					WriteLayoutSystem(writer, child);
			} else {
				ControlLayoutSystem group = (ControlLayoutSystem)layout;
				writer.WriteAttributeString("Selected", XmlConvert.ToString(group.Selected.Guid));
				foreach (DockControl control in group.Windows) {
					if (!control.PersistState)
						continue;
					writer.WriteStartElement("Window");
					writer.WriteAttributeString("Guid", XmlConvert.ToString(control.Guid));
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Restores a layout that GetLayout wrote. Windows the layout does not know keep their place;
		/// windows it names that no longer exist are skipped.
		/// </summary>
		public void SetLayout(string layout) {
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.LoadXml(layout);
			XmlElement root = document.DocumentElement;
			foreach (DockControl control in controls.ToArray()) {
				if (control is DockableWindow && control.PersistState)
					((DockableWindow)control).Detach();
			}
			foreach (XmlElement element in root.SelectNodes("Container")) {
				ContainerDockLocation location = (ContainerDockLocation)Enum.Parse(typeof(ContainerDockLocation), element.GetAttribute("Dock"));
				SplitLayoutSystem split = ReadLayoutSystem((XmlElement)element.FirstChild) as SplitLayoutSystem;
				if (split == null || split.Children.Count == 0)
					continue;
				int size = XmlConvert.ToInt32(element.GetAttribute("Size"));
				DockContainer container = new DockContainer();
				container.Dock = ToDockStyle(location);
				container.Size = new Size(size, size);
				container.LayoutSystem = split;
				container.Manager = this;
				dockSystemContainer.Controls.Add(container);
				Arrange();
			}
			foreach (XmlElement element in root.SelectNodes("Floating")) {
				ControlLayoutSystem group = ReadLayoutSystem((XmlElement)element.FirstChild) as ControlLayoutSystem;
				if (group != null)
					new FloatingForm(this, group, (Rectangle)new RectangleConverter().ConvertFromInvariantString(element.GetAttribute("Bounds")));
			}
			foreach (XmlElement element in root.SelectNodes("Window")) {
				DockableWindow window = FindControl(XmlConvert.ToGuid(element.GetAttribute("Guid"))) as DockableWindow;
				if (window == null)
					continue;
				window.LastLocation = (ContainerDockLocation)Enum.Parse(typeof(ContainerDockLocation), element.GetAttribute("Dock"));
				window.DockedSize = XmlConvert.ToInt32(element.GetAttribute("Size"));
				if (XmlConvert.ToBoolean(element.GetAttribute("Collapsed")))
					window.Fold();
			}
			foreach (XmlElement element in root.SelectNodes("Document")) {
				DockControl control = FindControl(XmlConvert.ToGuid(element.GetAttribute("Guid")));
				if (control is TabbedDocument)
					control.Open();
			}
		}

		/// <summary>Builds a split or tab group from its element; null when none of its windows exist.</summary>
		LayoutSystemBase ReadLayoutSystem(XmlElement element) {
			int width = XmlConvert.ToInt32(element.GetAttribute("Width"));
			int height = XmlConvert.ToInt32(element.GetAttribute("Height"));
			List<LayoutSystemBase> children = new List<LayoutSystemBase>();
			List<DockControl> windows = new List<DockControl>();
			foreach (XmlElement child in element.ChildNodes) {
				if (child.Name == "Window") {
					DockableWindow window = FindControl(XmlConvert.ToGuid(child.GetAttribute("Guid"))) as DockableWindow;
					if (window != null && window.Group == null && !window.Collapsed)
						windows.Add(window);
				} else {
					LayoutSystemBase layout = ReadLayoutSystem(child);
					if (layout != null)
						children.Add(layout);
				}
			}
			if (element.Name == "Split") {
				if (children.Count == 0)
					return null;
				Orientation orientation = (Orientation)Enum.Parse(typeof(Orientation), element.GetAttribute("Orientation"));
				return new SplitLayoutSystem(width, height, orientation, children.ToArray());
			}
			if (windows.Count == 0)
				return null;
			DockControl selected = FindControl(XmlConvert.ToGuid(element.GetAttribute("Selected")));
			return new ControlLayoutSystem(width, height, windows.ToArray(), windows.Contains(selected) ? selected : windows[0]);
		}
	}
}

namespace TD.SandDock.Rendering {
	public enum BorderStyle { None, Flat }
}
