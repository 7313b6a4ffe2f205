/*
 * DocumentManager tracks the IDE's open documents, keeping each one in a SandDock tabbed document
 * whose Tag holds the IDEDocument and whose Guid is its DocumentGuid. Lookup by document or Guid,
 * activation, enumeration and closing all scan the docking manager's dock controls rather than
 * keeping a separate list, so the tabs are the only record of what is open. Subscribing to IDE
 * model events ties document lifetime to the model: closing a model file closes its documents, and
 * removing an element closes the diagrams it owns.
 */
using System;
using System.Collections.Generic;
using TD.SandDock;
using TD.SandDock.Docking;
using System.Windows.Forms;
using ModelDesigner.Documents;
using GalraLio.Karvonite.Modeling.Diagrams;
using GalraLio.Karvonite.Modeling;

namespace ModelDesigner
{
    public sealed class DocumentManager
    {
        /// <summary>
        /// The docking manager that owns every tab; it is required and never replaced after
        /// construction.
        /// </summary>
        SandDockManager dockingManager;

        internal DocumentManager(SandDockManager dockingManager)
        {
            if (dockingManager == null)
            {
                throw new ArgumentNullException("dockingManager");
            }
            this.dockingManager = dockingManager;

            IDE.ModelFileClosed += new EventHandler(this.ModelFileClosedHandler);
            IDE.ModelFileOpened += new EventHandler(ModelFileOpenedHandler);
        }

        /// <summary>
        /// Closes each open diagram whose Diagram.Owner is the removed element. Documents are
        /// copied into a list first, so every tab has been read before any is closed.
        /// </summary>
        private void ElementRemovedHandler(object sender, GalraLio.Karvonite.Modeling.ModelElementEventArgs e)
        {
            List<IDEDocument> documents = new List<IDEDocument>(Documents);
            
            foreach (IDEDocument document in documents)
            {
                DiagramDocument diagramDocument = document as DiagramDocument;
                if (diagramDocument != null && diagramDocument.Diagram.Owner == e.Element)
                {
                    this.Close(diagramDocument);
                }
            }
        }

        /// <summary>
        /// Builds the tab caption, with an asterisk marking unsaved changes; for example, a
        /// modified document titled "Model" shows "Model*". It is applied only when the tab is
        /// created.
        /// </summary>
        string GetDocumentDisplayName(IDEDocument document)
        {
            string name = document.DocumentTitle;
            if (document.Modified)
            {
                name += "*";
            }
            return name;
        }

        /// <summary>
        /// Closes every open document bound to a model. Documents whose Model is null, if any, stay
        /// open.
        /// </summary>
        private void ModelFileClosedHandler(object sender, EventArgs e)
        {
            List<IDEDocument> documents = new List<IDEDocument>(Documents);

            foreach (IDEDocument document in documents)
            {
                if (document.Model != null)
                {
                    this.Close(document);
                }
            }
        }

        /// <summary>
        /// Watches the newly opened model for element removals, so that diagrams owned by a removed
        /// element get closed.
        /// </summary>
        private void ModelFileOpenedHandler(object sender, EventArgs e)
        {
            IDE.Model.ElementRemoved += new EventHandler<ModelElementEventArgs>(ElementRemovedHandler);
        }

        internal IDEDocument ActiveDocument
        {
            get
            {
                if (dockingManager.ActiveTabbedDocument != null)
                {
                    return dockingManager.ActiveTabbedDocument.Tag as IDEDocument;
                }
                return null;
            }
            // Activates the tab that hosts the given document; if no tab holds it, including when
            // the value is null, the active tab is left unchanged.
            set
            {
                TabbedDocument tab = this.FindTabbedDocument(value);
                if (tab != null)
                {
                    dockingManager.ActiveTabbedDocument = tab;
                }
            }
        }

        internal void Close(IDEDocument document)
        {
            TabbedDocument tab = FindTabbedDocument(document);
            if (tab != null)
            {
                // Detaches the properties window before the tab closes, so it no longer points at
                // the closed document.
                if (IDE.PropertiesWindow.Client == document)
                {
                    IDE.PropertiesWindow.Client = null;
                }
                tab.Close();
            }
        }

        internal void CloseActive()
        {
            DockControl control = dockingManager.ActiveTabbedDocument;
            if (control != null)
            {
                control.Close();
            }
        }

        internal void CloseAll()
        {
            foreach(TabbedDocument td in this.TabbedDocuments)
            {
                td.Close();
            }
        }

        /// <summary>
        /// Compares tab references, so the given tab stays open while every other tabbed document
        /// is closed.
        /// </summary>
        internal void CloseAllButThis(TabbedDocument document)
        {
            foreach (TabbedDocument td in this.TabbedDocuments)
            {
                if (document != td)
                {
                    td.Close();
                }
            }
        }

        internal int Count
        {
            get
            {
                return this.dockingManager.Documents.Length;
            }
        }

        /// <summary>
        /// Yields each tab's Tag as an IDEDocument, in dock-control order; a tab whose Tag is not
        /// an IDEDocument yields null.
        /// </summary>
        internal IEnumerable<IDEDocument> Documents
        {
            get
            {
                foreach (TabbedDocument tab in this.TabbedDocuments)
                {
                    IDEDocument document = tab.Tag as IDEDocument;
                    yield return document;
                }
            }
        }

        /// <summary>
        /// Matches on the tab's Guid, which OpenDocument copies from DocumentGuid.
        /// </summary>
        internal IDEDocument Find(Guid guid)
        {
            TabbedDocument tab = this.FindTabbedDocument(guid);
            if (tab != null)
            {
                return tab.Tag as IDEDocument;
            }
            return null;
        }

        internal TabbedDocument FindTabbedDocument(Guid guid)
        {
            return dockingManager.FindControl(guid) as TabbedDocument;
        }

        internal TabbedDocument FindTabbedDocument(IDEDocument document)
        {
            foreach (TabbedDocument tab in this.TabbedDocuments)
            {
                if (tab.Tag == document)
                {
                    return tab;
                }
            }
            return null;
        }

        /// <summary>
        /// Filters lazily by runtime type, so derived document types also match the given type.
        /// </summary>
        internal System.Collections.IEnumerable GetDocuments(Type type)
        {
            foreach (IDEDocument doc in this.Documents)
            {
                if (type.IsAssignableFrom(doc.GetType()))
                {
                    yield return doc;
                }
            }
        }

        /// <summary>
        /// Reuses an open tab whose Guid equals the diagram's Guid; otherwise builds a
        /// DiagramDocument bound to the current IDE model before opening it.
        /// </summary>
        internal DiagramDocument OpenDocument(Diagram diagram)
        {
            DiagramDocument d = Find(diagram.Guid) as DiagramDocument;
            if (d == null)
            {
                d = new DiagramDocument();
                d.SetModel(IDE.Model);
                d.SetDiagram(diagram);
            }
            OpenDocument(d);
            
            return d;
        }

        internal void OpenDocument(IDEDocument document)
        {
            TabbedDocument tab = FindTabbedDocument(document);
            if (tab == null)
            {
                // A tab is configured only on first open; later calls just reopen or activate the
                // existing tab. Closing it disposes the document.
                document.Dock = DockStyle.Fill;

                tab = new TabbedDocument(dockingManager, document, GetDocumentDisplayName(document));
                tab.BackColor = document.BackColor;
                tab.BorderStyle = TD.SandDock.Rendering.BorderStyle.Flat;
                tab.CloseAction = DockControlCloseAction.Dispose;
                tab.PersistState = document.ShouldPersistState;
                tab.Tag = document;
                tab.TabImage = document.DocumentImage;
                tab.Guid = document.DocumentGuid;
            }
            tab.Open();
        }


        /// <summary>
        /// For a member of a class, the namespace is two levels up; otherwise it is the direct
        /// parent. If neither is a NamespaceElement, nothing is opened or selected.
        /// </summary>
        internal void SelectOnDiagram(ModelElement element)
        {
            NamespaceElement owner;

            if (element.Parent is ClassElement)
            {
                owner = element.Parent.Parent as NamespaceElement;
            }
            else
            {
                owner = element.Parent as NamespaceElement;
            }

            if (owner != null)
            {
                DiagramDocument doc = this.OpenDocument(owner.ClassDiagram);
                if (doc != null)
                {
                    doc.SelectElement(element);
                    doc.Focus();
                }
            }
        }

        internal IEnumerable<TabbedDocument> TabbedDocuments
        {
            get
            {
                // Keeps only TabbedDocument controls and skips other dock control kinds.
                DockControl[] controls = dockingManager.GetDockControls();
                foreach (DockControl control in controls)
                {
                    TabbedDocument tab = control as TabbedDocument;
                    if (tab != null)
                    {
                        yield return tab;
                    }
                }
            }
        }
    }
}
