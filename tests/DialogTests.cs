/*
 * Drives the program's dialogs through the running main window. Each test starts the app with
 * App.Start inside Run.In and registers with Ui.When what to do once the wanted dialog appears. It
 * then opens that dialog through its menu path with Ui.Click and checks what the handler captured
 * only after the click returns. The tests share the app's registry key and LocalSettings, so those
 * that change renderers put Whidbey back in finally; [Collection("App")] keeps them from running
 * in parallel with the collection's other classes. The crash test instead runs a copy of the
 * program as a separate mono process.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using GarleTra.HEKPlus;
using GarleTra.HEKPlus.Options;
using Microsoft.Win32;
using Xunit;

namespace HEKPlus.Tests
{
	/// <summary>
	/// Options, Customize, About, the Window and Output menus and the handler of unhandled errors.
	/// </summary>
	[Collection("App")]
	public class DialogTests
	{
		/// <summary>
		/// OK is refused while a page is not valid (the missing maps folder, the Tag Extractor's
		/// missing tags folder); then every page is saved and the main window follows.
		/// </summary>
		[Fact]
		public void OptionsRefuseAMissingFolderThenSaveAndTheMainWindowFollows()
		{
			Run.In(() =>
			{
				string folder = TestMap.Folder();
				MainForm f = App.Start();
				RegistryKey key = ApplicationSettings.LocalSettings.HEKPlusRegistryKey;
				// Seeds four recent maps, 0.map to 3.map, so that lowering the count to 2 below
				// can be seen to delete MRUItem2 and trim the Recent Maps menu to the first two.
				for (int i = 0; i < 4; i++)
					key.SetValue("MRUItem" + i, Path.Combine(folder, i + ".map"));
				try
				{
					// Both are set inside the dialog handler and read only after the menu click
					// returns.
					SettingsFormNode folders = null;
					bool refused = false;
					Ui.When(d => d is SettingsForm, d =>
					{
						TreeView tree = Ui.Find<TreeView>(d);
						// The tree's first root holds the program's pages (General at 0, folders
						// at 1); the second root holds the plug-in pages, the first of which is
						// the Tag Extractor's.
						folders = (SettingsFormNode)tree.Nodes[0].Nodes[1];
						SettingsFormNode general = (SettingsFormNode)tree.Nodes[0].Nodes[0];
						SettingsFormNode plugin = (SettingsFormNode)tree.Nodes[1].Nodes[0];
						// Points the maps folder at a child folder that is never created, so the
						// first OK has to be refused.
						Ui.Field<TextBox>(folders.OptionsPanel, "txtDefMapsFolder").Text = Path.Combine(folder, "none");
						Ui.Field<Button>(d, "btnOK").PerformClick();
						// Captures the refusal: the dialog stays open, and both invalid pages are
						// highlighted because the plug-in's tags path is still unset. The
						// selection has also moved to the folders page, and MapsFolder was not
						// written, so no page is saved while any page is invalid.
						refused = d.Visible && folders.Highlighted && plugin.Highlighted && tree.SelectedNode == folders && key.GetValue("MapsFolder") == null;
						// Makes both pages valid and changes two general settings whose effect on
						// the main window is checked after the second OK.
						Ui.Field<TextBox>(folders.OptionsPanel, "txtDefMapsFolder").Text = folder;
						Ui.Field<TextBox>(plugin.OptionsPanel, "txtTagsPath").Text = folder;
						Ui.Field<CheckBox>(general.OptionsPanel, "chkShowStatus").Checked = false;
						Ui.Field<NumericUpDown>(general.OptionsPanel, "numMRU").Value = 2;
						Ui.Field<Button>(d, "btnOK").PerformClick();
					});
					Ui.Click(Ui.Field<TD.SandBar.MenuBar>(f, "mnuBarMain"), "Tools", "Options...");
					Assert.True(refused);
					// A successful save clears the highlight left by the refused attempt.
					Assert.False(folders.Highlighted);
					Assert.Equal(folder, key.GetValue("MapsFolder"));
					// The plug-in's setting is stored in its own subkey under Plugins, not beside
					// the program's values.
					Assert.Equal(folder, key.OpenSubKey("Plugins\\GarleTra\\Tag Extractor").GetValue("Tags Path"));
					// Unchecking Show Status hides the status bar as soon as the dialog closes.
					Assert.False(Ui.Field<TD.SandBar.StatusBar>(f, "stbStatusBar").Visible);
					Assert.Equal(2, key.GetValue("MRUCount"));
					Assert.Null(key.GetValue("MRUItem2"));
					// MenuTexts joins the item texts with '|' and ends with one; the two kept
					// entries are numbered from 1 and followed by a separator and Clear List.
					Assert.Equal("1 0.map|2 1.map|-|Clear List|", Ui.MenuTexts(Ui.Field<TD.SandBar.MenuBar>(f, "mnuBarMain"), "File", "Recent Maps"));
				}
				finally
				{
					App.Close(f);
				}
			});
		}

		[Fact]
		public void EachRendererChoiceMapsToItsRenderer()
		{
			Run.In(() =>
			{
				OptionsObject o = new OptionsObject();
				// A new OptionsObject starts on Whidbey.
				Assert.Equal(OptionsObjectRenderer.Whidbey, o.Renderer);
				foreach (OptionsObjectRenderer r in Enum.GetValues(typeof(OptionsObjectRenderer)))
				{
					o.Renderer = r;
					Assert.Equal(r, o.Renderer);
				}
				// After the loop Renderer holds the last value Enum.GetValues gives, which comes
				// in ascending order. GetRenderer turns that choice into the program's own
				// HEKPlusRenderer rather than a library one.
				Assert.IsType<GarleTra.HEKPlus.SandDock.HEKPlusRenderer>(o.GetRenderer());
				o.Renderer = OptionsObjectRenderer.Everret;
				Assert.IsType<TD.SandDock.Rendering.EverettRenderer>(o.GetRenderer());
			});
		}

		/// <summary>
		/// Tools > Customize: a renderer chosen in the grid shows in the preview and, on OK, in the
		/// main window's bars and docks.
		/// </summary>
		[Fact]
		public void CustomizeAppliesTheChosenRendererToTheMainWindow()
		{
			Run.In(() =>
			{
				MainForm f = App.Start();
				try
				{
					object preview = null;
					Ui.When(d => d is ViewCustomize, d =>
					{
						// Sets the choice on the grid's object directly, then calls the grid's
						// change handler with null arguments in place of the event an edit would
						// raise. This lets the dialog's preview SandBarManager pick up the
						// renderer before OK.
						Ui.Field<OptionsObject>(d, "oobPropertyObject").Renderer = OptionsObjectRenderer.Office2003;
						Ui.Call(d, "prgPropertyGrid_PropertyValueChanged", null, null);
						preview = Ui.Field<TD.SandBar.SandBarManager>(d, "sandBarManager1").Renderer;
						Ui.Field<Button>(d, "btnOk").PerformClick();
					});
					Ui.Click(Ui.Field<TD.SandBar.MenuBar>(f, "mnuBarMain"), "Tools", "Customize...");
					// OK carries the choice to both the SandDock and the SandBar manager of the
					// main window, each with its own renderer class.
					Assert.IsType<TD.SandBar.Office2003Renderer>(preview);
					Assert.IsType<TD.SandDock.Rendering.Office2003Renderer>(Ui.Field<TD.SandDock.SandDockManager>(f, "sandDockManager1").Renderer);
					Assert.IsType<TD.SandBar.Office2003Renderer>(Ui.Field<TD.SandBar.SandBarManager>(f, "sandBarManager1").Renderer);
				}
				finally
				{
					App.Close(f);
					// Puts the shared settings back to the default once the window is closed, so
					// later tests in the collection start on Whidbey.
					ApplicationSettings.LocalSettings.SandDockRenderer = new TD.SandDock.Rendering.WhidbeyRenderer();
					ApplicationSettings.LocalSettings.SandBarRenderer = new TD.SandBar.WhidbeyRenderer();
				}
			});
		}

		/// <summary>
		/// Customize's Default, then OK, puts the main window back to Whidbey.
		/// </summary>
		[Fact]
		public void CustomizeDefaultThenOkPutsTheMainWindowBackToWhidbey()
		{
			Run.In(() =>
			{
				MainForm f = App.Start();
				try
				{
					// Starts the main window on Office2003; PerformUpdate applies the settings to
					// the open window, so Default then has something to change.
					ApplicationSettings.LocalSettings.SandDockRenderer = new TD.SandDock.Rendering.Office2003Renderer();
					ApplicationSettings.LocalSettings.SandBarRenderer = new TD.SandBar.Office2003Renderer();
					ApplicationSettings.LocalSettings.PerformUpdate();
					Ui.When(d => d is ViewCustomize, d =>
					{
						// Default and OK run in one handler; the main window is checked only after
						// the dialog has closed.
						Ui.Field<Button>(d, "btnDefault").PerformClick();
						Ui.Field<Button>(d, "btnOk").PerformClick();
					});
					Ui.Click(Ui.Field<TD.SandBar.MenuBar>(f, "mnuBarMain"), "Tools", "Customize...");
					Assert.IsType<TD.SandDock.Rendering.WhidbeyRenderer>(Ui.Field<TD.SandDock.SandDockManager>(f, "sandDockManager1").Renderer);
					Assert.IsType<TD.SandBar.WhidbeyRenderer>(Ui.Field<TD.SandBar.SandBarManager>(f, "sandBarManager1").Renderer);
				}
				finally
				{
					App.Close(f);
					ApplicationSettings.LocalSettings.SandDockRenderer = new TD.SandDock.Rendering.WhidbeyRenderer();
					ApplicationSettings.LocalSettings.SandBarRenderer = new TD.SandBar.WhidbeyRenderer();
				}
			});
		}

		[Fact]
		public void AboutShowsTheVersionThePluginAndTheProgramInformation()
		{
			Run.In(() =>
			{
				MainForm f = App.Start();
				try
				{
					string version = null, component = null, info = null;
					Ui.When(d => d is About, d =>
					{
						version = Ui.Field<Label>(d, "lblVersion").Text;
						component = (string)Ui.Field<ListBox>(d, "lstComponents").Items[0];
						info = Ui.Field<RichTextBox>(d, "rchAboutInfo").Text;
						// Setting DialogResult ends the dialog so the menu click returns.
						d.DialogResult = DialogResult.OK;
					});
					Ui.Click(Ui.Field<TD.SandBar.MenuBar>(f, "mnuBarMain"), "Help", "About Halo Editing Kit Plus...");
					Assert.Equal("Version 1.0.2.0", version);
					// The first listed component is the Tag Extractor plug-in.
					Assert.Equal("Tag Extractor", component);
					Assert.Contains("Halo Editing Kit Plus", info);
				}
				finally
				{
					App.Close(f);
				}
			});
		}

		[Fact]
		public void TheWindowMenuListsTheDocumentsAndTheOutputMenuClearsTheOutput()
		{
			Run.In(() =>
			{
				MainForm f = App.Start();
				try
				{
					f.OpenMap(TestMap.Write(Path.Combine(TestMap.Folder(), "a.map")));
					TD.SandBar.MenuBar bar = Ui.Field<TD.SandBar.MenuBar>(f, "mnuBarMain");
					// With a map open the Window menu lists the open documents, here the start
					// page and the Map Explorer.
					Assert.Equal("Start Page|Map Explorer|", Ui.MenuTexts(bar, "Window"));
					Ui.Click(bar, "Window", "Start Page");
					Assert.Equal("Start Page", Ui.Field<TD.SandDock.SandDockManager>(f, "sandDockManager1").ActiveTabbedDocument.Text);

					TextBox output = Ui.Field<TextBox>(f, "txtOutput");
					// Opening the map has written to the output box, so clearing it can be seen.
					Assert.NotEqual("", output.Text);
					ContextMenuStrip menu = Ui.Strip(Ui.Field<TD.SandBar.ContextMenuBarItem>(f, "ctxOutputMenu"));
					menu.Show(output, new System.Drawing.Point(5, 5));
					// Item 2 is expected to be disabled here; item 0 clears the box.
					Assert.False(menu.Items[2].Enabled);
					menu.Items[0].PerformClick();
					Assert.Equal("", output.Text);
				}
				finally
				{
					App.Close(f);
				}
			});
		}

		/// <summary>
		/// An unhandled error writes error.log beside the program and shows the exception window;
		/// the program ends when it is closed. Run in a program of its own, with a plug-in (made
		/// here) that throws while painting and then closes that window.
		/// </summary>
		[Fact]
		public void AnUnhandledErrorIsLoggedShownAndEndsTheProgram()
		{
			// Works on a copy of the program in a fresh folder, so error.log, shown.txt, the
			// Plugins folder and the registry stay apart from the program folder the other tests
			// share.
			string app = TestMap.Folder();
			foreach (string file in Directory.GetFiles(AppFixture.AppDir))
				File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
			Directory.CreateDirectory(Path.Combine(app, "Plugins"));
			// The plug-in is compiled against the copied HEKPlus.exe for its plug-in interfaces
			// and written to the copy's Plugins folder as Crash.dll.
			CompilerParameters options = new CompilerParameters(new string[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll", Path.Combine(app, "HEKPlus.exe") }, Path.Combine(app, "Plugins", "Crash.dll"));
			// Plug-in source: on the first paint of a control it adds to the main form, it starts
			// a 300 ms timer and then throws Boom. The Tag set before the throw makes later paints
			// return at once, so only one error and one timer arise. The timer finds the
			// ExceptionWindow among the open forms, writes shown.txt beside the program and closes
			// that window. Doubled quotes are literal quotes in the verbatim string.
			CompilerResults compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, @"
using System; using System.Windows.Forms;
public class Crash : GarleTra.Interfaces.IPlugin {
	public void Initialize(GarleTra.Interfaces.IHost host) {
		Control boom = new Control();
		boom.Paint += delegate {
			if (boom.Tag != null) return;
			boom.Tag = boom;
			Timer close = new Timer(); close.Interval = 300;
			close.Tick += delegate {
				foreach (Form f in Application.OpenForms)
					if (f is GarleTra.HEKPlus.Exceptions.ExceptionWindow) {
						System.IO.File.WriteAllText(Application.StartupPath + ""/shown.txt"", ""shown"");
						f.Close();
					}
			};
			close.Start();
			throw new InvalidOperationException(""Boom"");
		};
		((Form)host.MainForm).Controls.Add(boom);
		boom.BringToFront();
	}
	public string Name { get { return ""Crash""; } }
	public GarleTra.Interfaces.PluginWindow[] PluginWindows { get { return new GarleTra.Interfaces.PluginWindow[0]; } }
	public void Unload() { }
	public Version MinVersion { get { return new Version(1, 0); } }
	public string Details { get { return """"; } }
	public string Author { get { return """"; } }
	public string Version { get { return ""1.0""; } }
	public bool LoadOnStart { get { return true; } }
	public System.Drawing.Icon Icon { get { return null; } }
	public Control OptionsPanel { get { return null; } }
	public string OptionsPanelName { get { return """"; } }
}");
			Assert.False(compiled.Errors.HasErrors);
			// mono runs the copy, and MONO_REGISTRY_PATH points Mono's registry emulation into
			// that copy so its settings are its own.
			ProcessStartInfo start = new ProcessStartInfo("mono", "HEKPlus.exe");
			start.WorkingDirectory = app;
			start.UseShellExecute = false;
			start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(app, "registry");
			Process program = Process.Start(start);
			// Waits up to 60 seconds; the program ending on its own shows that closing the
			// exception window ends it.
			Assert.True(program.WaitForExit(60000));
			string log = File.ReadAllText(Path.Combine(app, "error.log"));
			Assert.Contains("Exception: Boom", log);
			// The log holds the exception's message and a stack frame from the plug-in's Crash
			// class.
			Assert.Contains("at Crash", log);
			Assert.Equal("shown", File.ReadAllText(Path.Combine(app, "shown.txt")));
		}
	}
}
