/*
 * Drives the real main window through App.Start and App.Close and reads its private controls by
 * field name through Ui.Field, checking menus, docks and plug-in state. Each test closes its
 * window in a finally block, so the next test in the shared App collection never meets a window
 * left open. The persistence test starts the program twice more, relying on what each close wrote.
 * It resets the renderer settings at the end because they live on the shared settings object and
 * outlive any window.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GarleTra.HEKPlus;
using GarleTra.Host;
using Xunit;

namespace HEKPlus.Tests
{
	/// <summary>
	/// The start of the program, its plug-in host and what it keeps between runs.
	/// </summary>
	[Collection("App")]
	public class ProgramTests
	{
		[Fact]
		public void StartShowsTheMainWindowWithTheTagExtractorLoaded()
		{
			Run.In(() =>
			{
				MainForm f = App.Start();
				try
				{
					TD.SandBar.MenuBar bar = Ui.Field<TD.SandBar.MenuBar>(f, "mnuBarMain");
					Assert.Contains("Tag Extraction Queue|", Ui.MenuTexts(bar, "View", "Add-in Windows"));
					Assert.Contains("Tag Extractor|", Ui.MenuTexts(bar, "Tools"));
					TD.SandDock.SandDockManager docks = Ui.Field<TD.SandDock.SandDockManager>(f, "sandDockManager1");
					Assert.Equal("Start Page", docks.ActiveTabbedDocument.Text);
					Assert.True(Ui.Field<TD.SandDock.DockableWindow>(f, "dcwOutput").Visible);
					Assert.True(Ui.Field<TD.SandBar.StatusBar>(f, "stbStatusBar").Visible);
				}
				finally
				{
					App.Close(f);
				}
			});
		}

		[Fact]
		public void FindPluginsFindsThePluginClassAndNothingInAFolderWithout()
		{
			Run.In(() =>
			{
				// Only the Plugins folder under the program folder holds a class implementing the
				// named interface. The program folder itself yields no match, and a folder that
				// does not exist yields an empty array rather than an exception.
				PluginServices.AvailablePlugin[] found = PluginServices.FindPlugins(Path.Combine(AppFixture.AppDir, "Plugins"), "GarleTra.Interfaces.IPlugin");
				Assert.Single(found);
				Assert.Equal("TagExtractor.TagConverterPlugin", found[0].ClassName);
				Assert.Empty(PluginServices.FindPlugins(AppFixture.AppDir, "GarleTra.Interfaces.IPlugin"));
				Assert.Empty(PluginServices.FindPlugins(Path.Combine(AppFixture.AppDir, "none"), "GarleTra.Interfaces.IPlugin"));
			});
		}

		/// <summary>
		/// Closing writes Layout.cfg and Plugins.lst; the next start reads back the bounds, the
		/// renderer of the docks and the bars, a docked window's width, the closed Output window
		/// (View opens it again) and the plug-in turned off in the Add-in Manager, which turns it
		/// on again.
		/// </summary>
		[Fact]
		public void ClosingKeepsTheLayoutAndThePluginStateForTheNextStart()
		{
			Run.In(() =>
			{
				// Picks the container docked on the right edge, whose width is set before closing
				// and read back after the restart.
				Func<TD.SandDock.DockContainer, bool> right = c => c.Dock == DockStyle.Right;
				MainForm f = App.Start();
				f.SetBounds(40, 30, 700, 500);
				ApplicationSettings.LocalSettings.SandDockRenderer = new TD.SandDock.Rendering.Office2003Renderer();
				Ui.Field<TD.SandDock.DockableWindow>(f, "dcwOutput").Close();
				Ui.Find<TD.SandDock.DockContainer>(f, right).Width = 250;
				App.Close(f);
				// Replacing the renderer after closing means the Office 2003 types seen after the
				// next start can only come from what the close saved.
				ApplicationSettings.LocalSettings.SandDockRenderer = new TD.SandDock.Rendering.WhidbeyRenderer();

				f = App.Start(true);
				try
				{
					Assert.Equal(new System.Drawing.Rectangle(40, 30, 700, 500), f.Bounds);
					Assert.IsType<TD.SandDock.Rendering.Office2003Renderer>(ApplicationSettings.LocalSettings.SandDockRenderer);
					// The bars were never given a renderer here, yet they come back with the
					// Office 2003 one that matches the docks.
					Assert.IsType<TD.SandBar.Office2003Renderer>(Ui.Field<TD.SandBar.SandBarManager>(f, "sandBarManager1").Renderer);
					Assert.Equal(250, Ui.Find<TD.SandDock.DockContainer>(f, right).Width);
					Assert.False(Ui.Field<TD.SandDock.DockableWindow>(f, "dcwOutput").Visible);
					Ui.Click(Ui.Field<TD.SandBar.MenuBar>(f, "mnuBarMain"), "View", "Output");
					Assert.True(Ui.Field<TD.SandDock.DockableWindow>(f, "dcwOutput").Visible);
					// The handler is registered before the click that opens the Add-in Manager. It
					// unchecks the only plug-in and accepts the dialog with OK.
					Ui.When(d => d is global::HEKPlus.AddinManager, d =>
					{
						Ui.Find<CheckedListBox>(d).SetItemChecked(0, false);
						d.DialogResult = DialogResult.OK;
					});
					Ui.Click(Ui.Field<TD.SandBar.MenuBar>(f, "mnuBarMain"), "Tools", "Add-in Manager...");
					// Turning the plug-in off removes its window from View > Add-in Windows at
					// once, before any restart.
					Assert.DoesNotContain("Tag Extraction Queue", Ui.MenuTexts(Ui.Field<TD.SandBar.MenuBar>(f, "mnuBarMain"), "View", "Add-in Windows"));
					App.Close(f);

					f = App.Start(true);
					// The array is read once and checked again after the dialog, so turning the
					// plug-in back on must change this same entry rather than replace the array.
					PluginServices.AvailablePluginEx[] plugins = Ui.Field<PluginServices.AvailablePluginEx[]>(f, "Plugins");
					Assert.False(plugins[0].PluginActive);
					Assert.DoesNotContain("Tag Extraction Queue", Ui.MenuTexts(Ui.Field<TD.SandBar.MenuBar>(f, "mnuBarMain"), "View", "Add-in Windows"));
					Ui.When(d => d is global::HEKPlus.AddinManager, d =>
					{
						Ui.Find<CheckedListBox>(d).SetItemChecked(0, true);
						d.DialogResult = DialogResult.OK;
					});
					Ui.Click(Ui.Field<TD.SandBar.MenuBar>(f, "mnuBarMain"), "Tools", "Add-in Manager...");
					Assert.True(plugins[0].PluginActive);
					Assert.Contains("Tag Extraction Queue|", Ui.MenuTexts(Ui.Field<TD.SandBar.MenuBar>(f, "mnuBarMain"), "View", "Add-in Windows"));
				}
				finally
				{
					// The renderers are reset even when an assert fails, so later tests start with
					// the Whidbey renderers.
					App.Close(f);
					ApplicationSettings.LocalSettings.SandDockRenderer = new TD.SandDock.Rendering.WhidbeyRenderer();
					ApplicationSettings.LocalSettings.SandBarRenderer = new TD.SandBar.WhidbeyRenderer();
				}
			});
		}

		/// <summary>
		/// A minimal plug-in whose MinVersion of 9.0 is above the program's version, as the refusal
		/// message shows; Initialize only records that it was called.
		/// </summary>
		class NewerPlugin : GarleTra.Interfaces.IPlugin
		{
			public bool Initialized;
			public void Initialize(GarleTra.Interfaces.IHost Host) { Initialized = true; }
			public string Name { get { return "Newer"; } }
			public GarleTra.Interfaces.PluginWindow[] PluginWindows { get { return new GarleTra.Interfaces.PluginWindow[0]; } }
			public void Unload() { }
			public Version MinVersion { get { return new Version(9, 0); } }
			public string Details { get { return ""; } }
			public string Author { get { return ""; } }
			public string Version { get { return "1.0"; } }
			public bool LoadOnStart { get { return true; } }
			public System.Drawing.Icon Icon { get { return null; } }
			public Control OptionsPanel { get { return null; } }
			public string OptionsPanelName { get { return ""; } }
		}

		[Fact]
		public void APluginNeedingANewerProgramIsRefused()
		{
			Run.In(() =>
			{
				MainForm f = App.Start();
				try
				{
					// Wraps an empty plug-in description and attaches the instance directly, so
					// LoadPlugin runs without any plug-in folder.
					PluginServices.AvailablePluginEx ap = new PluginServices.AvailablePluginEx(new PluginServices.AvailablePlugin());
					NewerPlugin plugin = new NewerPlugin();
					ap.Plugin = plugin;
					ap.PluginActive = true;
					StringBuilder message = new StringBuilder();
					Ui.AnswerMessage(DialogResult.OK, message);
					f.LoadPlugin(ap);
					Assert.Contains("needs Halo Editing Kit Plus 9.0", message.ToString());
					// A refused plug-in is never initialized and is marked inactive, so it stays
					// off afterwards.
					Assert.False(plugin.Initialized);
					Assert.False(ap.PluginActive);
				}
				finally
				{
					App.Close(f);
				}
			});
		}
	}
}
