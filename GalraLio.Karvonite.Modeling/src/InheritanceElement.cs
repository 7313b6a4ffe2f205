/*
 * Model element for an inheritance relationship, owned by the derived class and pointing at its
 * base class through target. A new instance names itself and adds itself to the model. A loaded
 * instance keeps its XML node in OnRead and resolves the base class from TargetId only later, in
 * OnResurrectCore, so target stays null until then.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using GalraLio.Karvonite.Modeling.Diagrams.ClassDiagram;

namespace GalraLio.Karvonite.Modeling
{
	[DisplayName("Inheritance")]
	public sealed class InheritanceElement : ModelElement, IRelationship
	{
		private ClassElement target;
	
		public InheritanceElement(ClassElement parent, ClassElement target) : base(parent)
		{
			InitializeName("Inheritance");

			this.target = target;

			base.Model.AddElement(this);
		}

		internal InheritanceElement(Model model, ClassElement parent, XmlNode node) : base(model, parent, node)
		{
		}

		#region >> Not Browsable Properties

		[Browsable(false)]
		public override Int32 Id
		{
			get
			{
				return base.Id;
			}
		}

		[Browsable(false)]
		public override String Name
		{
			get
			{
				return base.Name;
			}
		}

		#endregion << Not Browsable Properties >>

		#region >> Not Serializable Properties <<

		public override Type ShapeType
		{
			get
			{
				return typeof(InheritanceLinkShape);
			}
		}

		// <summary>
		// The name of the base class in the inheritance relationship.
		// </summary>

		[Category("Common")]
		[DisplayName("Base Class")]
		[Description("The name of the base class in the inheritance relationship.")]
		public ClassElement BaseClass
		{                            
			get
			{
				return target;
			}
		}

		// <summary>
		// The name of the derived class in the inheritance relationship.
		// </summary>

		[Category("Common")]
		[DisplayName("Derived Class")]
		[Description("The name of the derived class in the inheritance relationship.")]
		public ClassElement DerivedClass
		{
			get
			{
				// The derived class is the owning parent, the same value that IRelationship.Source
				// returns.
				return Parent as ClassElement;
			}
		}

		// <summary>
		// The types that are substituted for type parameters when a constructed type
		// is referenced.
		// </summary>

		[Category("Common")]
		[DisplayName("Type Arguments")]
		[Description("The types that are substituted for type parameters when a constructed type is referenced.")]
		public String TypeArguments
		{
			get
			{
				return "";
			}
		}

		#endregion << Not Serialized Properties >>

		public override Boolean CanParent(Type type)
		{
			// An inheritance relationship accepts no child elements of any type.
			return false;
		}

		ClassElement IRelationship.Source
		{
			get
			{
				return Parent as ClassElement;
			}
		}

		ClassElement IRelationship.Target
		{
			get
			{
				return target;
			}
		}

		private XmlNode node;

		protected override void OnRead(XmlNode node)
		{
			base.OnRead (node);

			// The node is kept because the target can only be looked up by id later, in
			// OnResurrectCore.
			this.node = node;
		}

		protected override void OnResurrectCore()
		{
			// If the id names an element that is not a ClassElement, the as cast leaves target
			// null.
			target = Model.FindElement(XmlConvert.ToInt32(node.Attributes["TargetId"].Value)) as ClassElement;
		}

		protected override void OnWrite(XmlWriter writer)
		{
			base.OnWrite (writer);

			// A missing target is written as id 0.
			writer.WriteAttributeString("TargetId", XmlConvert.ToString(target == null ? 0 : target.Id));
		}

		protected override Boolean PerformDefaultNameCreation
		{
			get
			{
				return false;
			}
		}

		protected override Boolean PerformDefaultRegistration
		{
			get
			{
				return false;
			}
		}

		internal void SetTarget(ClassElement newTarget)
		{
			// Replaces the base class directly, with no model notification or validation here.
			target = newTarget;
		}
	}
}
