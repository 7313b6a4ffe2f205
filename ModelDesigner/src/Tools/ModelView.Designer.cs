namespace ModelDesigner.Tools
{
	partial class ModelView
	{
		private System.ComponentModel.IContainer components;
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModelView));
			this.tvModelView = new ModelDesigner.Tools.TreeViewEx();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.cmsModelView = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiAddAssembly = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAddNamespace = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAddClass = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAddProperty = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAddComment = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiRefresh = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiViewClassDiagram = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiSelectOnDiagram = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAddAsShortcut = new System.Windows.Forms.ToolStripMenuItem();
			this.tssDiagramCommands = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiRename = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiProperties = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.tsbPropertiesWindow = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbRefresh = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbViewDiagram = new System.Windows.Forms.ToolStripButton();
			this.cmsModelView.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tvModelView
			// 
			this.tvModelView.AllowDrop = true;
			this.tvModelView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvModelView.ImageIndex = 0;
			this.tvModelView.ImageList = this.imageList1;
			this.tvModelView.ItemHeight = 18;
			this.tvModelView.Location = new System.Drawing.Point(0, 25);
			this.tvModelView.Name = "tvModelView";
			this.tvModelView.SelectedImageIndex = 0;
			this.tvModelView.Size = new System.Drawing.Size(278, 246);
			this.tvModelView.TabIndex = 0;
			this.tvModelView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvModelView_NodeMouseDoubleClick);
			this.tvModelView.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.tvModelView_AfterCollapse);
			this.tvModelView.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvModelView_DragDrop);
			this.tvModelView.DragOver += new System.Windows.Forms.DragEventHandler(this.tvModelView_DragOver);
			this.tvModelView.Enter += new System.EventHandler(this.tvModelView_Enter);
			this.tvModelView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvModelView_AfterLabelEdit);
			this.tvModelView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvModelView_AfterSelect);
			this.tvModelView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tvModelView_MouseUp);
			this.tvModelView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tvModelView_MouseMove);
			this.tvModelView.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvModelView_BeforeLabelEdit);
			this.tvModelView.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.tvModelView_AfterExpand);
			this.tvModelView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvModelView_MouseDown);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "BrokenImage.png");
			this.imageList1.Images.SetKeyName(1, "Model.png");
			this.imageList1.Images.SetKeyName(2, "Assembly_.png");
			this.imageList1.Images.SetKeyName(3, "AssemblyWithWarning.png");
			this.imageList1.Images.SetKeyName(4, "Namespace_.png");
			this.imageList1.Images.SetKeyName(5, "Class.png");
			this.imageList1.Images.SetKeyName(6, "Property.png");
			this.imageList1.Images.SetKeyName(7, "Inheritance.png");
			this.imageList1.Images.SetKeyName(8, "Comment.png");
			this.imageList1.Images.SetKeyName(9, "ClassDiagram.png");
			// 
			// cmsModelView
			// 
			this.cmsModelView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.tsmiAddAssembly,
									this.tsmiAddNamespace,
									this.tsmiAddClass,
									this.tsmiAddProperty,
									this.tsmiAddComment,
									this.toolStripSeparator2,
									this.tsmiOpen,
									this.tsmiRefresh,
									this.tsmiViewClassDiagram,
									this.toolStripSeparator3,
									this.tsmiSelectOnDiagram,
									this.tsmiAddAsShortcut,
									this.tssDiagramCommands,
									this.tsmiDelete,
									this.tsmiRename,
									this.toolStripSeparator1,
									this.tsmiProperties});
			this.cmsModelView.Name = "contextMenuStrip1";
			this.cmsModelView.Size = new System.Drawing.Size(178, 314);
			// 
			// tsmiAddAssembly
			// 
			this.tsmiAddAssembly.Image = global::ModelDesigner.Properties.Resources.AddAssembly;
			this.tsmiAddAssembly.Name = "tsmiAddAssembly";
			this.tsmiAddAssembly.Size = new System.Drawing.Size(177, 22);
			this.tsmiAddAssembly.Text = "Add Assembly...";
			this.tsmiAddAssembly.Click += new System.EventHandler(this.tsmiAddElement_Click);
			// 
			// tsmiAddNamespace
			// 
			this.tsmiAddNamespace.Image = global::ModelDesigner.Properties.Resources.Namespace_;
			this.tsmiAddNamespace.Name = "tsmiAddNamespace";
			this.tsmiAddNamespace.Size = new System.Drawing.Size(177, 22);
			this.tsmiAddNamespace.Text = "Add Namespace";
			this.tsmiAddNamespace.Click += new System.EventHandler(this.tsmiAddElement_Click);
			// 
			// tsmiAddClass
			// 
			this.tsmiAddClass.Image = global::ModelDesigner.Properties.Resources.Class;
			this.tsmiAddClass.Name = "tsmiAddClass";
			this.tsmiAddClass.Size = new System.Drawing.Size(177, 22);
			this.tsmiAddClass.Text = "Add Class";
			this.tsmiAddClass.Click += new System.EventHandler(this.tsmiAddElement_Click);
			// 
			// tsmiAddProperty
			// 
			this.tsmiAddProperty.Image = global::ModelDesigner.Properties.Resources.Property;
			this.tsmiAddProperty.Name = "tsmiAddProperty";
			this.tsmiAddProperty.Size = new System.Drawing.Size(177, 22);
			this.tsmiAddProperty.Text = "Add Property";
			this.tsmiAddProperty.Click += new System.EventHandler(this.tsmiAddElement_Click);
			// 
			// tsmiAddComment
			// 
			this.tsmiAddComment.Image = global::ModelDesigner.Properties.Resources.Comment;
			this.tsmiAddComment.Name = "tsmiAddComment";
			this.tsmiAddComment.Size = new System.Drawing.Size(177, 22);
			this.tsmiAddComment.Text = "Add Comment";
			this.tsmiAddComment.Click += new System.EventHandler(this.tsmiAddElement_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(174, 6);
			// 
			// tsmiOpen
			// 
			this.tsmiOpen.Image = global::ModelDesigner.Properties.Resources.OpenDocument;
			this.tsmiOpen.Name = "tsmiOpen";
			this.tsmiOpen.Size = new System.Drawing.Size(177, 22);
			this.tsmiOpen.Text = "Open";
			this.tsmiOpen.Click += new System.EventHandler(this.tsmiOpen_Click);
			// 
			// tsmiRefresh
			// 
			this.tsmiRefresh.Image = global::ModelDesigner.Properties.Resources.Refresh;
			this.tsmiRefresh.Name = "tsmiRefresh";
			this.tsmiRefresh.Size = new System.Drawing.Size(177, 22);
			this.tsmiRefresh.Text = "Refresh";
			this.tsmiRefresh.Click += new System.EventHandler(this.tsmiRefresh_Click);
			// 
			// tsmiViewClassDiagram
			// 
			this.tsmiViewClassDiagram.Image = global::ModelDesigner.Properties.Resources.ViewDiagram;
			this.tsmiViewClassDiagram.Name = "tsmiViewClassDiagram";
			this.tsmiViewClassDiagram.Size = new System.Drawing.Size(177, 22);
			this.tsmiViewClassDiagram.Text = "View Class Diagram";
			this.tsmiViewClassDiagram.Click += new System.EventHandler(this.tsmiViewClassDiagram_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(174, 6);
			// 
			// tsmiSelectOnDiagram
			// 
			this.tsmiSelectOnDiagram.Image = global::ModelDesigner.Properties.Resources.SelectOnDiagram;
			this.tsmiSelectOnDiagram.Name = "tsmiSelectOnDiagram";
			this.tsmiSelectOnDiagram.Size = new System.Drawing.Size(177, 22);
			this.tsmiSelectOnDiagram.Text = "Select on Diagram";
			this.tsmiSelectOnDiagram.Click += new System.EventHandler(this.tsmiSelectOnDiagram_Click);
			// 
			// tsmiAddAsShortcut
			// 
			this.tsmiAddAsShortcut.Name = "tsmiAddAsShortcut";
			this.tsmiAddAsShortcut.Size = new System.Drawing.Size(177, 22);
			this.tsmiAddAsShortcut.Text = "Add as Shortcut";
			this.tsmiAddAsShortcut.Click += new System.EventHandler(this.tsmiAddAsShortcut_Click);
			// 
			// tssDiagramCommands
			// 
			this.tssDiagramCommands.Name = "tssDiagramCommands";
			this.tssDiagramCommands.Size = new System.Drawing.Size(174, 6);
			// 
			// tsmiDelete
			// 
			this.tsmiDelete.Image = global::ModelDesigner.Properties.Resources.Delete;
			this.tsmiDelete.Name = "tsmiDelete";
			this.tsmiDelete.Size = new System.Drawing.Size(177, 22);
			this.tsmiDelete.Text = "Delete";
			this.tsmiDelete.Click += new System.EventHandler(this.tsmiDelete_Click);
			// 
			// tsmiRename
			// 
			this.tsmiRename.Image = global::ModelDesigner.Properties.Resources.Rename;
			this.tsmiRename.Name = "tsmiRename";
			this.tsmiRename.ShortcutKeys = System.Windows.Forms.Keys.F2;
			this.tsmiRename.ShowShortcutKeys = false;
			this.tsmiRename.Size = new System.Drawing.Size(177, 22);
			this.tsmiRename.Text = "Rename...";
			this.tsmiRename.Click += new System.EventHandler(this.tsmiRename_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(174, 6);
			// 
			// tsmiProperties
			// 
			this.tsmiProperties.Image = global::ModelDesigner.Properties.Resources.PropertiesWindow;
			this.tsmiProperties.Name = "tsmiProperties";
			this.tsmiProperties.Size = new System.Drawing.Size(177, 22);
			this.tsmiProperties.Text = "Properties";
			this.tsmiProperties.Click += new System.EventHandler(this.tsmiProperties_Click);
			// 
			// toolStrip1
			// 
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.tsbPropertiesWindow,
									this.toolStripSeparator4,
									this.tsbRefresh,
									this.toolStripSeparator5,
									this.tsbViewDiagram});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Padding = new System.Windows.Forms.Padding(5, 0, 1, 0);
			this.toolStrip1.Size = new System.Drawing.Size(278, 25);
			this.toolStrip1.TabIndex = 1;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// tsbPropertiesWindow
			// 
			this.tsbPropertiesWindow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbPropertiesWindow.Image = global::ModelDesigner.Properties.Resources.PropertiesWindow;
			this.tsbPropertiesWindow.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbPropertiesWindow.Name = "tsbPropertiesWindow";
			this.tsbPropertiesWindow.Size = new System.Drawing.Size(23, 22);
			this.tsbPropertiesWindow.Text = "Properties Window";
			this.tsbPropertiesWindow.Click += new System.EventHandler(this.tsmiProperties_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
			// 
			// tsbRefresh
			// 
			this.tsbRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbRefresh.Image = global::ModelDesigner.Properties.Resources.Refresh;
			this.tsbRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbRefresh.Name = "tsbRefresh";
			this.tsbRefresh.Size = new System.Drawing.Size(23, 22);
			this.tsbRefresh.Text = "Refresh";
			this.tsbRefresh.ToolTipText = "Refresh (F5)";
			this.tsbRefresh.Click += new System.EventHandler(this.tsmiRefresh_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
			// 
			// tsbViewDiagram
			// 
			this.tsbViewDiagram.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbViewDiagram.Image = global::ModelDesigner.Properties.Resources.ViewDiagram;
			this.tsbViewDiagram.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbViewDiagram.Name = "tsbViewDiagram";
			this.tsbViewDiagram.Size = new System.Drawing.Size(23, 22);
			this.tsbViewDiagram.Text = "View Diagram";
			this.tsbViewDiagram.Click += new System.EventHandler(this.tsmiViewClassDiagram_Click);
			// 
			// ModelView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.tvModelView);
			this.Controls.Add(this.toolStrip1);
			this.Name = "ModelView";
			this.Size = new System.Drawing.Size(278, 271);
			this.cmsModelView.ResumeLayout(false);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		private System.Windows.Forms.ContextMenuStrip cmsModelView;
		private System.Windows.Forms.ToolStripMenuItem tsmiViewClassDiagram;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem tsmiSelectOnDiagram;
		private System.Windows.Forms.ToolStripMenuItem tsmiAddAsShortcut;
		private System.Windows.Forms.ToolStripSeparator tssDiagramCommands;
		private System.Windows.Forms.ToolStripMenuItem tsmiDelete;
		private System.Windows.Forms.ToolStripMenuItem tsmiRename;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem tsmiProperties;
		private System.Windows.Forms.ToolStripMenuItem tsmiAddAssembly;
		private System.Windows.Forms.ToolStripMenuItem tsmiAddProperty;
		private System.Windows.Forms.ToolStripMenuItem tsmiAddComment;
		private System.Windows.Forms.ToolStripMenuItem tsmiAddClass;
		private System.Windows.Forms.ToolStripMenuItem tsmiAddNamespace;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolStripMenuItem tsmiOpen;
		private System.Windows.Forms.ToolStripMenuItem tsmiRefresh;
		private ModelDesigner.Tools.TreeViewEx tvModelView;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton tsbPropertiesWindow;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripButton tsbRefresh;
		private System.Windows.Forms.ToolStripButton tsbViewDiagram;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
	}
}
