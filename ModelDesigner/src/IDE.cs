/*
 * Holds the designer's shared state in static fields: the open model, the tool windows and command
 * sets that other code assigns, the recent files list and shared XML settings. New and Open each
 * call Close first, then create a Model and raise ModelFileOpened, while Close drops the model and
 * raises ModelFileClosed. Save writes the window bounds, tool options, docking layout and recent
 * files as XML in the user's isolated storage, and Load reads that file back. Load needs
 * PropertiesWindow and ErrorList to be assigned before it runs.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Forms;
using GalraLio.Environment;
using GalraLio.Karvonite.Modeling;
using GalraLio.Karvonite.Modeling.Diagrams;
using ModelDesigner.Documents;
using ModelDesigner.Tools;
using TD.SandDock;
using System.Xml;

namespace ModelDesigner
{
	internal static class IDE
	{
		/// <summary>
		/// Name of the settings file inside the per-user, per-assembly isolated store; Save and
		/// Load must use the same name.
		/// </summary>
		private const string storageFileName = "KarvoniteModelDesigner.Environment";
		internal static string[] Args;
		private static CommandManager commands;
		private static DocumentManager documentManager;
		private static IEditCommands editCommands;
		private static ErrorList errorList;
		private static IFileCommands fileCommands;
		private static Model model;
		private static ModelView modelView;
		private static PropertiesWindow propertiesWindow;
		private static XmlReaderSettings readerSettings;
		private static RecentFilesManager recentFiles;
		private static XmlWriterSettings writerSettings;

		static IDE()
		{
			recentFiles = new RecentFilesManager(10);

			// Exposed through XmlReaderSettings; readers built with these settings skip comments
			// and whitespace and close the stream they read when disposed.
			readerSettings = new XmlReaderSettings();
			readerSettings.IgnoreComments = true;
			readerSettings.IgnoreWhitespace = true;
			readerSettings.CloseInput = true;

			// Exposed through XmlWriterSettings; writers built with these settings indent their
			// output and close the stream they wrap.
			writerSettings = new XmlWriterSettings();
			writerSettings.Indent = true;
			writerSettings.CloseOutput = true;
		}


		public static CommandManager Commands
		{
			get { return IDE.commands; }
			set { IDE.commands = value; }
		}


		/// <summary>
		/// Null whenever there is no active document or the active document is not a
		/// DiagramDocument.
		/// </summary>
		public static Diagram Diagram
		{
			get
			{
				DiagramDocument document = DocumentManager.ActiveDocument as DiagramDocument;
				if (document == null)
					return null;
				else
					return document.Diagram;
			}
		}

		public static DocumentManager DocumentManager
		{
			get { return IDE.documentManager; }
			set { IDE.documentManager = value; }
		}

		public static IEditCommands EditCommands
		{
			get { return IDE.editCommands; }
			set
			{
				if (value != IDE.editCommands)
					IDE.editCommands = value;
			}
		}

		public static ErrorList ErrorList
		{
			get { return IDE.errorList; }
			set { IDE.errorList = value; }
		}

		public static IFileCommands FileCommands
		{
			get { return IDE.fileCommands; }
			set
			{
				if (value != IDE.fileCommands)
					IDE.fileCommands = value;
			}
		}

		/// <summary>
		/// Returns without changing anything when no settings file exists, so a first run keeps the
		/// form's default bounds. Each attribute is looked up by name and its Value read directly,
		/// so a file that lacks one of them throws partway through, and the settings already
		/// applied stay in place.
		/// </summary>
		internal static void Load(Form form, SandDockManager manager)
		{
			using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
			{
				if (store.GetFileNames(storageFileName).Length == 0)
					return;

				using (FileStream stream = new IsolatedStorageFileStream(
					storageFileName,
					FileMode.Open,
					FileAccess.Read,
					store))
				{
					XmlDocument document = new XmlDocument();
					document.XmlResolver = null;
					document.Load(stream);

					XmlNode environment = document["Environment"];

					form.Size = new Size(
						XmlConvert.ToInt32(environment.Attributes["Width"].Value),
						XmlConvert.ToInt32(environment.Attributes["Height"].Value));

					form.Location = new Point(
						XmlConvert.ToInt32(environment.Attributes["Left"].Value),
						XmlConvert.ToInt32(environment.Attributes["Top"].Value));

					// WindowState is applied after Size and Location, so a window saved as
					// maximized gets its normal bounds first and goes back to them when restored.
					form.WindowState = (FormWindowState)Enum.Parse(
						typeof(FormWindowState),
						environment.Attributes["WindowState"].Value);

					XmlNode tools = environment["Tools"];

					string layout = tools.Attributes["Layout"].Value;

					XmlNode propertiesWindow = tools["PropertiesWindow"];

					PropertiesWindow.PropertySort = (PropertySort)Enum.Parse(
						typeof(PropertySort),
						propertiesWindow.Attributes["PropertySort"].Value);

					PropertiesWindow.ShowDescription = XmlConvert.ToBoolean(
						propertiesWindow.Attributes["ShowDescription"].Value);

					XmlNode errorList = tools["ErrorList"];

					ErrorList.ShowErrors = XmlConvert.ToBoolean(
						errorList.Attributes["ShowErrors"].Value);

					ErrorList.ShowWarnings = XmlConvert.ToBoolean(
						errorList.Attributes["ShowWarnings"].Value);

					ErrorList.ShowHints = XmlConvert.ToBoolean(
						errorList.Attributes["ShowHints"].Value);

					// The list is cleared only here, after the earlier reads have succeeded; the
					// text of each FileName element is then added back in document order.
					IDE.recentFiles.Clear();

					XmlNode recentFiles = environment["RecentFiles"];

					foreach (XmlNode fileName in recentFiles.ChildNodes)
						IDE.recentFiles.Add(fileName.FirstChild.Value);

					// The docking layout is applied last, after every other setting is in place.
					manager.SetLayout(layout);
				}
			}
		}
	
		public static Model Model
		{
			get { return IDE.model; }
		}
		/// <summary>
		/// Both events are raised with a null sender, because the class is static.
		/// </summary>
		private static event EventHandler modelFileClosed;
		public static event EventHandler ModelFileClosed
		{
			add { IDE.modelFileClosed += value; }
			remove { IDE.modelFileClosed -= value; }
		}
		private static event EventHandler modelFileOpened;
		public static event EventHandler ModelFileOpened
		{
			add { IDE.modelFileOpened += value; }
			remove { IDE.modelFileOpened -= value; }
		}

		public static ModelView ModelView
		{
			get { return IDE.modelView; }
			set { IDE.modelView = value; }
		}

		public static void New()
		{
			// Closing first makes ModelFileClosed fire for the previous model before
			// ModelFileOpened fires for the new one.
			Close();
			model = new Model();
			OnOpened();
		}

		private static void OnClosed()
		{
			if (modelFileClosed != null)
				modelFileClosed(null, EventArgs.Empty);
		}

		private static void OnOpened()
		{
			if (modelFileOpened != null)
				modelFileOpened(null, EventArgs.Empty);

			// Assigning the current client back to itself runs the setter again after the model
			// changes; this is skipped when the window shows nothing.
			if (PropertiesWindow.Client != null)
				PropertiesWindow.Client = PropertiesWindow.Client;
		}

		public static void Open(string fileName)
		{
			// If the Model constructor throws, the previous model is already closed, Model stays
			// null and the file name is not added to the recent files.
			Close();
			model = new Model(fileName);
			RecentFiles.Add(fileName);
			OnOpened();
		}

		public static void Close()
		{
			// The null check means repeated calls raise ModelFileClosed only once.
			if (model != null)
			{
				model = null;
				OnClosed();
			}
		}

		public static PropertiesWindow PropertiesWindow
		{
			get { return IDE.propertiesWindow; }
			set { IDE.propertiesWindow = value; }
		}

		public static RecentFilesManager RecentFiles
		{
			get { return IDE.recentFiles; }
		}

		public static void Save(Form form, SandDockManager manager)
		{
			using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
			{
				// FileMode.Create replaces any earlier settings file.
				using (FileStream stream = new IsolatedStorageFileStream(
					storageFileName,
					FileMode.Create,
					store))
				{
					using (XmlWriter writer = XmlWriter.Create(stream, writerSettings))
					{
						writer.WriteStartElement("Environment");

						Size size;
						Point location;
						// For a maximized or minimized form the restore bounds are saved, so its
						// normal size survives, while WindowState still records the actual state.
						// For example, a maximized form whose normal bounds are 800x600 at
						// (100,50) saves Left 100, Top 50, Width 800, Height 600 and Maximized.
						switch (form.WindowState)
						{
							case FormWindowState.Maximized:
							case FormWindowState.Minimized:
								size = form.RestoreBounds.Size;
								location = form.RestoreBounds.Location;
								break;
							default:
								size = form.Size;
								location = form.Location;
								break;
						}

						writer.WriteAttributeString("Left", XmlConvert.ToString(location.X));
						writer.WriteAttributeString("Top", XmlConvert.ToString(location.Y));
						writer.WriteAttributeString("Width", XmlConvert.ToString(size.Width));
						writer.WriteAttributeString("Height", XmlConvert.ToString(size.Height));
						writer.WriteAttributeString("WindowState", form.WindowState.ToString());

						writer.WriteStartElement("Tools");

						writer.WriteAttributeString("Layout", manager.GetLayout());

						writer.WriteStartElement("PropertiesWindow");
						writer.WriteAttributeString("PropertySort", PropertiesWindow.PropertySort.ToString());
						writer.WriteAttributeString("ShowDescription", XmlConvert.ToString(PropertiesWindow.ShowDescription));
						writer.WriteEndElement();

						writer.WriteStartElement("ErrorList");
						writer.WriteAttributeString("ShowErrors", XmlConvert.ToString(ErrorList.ShowErrors));
						writer.WriteAttributeString("ShowWarnings", XmlConvert.ToString(ErrorList.ShowWarnings));
						writer.WriteAttributeString("ShowHints", XmlConvert.ToString(ErrorList.ShowHints));
						writer.WriteEndElement();

						// This element is written empty, and Load does not read it.
						writer.WriteStartElement("ModelView");
						writer.WriteEndElement();

						// Closing Tools here makes RecentFiles a sibling of Tools under
						// Environment, which is where Load looks for it.
						writer.WriteEndElement();

						writer.WriteStartElement("RecentFiles");
						string[] fileNames = RecentFiles.GetFileNames();
						// Names are written in the reverse of the order GetFileNames returns them,
						// and Load adds them back in the order they were written.
						Array.Reverse(fileNames);
						foreach (String fileName in fileNames)
							writer.WriteElementString("FileName", fileName);
						writer.WriteEndElement();

						writer.WriteEndElement();

						writer.Flush();
					}
				}
			}
		}

		public static XmlReaderSettings XmlReaderSettings
		{
			get { return IDE.readerSettings; }
		}

		public static XmlWriterSettings XmlWriterSettings
		{
			get { return IDE.writerSettings; }
		}
	}
}
