/*
 * Tests ObjectSpace against a model file written here, with five classes in two namespaces, and an
 * object library created in a fresh temporary folder for each test. Open builds and activates a
 * space and adds it to spaces, so Dispose can deactivate those before deleting the folder. Reopen
 * deactivates a space and opens a new one on the same files, which is how tests check what was
 * stored. AddSample builds five objects: a person, an employee, an order and its two lines.
 * Progress records each reported percent and can ask to cancel after a set number of reports.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using GalraLio.Karvonite;
using GalraLio.Karvonite.Advanced;
using Xunit;

namespace ModelDesigner.Tests.Karvonite {

	public enum Colour { Red, Green, Blue }

	public class Person {
		public string Name { get; set; }
		public int Age { get; set; }
	}

	public class Employee : Person {
		/// <summary>
		/// The model maps Colours with Field='colours', the name of this field, and the property
		/// has no setter.
		/// </summary>
		private List<Colour> colours = new List<Colour>();
		public Person Boss { get; set; }
		public List<Colour> Colours { get { return colours; } }
	}

	public class Order {
		/// <summary>
		/// Lines has PropagateRemove='true' in the model, so removing an order also removes its
		/// lines.
		/// </summary>
		private List<Line> lines = new List<Line>();
		public Person Customer { get; set; }
		public List<Line> Lines { get { return lines; } }
	}

	public class Line {
		public int Qty { get; set; }
	}

	/// <summary>
	/// Reports its own changes: Text and the Tags collection call OnObjectChanged, which the tests
	/// expect to mark the note Modified; the loaded callback sets Loaded.
	/// </summary>
	public class Note : KarvoniteObject, IObjectLoadedCallback {
		private string text;
		private KarvoniteCollection<string> tags;
		public bool Loaded;
		/// <summary>
		/// The collection gets OnObjectChanged, so adding a tag reports a change, as the tracking
		/// test shows.
		/// </summary>
		public Note() { tags = new KarvoniteCollection<string>(OnObjectChanged); }
		public string Text { get { return text; } set { text = value; OnObjectChanged(); } }
		public KarvoniteCollection<string> Tags { get { return tags; } }
		void IObjectLoadedCallback.OnLoaded(ObjectSpace objectSpace) { Loaded = true; }
	}

	/// <summary>
	/// Drives ObjectSpace the way a caller's program does: a model file as the Designer writes it
	/// (two namespaces here), a library file beside it.
	/// </summary>
	public class ObjectSpaceTests : IDisposable {

		/// <summary>
		/// Classes of the People namespace; each Type names a test class in this assembly.
		/// </summary>
		private const string Classes1 =
			"<Class Id='10' Name='Person' Type='ModelDesigner.Tests.Karvonite.Person,ModelDesigner.Tests' ParameterCount='0'><Properties>" +
			"<Property Id='11' Name='Name' Field='' PropagateRemove='false'/><Property Id='12' Name='Age' Field='' PropagateRemove='false'/></Properties></Class>" +
			"<Class Id='20' Name='Employee' Type='ModelDesigner.Tests.Karvonite.Employee,ModelDesigner.Tests' ParameterCount='0'><Properties>" +
			"<Property Id='21' Name='Boss' Field='' PropagateRemove='false'/><Property Id='22' Name='Colours' Field='colours' PropagateRemove='false'/></Properties></Class>" +
			"<Class Id='50' Name='Note' Type='ModelDesigner.Tests.Karvonite.Note,ModelDesigner.Tests' ParameterCount='0'><Properties>" +
			"<Property Id='51' Name='Text' Field='text' PropagateRemove='false'/><Property Id='52' Name='Tags' Field='' PropagateRemove='false'/></Properties></Class>";
		/// <summary>
		/// Classes of the Orders namespace; only Lines has PropagateRemove='true'.
		/// </summary>
		private const string Classes2 =
			"<Class Id='30' Name='Order' Type='ModelDesigner.Tests.Karvonite.Order,ModelDesigner.Tests' ParameterCount='0'><Properties>" +
			"<Property Id='31' Name='Customer' Field='' PropagateRemove='false'/><Property Id='32' Name='Lines' Field='' PropagateRemove='true'/></Properties></Class>" +
			"<Class Id='40' Name='Line' Type='ModelDesigner.Tests.Karvonite.Line,ModelDesigner.Tests' ParameterCount='0'><Properties>" +
			"<Property Id='41' Name='Qty' Field='' PropagateRemove='false'/></Properties></Class>";

		/// <summary>
		/// A unique temporary folder for each test instance, deleted in Dispose.
		/// </summary>
		private string dir = Path.Combine(Path.GetTempPath(), "kvt" + Guid.NewGuid().ToString("N"));
		private string modelFile;
		private string libraryFile;
		private List<ObjectSpace> spaces = new List<ObjectSpace>();

		public ObjectSpaceTests() {
			Directory.CreateDirectory(dir);
			// IsValid 'true' for the normal model; ModelError_RaisesModelException passes 'false'
			// to check the rejection.
			modelFile = WriteModel("true", Classes1, Classes2);
			libraryFile = Path.Combine(dir, "test." + ObjectSpace.ObjectLibraryExtension);
			ObjectSpace space = new ObjectSpace(modelFile, libraryFile);
			// The library is created through a separate space that is not activated; tests then
			// open their own spaces on it.
			space.CreateObjectLibrary();
		}

		public void Dispose() {
			foreach (ObjectSpace space in spaces) {
				// Deactivated first so no space is still connected to the library when the folder
				// is deleted.
				space.Active = false;
			}
			Directory.Delete(dir, true);
		}

		private string WriteModel(string isValid, string classes1, string classes2) {
			string path = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".kvtmodel");
			// isValid goes into the IsValid attribute, and the two class strings fill the People
			// and Orders namespaces of one assembly element.
			File.WriteAllText(path, "<?xml version='1.0' encoding='utf-8'?>" +
				"<Model Guid='6f1d2a57-1111-4c5e-9a33-2b6f7d8e9a01' Evolution='1' IdGenerator='60' IsValid='" + isValid + "' Language='CSharp'><Assemblies>" +
				"<Assembly Id='1' Name='ModelDesigner.Tests' Path='ModelDesigner.Tests.dll'><Namespaces>" +
				"<Namespace Id='2' Name='People'><Classes>" + classes1 + "</Classes></Namespace>" +
				"<Namespace Id='3' Name='Orders'><Classes>" + classes2 + "</Classes></Namespace>" +
				"</Namespaces></Assembly></Assemblies></Model>");
			return path;
		}

		/// <summary>
		/// Tracked so Dispose can deactivate it even when an assertion fails midway.
		/// </summary>
		private ObjectSpace Open(ObjectLibraryAccessMode mode = ObjectLibraryAccessMode.ReadWrite) {
			ObjectSpace space = new ObjectSpace(modelFile, libraryFile, mode);
			spaces.Add(space);
			space.Active = true;
			return space;
		}

		private ObjectSpace Reopen(ObjectSpace space) {
			// The old space is deactivated before the new one opens, since AccessModes shows an
			// active writer makes another open time out.
			space.Active = false;
			return Open();
		}

		/// <summary>A customer, an employee whose boss is the customer, and an order of two lines.</summary>
		private Order AddSample(ObjectSpace space) {
			Person customer = new Person { Name = "Ann", Age = 40 };
			Employee employee = new Employee { Name = "Bob", Boss = customer };
			employee.Colours.Add(Colour.Blue);
			employee.Colours.Add(Colour.Red);
			Order order = new Order { Customer = customer };
			order.Lines.Add(new Line { Qty = 2 });
			order.Lines.Add(new Line { Qty = 5 });
			// Only the order and the employee are added; the customer and the lines are reached
			// through references, making 5 changes.
			space.Add(order);
			space.Add(employee);
			return order;
		}

		private class Progress : IProgress {
			public List<int> Percents = new List<int>();
			public int CancelAt = int.MaxValue;
			/// <summary>
			/// Cancels once the number of reports reaches CancelAt, so CancelAt = 1 cancels at the
			/// first report.
			/// </summary>
			public ProgressResult OnProgress(int percent) {
				Percents.Add(percent);
				return Percents.Count >= CancelAt ? ProgressResult.Cancel : ProgressResult.Continue;
			}
		}

		[Fact]
		public void OpenModel_ReadsClassesOfEveryNamespace() {
			ObjectSpace space = new ObjectSpace(modelFile);
			// Classes come in file order across both namespaces.
			Assert.Equal(new[] { "Person", "Employee", "Note", "Order", "Line" }, space.Model.Classes.Select(c => c.Name));
			// The XML gives Employee no base class, yet it resolves to Person.
			Assert.Equal("Person", space.Model.Classes[1].BaseClass.Name);
			// Includes inherited Age and Name; sorted because the order is not asserted.
			Assert.Equal(new[] { "Age", "Boss", "Colours", "Name" }, space.Model.Classes[1].Properties.Select(p => p.Name).OrderBy(n => n));
		}

		[Theory]
		[InlineData("false", "Person", "Name")]
		[InlineData("true", "Nobody", "Name")]
		[InlineData("true", "Person", "Height")]
		public void ModelError_RaisesModelException(string isValid, string typeName, string propertyName) {
			// Each case breaks one thing: IsValid false, a Type naming a class that does not exist
			// (e.g. 'Karvonite.Nobody,'), or a property the Person type lacks.
			string classes = Classes1.Replace("Karvonite.Person,", "Karvonite." + typeName + ",").Replace("Name='Name'", "Name='" + propertyName + "'");
			string path = WriteModel(isValid, classes, Classes2);
			Assert.Throws<ModelException>(() => new ObjectSpace(path));
		}

		[Fact]
		public void CreateCheckAndDeleteLibrary() {
			// A second library path that does not exist yet.
			ObjectSpace space = new ObjectSpace(modelFile, Path.Combine(dir, "other.kvtlibrary"));
			Assert.False(space.ObjectLibraryExists());
			space.CreateObjectLibrary();
			Assert.True(space.ObjectLibraryExists());
			space.Active = true;
			Assert.Equal(0, space.GetObjectCount());
			space.Active = false;
			space.DeleteObjectLibrary();
			// DeleteObjectLibrary removes the file named in ConnectionSettings.
			Assert.False(File.Exists(space.ConnectionSettings.FileName));
			// A space made without a library path cannot create a library.
			Assert.Throws<InvalidOperationException>(() => new ObjectSpace(modelFile).CreateObjectLibrary());
		}

		[Fact]
		public void ActiveConnectsAndDisconnects() {
			ObjectSpace space = Open();
			Assert.True(space.Active);
			// ConnectionSettings cannot be changed while the space is active.
			Assert.Throws<InvalidOperationException>(() => space.ConnectionSettings = null);
			space.Active = false;
			Assert.False(space.Active);
			Assert.Throws<InvalidOperationException>(() => space.GetObjectCount());
			// Activating without library settings throws.
			Assert.Throws<InvalidOperationException>(() => new ObjectSpace(modelFile).Active = true);
		}

		[Fact]
		public void AddRegistersTheGraphAndSaveStoresIt() {
			ObjectSpace space = Open();
			Order order = AddSample(space);
			Assert.True(space.HasChanges());
			// 5 changes: the two objects passed to Add plus the three reached from them.
			Assert.Equal(5, space.GetChanges().Length);
			// Lines reached through the order are New too, not only the objects passed to Add.
			Assert.Equal(ObjectState.New, space.GetObjectState(order.Lines[0]));
			space.SaveChanges();
			Assert.False(space.HasChanges());
			Assert.Equal(ObjectState.Unchanged, space.GetObjectState(order));

			space = Reopen(space);
			Order loaded = (Order) space.GetObjects(typeof(Order))[0];
			Assert.Equal("Ann", loaded.Customer.Name);
			Assert.Equal(new[] { 2, 5 }, loaded.Lines.Select(l => l.Qty));
			Employee employee = (Employee) space.GetObjects(typeof(Employee))[0];
			// A shared reference comes back as one instance: the order's customer is the
			// employee's boss.
			Assert.Same(loaded.Customer, employee.Boss);
			Assert.Equal(new[] { Colour.Blue, Colour.Red }, employee.Colours.ToArray());
		}

		[Fact]
		public void ObjectReferredAfterAdd_IsRegisteredOnSave() {
			ObjectSpace space = Open();
			Order order = new Order();
			space.Add(order);
			// The customer is set after Add, and SaveChanges still stores it.
			order.Customer = new Person { Name = "Late" };
			space.SaveChanges();
			space = Reopen(space);
			Assert.Equal("Late", ((Order) space.GetObjects(typeof(Order))[0]).Customer.Name);
		}

		[Fact]
		public void NullInACollection_IsStoredInItsPlace() {
			ObjectSpace space = Open();
			Order order = new Order();
			order.Lines.Add(new Line { Qty = 3 });
			order.Lines.Add(null);
			space.Add(order);
			space.SaveChanges();
			space = Reopen(space);
			// The null line keeps its position.
			Assert.Equal(new int?[] { 3, null }, ((Order) space.GetObjects(typeof(Order))[0]).Lines.Select(l => l == null ? (int?) null : l.Qty));
		}

		[Fact]
		public void NegativeNumbersLoadUnderACultureWithAnotherMinusSign() {
			ObjectSpace space = Open();
			space.Add(new Person { Name = "Cy", Age = -3 });
			space.SaveChanges();
			// A culture whose minus sign is '~' is set only for the reload, so the stored -3 must
			// be read without the current culture's sign.
			CultureInfo culture = (CultureInfo) CultureInfo.InvariantCulture.Clone();
			culture.NumberFormat.NegativeSign = "~";
			CultureInfo saved = CultureInfo.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = culture;
			try {
				space = Reopen(space);
				Assert.Equal(-3, ((Person) space.GetObjects(typeof(Person))[0]).Age);
			} finally {
				// Restored in finally so a failure does not leave the thread's culture changed for
				// other tests.
				Thread.CurrentThread.CurrentCulture = saved;
			}
		}

		[Fact]
		public void LoadAndQuery() {
			ObjectSpace space = Open();
			Order order = AddSample(space);
			space.SaveChanges();
			int orderId = space.GetObjectId(order);
			space = Reopen(space);
			space.Load();
			// 5 objects; Person counts the person and the employee, 2, and with
			// Polymorphism.Disabled only the exact Person, 1.
			Assert.Equal(5, space.GetObjectCount());
			Assert.Equal(2, space.GetObjectCount(typeof(Person)));
			Assert.Equal(1, space.GetObjectCount(typeof(Person), Polymorphism.Disabled));
			Assert.IsType<Employee>(space.GetObjects(typeof(Employee), Polymorphism.Disabled)[0]);
			// An id taken before the reopen finds the object again.
			Order loaded = (Order) space.FindObject(orderId);
			Assert.Equal(orderId, space.GetObjectId(loaded));
			// An unused id gives null; an object not in the space has id 0 and state Unknown.
			Assert.Null(space.FindObject(999));
			Assert.Equal(0, space.GetObjectId(new Order()));
			Assert.Equal(ObjectState.Unknown, space.GetObjectState(new Order()));
			Assert.Equal(ObjectState.Unchanged, space.GetObjectState(loaded.Customer));
			// Changing a plain object's property is noticed without any notification from the
			// object.
			loaded.Customer.Age++;
			Assert.Equal(ObjectState.Modified, space.GetObjectState(loaded.Customer));
			// Polymorphism values outside the enum are rejected.
			Assert.Throws<ArgumentOutOfRangeException>(() => space.GetObjects(typeof(Person), (Polymorphism) 2));
		}

		[Fact]
		public void RemoveCascadesThroughPropagateRemove() {
			ObjectSpace space = Open();
			Order order = AddSample(space);
			space.SaveChanges();
			// Removing the order cascades to its lines through PropagateRemove, but not to the
			// customer.
			Assert.True(space.Remove(order));
			Assert.Equal(ObjectState.Deleted, space.GetObjectState(order.Lines[1]));
			Assert.Equal(ObjectState.Unchanged, space.GetObjectState(order.Customer));
			// An object not in the space gives false.
			Assert.False(space.Remove(new Line()));
			space.SaveChanges();
			// 5 minus the order and its two lines leaves the customer and the employee, 2.
			Assert.Equal(2, space.GetObjectCount());

			space = Reopen(space);
			Assert.Equal(2, space.GetObjectCount());
			// RemoveAll of Person removes the Employee too, 2 objects.
			Assert.Equal(2, space.RemoveAll(typeof(Person)));
			space.SaveChanges();
			space = Reopen(space);
			Assert.Equal(0, space.GetObjectCount());
		}

		[Fact]
		public void ObjectAddedAndRemovedBeforeSave_IsNeverStored() {
			ObjectSpace space = Open();
			Line line = new Line();
			space.Add(line);
			space.Add(new Line { Qty = 1 });
			space.Remove(line);
			space.SaveChanges();
			// The line added and removed before the save is Unknown afterwards, and only the Qty 1
			// line reaches the library.
			Assert.Equal(ObjectState.Unknown, space.GetObjectState(line));
			space = Reopen(space);
			Assert.Equal(new[] { 1 }, space.GetObjects(typeof(Line)).Select(l => ((Line) l).Qty));
		}

		[Fact]
		public void NotifyingObjectsTrackTheirChanges() {
			ObjectSpace space = Open();
			Note note = new Note { Text = "a" };
			space.Add(note);
			space.SaveChanges();
			space = Reopen(space);
			note = (Note) space.GetObjects(typeof(Note))[0];
			// OnLoaded ran for the loaded note.
			Assert.True(note.Loaded);
			Assert.Equal(ObjectState.Unchanged, space.GetObjectState(note));
			// Adding a tag goes through the collection's change callback, so the note turns
			// Modified.
			note.Tags.Add("x");
			Assert.Equal(ObjectState.Modified, space.GetObjectState(note));
			space.SaveChanges();
			space = Reopen(space);
			note = (Note) space.GetObjects(typeof(Note))[0];
			Assert.Equal("a", note.Text);
			Assert.Equal(new[] { "x" }, note.Tags);
		}

		[Fact]
		public void ProgressIsReportedAndCancelStops() {
			ObjectSpace space = Open();
			AddSample(space);
			Progress cancelled = new Progress { CancelAt = 1 };
			// A cancelled save leaves the changes pending; a second save without cancelling stores
			// them.
			space.SaveChanges(cancelled);
			Assert.True(space.HasChanges());
			space.SaveChanges(new Progress());
			space = Reopen(space);
			Assert.Equal(5, space.GetObjectCount());

			Progress progress = new Progress();
			space.Load(progress);
			// With 5 objects each step adds 20 percent: 1/5 = 20, 2/5 = 40, up to 5/5 = 100.
			Assert.Equal(new[] { 20, 40, 60, 80, 100 }, progress.Percents);
			space = Reopen(space);
			int loaded = 0;
			space.ObjectLoaded += delegate { loaded++; };
			// Cancelling at the second report stops before all 5 objects are loaded.
			space.Load(new Progress { CancelAt = 2 });
			Assert.True(loaded < 5);
		}

		[Fact]
		public void LoadAfterRemoveAll_ReportsEverySlotItVisits() {
			ObjectSpace space = Open();
			AddSample(space);
			space.SaveChanges();
			space = Reopen(space);
			// Every object is marked removed without saving, yet Load still reports the 5 steps of
			// the stored library.
			space.RemoveAll(typeof(object));
			Progress progress = new Progress();
			space.Load(progress);
			Assert.Equal(new[] { 20, 40, 60, 80, 100 }, progress.Percents);
		}

		[Fact]
		public void AccessModes() {
			ObjectSpace writer = Open();
			AddSample(writer);
			writer.SaveChanges();
			// While a writer is active, opening a reader times out.
			Assert.Throws<TimeoutException>(() => Open(ObjectLibraryAccessMode.Read));
			writer.Active = false;

			// Two readers can be active together; neither may Add or SaveChanges.
			ObjectSpace reader1 = Open(ObjectLibraryAccessMode.Read);
			ObjectSpace reader2 = Open(ObjectLibraryAccessMode.Read);
			Assert.Equal(5, reader2.GetObjectCount());
			Assert.Equal("Ann", ((Order) reader1.GetObjects(typeof(Order))[0]).Customer.Name);
			Assert.Throws<InvalidOperationException>(() => reader1.Add(new Line()));
			Assert.Throws<InvalidOperationException>(() => reader1.SaveChanges());
			reader1.Active = false;
			reader2.Active = false;

			// ExclusiveRead keeps out even plain readers.
			Open(ObjectLibraryAccessMode.ExclusiveRead);
			Assert.Throws<TimeoutException>(() => Open(ObjectLibraryAccessMode.Read));
			ObjectSpace waiting = new ObjectSpace(modelFile);
			// The test only asserts that the wait lasted at least 0.9 seconds before the timeout.
			waiting.ConnectionSettings = new ObjectLibraryConnectionSettings(libraryFile, ObjectLibraryAccessMode.Read, 2);
			DateTime start = DateTime.Now;
			Assert.Throws<TimeoutException>(() => waiting.Active = true);
			Assert.True(DateTime.Now - start >= TimeSpan.FromSeconds(0.9));
			// Access mode values outside the enum are rejected.
			Assert.Throws<ArgumentOutOfRangeException>(() => new ObjectLibraryConnectionSettings(libraryFile, (ObjectLibraryAccessMode) 3));
		}

		[Fact]
		public void EventsAreRaised() {
			ObjectSpace space = new ObjectSpace(modelFile, libraryFile);
			spaces.Add(space);
			List<string> events = new List<string>();
			space.ActiveChanged += delegate { events.Add("active " + space.Active); };
			space.ObjectAdded += delegate(object sender, ObjectEventArgs e) { events.Add("added " + e.Instance.GetType().Name); };
			space.ObjectRemoved += delegate(object sender, ObjectEventArgs e) { events.Add("removed " + e.Instance.GetType().Name); };
			space.ObjectLoaded += delegate(object sender, ObjectEventArgs e) { events.Add("loaded " + e.Instance.GetType().Name); };
			space.Active = true;
			Line line = new Line();
			space.Add(line);
			space.SaveChanges();
			space.Remove(line);
			space.Active = false;
			space.Active = true;
			space.Load();
			// The save adds no entry, and the remove made before deactivating is not kept, so the
			// reload still loads the Line.
			Assert.Equal(new[] { "active True", "added Line", "removed Line", "active False", "active True", "loaded Line" }, events);
		}

		/// <summary>
		/// The index at the end of the file is rewritten on each save: after adding, after growing
		/// an object past its slot capacity, and after removing one.
		/// </summary>
		[Fact]
		public void Index_RoundTripsAfterAddModifyAndRemove() {
			ObjectSpace space = Open();
			Order order = AddSample(space);
			space.SaveChanges();
			space = Reopen(space);
			Person customer = ((Order) space.GetObjects(typeof(Order))[0]).Customer;
			// A 1000-character name makes the customer larger than when it was first saved, and
			// the employee is removed in the same save.
			customer.Name = new string('n', 1000);
			space.Remove(space.GetObjects(typeof(Employee))[0]);
			space.SaveChanges();
			space = Reopen(space);
			// 5 minus the removed employee leaves 4.
			Assert.Equal(4, space.GetObjectCount());
			Assert.Equal(0, space.GetObjectCount(typeof(Employee)));
			Order loaded = (Order) space.GetObjects(typeof(Order))[0];
			Assert.Equal(1000, loaded.Customer.Name.Length);
			// The lines' quantities 2 + 5 = 7 survive the index rewrite.
			Assert.Equal(7, loaded.Lines[0].Qty + loaded.Lines[1].Qty);
		}
	}
}
