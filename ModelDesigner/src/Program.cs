using System;
using System.Windows.Forms;

namespace ModelDesigner
{
	internal static class Program
	{
		/// <summary>
		/// The first argument, if any, is a model file to open. The splash shows until formIDE_Load
		/// closes it, once the main window is ready.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			IDE.Args = args;
			SplashForm.Default.Show();
			// The message loop starts only with Application.Run, so the splash is painted now.
			SplashForm.Default.Refresh();
			Application.Run(new formIDE());
		}
	}
}
