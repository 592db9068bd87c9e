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
					ApplicationSettings.LocalSettings.HEKPlusRegistryKey.SetValue("MRUItem0", file);
					Ui.Find<Button>(Page(f), b => b.Text == "Refresh List").PerformClick();
					LinkLabel link = Ui.Find<LinkLabel>(Page(f), l => l.Text == "recent map");
					Ui.Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
					Assert.Equal(file, f.MapBrowser.CurrentMap.Filename);
				}
				finally
				{
					App.Close(f);
				}
			});
		}

		[Fact]
		public void CheckForUpdatesStartsTheUpdaterWithTheProgramsVersion()
		{
			Run.In(() =>
			{
				string log = Path.Combine(AppFixture.AppDir, "HEKPlusUpdater.log");
				File.Delete(log);
				MainForm f = App.Start();
				try
				{
					Ui.Find<Button>(Page(f), b => b.Text == "Check for Updates").PerformClick();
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
