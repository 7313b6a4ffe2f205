/*
 * Represents an assembly file in the model. It keeps the file path, loads the assembly's metadata
 * into an IMappedAssembly through Refresh, and parents the NamespaceElement children that hold its
 * classes. The public constructor validates the path, names the element after the file, loads the
 * metadata and then adds itself to the model. The XML constructor path rebuilds the path and
 * namespaces in OnRead, and OnWrite emits the same Path attribute and Namespaces element, without
 * the loaded metadata.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Xml;
using GalraLio.Karvonite.Modeling.Presentation;

namespace GalraLio.Karvonite.Modeling
{
    [DisplayName("Assembly")]
    public sealed class AssemblyElement : ModelElement
    {
        IMappedAssembly mappedAssembly ;
        string path = "";

        public AssemblyElement(Model model, string path)
            : base(model)
        {
            if (path == null) {
                throw new ArgumentNullException("path");
            }

            if (path.Length == 0) {
                throw new ArgumentException("Empty path.", "path");
            }

            // Paths must be unique within the model; this check comes before the name is set or
            // the element is added.
            if (model.FindAssembly(path) != null) {
                throw new ArgumentException("An assembly with the specified path already exists.", "fileName");
            }

            // The name is the file name without its extension, so "bin/Shop.dll" gives "Shop";
            // CanRename and the read-only Name keep it fixed.
            InitializeName(System.IO.Path.GetFileNameWithoutExtension(path));

            this.path = path;

            // Metadata loads before AddElement; a failed load still adds the element, with
            // mappedAssembly left null.
            this.Refresh();

            model.AddElement(this);
        }

        internal AssemblyElement(Model model, XmlNode node)
            : base(model, null, node)
        {
        }

        protected override bool CanRename
        {
            get { return false; }
        }

        protected override void OnRead(XmlNode node)
        {
            base.OnRead(node);

            // The node must carry a Path attribute and a Namespaces child; each namespace node
            // becomes a NamespaceElement built with this element as its parent.
            path = node.Attributes["Path"].Value;

            foreach (XmlNode namespaceNode in node["Namespaces"]) {
                new NamespaceElement(this.Model, this, namespaceNode);
            }
        }

        /// <summary>
        /// OnWrite does not store the loaded metadata, so it is read again from Path.
        /// </summary>
        protected override void OnResurrectCore()
        {
            this.Refresh();
        }

        protected override void OnWrite(XmlWriter writer)
        {
            base.OnWrite(writer);

            writer.WriteAttributeString("Path", this.Path);

            writer.WriteStartElement("Namespaces");

            foreach (NamespaceElement child in this.Elements.GetItems(typeof(NamespaceElement))) {
                child.Write(writer);
            }

            writer.WriteEndElement();
        }

        protected override bool PerformDefaultNameCreation
        {
            get { return false; }
        }

        protected override bool PerformDefaultRegistration
        {
            get { return false;  }
        }

        protected override void ValidateCore()
        {
            string message;

            // An empty Path gives no error, because Refresh never loads one; a set Path with
            // nothing loaded does.
            if (!string.IsNullOrEmpty(Path) && mappedAssembly == null) {
                message = string.Format("'{0}': could not load assembly.", Path);
            } else {
                message = null;
            }

            UpdateError(ModelElementError.AssemblyNotFound, message);
        }

        public override bool CanParent(Type type)
        {
            return type == typeof(NamespaceElement);
        }

        [Description("The value of the Culture field from the assembly metadata.")]
        public string Culture
        {
            get
            {
                if (mappedAssembly != null) {
                    return mappedAssembly.AssemblyName.CultureInfo.Name;
                }

                return "";
            }
        }

        /// <summary>
        /// Scans every namespace's classes and compares the namespace name, a dot and NameKey with
        /// exact string equality, so "Shop.Orders" plus "Invoice" matches "Shop.Orders.Invoice";
        /// the first match wins, and null means none.
        /// </summary>
        public ClassElement FindClass(string typeName)
        {
            foreach (NamespaceElement namespaceElement in this.Elements.GetItems(typeof(NamespaceElement))) {
                foreach (ClassElement classElement in namespaceElement.Elements.GetItems(typeof(ClassElement))) {
                    string match = classElement.Namespace.Name + "." + classElement.NameKey;

                    if (match == typeName) {
                        return classElement;
                    }
                }
            }

            return null;
        }

        [Browsable(false)]
        public IMappedAssembly MappedAssembly
        {
            get { return mappedAssembly; }
        }

        [ReadOnly(true)]
        public override string Name
        {
            get { return base.Name; }
        }

        [Category("Common"), Editor(typeof(ComponentFileNameEditor), typeof(UITypeEditor))]
        public string Path
        {
            get { return path; }
            set
            {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }

                // Setting the current value does nothing; a new one is wrapped in the
                // property-change calls and then refreshes the whole model.
                if (value != Path) {
                    this.BeginChangeProperty("Path");

                    path = value;

                    this.EndChangeProperty();

                    this.Model.Refresh();
                }
            }
        }

        public void Refresh()
        {
            if (string.IsNullOrEmpty(Path)) {
                return;
            }

            AppDomain domain = null;

            try {
                AppDomainSetup setup = new AppDomainSetup();
                setup.ApplicationName = Path;
                // The new domain loads AssemblyMapper and its references from this application's
                // folder; some runtimes do not inherit it.
                setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
                // A throwaway domain lets the assembly file be let go afterwards, since an
                // assembly unloads only with its domain.
                domain = AppDomain.CreateDomain(Path, null, setup);

                // Mapper is created inside the new domain, so the target assembly is loaded there
                // and not here.
                Mapper mapper = (Mapper) domain.CreateInstanceAndUnwrap("AssemblyMapper", "GalraLio.Karvonite.Modeling.Mapper");

                this.mappedAssembly = mapper.Load(Path, this.Model.Language);
            } catch {
                mappedAssembly = null;
            } finally {
                // The domain is unloaded after success or failure; it is null only when creating
                // it failed.
                if (domain != null) {
                    AppDomain.Unload(domain);
                }
            }
        }

        [DisplayName("Runtime Version"), Description("Version of the .NET runtime this assembly was compiled against.")]
        public string RuntimeVersion
        {
            get
            {
                if (mappedAssembly != null) {
                    return mappedAssembly.ImageRuntimeVersion;
                }

                return "";
            }
        }

        [DisplayName("Strong Name"), Description("True indicates that the assembly has been signed with a key-pair.")]
        public string StrongName
        {
            get
            {
                if (mappedAssembly != null) {
                    return mappedAssembly.StrongName.ToString();
                }

                return "";
            }
        }

        [Description("Version of assembly.")]
        public string Version
        {
            get
            {
                if (mappedAssembly != null) {
                    return mappedAssembly.AssemblyName.Version.ToString();
                }

                return "";
            }
        }
    }
}
