using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GarleTra.HEKPlus;
using TagExtractor.Script_Parser;
using Xunit;

namespace HEKPlus.Tests
{
	/// <summary>
	/// The Tag Extractor plug-in as the program loads it: its XML Script Compiler, Extract To,
	/// and the Tag Extraction Queue.
	/// </summary>
	[Collection("App")]
	public class TagExtractorTests
	{
		static readonly string Scripts = Path.Combine(AppFixture.AppDir, "Data", "Plugins", "GarleTra", "Tag Converter");

		static byte[] BigEndian(int value)
		{
			byte[] b = BitConverter.GetBytes(value);
			Array.Reverse(b);
			return b;
		}

		static byte[] Part(byte[] data, int start, int length)
		{
			byte[] part = new byte[length];
			Array.Copy(data, start, part, 0, length);
			return part;
		}

		/// <summary>
		/// Opens the map in a started program and chooses Extract To... on the items with these
		/// texts in the folder that the path names, setting the dialog as given.
		/// </summary>
		static void ExtractTo(string map, string folder, bool recursive, bool originalFolders, string tagList, string[] tree, params string[] items)
		{
			MainForm f = App.Start();
			try
			{
				f.OpenMap(map);
				TreeView view = Ui.Field<TreeView>(f.MapBrowser, "tvwFolders");
				foreach (string text in tree)
				{
					foreach (TreeNode n in view.SelectedNode.Nodes)
					{
						if (n.Text == text)
							view.SelectedNode = n;
					}
				}
				ContextMenuStrip menu = Ui.RightClick(f.MapBrowser, items);
				Ui.When(d => d.GetType().Name == "ExtractTo", d =>
				{
					Ui.Field<TextBox>(d, "txtFolder").Text = folder;
					Ui.Field<CheckBox>(d, "chkRecursive").Checked = recursive;
					Ui.Field<CheckBox>(d, "chkOriginalFolders").Checked = originalFolders;
					Ui.Field<CheckBox>(d, "chkRenameDuplicates").Checked = !originalFolders;
					Ui.Field<CheckBox>(d, "chkTagList").Checked = tagList != null;
					Ui.Field<TextBox>(d, "txtTagList").Text = tagList;
					Ui.Field<Button>(d, "btnOK").PerformClick();
				});
				menu.Items[menu.Items.Count - 1].PerformClick();
				menu.Close();
			}
			finally
			{
				App.Close(f);
			}
		}

		/// <summary>
		/// Tools > Tag Extractor > XML Script Compiler: one script to a binary file (checked and
		/// listed on Output), then a folder of scripts to a cache.
		/// </summary>
		[Fact]
		public void TheCompilerMakesAScriptAndACacheThatReadBack()
		{
			Run.In(() =>
			{
				string folder = TestMap.Folder();
				File.Copy(Path.Combine(Scripts, "tagc.xml"), Path.Combine(folder, "tagc.xml"));
				File.Copy(Path.Combine(Scripts, "ustr.xml"), Path.Combine(folder, "ustr.xml"));
				MainForm f = App.Start();
				try
				{
					string[] modes = { "rdoScript", "rdoCache" };
					foreach (string mode in modes)
					{
						Ui.When(d => d.GetType().Name == "ScriptConverter", d =>
						{
							Ui.Field<RadioButton>(d, mode).Checked = true;
							Ui.Field<TextBox>(d, "txtXmlFile").Text = Path.Combine(folder, "tagc.xml");
							Ui.Field<TextBox>(d, "txtBinFile").Text = Path.Combine(folder, "tagc.bin");
							Ui.Field<CheckBox>(d, "chkVerify").Checked = true;
							Ui.Field<TextBox>(d, "txtFolder").Text = folder;
							Ui.Field<TextBox>(d, "txtCacheFile").Text = Path.Combine(folder, "scripts.scc");
							Ui.Field<Button>(d, "btnOK").PerformClick();
						});
						Ui.Click(Ui.Field<TD.SandBar.MenuBar>(f, "mnuBarMain"), "Tools", "Tag Extractor", "XML Script Compiler");
					}
					Assert.Contains("[TagExtractor.Script_Parser.ConversionScript+CommandStruct]\r\n        [TagExtractor.Script_Parser.ConversionScript+CommandSingleOffset]", Ui.Field<TextBox>(f, "txtOutput").Text);
				}
				finally
				{
					App.Close(f);
				}
				ConversionScript script = new ConversionScript();
				BinaryReader r = new BinaryReader(File.OpenRead(Path.Combine(folder, "tagc.bin")));
				script.Read(r);
				r.Close();
				Assert.Equal("tagc", GarleTra.HEKPlus.HaloMapIO.Functions.UIntToString(script.TagClass));
				ConversionScript.CommandStruct root = (ConversionScript.CommandStruct)script.FirstCommand;
				Assert.Equal(12, root.Size);
				Assert.Equal(16, ((ConversionScript.CommandStruct)root.Commands[0]).Size);
				Assert.Equal(ConversionScript.CommandRangeType.Clear, ((ConversionScript.CommandRange)root.Commands[2]).Type);

				r = new BinaryReader(File.OpenRead(Path.Combine(folder, "scripts.scc")));
				ConversionScript cached = new ConversionScript();
				cached.LoadCache(r);
				Assert.True(cached.ReadFromCache(r, GarleTra.HEKPlus.HaloMapIO.Functions.StringToUInt("ustr")));
				Assert.Equal("ustr", GarleTra.HEKPlus.HaloMapIO.Functions.UIntToString(cached.TagClass));
				Assert.True(cached.ReadFromCache(r, GarleTra.HEKPlus.HaloMapIO.Functions.StringToUInt("tagc")));
				Assert.Equal(16, ((ConversionScript.CommandStruct)((ConversionScript.CommandStruct)cached.FirstCommand).Commands[0]).Size);
				Assert.False(cached.ReadFromCache(r, GarleTra.HEKPlus.HaloMapIO.Functions.StringToUInt("bitm")));
				r.Close();
			});
		}

		/// <summary>
		/// Extract To... on the tag collection, with its dependents, in the map's folders: the
		/// tag file has the HEK header, big-endian fields, cleared pointers and its references'
		/// paths after the elements; the string lists it refers to follow it, and the tag list
		/// names all three.
		/// </summary>
		[Fact]
		public void ExtractToWritesHekTagsWithTheirDependentsAndATagList()
		{
			Run.In(() =>
			{
				string folder = TestMap.Folder();
				string list = Path.Combine(folder, "tags.txt");
				ExtractTo(TestMap.Write(Path.Combine(folder, "a.map")), folder, true, true, list, new string[] { "ui", "shell" }, "strings");
				byte[] tag = File.ReadAllBytes(Path.Combine(folder, "ui", "shell", "strings.tag_collection"));
				Assert.Equal("tagc", Encoding.ASCII.GetString(tag, 36, 4));
				Assert.Equal(new byte[] { 0, 1 }, Part(tag, 56, 2));
				Assert.Equal("blam", Encoding.ASCII.GetString(tag, 60, 4));
				Assert.Equal(BigEndian(2), Part(tag, 64, 4));
				Assert.Equal(new byte[8], Part(tag, 68, 8));
				Assert.Equal("ustr", Encoding.ASCII.GetString(tag, 76, 4));
				Assert.Equal(new byte[4], Part(tag, 80, 4));
				Assert.Equal(BigEndian(TestMap.Paths[2].Length), Part(tag, 84, 4));
				Assert.Equal(BigEndian(-1), Part(tag, 88, 4));
				Assert.Equal(TestMap.Paths[2] + "\0" + TestMap.Paths[3] + "\0", Encoding.ASCII.GetString(tag, 108, tag.Length - 108));

				byte[] strings = File.ReadAllBytes(Path.Combine(folder, "ui", "hud", "main_menu.unicode_string_list"));
				Assert.Equal(BigEndian(1), Part(strings, 64, 4));
				Assert.Equal(BigEndian(4), Part(strings, 76, 4));
				Assert.Equal(new byte[16], Part(strings, 80, 16));
				Assert.Equal("Yo", Encoding.Unicode.GetString(strings, 96, strings.Length - 96));
				Assert.True(File.Exists(Path.Combine(folder, "ui", "shell", "main_menu", "main_menu.unicode_string_list")));
				Assert.Equal(new string[] { "ui\\shell\\strings.tag_collection", "ui\\hud\\main_menu.unicode_string_list", "ui\\shell\\main_menu\\main_menu.unicode_string_list" }, File.ReadAllLines(list));

				// A dependent whose path leads out of the chosen folder is not written
				string map = TestMap.Write(Path.Combine(folder, "b.map"));
				byte[] data = File.ReadAllBytes(map);
				int at = TestMap.IndexOffset + 40 + 32 * TestMap.Classes.Length;
				for (int i = 0; i < 3; i++)
					at += TestMap.Paths[i].Length + 1;
				Encoding.ASCII.GetBytes("..\\..\\main_menu\0").CopyTo(data, at);
				File.WriteAllBytes(map, data);
				ExtractTo(map, Path.Combine(folder, "x", "y"), true, true, null, new string[] { "ui", "shell" }, "strings");
				Assert.True(File.Exists(Path.Combine(folder, "x", "y", "ui", "shell", "strings.tag_collection")));
				Assert.False(File.Exists(Path.Combine(folder, "main_menu.unicode_string_list")));
			});
		}

		/// <summary>
		/// Extract To... on a folder without the map's folders: the second tag of the same name
		/// is renamed, the tag collection's references are not followed, and the bitmap, whose
		/// class has no script, is skipped.
		/// </summary>
		[Fact]
		public void ExtractingIntoOneFolderRenamesDuplicatesAndSkipsClassesWithoutAScript()
		{
			Run.In(() =>
			{
				string folder = TestMap.Folder();
				ExtractTo(TestMap.Write(Path.Combine(TestMap.Folder(), "a.map")), folder, false, false, null, new string[0], "ui");
				Assert.Equal(new string[] { "main_menu.unicode_string_list", "main_menu[1].unicode_string_list", "strings.tag_collection" }, Array.ConvertAll(Directory.GetFiles(folder), Path.GetFileName).OrderBy());
			});
		}

		/// <summary>
		/// A tag that cannot be converted (its block count is far too large) shows the error: OK goes on
		/// with the other tags, Cancel stops. The second string list is converted first.
		/// </summary>
		[Fact]
		public void AConversionErrorGoesOnOrStopsAsAnswered()
		{
			Run.In(() =>
			{
				foreach (DialogResult answer in new DialogResult[] { DialogResult.OK, DialogResult.Cancel })
				{
					string folder = TestMap.Folder();
					string map = TestMap.Write(Path.Combine(folder, "a.map"));
					byte[] data = File.ReadAllBytes(map);
					BitConverter.GetBytes(int.MaxValue).CopyTo(data, TestMap.MetaOffset(3));
					File.WriteAllBytes(map, data);
					Ui.When(d => d.GetType().Name == "ConversionError", d => d.DialogResult = answer);
					ExtractTo(map, folder, false, true, null, new string[0], "ui");
					Assert.False(File.Exists(Path.Combine(folder, "ui", "hud", "main_menu.unicode_string_list")));
					Assert.Equal(answer == DialogResult.OK, File.Exists(Path.Combine(folder, "ui", "shell", "strings.tag_collection")));
				}
			});
		}

		/// <summary>
		/// The queue says so while the Tags Path does not exist; with one it extracts what the
		/// Map Explorer's Add to Extraction Queue put in it (checked: with dependents), times the
		/// run and empties the queue.
		/// </summary>
		[Fact]
		public void TheQueueExtractsIntoTheTagsPathOnceItExists()
		{
			Run.In(() =>
			{
				string folder = TestMap.Folder();
				MainForm f = App.Start();
				try
				{
					f.OpenMap(TestMap.Write(Path.Combine(TestMap.Folder(), "a.map")));
					TreeView tree = Ui.Field<TreeView>(f.MapBrowser, "tvwFolders");
					foreach (TreeNode n in tree.Nodes)
					{
						if (n.Text == "Tag Groups")
							tree.SelectedNode = n;
					}
					ContextMenuStrip menu = Ui.RightClick(f.MapBrowser, "[tagc] tag_collection");
					menu.Items[2].PerformClick();
					menu.Close();
					UserControl queue = Ui.Find<UserControl>(f, c => c.GetType().Name == "TagConverterExtractQueue");
					ListView items = Ui.Field<ListView>(queue, "lstQueue");
					items.Items[0].Checked = true;
					StringBuilder message = new StringBuilder();
					Ui.AnswerMessage(DialogResult.OK, message);
					Ui.Field<Button>(queue, "btnExtract").PerformClick();
					Assert.StartsWith("The folder '' does not exist.", message.ToString());
					Assert.Equal(1, items.Items.Count);

					ApplicationSettings.LocalSettings.HEKPlusRegistryKey.OpenSubKey("Plugins\\GarleTra\\Tag Extractor", true).SetValue("Tags Path", folder);
					Ui.Field<Button>(queue, "btnExtract").PerformClick();
					Assert.True(File.Exists(Path.Combine(folder, "ui", "shell", "strings.tag_collection")));
					Assert.True(File.Exists(Path.Combine(folder, "ui", "hud", "main_menu.unicode_string_list")));
					Assert.Empty(items.Items);
					Assert.Contains("Tags Extracted!\r\nTime Taken: ", Ui.Field<TextBox>(f, "txtOutput").Text);
				}
				finally
				{
					App.Close(f);
				}
			});
		}
	}

	static class Sorting
	{
		public static string[] OrderBy(this string[] a)
		{
			Array.Sort(a, StringComparer.Ordinal);
			return a;
		}
	}
}
