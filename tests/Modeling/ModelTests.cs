/*
 * Tests the model layer against the sample Shop classes in this assembly. A helper builds a model
 * whose assembly element points at the test assembly and whose namespace takes Shop's name, so
 * class and property elements named after the sample types and members are validated against them.
 * Tests rename, edit, delete, move, undo and redo elements, then check the errors, events and undo
 * action names the model reports. Others save the model and reopen it as a Model or an
 * ObjectSpace. Each test instance uses its own temp folder, removed on Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using GalraLio.Karvonite;
using GalraLio.Karvonite.ModelDesigner;
using GalraLio.Karvonite.Modeling;
using ModelDesigner.Tests.Modeling.Shop;
using Xunit;

namespace ModelDesigner.Tests.Modeling.Shop {

	public enum Status { Open, Closed }

	/// <summary>
	/// Each member is named by a PropertyValidation case: Name is valid, Scores is an array, Photo
	/// a Stream and Secret write-only. Code is read-only over the field code; SaveShop gives it
	/// Field "code" and saves without errors, while an empty or unknown field gives an error.
	/// </summary>
	public class Customer {
		private readonly List<Order> orders = new List<Order>();
		private string code;
		public string Name { get; set; }
		public List<Order> Orders { get { return orders; } }
		public string Code { get { return code; } }
		public int[] Scores { get; set; }
		public Stream Photo { get; set; }
		public string Secret { set { code = value; } }
	}

	/// <summary>
	/// Order is sealed, which Language_NamesModifiers reads back as Sealed or NotInheritable; its
	/// Customer reference lets the ObjectSpace test check that a loaded order points back to the
	/// same loaded customer.
	/// </summary>
	public sealed class Order {
		public int Number { get; set; }
		public Status Status { get; set; }
		public Customer Customer { get; set; }
	}

	/// <summary>
	/// VipCustomer inherits Name, so a Name property on its element gets PropertyAlreadyDeclared,
	/// while its own Level gets none.
	/// </summary>
	public class VipCustomer : Customer {
		public int Level { get; set; }
	}

	public class Supplier {
		/// <summary>
		/// Supplier's only constructor takes a parameter; a class element named Supplier gets error
		/// 1020.
		/// </summary>
		public Supplier(string name) { }
		public string Name { get; set; }
	}
}

namespace ModelDesigner.Tests.Modeling {

	/// <summary>
	/// Drives the model the way the Designer does: Model.AddNew*, renames, property edits, Delete,
	/// undo and Save, on an assembly read by AssemblyMapper (this test assembly, whose Shop
	/// namespace holds the mapped classes).
	/// </summary>
	public class ModelTests : IDisposable {
		/// <summary>
		/// A new instance per test gives each test its own folder for saved models and libraries.
		/// </summary>
		private string dir = Path.Combine(Path.GetTempPath(), "kvtm" + Guid.NewGuid().ToString("N"));

		public ModelTests() {
			Directory.CreateDirectory(dir);
		}

		public void Dispose() {
			Directory.Delete(dir, true);
		}

		private static Model NewModel(out NamespaceElement ns, params string[] classNames) {
			Model model = new Model();
			// CodeBase: the test assembly's own folder, not a shadow copy.
			AssemblyElement assembly = model.AddNewAssembly(new Uri(typeof(Customer).Assembly.CodeBase).LocalPath);
			// Class names that match no Shop type, such as Nowhere, still get elements, but those
			// elements carry an error.
			ns = model.AddNewNamespace(assembly);
			ns.Name = typeof(Customer).Namespace;
			foreach (string className in classNames) {
				model.AddNewClass(ns).Name = className;
			}
			return model;
		}

		private static ClassElement Class(NamespaceElement ns, string name) {
			return (ClassElement) ns.Elements.Find(name);
		}

		/// <summary>
		/// The default empty field matches the value an unset Field has after undo in
		/// UndoRedo_OfAnAddAndOfAPropertyChange.
		/// </summary>
		private static PropertyElement AddProperty(Model model, ClassElement owner, string name, string field = "") {
			PropertyElement property = model.AddNewProperty(owner);
			property.Name = name;
			property.Field = field;
			return property;
		}

		/// <summary>Customer and Order with valid properties and a comment, saved to a file.</summary>
		private string SaveShop(out Model model) {
			NamespaceElement ns;
			model = NewModel(out ns, "Customer", "Order");
			ClassElement customer = Class(ns, "Customer");
			AddProperty(model, customer, "Name");
			AddProperty(model, customer, "Orders").PropagateRemove = true;
			AddProperty(model, customer, "Code", "code");
			ClassElement order = Class(ns, "Order");
			AddProperty(model, order, "Number");
			AddProperty(model, order, "Status");
			AddProperty(model, order, "Customer");
			// The line break checks that multi-line comment text survives a save and reopen.
			model.AddNewComment(ns).Text = "Orders of\ncustomers";
			// Set so the reopened namespace can show that Expanded was saved.
			ns.Expanded = true;
			string file = Path.Combine(dir, "shop.kvtmodel");
			model.Save(file);
			return file;
		}

		/// <summary>
		/// Removes every Diagram element at any depth, so two saves compare on model content alone.
		/// ToList takes a snapshot first, because the nodes are removed while the loop runs.
		/// </summary>
		private static string WithoutDiagrams(string file) {
			XmlDocument document = new XmlDocument();
			document.Load(file);
			foreach (XmlNode node in document.SelectNodes("//Diagram").Cast<XmlNode>().ToList()) {
				node.ParentNode.RemoveChild(node);
			}
			return document.OuterXml;
		}

		private static int[] ErrorNumbers(ModelElement element) {
			return element.Errors.Select(e => e.ErrorNumber).ToArray();
		}

		[Fact]
		public void BuildSaveAndReopen_GivesTheSameModel() {
			Model model;
			string file = SaveShop(out model);
			// Saving leaves the model unmodified.
			Assert.Empty(model.Errors);
			Assert.False(model.Modified);

			Model reopened = new Model(file);
			Assert.False(reopened.Modified);
			Assert.Empty(reopened.Errors);
			NamespaceElement ns = (NamespaceElement) reopened.GetElements(typeof(NamespaceElement)).Single();
			Assert.True(ns.Expanded);
			Assert.Equal("Orders of\ncustomers", ((CommentElement) ns.Elements.Find("Comment1")).Text);
			// FindDiagram looks the class diagram up by its Guid and returns the one owned by the
			// reopened namespace.
			Assert.Equal(ns, reopened.FindDiagram(ns.ClassDiagram.Guid).Owner);
			string again = Path.Combine(dir, "again.kvtmodel");
			reopened.Save(again);
			// Saving the reopened model again must give identical XML apart from the Diagram
			// elements.
			Assert.Equal(WithoutDiagrams(file), WithoutDiagrams(again));
		}

		[Fact]
		public void SavedModel_OpensInObjectSpace() {
			Model model;
			string file = SaveShop(out model);
			// The ObjectSpace reads the saved model file; the library file is created by
			// CreateObjectLibrary before the space is made active.
			ObjectSpace space = new ObjectSpace(file, Path.Combine(dir, "shop.kvtlibrary"));
			Assert.Equal(new[] { "Customer", "Order" }, space.Model.Classes.Select(c => c.Name).OrderBy(n => n));
			space.CreateObjectLibrary();
			space.Active = true;
			Customer customer = new Customer { Name = "Ann" };
			customer.Orders.Add(new Order { Number = 7, Status = Status.Closed, Customer = customer });
			space.Add(customer);
			space.SaveChanges();
			// Turning the space off and on between save and read makes the customer come back
			// through a fresh activation.
			space.Active = false;
			space.Active = true;
			Customer loaded = (Customer) space.GetObjects(typeof(Customer))[0];
			space.Active = false;
			Assert.Equal("Ann", loaded.Name);
			Assert.Equal(Status.Closed, loaded.Orders.Single().Status);
			// The order's back reference resolves to the same loaded customer instance, not a
			// copy.
			Assert.Same(loaded, loaded.Orders[0].Customer);
		}

		[Theory]
		[InlineData("Name", "", 0)]
		[InlineData("Missing", "", 2000)]
		[InlineData("Code", "", 2020)]
		[InlineData("Code", "nope", 2030)]
		[InlineData("Scores", "", 2040)]
		[InlineData("Photo", "", 2050)]
		[InlineData("Orders", "", 2050)]
		[InlineData("Secret", "", 2060)]
		public void PropertyValidation(string propertyName, string field, int error) {
			NamespaceElement ns;
			Model model = NewModel(out ns, "Customer");
			PropertyElement property = AddProperty(model, Class(ns, "Customer"), propertyName, field);
			// Zero stands for no error, so those cases expect an empty list; any other number must
			// be the only error.
			Assert.Equal(error == 0 ? new int[0] : new[] { error }, ErrorNumbers(property));
			Assert.Equal(error != 0, property.Errors.HasErrors);
		}

		[Fact]
		public void PropertyOfTheBaseClass_IsAlreadyDeclared() {
			NamespaceElement ns;
			Model model = NewModel(out ns, "Customer", "VipCustomer");
			ClassElement vip = Class(ns, "VipCustomer");
			// Ancestor comes from the real type's base class, since VipCustomer derives from
			// Customer.
			Assert.Same(Class(ns, "Customer"), vip.Ancestor);
			Assert.Equal(new[] { ModelElementError.PropertyAlreadyDeclared }, ErrorNumbers(AddProperty(model, vip, "Name")));
			Assert.Empty(AddProperty(model, vip, "Level").Errors);
		}

		[Theory]
		[InlineData("Nowhere", 1010)]
		[InlineData("Supplier", 1020)]
		public void ClassValidation(string className, int error) {
			NamespaceElement ns;
			Model model = NewModel(out ns, className);
			Assert.Equal(new[] { error }, ErrorNumbers(Class(ns, className)));
			List<ModelElementError> removed = new List<ModelElementError>();
			// Renaming to Customer must clear the error, raise ErrorRemoved exactly once with that
			// error's number and leave the model with no errors.
			model.ErrorRemoved += (sender, e) => removed.Add(e.Error);
			Class(ns, className).Name = "Customer";
			Assert.Equal(error, removed.Single().ErrorNumber);
			Assert.Empty(model.Errors);
		}

		[Fact]
		public void ClassRenamedToATypeNotFound_KeepsOnlyThatError() {
			NamespaceElement ns;
			NewModel(out ns, "Supplier");
			// Renaming to an unknown type replaces Supplier's error with ClassNotFound alone
			// rather than adding to it.
			Class(ns, "Supplier").Name = "Nowhere";
			Assert.Equal(new[] { ModelElementError.ClassNotFound }, ErrorNumbers(Class(ns, "Nowhere")));
		}

		[Theory]
		[InlineData("Class", "Invoice", true)]
		[InlineData("Class", "1abc", false)]
		[InlineData("Class", "ORDER", false)]
		[InlineData("Namespace", "Shop.Orders", true)]
		[InlineData("Namespace", "Shop..Orders", false)]
		[InlineData("Assembly", "Other", false)]
		public void Rename(string kind, string newName, bool valid) {
			Model model = new Model();
			AssemblyElement assembly = model.AddNewAssembly(Path.Combine(dir, "Shop.dll"));
			NamespaceElement ns = model.AddNewNamespace(assembly);
			model.AddNewClass(ns).Name = "Order";
			// For the class cases a second class is added and renamed, so "ORDER" meets the
			// existing Order.
			ModelElement element = kind == "Assembly" ? assembly : kind == "Namespace" ? (ModelElement) ns : model.AddNewClass(ns);
			string oldName = element.Name;
			List<string> renames = new List<string>();
			model.ElementNameChanged += (sender, e) => renames.Add(e.OldName + ">" + e.NewName);
			// The undo count from before the attempt shows that a rejected name adds no undo step.
			int steps = model.UndoEngine.GetUndoActionNames().Length;
			if (valid) {
				element.Name = newName;
				Assert.Equal(new[] { oldName + ">" + newName }, renames);
				model.UndoEngine.Undo();
				Assert.Equal(oldName, model.FindElement(element.Id).Name);
			}
			else {
				Assert.Throws<InvalidNameException>(() => element.Name = newName);
				Assert.Equal(oldName, element.Name);
				Assert.Empty(renames);
				Assert.Equal(steps, model.UndoEngine.GetUndoActionNames().Length);
			}
		}

		[Fact]
		public void Delete_RemovesChildrenFirst_AndUndoRestoresThem() {
			NamespaceElement ns;
			Model model = NewModel(out ns, "Customer");
			ClassElement customer = Class(ns, "Customer");
			// Ids are listed in the order removal is expected: the properties first, then the
			// class.
			int[] ids = { AddProperty(model, customer, "Name").Id, AddProperty(model, customer, "Orders").Id, customer.Id };
			List<int> removed = new List<int>();
			model.ElementRemoved += (sender, e) => removed.Add(e.Element.Id);
			customer.Delete();
			Assert.Equal(ids, removed);
			Assert.All(ids, id => Assert.Null(model.FindElement(id)));
			Assert.Empty(ns.Elements);
			// The whole delete is one undo action named after the class, so one Undo restores the
			// class with both properties in their old order.
			Assert.Equal("Remove Customer", model.UndoEngine.UndoActionName);
			model.UndoEngine.Undo();
			ClassElement restored = (ClassElement) model.FindElement(customer.Id);
			Assert.Equal(new[] { "Name", "Orders" }, restored.Elements.Cast<ModelElement>().Select(e => e.Name));
			Assert.Same(restored, model.FindElement(ids[0]).Parent);
		}

		[Fact]
		public void Move_ChangesTheParentAsTheModelViewDoes() {
			Model model = new Model();
			AssemblyElement assembly = model.AddNewAssembly(Path.Combine(dir, "Shop.dll"));
			// Every namespace must already own its class diagram when ElementAdded fires for it.
			model.ElementAdded += (sender, e) => Assert.True(!(e.Element is NamespaceElement) || ((NamespaceElement) e.Element).ClassDiagram != null);
			NamespaceElement ns1 = model.AddNewNamespace(assembly);
			NamespaceElement ns2 = model.AddNewNamespace(assembly);
			ClassElement moved = model.AddNewClass(ns1);
			model.AddNewClass(ns2);
			// ns2 cannot take moved until it is renamed to Order, and the assembly does not take
			// the class directly.
			Assert.False(ns2.CanParent(moved));
			moved.Name = "Order";
			Assert.True(ns2.CanParent(moved));
			Assert.False(assembly.CanParent(moved));
			List<ModelElement> parents = new List<ModelElement>();
			model.ElementParentChanged += (sender, e) => parents.Add(e.Element.Parent);
			// Both collection edits share one undo scope, so the parent goes to null on Remove and
			// to ns2 on Add, and one Undo reverses the whole move.
			model.UndoEngine.BeginUndoScope("Move");
			moved.Parent.Elements.Remove(moved);
			ns2.Elements.Add(moved);
			model.UndoEngine.EndUndoScope();
			Assert.Equal(new ModelElement[] { null, ns2 }, parents);
			model.UndoEngine.Undo();
			Assert.Equal(ns1.Id, model.FindElement(moved.Id).Parent.Id);
		}

		[Fact]
		public void UndoRedo_OfAnAddAndOfAPropertyChange() {
			NamespaceElement ns;
			Model model = NewModel(out ns);
			ClassElement customer = model.AddNewClass(ns);
			PropertyElement property = model.AddNewProperty(customer);
			property.Name = "Code";
			property.Field = "code";
			Assert.Equal("Set Property 'Field'", model.UndoEngine.UndoActionName);
			// The first Undo reverts Field to empty; the next two undo the Name and then the add,
			// which removes the property.
			model.UndoEngine.Undo();
			Assert.Equal("", ((PropertyElement) model.FindElement(property.Id)).Field);
			model.UndoEngine.Undo();
			model.UndoEngine.Undo();
			Assert.Null(model.FindElement(property.Id));
			Assert.Equal("Add Property", model.UndoEngine.RedoActionName);
			// Three Redos replay the add, the Name and the Field in order, and the model stays
			// modified.
			model.UndoEngine.Redo();
			model.UndoEngine.Redo();
			model.UndoEngine.Redo();
			Assert.Equal("code", ((PropertyElement) model.FindElement(property.Id)).Field);
			Assert.True(model.Modified);
		}

		[Fact]
		public void Language_NamesModifiers() {
			NamespaceElement ns;
			Model model = NewModel(out ns, "Order");
			Assert.Equal("Sealed", Class(ns, "Order").InheritanceModifier_);
			// InheritanceModifier_ follows the model's Language, and changing Language is itself
			// recorded as an undoable property set.
			model.Language = Language.VisualBasic;
			Assert.Equal("NotInheritable", Class(ns, "Order").InheritanceModifier_);
			Assert.Equal("Set Property 'Language'", model.UndoEngine.UndoActionName);
		}
	}
}
