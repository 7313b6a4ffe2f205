/*
 * Keeps a tree view in step with the IDE's current model and makes it the source of selection for
 * the properties window and the context menu. The constructor registers the control with IDE; when
 * a model file opens, Populate rebuilds the whole tree and the model's events are subscribed,
 * after which those handlers patch single nodes found through nodesById, keyed by element Id.
 * Selecting a node calls OnSelect, which hands the properties window to this control and
 * recomputes which commands show through UpdateCommands. Dragging an element onto another node
 * moves it to the new parent inside one undo scope. The populating flag and dragElement keep
 * rebuilds and drags from firing selection side effects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GalraLio.Environment;
using GalraLio.Karvonite.Modeling;
using GalraLio.Karvonite.Modeling.Diagrams;
using GalraLio.Karvonite.ModelDesigner;

namespace ModelDesigner.Tools
{
    /// <summary>
    /// Shows the hierarchical structure of a model.
    /// </summary>
    public partial class ModelView : IDETool, IPropertiesWindowClient
    {
        /// <summary>Creates a new instance of ModelView.</summary>
        public ModelView()
        {
            // InitializeComponent has to run first, because every handler subscribed below reads
            // tvModelView or the menu items it creates.
            InitializeComponent();
            if (!this.DesignMode)
            {
                // ModelFileOpenedHandler adds the per-model subscriptions later; here only the
                // file open and close events are hooked.
                IDE.ModelView = this;
                IDE.ModelFileClosed += ModelFileClosedHandler;
                IDE.ModelFileOpened += ModelFileOpenedHandler;
            }
        }

        #region Fields

        /// <summary>
        /// Each value must equal the position of the matching key in imageList1: BrokenImage is 0
        /// and ClassDiagram is 9. Namespace takes 4 implicitly because it follows
        /// AssemblyWithWarning = 3.
        /// </summary>
        enum ImageIndex
        {
            BrokenImage = 0,
            Model = 1,
            Assembly = 2,
            AssemblyWithWarning = 3,
            Namespace,
            Class,
            Property,
            Inheritance,
            Comment,
            ClassDiagram,
        }

        /// <summary>
        /// Holds the node of every populated element. The Model root and the Class Diagram nodes
        /// are never added. Populate clears it, PopulateElement adds to it and
        /// ElementRemovedHandler removes from it. Because Add is used, populating the same Id twice
        /// throws.
        /// </summary>
        Dictionary<int, TreeNode> nodesById = new Dictionary<int, TreeNode>();
        /// <summary>
        /// A rectangle the size of SystemInformation.DragSize, centred on the left-button
        /// mouse-down point. Rectangle.Empty means no drag is pending.
        /// </summary>
        Rectangle dragBox;
        /// <summary>
        /// The element under the last left-button press. It stays non-null through a drag, and
        /// AfterSelect reads it to tell drag selections apart from user selections.
        /// </summary>
        ModelElement dragElement;
        int lastX;
        int lastY;
        /// <summary>
        /// True while Populate rebuilds the tree, so the selections it sets do not each run
        /// OnSelect.
        /// </summary>
        bool populating;

        #endregion Fields

        #region IPropertiesWindowClient Members

        /// <summary>
        /// Returns Kind for model elements and an empty string for any other object.
        /// </summary>
        string IPropertiesWindowClient.GetObjectKind(object obj)
        {
            ModelElement element = obj as ModelElement;
            return element != null ? element.Kind : string.Empty;
        }

        /// <summary>
        /// Non-element objects, such as the Model or a Diagram, fall back to a DisplayNameAttribute
        /// on their class, or to an empty string when the class has none.
        /// </summary>
        string IPropertiesWindowClient.GetObjectName(object obj)
        {
            ModelElement element = obj as ModelElement;
            if (element != null)
                return element.DisplayName;
            DisplayNameAttribute displayName =
                Attribute.GetCustomAttribute(obj.GetType(), typeof(DisplayNameAttribute))
                as DisplayNameAttribute;
            return displayName != null ? displayName.DisplayName : string.Empty;
        }

        /// <summary>
        /// Returns the selected tag first. For a Model or element it then adds the parent's tag and
        /// the tags of child element nodes. For example, selecting a class gives the class, its
        /// namespace and its properties and comments. A selected diagram gives only itself, and no
        /// selection gives an empty array.
        /// </summary>
        object[] IPropertiesWindowClient.GetObjectList()
        {
            List<object> list = new List<object>();
            TreeNode selectedNode = tvModelView.SelectedNode;
            if (selectedNode != null)
            {
                list.Add(selectedNode.Tag);
                if (selectedNode.Tag is Model || selectedNode.Tag is ModelElement)
                {
                    if (selectedNode.Parent != null)
                        list.Add(selectedNode.Parent.Tag);
                    foreach (TreeNode child in selectedNode.Nodes)
                        if (child.Tag is ModelElement)
                            list.Add(child.Tag);
                }
            }
            return list.ToArray();
        }

        object[] IPropertiesWindowClient.GetSelectedObjects()
        {
            // Returns null, not an empty array, when no node is selected.
            return (tvModelView.SelectedNode != null)
                       ? new object[] {tvModelView.SelectedNode.Tag}
                       : null;
        }

        /// <summary>
        /// Ignores non-elements and Ids with no node. Setting SelectedNode raises AfterSelect,
        /// which calls OnSelect unless a rebuild or drag is in progress.
        /// </summary>
        void IPropertiesWindowClient.SelectObject(object item)
        {
            ModelElement element = item as ModelElement;
            TreeNode node = null;
            if ((element != null) && nodesById.TryGetValue(element.Id, out node))
                tvModelView.SelectedNode = node;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Relies on the node already existing in nodesById, put there by ElementAddedHandler when
        /// the model added the element. If the node is missing, nothing is selected, opened or
        /// edited.
        /// </summary>
        void AddNewElement(ModelElement element)
        {
            // Find its node.
            TreeNode node = FindNode(element);
            if (node != null)
            {
                tvModelView.BeginUpdate();
                try
                {
                    // Select it.
                    tvModelView.SelectedNode = node;
                    node.Expand();
                    node.EnsureVisible();
                    // A new namespace also opens its class diagram as a document.
                    if (element is NamespaceElement)
                        IDE.DocumentManager.OpenDocument(((NamespaceElement)element).ClassDiagram);
                }
                finally
                {
                    tvModelView.EndUpdate();
                }
                // After EndUpdate: under Mono the nodes are laid out only then, and an edit begun
                // before showed its text box where the node was not.
                if (CanRename(element))
                    tvModelView.StartLabelEdit();
            }
        }

        /// <summary>
        /// True only for a selected element that has a shape type and is not a relationship, while
        /// an active diagram does not yet contain its shape.
        /// </summary>
        bool CanAddAsShortcut
        {
            get
            {
                if (SelectedElement == null)
                    return false;
                Diagram diagram = IDE.Diagram;
                if (diagram == null)
                    return false;

                return (SelectedElement.ShapeType != null) &&
                       (!(SelectedElement is IRelationship)) && (!diagram.ContainsShape(SelectedElement));
            }
        }

        /// <summary>
        /// Inheritance elements are kept out of the tree both during Populate and when added later.
        /// Every other element is allowed.
        /// </summary>
        bool CanPopulate(object obj)
        {
            return (!(obj is InheritanceElement));
        }

        /// <summary>
        /// Gates the Rename command, the automatic label edit after adding an element, and
        /// BeforeLabelEdit.
        /// </summary>
        bool CanRename(ModelElement element)
        {
            // Note: we cannot just use the Editable attribute because
            // we do not want to make parameter names editable, but well
            // they have to be editable to be renamed.
            return (element is NamespaceElement) || (element is ClassElement) || (element is PropertyElement);
        }

        /// <summary>
        /// An element qualifies if it has a shape type or its parent does. For example, a property
        /// whose class has a shape can be selected on the diagram.
        /// </summary>
        bool CanSelectOnDiagram
        {
            get
            {
                if (SelectedElement == null)
                    return false;
                else if (SelectedElement.ShapeType != null)
                    return true;
                else if ((SelectedElement.Parent != null) &&
                         (SelectedElement.Parent.ShapeType != null))
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Follows the element's stored Expanded flag, which AfterExpand and AfterCollapse write
        /// back, so the tree reopens the way it was left.
        /// </summary>
        TreeNode CreateElementNode(ModelElement element)
        {
            TreeNode node = new TreeNode();
            node.Tag = element;
            UpdateElementNodeAppearance(node);
            if (element.Expanded)
                node.Expand();
            else
                node.Collapse();
            return node;
        }

        /// <summary>
        /// PopulateElement attaches the new subtree to the parent's node when that node is found.
        /// Top-level elements with no Parent are added here under the Model root at Nodes[0].
        /// </summary>
        void ElementAddedHandler(object sender, ModelElementEventArgs e)
        {
            if (!CanPopulate(e.Element))
                return;

            TreeNode node = null;
            tvModelView.BeginUpdate();
            try
            {
                node = PopulateElement(e.Element);
                if (e.Element.Parent == null)
                    tvModelView.Nodes[0].Nodes.Add(node);
            }
            finally
            {
                tvModelView.EndUpdate();
            }
        }

        /// <summary>
        /// A null new parent detaches the node. Otherwise the node is added under the new parent's
        /// node, found by its Id.
        /// </summary>
        void ElementParentChangedHandler(object sender, ModelElementEventArgs e)
        {
            tvModelView.BeginUpdate();
            try
            {
                // We changed parent
                TreeNode node = FindNode(e.Element);
                if (node != null)
                {
                    if (e.Element.Parent == null)
                        node.Remove();
                    else
                    {
                        TreeNode newParent = FindNode(e.Element.Parent);
                        newParent.Nodes.Add(node);
                    }
                }
            }
            finally
            {
                tvModelView.EndUpdate();
            }
        }

        /// <summary>
        /// Only the text and icon are recomputed; the node stays where it is.
        /// </summary>
        void ElementNameChangedHandler(object sender, ModelElementNameChangedEventArgs e)
        {
            TreeNode node = FindNode(e.Element);
            if (node != null)
            {
                tvModelView.BeginUpdate();
                try
                {
                    UpdateElementNodeAppearance(node);
                }
                finally
                {
                    tvModelView.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Only assemblies are refreshed here, because their label comes from Path and their icon
        /// from MappedAssembly.
        /// </summary>
        void ElementPropertyChangedHandler(object sender, ModelElementEventArgs e)
        {
            if (e.Element is AssemblyElement)
            {
                TreeNode node = FindNode(e.Element);
                if (node != null)
                    UpdateElementNodeAppearance(node);
            }
        }

        void ElementRemovedHandler(object sender, ModelElementEventArgs e)
        {
            TreeNode node = FindNode(e.Element);
            if (node != null)
            {
                tvModelView.BeginUpdate();
                try
                {
                    node.Remove();
                }
                finally
                {
                    tvModelView.EndUpdate();
                }
            }
            // The Id is removed from the map even when no node was found for it.
            if (nodesById.ContainsKey(e.Element.Id))
                nodesById.Remove(e.Element.Id);
        }

        TreeNode FindNode(ModelElement element)
        {
            return FindNode(element.Id);
        }

        /// <summary>
        /// Returns null for an Id that has no node.
        /// </summary>
        TreeNode FindNode(int id)
        {
            TreeNode node = null;
            nodesById.TryGetValue(id, out node);
            return node;
        }

        /// <summary>
        /// The data is stored under the ModelElement type key, which DragOver and DragDrop use to
        /// read it back.
        /// </summary>
        DataObject GetDataObject(ModelElement element)
        {
            DataObject dataObject = new DataObject();
            dataObject.SetData(typeof(ModelElement), element);
            return dataObject;
        }

        /// <summary>
        /// With no model, Populate leaves the tree empty. The context menu is then detached and
        /// refresh is turned off.
        /// </summary>
        void ModelFileClosedHandler(object sender, EventArgs e)
        {
            Populate();
            tvModelView.ContextMenuStrip = null;
            tsmiRefresh.Available = false;
            tsbRefresh.Enabled = false;
        }

        void ModelFileOpenedHandler(object sender, EventArgs e)
        {
            // The tree is rebuilt before the model's events are subscribed, so the handlers only
            // ever see a populated nodesById.
            Populate();
            IDE.Model.ElementAdded += ElementAddedHandler;
            IDE.Model.ElementParentChanged += ElementParentChangedHandler;
            IDE.Model.ElementRemoved += ElementRemovedHandler;
            IDE.Model.Undone += ModelUndoneHandler;
            IDE.Model.ElementNameChanged += ElementNameChangedHandler;
            IDE.Model.ElementPropertyChanged += ElementPropertyChangedHandler;
            IDE.Model.Changed += ModelChangedHandler;
            // Recomputes the appearance of every element node after a refresh, so an assembly
            // whose MappedAssembly became null gets the warning icon.
            IDE.Model.Refreshed += (object refreshSender, EventArgs args) =>
                                       {
                                           // We need to update the icons to display the "not bound" icon when appropriate.
                                           foreach (TreeNode childNode in nodesById.Values)
                                               if (childNode.Tag is ModelElement)
                                                   UpdateElementNodeAppearance(childNode);
                                       };
            tvModelView.ContextMenuStrip = cmsModelView;
            tsmiRefresh.Available = true;
            tsbRefresh.Enabled = true;
        }

        /// <summary>
        /// Recomputes the text and icon of every element node. The root and Class Diagram nodes are
        /// skipped because their tags are not elements.
        /// </summary>
        private void ModelChangedHandler(object sender, EventArgs e)
        {
            tvModelView.BeginUpdate();
            try
            {
                // Just refresh all the nodes:
                foreach (TreeNode node in nodesById.Values)
                    if (node.Tag is ModelElement)
                        UpdateElementNodeAppearance(node);
            }
            finally
            {
                tvModelView.EndUpdate();
            }
        }

        /// <summary>
        /// After an undo the whole tree is rebuilt instead of being patched node by node.
        /// </summary>
        void ModelUndoneHandler(object sender, EventArgs e)
        {
            Populate();
        }

        /// <summary>
        /// Makes this control the properties window's client, then recomputes which commands show.
        /// </summary>
        void OnSelect()
        {
            IDE.PropertiesWindow.Client = this;
            UpdateCommands();
        }

        /// <summary>
        /// Fills the tree with the <see cref="Model">Model</see> that's currently in memory.
        /// </summary>
        void Populate()
        {
            // The finally block also runs on the early return for a null model, so populating is
            // always reset and the commands are always recomputed.
            tvModelView.BeginUpdate();
            try
            {
                populating = true;
                // store current id
                int selectedId = (SelectedElement == null) ? 0 : SelectedElement.Id;
                tvModelView.Nodes.Clear();
                nodesById.Clear();
                if (IDE.Model == null)
                    return;
                // A sorted TreeView orders sibling nodes by their Text as they are added.
                tvModelView.Sorted = true;
                TreeNode modelNode = new TreeNode("Model");
                modelNode.Tag = IDE.Model;
                tvModelView.Nodes.Add(modelNode);
                UpdateModelNodeAppearance();
                foreach (AssemblyElement assembly in IDE.Model.GetElements(typeof(AssemblyElement)))
                {
                    TreeNode assemblyNode = PopulateElement(assembly);
                    if (assemblyNode == null)
                        return;
                    modelNode.Nodes.Add(assemblyNode);
                    // When a previous selection is found again, it is reselected on every pass.
                    // With no previous selection, each assembly is selected in turn, so the last
                    // one in GetElements order ends up selected.
                    if (selectedId > 0)
                    {
                        if (nodesById.TryGetValue(selectedId, out assemblyNode))
                            tvModelView.SelectedNode = assemblyNode;
                    }
                    else tvModelView.SelectedNode = assemblyNode;
                }
            }
            finally
            {
                populating = false;
                tvModelView.EndUpdate();
                UpdateCommands();
            }
        }

        /// <summary>
        /// Builds an element's subtree recursively and returns its node. The node is attached to
        /// its parent's node only if the parent already has one; the caller attaches top-level
        /// nodes itself.
        /// </summary>
        TreeNode PopulateElement(ModelElement element)
        {
            TreeNode parentNode = null;
            if (element.Parent != null)
                nodesById.TryGetValue(element.Parent.Id, out parentNode);

            TreeNode newNode = CreateElementNode(element);
            // A namespace gets an extra Class Diagram child tagged with its diagram. That child is
            // not put in nodesById.
            if (element is NamespaceElement)
            {
                TreeNode classDiagram = new TreeNode("Class Diagram", (int)ImageIndex.ClassDiagram,
                                                     (int)ImageIndex.ClassDiagram);
                classDiagram.Tag = ((NamespaceElement)element).ClassDiagram;
                newNode.Nodes.Add(classDiagram);
            }
            if (parentNode != null)
                parentNode.Nodes.Add(newNode);
            // Registering the node before recursing is required. Each child finds this node
            // through nodesById and attaches itself, and the return values of the child calls are
            // ignored.
            nodesById.Add(element.Id, newNode);

            // Add child elements.
            foreach (ModelElement child in element.Elements)
                if (CanPopulate(child))
                    PopulateElement(child);

            return newNode;
        }

        /// <summary>
        /// Requires a selected element, since its Id is read to reselect the same node after the
        /// sort.
        /// </summary>
        void Sort()
        {
            tvModelView.BeginUpdate();
            try
            {
                int selectedId = SelectedElement.Id;
                // re-sort
                tvModelView.Sort();
                tvModelView.SelectedNode = FindNode(selectedId);
            }
            finally
            {
                tvModelView.EndUpdate();
            }
        }

        /// <summary>
        /// Available hides an item, while Enabled only greys it. So Rename and Delete stay visible
        /// but disabled, and the Add items appear only where SelectedElement.CanParent accepts that
        /// kind of child.
        /// </summary>
        void UpdateCommands()
        {
            // Change UI
            bool oneNodeSelected = (SelectedElement != null);
            tsmiAddAssembly.Available = (tvModelView.SelectedNode != null) && (tvModelView.SelectedNode.Tag is Model);
            tsmiAddAsShortcut.Available = CanAddAsShortcut;
            tsmiAddNamespace.Available = oneNodeSelected && SelectedElement.CanParent(typeof(NamespaceElement));
            tsmiAddClass.Available = oneNodeSelected && SelectedElement.CanParent(typeof(ClassElement));
            tsmiAddProperty.Available = oneNodeSelected && SelectedElement.CanParent(typeof(PropertyElement));
            tsmiAddComment.Available = oneNodeSelected && SelectedElement.CanParent(typeof(CommentElement));
            tsmiRename.Enabled = (oneNodeSelected && (CanRename(SelectedElement)));
            tsmiSelectOnDiagram.Available = CanSelectOnDiagram;
            tsmiViewClassDiagram.Available = (SelectedElement is NamespaceElement);
            // The toolbar button mirrors the menu item's availability.
            tsbViewDiagram.Enabled = tsmiViewClassDiagram.Available;
            tsmiOpen.Available = (SelectedDiagram != null);
            tsmiDelete.Enabled = ((IEditCommands)this).CanDelete;
            CommandManager.HideDummySeparators(cmsModelView.Items);
        }

        /// <summary>
        /// Requires an element tag. An assembly is labelled with its file name without extension,
        /// so a Path of C:\lib\Foo.dll shows as Foo. Other elements show their DisplayName, or
        /// their Kind when Name is null or empty.
        /// </summary>
        void UpdateElementNodeAppearance(TreeNode node)
        {
            ModelElement element = node.Tag as ModelElement;
            AssemblyElement assemblyElement = element as AssemblyElement;
            if (assemblyElement != null)
                node.Text = Path.GetFileNameWithoutExtension(assemblyElement.Path);
            else
                node.Text = string.IsNullOrEmpty(element.Name) ? element.Kind : element.DisplayName;
            int image;
            if (assemblyElement != null)
            {
                // An assembly with no MappedAssembly gets the warning icon.
                if (assemblyElement.MappedAssembly == null)
                    image = (int)ImageIndex.AssemblyWithWarning;
                else
                    image = (int)ImageIndex.Assembly;
            }
            else if (element is NamespaceElement)
                image = (int)ImageIndex.Namespace;
            else if (element is ClassElement)
                image = (int)ImageIndex.Class;
            else if (element is CommentElement)
                image = (int)ImageIndex.Comment;
            else if (element is PropertyElement)
                image = (int)ImageIndex.Property;
            else if (element is InheritanceElement)
                image = (int)ImageIndex.Inheritance;
            else
                image = (int)ImageIndex.BrokenImage;
            node.ImageIndex = image;
            node.SelectedImageIndex = image;
        }

        /// <summary>
        /// Assumes Populate has already added the Model root as Nodes[0].
        /// </summary>
        void UpdateModelNodeAppearance()
        {
            int image = (int)ImageIndex.Model;
            tvModelView.Nodes[0].ImageIndex = image;
            tvModelView.Nodes[0].SelectedImageIndex = image;
        }

        #endregion Methods

        #region Editing

        protected override bool CanDeleteCore
        {
            get
            {
                // Deleting is refused while the node's label is being edited and for relationship
                // elements.
                return (SelectedElement != null) && (!tvModelView.SelectedNode.IsEditing)
                       && (!(SelectedElement is IRelationship));
            }
        }

        protected override void DeleteCore()
        {
            // Deletes the element only after the user confirms in a dialog.
            if (Dialogs.ConfirmElementDeletion(SelectedElement))
                SelectedElement.Delete();
        }

        #endregion

        #region IDETool Members

        /// <summary>
        /// Returns whether a node exists for the Id. When it does not, the current selection is
        /// left unchanged.
        /// </summary>
        internal bool Select(int id)
        {
            TreeNode node = FindNode(id);
            if (node != null)
                tvModelView.SelectedNode = node;
            return !(node == null);
        }
        internal bool Select(ModelElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return Select(element.Id);
        }

        #endregion

        #region Properties

        /// <summary><c>Diagram</c> that is currently selected.</summary>
        internal Diagram SelectedDiagram
        {
            get
            {
                // Null when no node is selected or when the selected tag is not a Diagram.
                return (tvModelView.SelectedNode != null) ? tvModelView.SelectedNode.Tag as Diagram : null;
            }
        }

        /// <summary><c>Element</c> that is currently selected.</summary>
        internal ModelElement SelectedElement
        {
            get
            {
                // Null when no node is selected or when the selected tag is the Model or a
                // Diagram.
                return (tvModelView.SelectedNode != null) ? tvModelView.SelectedNode.Tag as ModelElement : null;
            }
        }

        #endregion

        #region Event Handlers

        void tsmiAddElement_Click(object sender, EventArgs e)
        {
            // Adding an assembly asks for a file first, and a null or empty path from the dialog
            // adds nothing. The other items pass the selected element cast to the parent type each
            // kind needs.
            if (sender == tsmiAddAssembly)
            {
                string path = Dialogs.OpenComponentFileDialog(IDE.Model);
                if (!string.IsNullOrEmpty(path))
                    AddNewElement(IDE.Model.AddNewAssembly(path));
            }
            else if (sender == tsmiAddNamespace)
                AddNewElement(IDE.Model.AddNewNamespace(SelectedElement as AssemblyElement));
            else if (sender == tsmiAddClass)
                AddNewElement(IDE.Model.AddNewClass(SelectedElement as NamespaceElement));
            else if (sender == tsmiAddProperty)
                AddNewElement(IDE.Model.AddNewProperty(SelectedElement as ClassElement));
            else if (sender == tsmiAddComment)
                AddNewElement(IDE.Model.AddNewComment(SelectedElement as NamespaceElement));
        }

        void tvModelView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // dragElement is non-null during a drag, so the selection changes made by DragOver do
            // not update the properties window or the commands. A click selects ByMouse, which
            // under Mono comes after MouseDown has set dragElement.
            if (!populating && ((dragElement == null) || (e.Action != TreeViewAction.Unknown)))
                OnSelect();
        }

        /// <summary>
        /// Goes through the IEditCommands interface, which is expected to consult CanDeleteCore and
        /// call DeleteCore.
        /// </summary>
        void tsmiDelete_Click(object sender, EventArgs e)
        {
            ((IEditCommands)this).Delete();
        }

        void tsmiProperties_Click(object sender, EventArgs e)
        {
            // The menu item and the toolbar button both route here.
            IDE.Commands["View.PropertiesWindow"].Execute();
        }

        void tvModelView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            ModelElement element = e.Node.Tag as ModelElement;
            if (element != null)
                element.Expanded = false;
        }

        void tvModelView_AfterExpand(object sender, TreeViewEventArgs e)
        {
            ModelElement element = e.Node.Tag as ModelElement;
            if (element != null)
                element.Expanded = true;
        }

        void tvModelView_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing the button ends any pending drag, so later mouse moves do not start one.
            dragBox = Rectangle.Empty;
            dragElement = null;
        }

        void tvModelView_MouseDown(object sender, MouseEventArgs e)
        {
            lastX = e.X;
            lastY = e.Y;
            TreeNode node = tvModelView.GetNodeAt(lastX, lastY);
            if (node == null)
                return;
            // Only a left press on an element node arms a drag. A right press leaves the drag
            // state as it was, and a left press on a non-element node clears it. For example, with
            // a DragSize of 4 by 4 and a press at (100, 50), dragBox spans from (98, 48) with size
            // 4 by 4.
            if (e.Button == MouseButtons.Left)
            {
                ModelElement element = node.Tag as ModelElement;
                if (element != null)
                {
                    dragElement = element;
                    Size dragSize = SystemInformation.DragSize;
                    dragBox =
                        new Rectangle(new Point(e.X - (dragSize.Width/2), e.Y - (dragSize.Height/2)),
                                      dragSize);
                }
                else
                {
                    dragBox = Rectangle.Empty;
                    dragElement = null;
                }
            }
        }

        void tvModelView_DragOver(object sender, DragEventArgs e)
        {
            ModelElement element = e.Data.GetData(typeof(ModelElement)) as ModelElement;
            // The drag event gives screen coordinates, so they are converted to client coordinates
            // before hit-testing.
            Point cursorPosition = tvModelView.PointToClient(new Point(e.X, e.Y));
            TreeNode node = tvModelView.GetNodeAt(cursorPosition);
            ModelElement target;
            if (node != null)
                target = node.Tag as ModelElement;
            else
                target = null;
            // Selecting the node under the cursor gives visual feedback. DragDrop later reads
            // SelectedNode as the drop target.
            tvModelView.SelectedNode = node;

            // A move is allowed only onto an element that is not already the parent and whose
            // CanParent accepts the dragged element.
            if ((target == null) || (element == null) || (target == element.Parent) ||
                (!target.CanParent(element)))
                e.Effect = DragDropEffects.None;
            else
                e.Effect = DragDropEffects.Move;
        }

        void tvModelView_MouseMove(object sender, MouseEventArgs e)
        {
            // The drag starts only once the pointer leaves dragBox with the left button still
            // down. DoDragDrop returns when the drop or cancel ends.
            if (((e.Button == MouseButtons.Left) && (dragBox != Rectangle.Empty)) && (!dragBox.Contains(e.X, e.Y)))
                tvModelView.DoDragDrop(GetDataObject(dragElement), DragDropEffects.Move | DragDropEffects.Link);
        }

        void tvModelView_DragDrop(object sender, DragEventArgs e)
        {
            ModelElement element = e.Data.GetData(typeof(ModelElement)) as ModelElement;
            if ((element != null) && (tvModelView.SelectedNode != null))
            {
                ModelElement target = tvModelView.SelectedNode.Tag as ModelElement;
                if ((target != null) && (e.Effect == DragDropEffects.Move))
                {
                    string undoMessage = string.Format("Change Parent '{0}' to '{1}'", element.Parent.DisplayName,
                                                       target.DisplayName);
                    // Putting both the removal and the addition in one undo scope lets a single
                    // undo reverse the move. EndUndoScope is in finally, so the scope closes even
                    // if either step throws.
                    IDE.Model.UndoEngine.BeginUndoScope(undoMessage);

                    try
                    {
                        element.Parent.Elements.Remove(element);
                        target.Elements.Add(element);
                    }
                    finally
                    {
                        IDE.Model.UndoEngine.EndUndoScope();
                    }
                    // Clearing dragElement first lets the reselection below reach OnSelect, even
                    // though its action is Unknown.
                    dragElement = null;
                    tvModelView.SelectedNode = FindNode(element);
                }
            }
        }

        void tvModelView_Enter(object sender, EventArgs e)
        {
            // Takes the properties window at once when focus arrives by keyboard, over empty space
            // or on the already selected node. Otherwise the coming click changes the selection,
            // and AfterSelect hands the window over through OnSelect.
            Point position = tvModelView.PointToClient(Control.MousePosition);
            TreeNode node = tvModelView.GetNodeAt(position);
            if ((Control.MouseButtons == MouseButtons.None) || (node == null) ||
                (node == tvModelView.SelectedNode))
                IDE.PropertiesWindow.Client = this;
        }

        void tsmiViewClassDiagram_Click(object sender, EventArgs e)
        {
            // This item and tsbViewDiagram are enabled only while a namespace is selected.
            IDE.DocumentManager.OpenDocument((SelectedElement as NamespaceElement).ClassDiagram);
        }

        void tvModelView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Routes through the Open command, which opens a document only when the selected node
            // holds a Diagram.
            tsmiOpen.PerformClick();
        }

        void tsmiOpen_Click(object sender, EventArgs e)
        {
            Diagram diagram = SelectedDiagram;
            if (diagram != null)
                IDE.DocumentManager.OpenDocument(diagram);
        }

        void tsmiRename_Click(object sender, EventArgs e)
        {
            tvModelView.StartLabelEdit();
        }

        void tsmiSelectOnDiagram_Click(object sender, EventArgs e)
        {
            IDE.DocumentManager.SelectOnDiagram(SelectedElement);
        }

        void tsmiAddAsShortcut_Click(object sender, EventArgs e)
        {
            IDE.Diagram.Add(SelectedElement);
            // Recomputes the commands so Add as Shortcut hides now that the diagram contains the
            // element's shape.
            UpdateCommands();
        }

        void tvModelView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Edits are cancelled unless a renamable element is selected. The editor then starts
            // from the raw Name instead of the DisplayName the node usually shows.
            e.CancelEdit = (SelectedElement == null) || (!CanRename(SelectedElement));
            if (!e.CancelEdit)
                e.Node.Text = SelectedElement.Name;
        }

        void tvModelView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            try
            {
                // If the name is rejected with InvalidNameException, an error is shown, the
                // element keeps its old name and the edit is cancelled, so the node shows it
                // again. A cancelled or unchanged edit has a null Label.
                if (e.Label != null)
                    SelectedElement.Name = e.Label;
                // Puts the DisplayName back in the node text that BeforeLabelEdit replaced with
                // the raw Name.
                e.Node.Text = SelectedElement.DisplayName;
                OnSelect();
            }
            catch (InvalidNameException ex)
            {
                e.CancelEdit = true;
                Dialogs.ShowError(ex.Message);
            }
        }

        void tsmiRefresh_Click(object sender, EventArgs e)
        {
            IDE.Commands["Model.Refresh"].Execute();
        }

        #endregion Event Handlers
    }
}
