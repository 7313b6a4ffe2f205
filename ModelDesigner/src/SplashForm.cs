/*
 * Shows the assembly's name and version on a borderless picture window centred on the screen.
 * Default creates the form on first use and again after it has been disposed; AboutForm derives
 * from it and adds an OK button.
 */
using System.Reflection;
using System.Windows.Forms;

namespace ModelDesigner
{
	/// <summary>
	/// Shown while the main window loads, with the assembly's name and version.
	/// </summary>
	public class SplashForm : Form
	{
		private static SplashForm defaultInstance;

		public SplashForm()
		{
			InitializeComponent();
			// Read from the assembly that holds this code, so AboutForm shows the same name and
			// version.
			AssemblyName name = Assembly.GetExecutingAssembly().GetName();
			lbTitle.Text = name.Name;
			lbVersion.Text = "Version " + name.Version;
		}

		/// <summary>
		/// The one splash. Closing it disposes it, so a later use gets a new one.
		/// </summary>
		public static SplashForm Default
		{
			get
			{
				if (defaultInstance == null || defaultInstance.IsDisposed)
					defaultInstance = new SplashForm();
				return defaultInstance;
			}
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.PictureBox pbAbout;
		private System.Windows.Forms.PictureBox pbLogo;
		private System.Windows.Forms.Label lbTitle;
		private System.Windows.Forms.Label lbVersion;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.pbAbout = new System.Windows.Forms.PictureBox();
			this.pbLogo = new System.Windows.Forms.PictureBox();
			this.lbTitle = new System.Windows.Forms.Label();
			this.lbVersion = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pbAbout)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// pbAbout
			// 
			this.pbAbout.BackColor = System.Drawing.Color.Transparent;
			this.pbAbout.Image = global::ModelDesigner.Properties.Resources.About;
			this.pbAbout.Location = new System.Drawing.Point(24, 24);
			this.pbAbout.Name = "pbAbout";
			this.pbAbout.Size = new System.Drawing.Size(48, 48);
			this.pbAbout.TabIndex = 0;
			this.pbAbout.TabStop = false;
			// 
			// pbLogo
			// 
			this.pbLogo.BackColor = System.Drawing.Color.Transparent;
			this.pbLogo.Image = global::ModelDesigner.Properties.Resources.Logo_Evvalin;
			this.pbLogo.Location = new System.Drawing.Point(284, 204);
			this.pbLogo.Name = "pbLogo";
			this.pbLogo.Size = new System.Drawing.Size(120, 40);
			this.pbLogo.TabIndex = 1;
			this.pbLogo.TabStop = false;
			// 
			// lbTitle
			// 
			this.lbTitle.AutoSize = true;
			this.lbTitle.BackColor = System.Drawing.Color.Transparent;
			this.lbTitle.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbTitle.Location = new System.Drawing.Point(84, 28);
			this.lbTitle.Name = "lbTitle";
			this.lbTitle.Size = new System.Drawing.Size(160, 25);
			this.lbTitle.TabIndex = 2;
			// 
			// lbVersion
			// 
			this.lbVersion.AutoSize = true;
			this.lbVersion.BackColor = System.Drawing.Color.Transparent;
			this.lbVersion.Location = new System.Drawing.Point(87, 60);
			this.lbVersion.Name = "lbVersion";
			this.lbVersion.Size = new System.Drawing.Size(60, 13);
			this.lbVersion.TabIndex = 3;
			// 
			// SplashForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.BackgroundImage = global::ModelDesigner.Properties.Resources.AboutBack;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.ClientSize = new System.Drawing.Size(420, 260);
			this.Controls.Add(this.pbAbout);
			this.Controls.Add(this.pbLogo);
			this.Controls.Add(this.lbTitle);
			this.Controls.Add(this.lbVersion);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SplashForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SplashForm";
			((System.ComponentModel.ISupportInitialize)(this.pbAbout)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
