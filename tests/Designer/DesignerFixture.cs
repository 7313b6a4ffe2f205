using System;
using System.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Security.Policy;
using System.Windows.Forms;
using GalraLio.Karvonite.Modeling;
using ModelDesigner.Tests.Modeling.DiagramSamples;
using Xunit;

namespace ModelDesigner.Tests.Designer
{
	/// <summary>
	/// One main window for all Designer tests, as IDE is static and each window's tool panes
	/// listen to its events. The environment file lives in the isolated store of the test folder's
	/// copy of the program (Mono and .NET key the store by the assembly's location), never the
	/// installed program's; it is removed before and after the run.
	/// </summary>
	public sealed class DesignerFixture : IDisposable
	{
		internal readonly formIDE Form;
		internal readonly string Dir = Path.Combine(Path.GetTempPath(), "kvtide" + Guid.NewGuid().ToString("N"));

		public DesignerFixture()
		{
			Directory.CreateDirectory(Dir);
			DeleteEnvironment();
			IDE.Args = new string[0];
			Form = new formIDE();
			Form.Show();
			Application.DoEvents();
		}

		public void Dispose()
		{
			Form.Close();
			Form.Dispose();
			DeleteEnvironment();
			Directory.Delete(Dir, true);
		}

		internal static void DeleteEnvironment()
		{
			// The store of the program's assembly, which IDE.Load and IDE.Save ask for.
			Evidence evidence = typeof(IDE).Assembly.Evidence;
			using (IsolatedStorageFile store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null, evidence, typeof(Url)))
				if (store.GetFileNames("KarvoniteModelDesigner.Environment").Length > 0)
					store.DeleteFile("KarvoniteModelDesigner.Environment");
		}

		/// <summary>A private member of the window or one of its parts, as its menus reach it.</summary>
		internal static T Get<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		internal T Get<T>(string name)
		{
			return Get<T>(Form, name);
		}

		internal static object Call(object owner, string name, params object[] args)
		{
			return owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, args);
		}

		internal void Click(string item)
		{
			Get<ToolStripItem>(item).PerformClick();
			Idle();
		}

		internal void Run(string command)
		{
			IDE.Commands[command].Execute();
			Idle();
		}

		/// <summary>What the window does when its message loop goes idle: updates the commands and menus.</summary>
		internal void Idle()
		{
			Application.DoEvents();
			IDE.Commands.UpdateCommands();
			Call(Form, "UpdateCommands");
		}

		/// <summary>
		/// Runs action and answers the modal dialog or message box it shows (the one with that
		/// title, where one is given): answer gets the box once it is up and must close it. A
		/// failed answer cancels the box and fails the test.
		/// </summary>
		internal static void Modal(Action action, Action<Form> answer, string title = null)
		{
			bool answered = false;
			Exception failure = null;
			using (Timer timer = new Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate {
					Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
					if (box == null || (title != null && box.Text != title))
						return;
					timer.Stop();
					answered = true;
					try
					{
						answer(box);
					}
					catch (Exception e)
					{
						failure = e;
						box.DialogResult = DialogResult.Cancel;
					}
				};
				timer.Start();
				action();
			}
			Assert.True(answered, "no dialog was shown");
			if (failure != null)
				throw failure;
		}

		internal static void Modal(Action action, DialogResult result)
		{
			Modal(action, box => box.DialogResult = result);
		}

		/// <summary>A new model holding this test assembly with the DiagramSamples namespace and classes.</summary>
		internal NamespaceElement NewModel(params string[] classNames)
		{
			IDE.Close();
			Click("tsmiFileNew");
			NamespaceElement ns = IDE.Model.AddNewNamespace(IDE.Model.AddNewAssembly(typeof(Vehicle).Assembly.Location));
			ns.Name = typeof(Vehicle).Namespace;
			foreach (string name in classNames)
				IDE.Model.AddNewClass(ns).Name = name;
			return ns;
		}
	}

	[CollectionDefinition("Designer")]
	public class DesignerCollection : ICollectionFixture<DesignerFixture>
	{
	}
}
