/*
 * Keeps a note's text, loading it from and saving it to a "Text" XML attribute, and names
 * CommentNodeShape as the shape that draws it. Edits, including SetText, go through Text, which
 * turns null into "" and brackets only real changes with BeginChangeProperty and
 * EndChangeProperty.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Xml;
using GalraLio.Karvonite.Modeling.Diagrams.BasicShapes;

namespace GalraLio.Karvonite.Modeling {
	/// <summary>
	/// A free text note in a namespace, shown on its class diagram.
	/// </summary>
	[DisplayName("Comment")]
	public sealed class CommentElement : ModelElement {
		private string text = "";

		public CommentElement(NamespaceElement parent)
			: base(parent) {
		}

		internal CommentElement(Model model, NamespaceElement parent, XmlNode node)
			: base(model, parent, node) {
		}

		protected override void OnRead(XmlNode node) {
			base.OnRead(node);
			// Assigns the field directly, so loading raises no property change.
			this.text = node.Attributes["Text"].Value;
		}

		protected override void OnWrite(XmlWriter writer) {
			base.OnWrite(writer);
			writer.WriteAttributeString("Text", this.text);
		}

		public override void SetText(string text) {
			Text = text;
		}

		public override Type ShapeType {
			get {
				return typeof(CommentNodeShape);
			}
		}

		[Category("Common")]
		[Description("The text of the comment.")]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		public string Text {
			get {
				return this.text;
			}
			set {
				// Keeps the text non-null, so OnWrite always has a value to write.
				if(value == null) {
					value = "";
				}
				if(value != this.text) {
					BeginChangeProperty("Text");
					this.text = value;
					EndChangeProperty();
				}
			}
		}
	}
}
