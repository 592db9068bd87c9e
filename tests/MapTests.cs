/*
 * Tests the map reader and the Map Protector. Some tests go through the main window (opening maps,
 * Tools > Map Protector), others call MapProtector directly on a map written by TestMap.
 * Ui.AnswerMessage is set before each step that shows a message box; it answers the box and
 * collects its text for the assertions.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GarleTra.HEKPlus;
using GarleTra.HEKPlus.HaloMapIO;
using GarleTra.HEKPlus.MapProtector;
using Xunit;

namespace HEKPlus.Tests
{
	/// <summary>
	/// Opening maps (the map reader) and the Map Protector.
	/// </summary>
	[Collection("App")]
	public class MapTests
	{
		/// <summary>
		/// The protection key, eight ASCII bytes; the UI test types the same text into the key box.
		/// </summary>
		static readonly byte[] Key = Encoding.ASCII.GetBytes("hekplus1");

		[Fact]
		public void OpeningMapsLoadsTheirTagsAndAFileThatIsNotAMapFails()
		{
			Run.In(() =>
			{
				string folder = TestMap.Folder();
				string first = TestMap.Write(Path.Combine(folder, "a.map"));
				string second = TestMap.Write(Path.Combine(folder, "b.map"));
				string wrong = Path.Combine(folder, "c.map");
				// A file of 4096 zero bytes with a .map name that is not a map; it must be
				// reported and skipped without stopping the others.
				File.WriteAllBytes(wrong, new byte[4096]);
				MainForm f = App.Start();
				try
				{
					f.OpenMap(new string[] { first, second, wrong });
					Assert.Equal(2, f.MapBrowser.Maps.Count);
					Map m = f.MapBrowser.CurrentMap;
					// The last map that opened becomes current.
					Assert.Equal(second, m.Filename);
					Assert.Equal("Halo Editing Kit Plus - tutorial", f.Text);
					Assert.Equal(MapVersion.Custom, m.Version);
					Assert.Equal(TestMap.Paths, Array.ConvertAll(m.Tags, t => t.Path));
					Assert.Equal("ustr", Functions.UIntToString(m.Tags[2].TagClass));
					Assert.Equal("unicode_string_list", m.Tags[2].TagClassLong);
					Assert.Equal(TestMap.MetaOffset(2), m.Tags[2].MetaDataOffset);
					Assert.Equal(2, m.TagIndexFromID(TestMap.Id(2)));
					// An ID that no tag has gives -1.
					Assert.Equal(-1, m.TagIndexFromID(0xE1740099));
					string output = Ui.Field<TextBox>(f, "txtOutput").Text;
					Assert.Contains("Opened map tutorial", output);
					Assert.Contains("c.map is not a Halo map", output);
					Assert.Equal("Halo Editing Kit Plus", Ui.Field<TD.SandBar.StatusBarItem>(f, "sbiMain").Text);
					Microsoft.Win32.RegistryKey key = ApplicationSettings.LocalSettings.HEKPlusRegistryKey;
					// Recent maps are listed newest first, and the file that failed to open is not
					// added.
					Assert.Equal(second, key.GetValue("MRUItem0"));
					Assert.Equal(first, key.GetValue("MRUItem1"));
					Assert.Null(key.GetValue("MRUItem2"));
				}
				finally
				{
					App.Close(f);
				}
			});
		}

		/// <summary>
		/// Tools > Map Protector on an open map: it is protected and reloaded in the Map Explorer.
		/// </summary>
		[Fact]
		public void ProtectingAnOpenMapReloadsItWithItsPathsHidden()
		{
			Run.In(() =>
			{
				string file = TestMap.Write(Path.Combine(TestMap.Folder(), "a.map"));
				MainForm f = App.Start();
				try
				{
					f.OpenMap(file);
					Ui.When(d => d is MapProtectorForm, d =>
					{
						Ui.Field<TextBox>(d, "txtKey").Text = "hekplus1";
						// Answers the message box the protect step shows, so the handler can go
						// on.
						Ui.AnswerMessage(DialogResult.OK);
						Ui.Field<Button>(d, "btnProtect").PerformClick();
					});
					Ui.Click(Ui.Field<TD.SandBar.MenuBar>(f, "mnuBarMain"), "Tools", "Map Protector");
					Map m = f.MapBrowser.CurrentMap;
					// The protected map is reloaded in place, not opened a second time.
					Assert.Equal(1, f.MapBrowser.Maps.Count);
					// Tags 0 and 2 lose their paths while tags 1 and 4 keep theirs; tag 0's class
					// also becomes prot.
					Assert.Equal("prot", Functions.UIntToString(m.Tags[0].TagClass));
					Assert.Equal("<protected>", m.Tags[0].Path);
					Assert.Equal(TestMap.Paths[1], m.Tags[1].Path);
					Assert.Equal("<protected>", m.Tags[2].Path);
					Assert.Equal(TestMap.Paths[4], m.Tags[4].Path);
				}
				finally
				{
					App.Close(f);
				}
			});
		}

		[Fact]
		public void UnprotectingWithTheKeyRestoresTheMapAndAWrongKeyFails()
		{
			Run.In(() =>
			{
				string file = TestMap.Write(Path.Combine(TestMap.Folder(), "a.map"));
				byte[] original = File.ReadAllBytes(file);
				// With true as the third argument, the protector keeps what is needed to undo the
				// protection.
				Assert.True(new MapProtector(file, Key, true).ProtectMap());
				byte[] hidden = File.ReadAllBytes(file);
				// The protected file ends with four bytes that read HEKP when taken as a tag
				// class.
				Assert.Equal("HEKP", Functions.UIntToString(BitConverter.ToUInt32(hidden, hidden.Length - 4)));

				StringBuilder message = new StringBuilder();
				Ui.AnswerMessage(DialogResult.OK, message);
				// A wrong key fails with a message and leaves the file restorable with the right
				// key.
				Assert.False(new MapProtector(file, Encoding.ASCII.GetBytes("wrongkey"), true).UnprotectMap());
				Assert.Equal("Could not decrypt data. Make sure the key is correct", message.ToString());

				Assert.True(new MapProtector(file, Key, true).UnprotectMap());
				// Unprotecting restores the file byte for byte, so a second attempt finds no
				// protection.
				Assert.Equal(original, File.ReadAllBytes(file));

				message.Length = 0;
				Ui.AnswerMessage(DialogResult.OK, message);
				Assert.False(new MapProtector(file, Key, true).UnprotectMap());
				Assert.Equal("Map is not protected", message.ToString());
			});
		}

		[Fact]
		public void AProtectionWithoutStoredDataCannotBeUndoneNorDoneTwice()
		{
			Run.In(() =>
			{
				string file = TestMap.Write(Path.Combine(TestMap.Folder(), "a.map"));
				// With false nothing is kept for undoing: unprotect refuses even with the right
				// key, and protecting again is refused too.
				Assert.True(new MapProtector(file, Key, false).ProtectMap());
				StringBuilder message = new StringBuilder();
				Ui.AnswerMessage(DialogResult.OK, message);
				Assert.False(new MapProtector(file, Key, true).UnprotectMap());
				Assert.Equal("Map has irreversable protection", message.ToString());
				message.Length = 0;
				Ui.AnswerMessage(DialogResult.OK, message);
				Assert.False(new MapProtector(file, Key, false).ProtectMap());
				Assert.Equal("Map is already protected.", message.ToString());
			});
		}
	}
}
