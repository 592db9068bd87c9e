/*
 * Clicks the buttons and links of the start page hosted in the main window's hekpn control and
 * checks where each leads: the opened map, the shown tutorial page or the updater's log. Controls
 * are looked up inside the embedded browser through Page. Tutorial content arrives later, so Shown
 * and the fixed loops pump messages with Application.DoEvents while waiting. The tutorial test
 * puts back the tutorials.txt it overwrote.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using GarleTra.HEKPlus;
using Xunit;

namespace HEKPlus.Tests
{
	/// <summary>
	/// The Start Page's buttons and links, clicked in the page the program writes.
	/// </summary>
	[Collection("App")]
	public class StartPageTests
	{
		/// <summary>
		/// Looks up the browser again on every call, so callers see the page's current controls.
		/// </summary>
		static AxSHDocVw.AxWebBrowser Page(MainForm f)
		{
			return Ui.Find<AxSHDocVw.AxWebBrowser>(Ui.Field<Control>(f, "hekpn"));
		}

		[Fact]
		public void OpenMapOpensTheChosenFile()
		{
			Run.In(() =>
			{
				string file = TestMap.Write(Path.Combine(TestMap.Folder(), "a.map"));
				MainForm f = App.Start();
				try
				{
					OpenFileDialog dialog = Ui.Field<OpenFileDialog>(f, "opnMapFile");
					Ui.When(d => d.Text == "Open", d =>
					{
						// Answers the Open dialog by typing the path into its name box and
						// pressing its Open button.
						Ui.Field<ComboBox>(dialog, "fileNameComboBox").Text = file;
						Ui.Field<Button>(dialog, "openSaveButton").PerformClick();
					});
					Ui.Find<Button>(Page(f), b => b.Text == "Open Map").PerformClick();
					Assert.Equal(file, f.MapBrowser.CurrentMap.Filename);
				}
				finally
				{
					App.Close(f);
				}
			});
		}

		[Fact]
		public void ARecentMapLinkOpensThatMap()
		{
			Run.In(() =>
			{
				string file = TestMap.Write(Path.Combine(TestMap.Folder(), "recent map.map"));
				MainForm f = App.Start();
				try
				{
					// Writes the path as the first recent-map entry in the program's registry key.
					// The page shows it only after Refresh List reads the entries again.
					ApplicationSettings.LocalSettings.HEKPlusRegistryKey.SetValue("MRUItem0", file);
					Ui.Find<Button>(Page(f), b => b.Text == "Refresh List").PerformClick();
					// The link shows the file name without folder or extension, so "recent
					// map.map" appears as "recent map".
					LinkLabel link = Ui.Find<LinkLabel>(Page(f), l => l.Text == "recent map");
					// OnLinkClicked is invoked with the first link because a LinkLabel offers no
					// PerformClick.
					Ui.Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
					Assert.Equal(file, f.MapBrowser.CurrentMap.Filename);
				}
				finally
				{
					App.Close(f);
				}
			});
		}

		/// <summary>
		/// The Tutorials tab shows the index page that tutorials.txt leads to, and its links load
		/// other tutorials; the program's own commands are not taken from a tutorial page, and a
		/// tutorial that arrives after Maps was chosen again does not replace the Maps page.
		/// </summary>
		[Fact]
		public void TutorialsLoadTheirPagesButNotTheProgramsCommands()
		{
			Run.In(() =>
			{
				string folder = TestMap.Folder();
				string map = TestMap.Write(Path.Combine(folder, "a.map"));
				string address = new Uri(folder).AbsoluteUri;
				// tutorials.txt will hold the folder's address plus a slash, and tutorialindex.txt
				// there names index.htm, so the Tutorials tab ends up on that page.
				File.WriteAllText(Path.Combine(folder, "tutorialindex.txt"), address + "/index.htm\n");
				// The page has a hekplus:loadPage link, which a tutorial may follow, and a
				// hekplus:openMap link with the escaped map path, which must be ignored.
				File.WriteAllText(Path.Combine(folder, "index.htm"), "<a href=\"hekplus:loadPage?two.htm\">Two</a> <a href=\"hekplus:openMap?" + Uri.EscapeDataString(map) + "\">Map</a>");
				File.WriteAllText(Path.Combine(folder, "two.htm"), "<p>Page two</p>");
				string tutorials = Path.Combine(AppFixture.AppDir, "tutorials.txt");
				// The shipped content is kept so the finally block can restore it for later tests.
				string shipped = File.ReadAllText(tutorials);
				File.WriteAllText(tutorials, address + "/");
				MainForm f = App.Start();
				try
				{
					Ui.Find<Button>(Page(f), b => b.Text == "Tutorials").PerformClick();
					Click(Shown<LinkLabel>(f, "Map"));
					// No map is open after clicking Map, so openMap was not obeyed from a tutorial
					// page.
					Assert.Empty(f.MapBrowser.Maps);
					Click(Shown<LinkLabel>(f, "Two"));
					Assert.NotNull(Shown<Label>(f, "Page two"));

					Ui.Find<Button>(Page(f), b => b.Text == "Back to Menu").PerformClick();
					Ui.Find<Button>(Page(f), b => b.Text == "Maps").PerformClick();
					// Gives a late tutorial load about a second to arrive; the Maps page's Open
					// Map button must still be there afterwards.
					for (int i = 0; i < 20; i++)
					{
						Thread.Sleep(50);
						Application.DoEvents();
					}
					Assert.NotNull(Ui.Find<Button>(Page(f), b => b.Text == "Open Map"));
				}
				finally
				{
					App.Close(f);
					File.WriteAllText(tutorials, shipped);
				}
			});
		}

		/// <summary>
		/// The control of the page with this text once a tutorial loader has put it there.
		/// </summary>
		static T Shown<T>(MainForm f, string text) where T : Label
		{
			T found = null;
			// Polls up to 100 times at 20 ms, about two seconds, pumping messages so the loader
			// can add its controls. It returns null if the trimmed text never appears.
			for (int i = 0; i < 100 && found == null; i++)
			{
				Thread.Sleep(20);
				Application.DoEvents();
				found = Ui.Find<T>(Page(f), l => l.Text.Trim() == text);
			}
			return found;
		}

		static void Click(LinkLabel link)
		{
			Ui.Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
		}

		[Fact]
		public void CheckForUpdatesStartsTheUpdaterWithTheProgramsVersion()
		{
			Run.In(() =>
			{
				string log = Path.Combine(AppFixture.AppDir, "HEKPlusUpdater.log");
				// Deleting the old log first means the file waited for below can only be written
				// by this click's updater.
				File.Delete(log);
				MainForm f = App.Start();
				try
				{
					Ui.Find<Button>(Page(f), b => b.Text == "Check for Updates").PerformClick();
					// Waits up to 200 times 50 ms, ten seconds, for the log to appear, then 200 ms
					// more so its content is complete before it is read.
					for (int i = 0; i < 200 && !File.Exists(log); i++)
						Thread.Sleep(50);
					Thread.Sleep(200);
					Assert.Equal("HEKPlusUpdater 1.0.2.0", File.ReadAllText(log).Trim());
				}
				finally
				{
					App.Close(f);
				}
			});
		}
	}
}
