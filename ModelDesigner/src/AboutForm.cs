using System.Windows.Forms;

namespace ModelDesigner
{
	/// <summary>
	/// The Help > About box: the splash's picture, name and version as a dialog with an OK button.
	/// </summary>
	public class AboutForm : SplashForm
	{
		private static AboutForm defaultInstance;

		public AboutForm()
		{
			InitializeComponent();
			this.Text = "About " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
		}

		/// <summary>
		/// The one About box. ShowDialog only hides it when it closes, so it is reused.
		/// </summary>
		public static new AboutForm Default
		{
			get
			{
				if (defaultInstance == null || defaultInstance.IsDisposed)
					defaultInstance = new AboutForm();
				return defaultInstance;
			}
		}

		#region Windows Form Designer generated code

		private System.Windows.Forms.Button btnOK;

		private void InitializeComponent()
		{
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(24, 221);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			// 
			// AboutForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		#endregion
	}
}
