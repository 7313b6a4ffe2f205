/*
 * Keeps every model element in one flat table keyed by Id, saves the model as XML, and loads it
 * back by rebuilding assemblies from that XML. Element changes report through the On* methods.
 * These raise the public events and then OnChanged, but stay silent while a load is running. Undo
 * works by snapshot: each UndoBlock stores the whole model, serialized through Write and deflated,
 * and Execute reloads it through Load. A load clears all elements, parses the XML, resurrects
 * non-namespace elements before namespace elements, then refreshes the assemblies, validates and
 * raises Loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Xml;
using GalraLio.Karvonite.Modeling.Diagrams;
using GalraLio.UndoSystem;

namespace GalraLio.Karvonite.Modeling {

	[DisplayName("Model")]
	public sealed class Model : IUndoService {
		private static XmlReaderSettings xmlReaderSettings;
		private static XmlWriterSettings xmlWriterSettings;
		private DisplayManager displayManager;
		private string fileName;
		private int idGenerator;
		private bool isValid;
		private bool initializing;
		private Language language;
		private bool loading;
		private bool modified;
		private UndoEngine undoEngine;
		/// <summary>
		/// OnChanged visits these types in this order, so all assemblies hear of a change before
		/// namespaces, classes and then properties. GetElements matches the exact type, so
		/// subclasses of these types are not notified.
		/// </summary>
		private Type[] changeNotificationHierarchy =
			new Type[] {
				typeof(AssemblyElement),
				typeof(NamespaceElement),
				typeof(ClassElement),
				typeof(PropertyElement)
			};
		/// <summary>
		/// Every element in the model, at any depth, keyed by its Id. Parent and child links live
		/// on the elements themselves.
		/// </summary>
		private Dictionary<int, ModelElement> elements = new Dictionary<int, ModelElement>();
		/// <summary>
		/// Set only by Read in this class. Write stores it back, so the value carries through a
		/// save and reload unchanged.
		/// </summary>
		private int evolution = 1;
		private Guid guid = Guid.NewGuid();

		public Model() {
			InitializeUndoEngine();
		}

		/// <summary>
		/// The undo engine is created only after Load, so UndoEngine is null during the load.
		/// RemoveElement tolerates that, but the AddNew methods would not.
		/// </summary>
		public Model(string fileName) {
			this.initializing = true;
			try {
				Load(fileName);
				InitializeUndoEngine();
			}
			finally {
				this.initializing = false;
			}
		}

		/// <summary>
		/// Each undo block is a full compressed snapshot of the model, taken when the block is
		/// created.
		/// </summary>
		GalraLio.UndoSystem.UndoBlock IUndoService.CreateUndoBlock(UndoEngine undoEngine, string name) {
			return new UndoBlock(this, name);
		}

		/// <summary>
		/// Non-public constructors are included. The constructor is chosen by matching args, so a
		/// type without a matching constructor throws.
		/// </summary>
		private ModelElement CreateElement(Type type, object[] args) {
			return (ModelElement)Activator.CreateInstance(type,
				System.Reflection.BindingFlags.Instance |
				System.Reflection.BindingFlags.Public |
				System.Reflection.BindingFlags.NonPublic,
				null,
				args,
				null);
		}

		/// <summary>
		/// Depth-first: an element's own errors are yielded before the errors of its subtree.
		/// </summary>
		private IEnumerable<ModelElementError> GetErrors(ModelElement element) {
			foreach (ModelElementError error in element.Errors) {
				yield return error;
			}
			foreach (ModelElement subElement in element.Elements) {
				foreach (ModelElementError error in GetErrors(subElement)) {
					yield return error;
				}
			}
		}

		/// <summary>
		/// The null check keeps a second call from creating another engine or attaching the Undone
		/// handler twice.
		/// </summary>
		private void InitializeUndoEngine() {
			if (this.UndoEngine == null) {
				this.undoEngine = new UndoEngine(this);
				this.undoEngine.Undone += delegate {
					this.OnUndone(EventArgs.Empty);
				};
			}
		}

		/// <summary>
		/// fileName is assigned only after Load returns, so a failed load leaves the previous name
		/// in place.
		/// </summary>
		private void Load(string fileName) {
			using (FileStream fileStream =
				new FileStream(
					fileName,
					FileMode.Open,
					FileAccess.Read,
					FileShare.None)) {
				Load(fileStream);
			}
			this.fileName = fileName;
		}

		/// <summary>
		/// The loading flag suppresses element events and OnChanged while the table is rebuilt. It
		/// is cleared in finally, before OnLoaded, so events raised by refresh and validation go
		/// out normally. If parsing throws, OnLoaded is skipped and the table keeps whatever Read
		/// had added.
		/// </summary>
		private void Load(Stream input) {
			this.loading = true;
			try {
				this.elements.Clear();
				XmlDocument document = new XmlDocument();
				// With no resolver, external DTDs or entities named in the file are not fetched.
				document.XmlResolver = null;
				document.Load(input);
				Read(document);

				// All non-namespace elements are resurrected first. Only then are namespaces
				// resurrected, once everything they refer to already exists.
				foreach (ModelElement element in this.elements.Values) {
					if (!(element is NamespaceElement)) {
						element.OnResurrect();
					}
				}

				foreach (ModelElement element in this.elements.Values) {
					if (element is NamespaceElement) {
						element.OnResurrect();
					}
				}
			}
			finally {
				this.loading = false;
			}

			OnLoaded(EventArgs.Empty);
		}

		/// <summary>
		/// During a load, neither the event nor OnChanged runs, so a load does not set Modified.
		/// </summary>
		private void OnElementAdded(ModelElementEventArgs e) {
			if (this.loading) {
				return;
			}

			EventHandler<ModelElementEventArgs> elementAdded = this.ElementAdded;
			if (elementAdded != null) {
				elementAdded(this, e);
			}

			OnChanged();
		}

		private void OnElementRemoved(ModelElementEventArgs e) {
			if (this.loading) {
				return;
			}

			EventHandler<ModelElementEventArgs> elementRemoved = this.ElementRemoved;
			if (elementRemoved != null) {
				elementRemoved(this, e);
			}

			OnChanged();
		}

		/// <summary>
		/// Refresh runs before Validate so validation sees refreshed assemblies. Loaded subscribers
		/// see the model in its final state.
		/// </summary>
		private void OnLoaded(EventArgs e) {
			RefreshAssemblies();
			Validate();
			EventHandler loaded = this.Loaded;
			if (loaded != null) {
				loaded(this, e);
			}
		}

		private void OnRefreshed(EventArgs e) {
			EventHandler refreshed = this.Refreshed;
			if (refreshed != null) {
				refreshed(this, e);
			}
		}

		private void OnUndone(EventArgs e) {
			EventHandler undone = this.Undone;
			if (undone != null) {
				undone(this, e);
			}
		}

		/// <summary>
		/// Index 1 skips the XML declaration that Write emits through WriteStartDocument. A file
		/// without a declaration would pick the wrong node. A missing attribute throws
		/// NullReferenceException.
		/// </summary>
		private void Read(XmlDocument document) {
			XmlNode root = document.ChildNodes[1];
			this.evolution = XmlConvert.ToInt32(root.Attributes["Evolution"].Value);
			this.guid = XmlConvert.ToGuid(root.Attributes["Guid"].Value);
			this.idGenerator = XmlConvert.ToInt32(root.Attributes["IdGenerator"].Value);
			this.isValid = XmlConvert.ToBoolean(root.Attributes["IsValid"].Value);
			this.language = (Language)Enum.Parse(typeof(Language), root.Attributes["Language"].Value);
			// The first child of Model is Assemblies, and each child node under it is handed to an
			// AssemblyElement constructor.
			root = root.FirstChild;
			foreach (XmlNode childNode in root.ChildNodes) {
				new AssemblyElement(this, childNode);
			}
		}

		private void RefreshAssemblies() {
			foreach (AssemblyElement assembly in this.Assemblies) {
				assembly.Refresh();
			}
		}

		private void Validate() {
			foreach (ModelElement element in this.Assemblies) {
				ValidateElement(element);
			}
		}

		/// <summary>
		/// Pre-order: a parent validates before its children.
		/// </summary>
		private void ValidateElement(ModelElement element) {
			element.Validate();
			foreach (ModelElement subElement in element.Elements) {
				ValidateElement(subElement);
			}
		}

		/// <summary>
		/// Attribute names must match those read in Read. Language is written as its enum name so
		/// Enum.Parse can read it back.
		/// </summary>
		private void Write(XmlWriter writer) {
			writer.WriteStartDocument();
			writer.WriteStartElement("Model");
			writer.WriteAttributeString("Guid", XmlConvert.ToString(this.Guid));
			writer.WriteAttributeString("Evolution", XmlConvert.ToString(this.Evolution));
			writer.WriteAttributeString("IdGenerator", XmlConvert.ToString(this.idGenerator));
			writer.WriteAttributeString("IsValid", XmlConvert.ToString(this.isValid));
			writer.WriteAttributeString("Language", Language.ToString());
			writer.WriteStartElement("Assemblies");
			foreach (AssemblyElement assembly in this.Assemblies) {
				assembly.Write(writer);
			}
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		internal void AddElement(ModelElement element) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}
			// Dictionary.Add throws on a duplicate Id, and that happens before any event is
			// raised.
			this.elements.Add(element.Id, element);
			OnElementAdded(new ModelElementEventArgs(element));
		}

		internal ModelElement CreateElement(Type type, ModelElement parent) {
			return CreateElement(type, new object[] { parent });
		}

		internal DisplayManager DisplayManager {
			get {
				if (this.displayManager == null) {
					this.displayManager = new DisplayManager(this);
				}
				return this.displayManager;
			}
		}

		/// <summary>
		/// Pre-increment, so on a new model the first Id is 1. Because IdGenerator is saved and
		/// read back, a file holding 7 hands out 8 next, which keeps new Ids clear of loaded ones.
		/// </summary>
		internal int GetNewId() {
			this.idGenerator++;
			return this.idGenerator;
		}

		internal bool Initializing {
			get {
				return this.initializing;
			}
		}

		/// <summary>
		/// Generic types are never mappable. Otherwise a type qualifies if it is an enum, a
		/// predefined type, or has a ClassElement found through FindClass.
		/// </summary>
		internal bool IsMappableType(IReflectedType reflectedType) {
			if (reflectedType.IsGenericType) {
				return false;
			}
			return reflectedType.IsEnum || reflectedType.IsPredefined || FindClass(reflectedType) != null;
		}

		internal bool Loading {
			get {
				return this.loading;
			}
		}

		/// <summary>
		/// Sets Modified, lets each element of the listed types react in hierarchy order, then
		/// raises Changed.
		/// </summary>
		internal void OnChanged() {
			if (this.loading) {
				return;
			}

			this.modified = true;

			foreach (Type type in this.changeNotificationHierarchy) {
				foreach (ModelElement element in GetElements(type)) {
					element.OnModelChanged();
				}
			}

			EventHandler changed = this.Changed;
			if (changed != null) {
				changed(this, EventArgs.Empty);
			}
		}

		internal void OnElementNameChanged(ModelElement element, string oldName, string newName) {
			if (this.loading) {
				return;
			}

			EventHandler<ModelElementNameChangedEventArgs> elementNameChanged = this.ElementNameChanged;
			if (elementNameChanged != null) {
				elementNameChanged(this, new ModelElementNameChangedEventArgs(element, oldName, newName));
			}
			OnChanged();
		}

		internal void OnElementParentChanged(ModelElementEventArgs e) {
			if (this.loading) {
				return;
			}
			EventHandler<ModelElementEventArgs> elementParentChanged = this.ElementParentChanged;
			if (elementParentChanged != null) {
				elementParentChanged(this, e);
			}
			OnChanged();
		}

		internal void OnElementPropertyChanged(ModelElement element) {
			if (this.loading) {
				return;
			}

			EventHandler<ModelElementEventArgs> elementPropertyChanged = this.ElementPropertyChanged;
			if (elementPropertyChanged != null) {
				elementPropertyChanged(this, new ModelElementEventArgs(element));
			}
			OnChanged();
		}

		/// <summary>
		/// Unlike the other notifications, error changes do not call OnChanged, so they leave
		/// Modified alone.
		/// </summary>
		internal void OnErrorAdded(ModelElementError error) {
			if (this.loading) {
				return;
			}
			EventHandler<ModelElementErrorEventArgs> errorAdded = this.ErrorAdded;
			if (errorAdded != null) {
				errorAdded(this, new ModelElementErrorEventArgs(error));
			}
		}

		internal void OnErrorRemoved(ModelElementError error) {
			if (this.loading) {
				return;
			}
			EventHandler<ModelElementErrorEventArgs> errorRemoved = this.ErrorRemoved;
			if (errorRemoved != null) {
				errorRemoved(this, new ModelElementErrorEventArgs(error));
			}
		}

		/// <summary>
		/// Each call, recursive ones included, opens its own undo scope and closes it in finally.
		/// An element whose Id is not in the table is ignored.
		/// </summary>
		internal void RemoveElement(ModelElement element) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}

			if (this.UndoEngine != null) {
				this.UndoEngine.BeginUndoScope("Remove " + element.Name);
			}

			try {
				if (this.elements.ContainsKey(element.Id)) {
					// Children are copied first because each recursive call removes the child from
					// element.Elements, which would break a live enumeration.
					ModelElement[] children = new ModelElement[element.Elements.Count];
					element.Elements.CopyTo(children, 0);
					foreach (ModelElement child in children) {
						RemoveElement(child);
					}

					// The element is detached from its parent before it leaves the table, and
					// ElementRemoved fires last.
					if (element.Parent != null) {
						element.Parent.Elements.Remove(element);
					}

					this.elements.Remove(element.Id);
					OnElementRemoved(new ModelElementEventArgs(element));
				}
			}
			finally {
				if (this.UndoEngine != null) {
					this.UndoEngine.EndUndoScope();
				}
			}
		}

		/// <summary>
		/// Wraps creation in an undo scope named for the action, so any work the constructor does
		/// is grouped under that name.
		/// </summary>
		public AssemblyElement AddNewAssembly(string fileName) {
			this.undoEngine.BeginUndoScope("Add Assembly");
			try {
				return new AssemblyElement(this, fileName);
			}
			finally {
				this.undoEngine.EndUndoScope();
			}
		}

		public ClassElement AddNewClass(NamespaceElement parent) {
			this.undoEngine.BeginUndoScope("Add Class");
			try {
				return new ClassElement(parent);
			}
			finally {
				this.undoEngine.EndUndoScope();
			}
		}

		public CommentElement AddNewComment(NamespaceElement parent) {
			this.undoEngine.BeginUndoScope("Add Comment");
			try {
				return new CommentElement(parent);
			}
			finally {
				this.undoEngine.EndUndoScope();
			}
		}

		public NamespaceElement AddNewNamespace(AssemblyElement parent) {
			this.undoEngine.BeginUndoScope("Add Namespace");
			try {
				return new NamespaceElement(parent);
			}
			finally {
				this.undoEngine.EndUndoScope();
			}
		}

		public PropertyElement AddNewProperty(ClassElement parent) {
			this.undoEngine.BeginUndoScope("Add Property");
			try {
				return new PropertyElement(parent);
			}
			finally {
				this.undoEngine.EndUndoScope();
			}
		}

		[Browsable(false)]
		public IEnumerable<AssemblyElement> Assemblies {
			get {
				foreach (AssemblyElement assembly in GetElements(typeof(AssemblyElement))) {
					yield return assembly;
				}
			}
		}

		public event EventHandler Changed;

		public event EventHandler<ModelElementEventArgs> ElementAdded;

		public event EventHandler<ModelElementNameChangedEventArgs> ElementNameChanged;

		public event EventHandler<ModelElementEventArgs> ElementParentChanged;

		public event EventHandler<ModelElementEventArgs> ElementPropertyChanged;

		public event EventHandler<ModelElementEventArgs> ElementRemoved;

		public event EventHandler<ModelElementErrorEventArgs> ErrorAdded;

		public event EventHandler<ModelElementErrorEventArgs> ErrorRemoved;

		[Browsable(false)]
		public IEnumerable<ModelElementError> Errors {
			get {
				foreach (ModelElement element in this.RootElements) {
					foreach (ModelElementError error in GetErrors(element)) {
						yield return error;
					}
				}
			}
		}

		[Browsable(false)]
		public int Evolution {
			get {
				return this.evolution;
			}
		}

		[Browsable(false)]
		public string FileName {
			get {
				return this.fileName;
			}
		}

		public AssemblyElement FindAssembly(string fileName) {
			if (fileName == null) {
				throw new ArgumentNullException("fileName");
			}

			foreach (AssemblyElement assembly in this.Assemblies) {
				// Paths match ordinal and case-insensitive. The first matching assembly wins.
				if (String.Compare(
					assembly.Path,
					fileName,
					StringComparison.OrdinalIgnoreCase) == 0) {
					return assembly;
				}
			}

			return null;
		}

		/// <summary>
		/// Looks for Namespace.Name in each mapped assembly in turn. The first assembly that
		/// resolves the type decides the result, even if its own FindClass returns null.
		/// </summary>
		public ClassElement FindClass(IReflectedType mappedType) {
			string fullName = mappedType.Namespace + "." + mappedType.Name;
			foreach (AssemblyElement assembly in this.Assemblies) {
				if (assembly.MappedAssembly != null) {
					IReflectedType type =
						assembly.MappedAssembly.GetType(fullName);
					if (type != null) {
						return assembly.FindClass(type.Namespace + "." + type.Name);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Linear search over the class diagram of each namespace. Returns null if no diagram has
		/// this guid.
		/// </summary>
		public Diagram FindDiagram(Guid guid) {
			foreach (NamespaceElement namespaceElement in GetElements(typeof(NamespaceElement))) {
				if (namespaceElement.ClassDiagram.Guid == guid) {
					return namespaceElement.ClassDiagram;
				}
			}
			return null;
		}

		public ModelElement FindElement(int id) {
			ModelElement result;
			this.elements.TryGetValue(id, out result);
			return result;
		}

		/// <summary>
		/// Matching uses GetType() == type, so derived types are excluded. The order follows
		/// dictionary enumeration.
		/// </summary>
		public ModelElement[] GetElements(Type type) {
			List<ModelElement> results = new List<ModelElement>();
			foreach (ModelElement element in this.elements.Values) {
				if (element.GetType() == type) {
					results.Add(element);
				}
			}
			return results.ToArray();
		}

		[Description("The GUID that identifies the model.")]
		public Guid Guid {
			get {
				return this.guid;
			}
		}

		[DefaultValue(typeof(Language), "CSharp")]
		[Description("The language used for display purposes.")]
		public Language Language {
			get {
				return this.language;
			}
			set {
				// Setting the same value does nothing. A real change records an undo scope around
				// both the assignment and the refresh. OnChanged runs after the scope has closed.
				if (value != Language) {
					UndoEngine.BeginUndoScope("Set Property 'Language'");
					try {
						this.language = value;
						Refresh();
					}
					finally {
						UndoEngine.EndUndoScope();
					}
					OnChanged();
				}
			}
		}

		public event EventHandler Loaded;

		[Browsable(false)]
		public bool Modified {
			get {
				return this.modified;
			}
		}

		/// <summary>
		/// Same sequence as a load's tail, except that it ends with Refreshed instead of Loaded.
		/// </summary>
		public void Refresh() {
			RefreshAssemblies();
			Validate();
			OnRefreshed(EventArgs.Empty);
		}

		public event EventHandler Refreshed;

		[Browsable(false)]
		public IEnumerable<ModelElement> RootElements {
			get {
				foreach (ModelElement element in this.elements.Values) {
					if (element.Parent == null) {
						yield return element;
					}
				}
			}
		}

		public void Save(string fileName) {
			// isValid becomes false at the first element with errors and stays false.
			// AcceptChanges still runs on every element.
			this.isValid = true;
			foreach (ModelElement element in this.elements.Values) {
				element.AcceptChanges();
				if (this.isValid) {
					this.isValid = !element.Errors.HasErrors;
				}
			}
			// FileMode.Create truncates an existing file. fileName and Modified are updated only
			// after the write completes.
			using (FileStream fileStream =
				new FileStream(
					fileName,
					FileMode.Create,
					FileAccess.Write,
					FileShare.None))
			using (XmlWriter writer = XmlWriter.Create(fileStream, xmlWriterSettings)) {
				Write(writer);
				writer.Flush();
			}
			this.fileName = fileName;
			this.modified = false;
			EventHandler saved = this.Saved;
			if (saved != null) {
				saved(this, EventArgs.Empty);
			}
		}

		public event EventHandler Saved;

		public event EventHandler Undone;

		[Browsable(false)]
		public UndoEngine UndoEngine {
			get {
				return this.undoEngine;
			}
		}

		static Model() {
			xmlReaderSettings = new XmlReaderSettings();
			xmlReaderSettings.IgnoreComments = true;
			xmlReaderSettings.IgnoreWhitespace = true;

			// Indentation applies to saved files only; undo snapshots are written with default
			// settings.
			xmlWriterSettings = new XmlWriterSettings();
			xmlWriterSettings.Indent = true;
		}

		/// <summary>
		/// Captures the model's state when the block is constructed, so it must be created before
		/// the change it guards.
		/// </summary>
		public sealed class UndoBlock : GalraLio.UndoSystem.UndoBlock {
			private Model model;
			private MemoryStream data = new MemoryStream();

			internal UndoBlock(Model model, string actionName)
				: base(model.UndoEngine, actionName) {
				this.model = model;
				// leaveOpen is true, so disposing the DeflateStream flushes the compressed data
				// without closing the MemoryStream.
				using (
					DeflateStream zipStream =
						new DeflateStream(data, CompressionMode.Compress, true)) {
					using (XmlWriter dataWriter = XmlWriter.Create(zipStream)) {
						model.Write(dataWriter);
						dataWriter.Flush();
					}
				}
			}

			public override void Dispose() {
				if (this.data != null) {
					this.data.Close();
				}
				base.Dispose();
			}

			public override bool IsEmpty {
				get {
					return this.data == null;
				}
			}

			/// <summary>
			/// Rewinds the buffer and reloads the whole model from it. Load clears all elements
			/// first and raises Loaded afterward, while element events stay suppressed during the
			/// rebuild.
			/// </summary>
			public override void Execute() {
				this.data.Position = 0;
				using (
					DeflateStream zipStream =
						new DeflateStream(this.data, CompressionMode.Decompress, true)) {
					this.model.Load(zipStream);
				}
			}
		}
	}
}
