using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes
{
	[DefaultSize(168, 72)]
	public class CommentNodeShape : NodeShape
	{
		static private PaintSet backgroundSet;
		static private PaintSet foregroundSet;
		static private Font textFont;
		static private StringFormat stringFormat;
		/// <summary>
		/// Set only inside Draw, so it stays empty until the shape is first drawn.
		/// </summary>
		private Rectangle editBounds;

		static CommentNodeShape()
		{
			// configures the colors used for drawing
			backgroundSet = new PaintSet(Color.FromArgb(255, 255, 204));
			foregroundSet = new PaintSet(Color.FromArgb(204, 204, 102));
			textFont = new Font(Diagram.DefaultFontName, 8.0f, FontStyle.Regular);
			stringFormat = new StringFormat();
			// LineLimit draws only whole lines that fit, and overflowing text ends in an ellipsis
			// at a word boundary.
			stringFormat.FormatFlags = StringFormatFlags.LineLimit;
			stringFormat.Trimming = StringTrimming.EllipsisWord;
		}

		internal CommentNodeShape(Diagram diagram, CommentElement element) : base(diagram, element) 
		{
		}
		
		/// <summary>
		/// The comment shape doesn't want the auto resize feature.
		/// </summary>
		public override bool AllowOptimizeSize
		{
			get 
			{
				return false;
			}
		}
		
		internal override void Draw(Graphics graphics, float scale) 
		{
			BeginDraw(graphics, scale);
			GraphicsContainer container = graphics.BeginContainer();
			try 
			{ 						
				// draws the background of the shape
				DrawShape(graphics, backgroundSet.Brush);
				
				// computes the edit bounds of the shape (this allows the Edit session to know
				// where to position the TextBox which is used as an editor)
				editBounds = Bounds;
				// Insets 6 pixels on every side, so the default 168x72 shape gives 156x60 edit
				// bounds.
				editBounds.Inflate(-6, -6);
				TextBounds = new Rectangle(editBounds.Left + 1, editBounds.Top, editBounds.Width, editBounds.Height);
				
				graphics.DrawString(Text, textFont, Brushes.Black, TextBounds, stringFormat);

				// Make sure to set the size to the desired value
				Size textSize = graphics.MeasureString(Text, textFont, TextBounds.Width).ToSize();
				// Height is the measured text height plus 12, undoing the 6-pixel inset on top and
				// bottom. For example, text measuring 40 pixels high gives a shape 52 high.
				SetOptimalHeight(textSize.Height + 12);
				// Passes the current width back, so only the height follows the text.
				SetOptimalWidth(Width);
	
				base.Draw(graphics, scale);
			}
			finally 
			{
				graphics.EndContainer(container);
				EndDraw(graphics);
			}
		}

		private void DrawShape(System.Drawing.Graphics graphics, System.Drawing.Brush brush) 
		{
			GraphicsContainer container = graphics.BeginContainer();
			try 
			{
				graphics.FillRectangle(backgroundSet.Brush, Bounds);
				graphics.DrawRectangle(foregroundSet.Pen, Bounds);
			}
			finally 
			{
				graphics.EndContainer(container);
			}
		}

		internal override EditDescriptor GetEditDescriptor(ModelElement element)
		{
			return new EditDescriptor(Text, textFont, backgroundSet.Color, Color.Black, true);
		}
		
		internal override Rectangle GetTextEditBounds(ModelElement element)
		{
			// Reference comparison: only this shape's own element gets edit bounds. Any other
			// element gets an empty rectangle.
			return Element == element ? editBounds : Rectangle.Empty;
		}

		public override string Text
		{
			get
			{
				return (Element as CommentElement).Text;
			}
		}
	}
}
