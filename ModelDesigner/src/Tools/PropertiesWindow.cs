/*
 * Shows the selection of the current client in a PropertyGrid, with a combo box above it listing
 * the client's objects, toolbar buttons for the sort mode and a context menu for reset and the
 * description pane. Setting Client pulls the selected objects into the grid. The grid's
 * SelectedObjectsChanged then rebuilds the combo. A user choice in the combo goes back into the
 * grid and to the client through SelectObject. The constructor registers this instance as
 * IDE.PropertiesWindow and subscribes to model open and close events, which Dispose later
 * detaches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GalraLio.Environment;
using GalraLio.UndoSystem;

namespace ModelDesigner.Tools
{
    public class PropertiesWindow : IDETool, IPropertiesWindow
    {
        /// <summary>
        /// Built lazily from the combo's font on the first item drawn, reused for every later item,
        /// and disposed only in Dispose.
        /// </summary>
        private Font boldFont;
        /// <summary>
        /// Supplies the object list, names and kinds for the combo, and receives SelectObject
        /// calls; set back to null when a model file closes.
        /// </summary>
        private IPropertiesWindowClient client;
        private IContainer components;
        private ToolStrip toolStrip1;
        private ToolStripButton tsbSortByCategory;
        private ToolStripButton tsbSortAlphabetically;
        private PropertyGrid propertyGrid1;
        private ToolTip toolTip1;
        private Panel panel1;
        private ComboBox comboSelector;
        private ContextMenuStrip cmsGrid;
        private ToolStripMenuItem tsmiReset;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem tsmiDescription;

        public PropertiesWindow()
        {
            // Must run first, because ShowDescription and SortByCategory below set properties on
            // controls it creates.
            InitializeComponent();

            IDE.PropertiesWindow = this;

            // Starts with the description pane visible and categorized sorting, keeping the menu
            // check and toolbar buttons in step with the grid.
            this.ShowDescription = true;
            this.SortByCategory();
            IDE.ModelFileOpened += new EventHandler(ModelFileOpenedHandler);
            IDE.ModelFileClosed += new EventHandler(ModelFileClosedHandler);
        }

        private void ModelFileOpenedHandler(Object sender, EventArgs e)
        {
            // A handler is attached to each model that gets opened, so any model change repaints
            // the grid values.
            IDE.Model.Changed += new EventHandler(ModelChangedHandler);
        }

        private void ModelChangedHandler(Object sender, EventArgs e)
        {
            // Re-reads the shown values from the selected objects; the selection itself stays the
            // same.
            this.propertyGrid1.Refresh();
        }

        private void ModelFileClosedHandler(Object sender, EventArgs e)
        {
            // Going through the property rather than the field also empties the grid and the
            // combo.
            this.Client = null;
        }

        private void SortAlphabetically()
        {
            // Both buttons are set on every call, so exactly one of them stays checked.
            this.tsbSortByCategory.Checked = false;
            this.tsbSortAlphabetically.Checked = true;
            this.propertyGrid1.PropertySort = PropertySort.Alphabetical;
        }

        private void SortByCategory()
        {
            this.tsbSortByCategory.Checked = true;
            this.tsbSortAlphabetically.Checked = false;
            this.propertyGrid1.PropertySort = PropertySort.CategorizedAlphabetical;
        }

        /// <summary>
        /// Rebuilds the combo. With one selected object and a client, it lists every object from
        /// GetObjectList. With no client, it lists only that object. With zero or several selected,
        /// the combo stays empty with no index, and DrawItem paints a placeholder. The try/finally
        /// ensures EndUpdate runs even if GetObjectList throws.
        /// </summary>
        private void UpdateSelector()
        {
            comboSelector.BeginUpdate();
            try
            {
                comboSelector.Items.Clear();
                if (propertyGrid1.SelectedObjects.Length == 1)
                {
                    object selected = propertyGrid1.SelectedObject;
                    if (client != null)
                    {
                        foreach (object item in client.GetObjectList())
                        {
                            comboSelector.Items.Add(item);
                        }
                    }
                    else
                    {
                        comboSelector.Items.Add(selected);
                    }
                    // A programmatic selection raises SelectedIndexChanged, which updates the
                    // tooltip, but not SelectionChangeCommitted, so the client is not asked to
                    // select again.
                    comboSelector.SelectedItem = selected;
                }
            }
            finally
            {
                comboSelector.EndUpdate();
            }
        }

        public IPropertiesWindowClient Client
        {
            get
            {
                return this.client;
            }
            set
            {
                // Assigned before the grid is touched because UpdateSelector reads this field.
                this.client = value;
                if (client == null)
                {
                    this.propertyGrid1.SelectedObject = null;
                }
                else
                {
                    this.propertyGrid1.SelectedObjects = client.GetSelectedObjects();
                }
                // Called directly as well as from the grid's SelectedObjectsChanged handler.
                UpdateSelector();
                this.propertyGrid1.Refresh();
            }
        }

        public PropertySort PropertySort
        {
            get
            {
                return this.propertyGrid1.PropertySort;
            }
            set
            {
                // Every value other than Alphabetical, including NoSort, falls through to
                // categorized sorting.
                if (value == PropertySort.Alphabetical)
                {
                    this.SortAlphabetically();
                }
                else
                {
                    this.SortByCategory();
                }
            }
        }

        public bool ShowDescription
        {
            get
            {
                // Reads the menu check rather than the grid's HelpVisible.
                return this.tsmiDescription.Checked;
            }
            set
            {
                this.tsmiDescription.Checked = value;
                this.propertyGrid1.HelpVisible = value;
                this.tsmiDescription.Checked = value;
            }
        }

        #region eventos ModelDesigner UI

        /// <summary>
        /// Owner-draws each entry as the object name in bold followed by its kind in the regular
        /// font. Index -1 is the closed box with no selected item. For example, a title measuring
        /// 60 px spans Left+2 to Left+62, and the kind starts at Left+65, leaving a 3 px gap.
        /// </summary>
        private void comboSelector_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            string text;
            // Highlighted rows use ActiveCaptionText; other rows use ControlText, or GrayText for
            // the placeholder.
            bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            Brush textBrush;
            if (e.Index >= 0)
            {
                object item = comboSelector.Items[e.Index];
                textBrush = selected ? SystemBrushes.ActiveCaptionText : SystemBrushes.ControlText;
                string title = client.GetObjectName(item);
                string kind = client.GetObjectKind(item);
                if (boldFont == null)
                {
                    boldFont = new Font(comboSelector.Font, FontStyle.Bold);
                }
                e.Graphics.DrawString(
                    title,
                    boldFont,
                    selected ? SystemBrushes.ActiveCaptionText : SystemBrushes.ControlText,
                    e.Bounds.Left + 2,
                    e.Bounds.Top + 1);
                Size size = e.Graphics.MeasureString(title, boldFont).ToSize();
                e.Graphics.DrawString(
                    kind,
                    e.Font,
                    textBrush,
                    e.Bounds.Left + 5 + size.Width,
                    e.Bounds.Top + 1);
                
            }
            else
            {
                textBrush = selected ? SystemBrushes.ActiveCaptionText : SystemBrushes.GrayText;
                // With no item selected, a count of zero gives "(Nothing Selected)" and any other
                // count gives "(Multiple Selection)".
                int count = propertyGrid1.SelectedObjects.Length;
                text = count == 0 ? "(Nothing Selected)" : "(Multiple Selection)";
                e.Graphics.DrawString(
                    text,
                    e.Font,
                    textBrush,
                    e.Bounds.Left + 2,
                    e.Bounds.Top + 1);
            }
        }

        private void comboSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The tooltip carries the selected object's name and is cleared when nothing is
            // selected.
            if (comboSelector.SelectedIndex >= 0)
            {
                string text = client.GetObjectName(comboSelector.SelectedItem);
                toolTip1.SetToolTip(comboSelector, text);
            }
            else
            {
                toolTip1.SetToolTip(comboSelector, "");
            }
        }

        /// <summary>
        /// Fires only on a user choice. Setting the grid's object raises SelectedObjectsChanged,
        /// which rebuilds the combo, and then the client is told about the chosen object.
        /// </summary>
        private void comboSelector_SelectionChangeCommitted(object sender, EventArgs e)
        {
            int idx = comboSelector.SelectedIndex;
            if (idx == -1)
            {
                propertyGrid1.SelectedObject = null;
            }
            else
            {
                propertyGrid1.SelectedObject = comboSelector.Items[idx];
                if (client != null)
                {
                    client.SelectObject(propertyGrid1.SelectedObject);
                }
            }
        }

        private void comboSelector_Resize(object sender, EventArgs e)
        {
            // Repaints the owner-drawn text at the new width.
            this.comboSelector.Invalidate();
        }

        private void tsbSortByCategory_Click(object sender, EventArgs e)
        {
            this.SortByCategory();
        }

        private void tsbSortAlphabetically_Click(object sender, EventArgs e)
        {
            this.SortAlphabetically();
        }

        private void propertyGrid1_SelectedObjectsChanged(object sender, EventArgs e)
        {
            UpdateSelector();
        }

        private void tsmiReset_Click(object sender, EventArgs e)
        {
            // The Opening handler disables this item for multiple selections, so SelectedObject
            // here is the single object being edited.
            var item = propertyGrid1.SelectedGridItem;
            if (item != null)
            {
                item.PropertyDescriptor.ResetValue(propertyGrid1.SelectedObject);
                propertyGrid1.Refresh();
            }
        }

        private void tsmiDescription_Click(object sender, EventArgs e)
        {
            // The menu item has CheckOnClick, so its check flips on its own. This line flips the
            // pane to match, keeping the ShowDescription getter consistent with the grid.
            propertyGrid1.HelpVisible = !propertyGrid1.HelpVisible;
        }

        private void cmsGrid_Opening(object sender, CancelEventArgs e)
        {
            var item = propertyGrid1.SelectedGridItem;
            // Reset is disabled when no grid item is selected, when the item is a row without a
            // descriptor such as a category, or when several objects are selected. Otherwise it is
            // enabled only when the descriptor says a reset is possible.
            if (item == null || item.PropertyDescriptor == null || propertyGrid1.SelectedObjects.Length > 1)
            {
                tsmiReset.Enabled = false;
            }
            else
            {
                tsmiReset.Enabled = item.PropertyDescriptor.CanResetValue(propertyGrid1.SelectedObject);
            }
        }

        #endregion eventos ModelDesigner UI

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The container owns the tooltip and context menu, which were created with it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The IDE's events are static and the model outlives this window.
                IDE.ModelFileOpened -= new EventHandler(ModelFileOpenedHandler);
                IDE.ModelFileClosed -= new EventHandler(ModelFileClosedHandler);
                // The Changed handler is detached from whichever model is current at dispose time.
                // If no model is open, there is nothing to detach.
                if (IDE.Model != null)
                    IDE.Model.Changed -= new EventHandler(ModelChangedHandler);
                // This window owns the font, so no control disposes it.
                if (boldFont != null)
                    boldFont.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesWindow));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbSortByCategory = new System.Windows.Forms.ToolStripButton();
            this.tsbSortAlphabetically = new System.Windows.Forms.ToolStripButton();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.cmsGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiReset = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiDescription = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.comboSelector = new System.Windows.Forms.ComboBox();
            this.toolStrip1.SuspendLayout();
            this.cmsGrid.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbSortByCategory,
            this.tsbSortAlphabetically});
            this.toolStrip1.Location = new System.Drawing.Point(0, 28);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(5, 0, 1, 0);
            this.toolStrip1.Size = new System.Drawing.Size(315, 25);
            this.toolStrip1.TabIndex = 3;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbSortByCategory
            // 
            this.tsbSortByCategory.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSortByCategory.Image = ((System.Drawing.Image)(resources.GetObject("tsbSortByCategory.Image")));
            this.tsbSortByCategory.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSortByCategory.Name = "tsbSortByCategory";
            this.tsbSortByCategory.Size = new System.Drawing.Size(23, 22);
            this.tsbSortByCategory.Text = "Categorized";
            this.tsbSortByCategory.Click += new System.EventHandler(this.tsbSortByCategory_Click);
            // 
            // tsbSortAlphabetically
            // 
            this.tsbSortAlphabetically.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSortAlphabetically.Image = ((System.Drawing.Image)(resources.GetObject("tsbSortAlphabetically.Image")));
            this.tsbSortAlphabetically.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSortAlphabetically.Name = "tsbSortAlphabetically";
            this.tsbSortAlphabetically.Size = new System.Drawing.Size(23, 22);
            this.tsbSortAlphabetically.Text = "Alphabetical";
            this.tsbSortAlphabetically.Click += new System.EventHandler(this.tsbSortAlphabetically_Click);
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.CategoryForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.propertyGrid1.ContextMenuStrip = this.cmsGrid;
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.LineColor = System.Drawing.SystemColors.ControlLight;
            this.propertyGrid1.Location = new System.Drawing.Point(0, 53);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(315, 265);
            this.propertyGrid1.TabIndex = 4;
            this.propertyGrid1.ToolbarVisible = false;
            this.propertyGrid1.SelectedObjectsChanged += new System.EventHandler(this.propertyGrid1_SelectedObjectsChanged);
            // 
            // cmsGrid
            // 
            this.cmsGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiReset,
            this.toolStripSeparator1,
            this.tsmiDescription});
            this.cmsGrid.Name = "contextMenuStrip1";
            this.cmsGrid.Size = new System.Drawing.Size(153, 76);
            this.cmsGrid.Opening += new System.ComponentModel.CancelEventHandler(this.cmsGrid_Opening);
            // 
            // tsmiReset
            // 
            this.tsmiReset.Name = "tsmiReset";
            this.tsmiReset.Size = new System.Drawing.Size(152, 22);
            this.tsmiReset.Text = "Reset";
            this.tsmiReset.Click += new System.EventHandler(this.tsmiReset_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(149, 6);
            // 
            // tsmiDescription
            // 
            this.tsmiDescription.CheckOnClick = true;
            this.tsmiDescription.Name = "tsmiDescription";
            this.tsmiDescription.Size = new System.Drawing.Size(152, 22);
            this.tsmiDescription.Text = "Description";
            this.tsmiDescription.Click += new System.EventHandler(this.tsmiDescription_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.comboSelector);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(3);
            this.panel1.Size = new System.Drawing.Size(315, 28);
            this.panel1.TabIndex = 5;
            // 
            // comboSelector
            // 
            this.comboSelector.Dock = System.Windows.Forms.DockStyle.Top;
            this.comboSelector.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSelector.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.comboSelector.FormattingEnabled = true;
            this.comboSelector.Location = new System.Drawing.Point(3, 3);
            this.comboSelector.MaxDropDownItems = 10;
            this.comboSelector.Name = "comboSelector";
            this.comboSelector.Size = new System.Drawing.Size(309, 21);
            this.comboSelector.Sorted = true;
            this.comboSelector.TabIndex = 1;
            this.comboSelector.TabStop = false;
            this.comboSelector.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboSelector_DrawItem);
            this.comboSelector.SelectionChangeCommitted += new System.EventHandler(this.comboSelector_SelectionChangeCommitted);
            this.comboSelector.SelectedIndexChanged += new System.EventHandler(this.comboSelector_SelectedIndexChanged);
            this.comboSelector.Resize += new System.EventHandler(this.comboSelector_Resize);
            // 
            // PropertiesWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.propertyGrid1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.panel1);
            this.Name = "PropertiesWindow";
            this.Size = new System.Drawing.Size(315, 318);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.cmsGrid.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
