using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GarleTra.HEKPlus;
using GarleTra.HEKPlus.HaloMapIO;
using GarleTra.Host;

namespace HEKPlus.Tests
{
	/// <summary>
	/// Starts and closes the program the way clsMain and the user do.
	/// </summary>
	static class App
	{
		/// <summary>
		/// clsMain.Main's start: the plug-ins of the Plugins folder handed to a new main form, which
		/// is shown. The settings and the files that the last close wrote are removed first unless
		/// kept.
		/// </summary>
		public static MainForm Start(bool keepLayout = false)
		{
			if (!keepLayout)
			{
				Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(ApplicationSettings.LocalSettings.RegistryPath, false);
				File.Delete(Path.Combine(AppFixture.AppDir, "Layout.cfg"));
				File.Delete(Path.Combine(AppFixture.AppDir, "Plugins", "Plugins.lst"));
			}
			PluginServices.AvailablePlugin[] ap = PluginServices.FindPlugins(Path.GetDirectoryName(Application.ExecutablePath) + "\\Plugins", "GarleTra.Interfaces.IPlugin");
			MainForm f = new MainForm(ap);
			f.Show();
			Application.DoEvents();
			return f;
		}

		public static void Close(MainForm f)
		{
			f.Close();
			f.Dispose();
			Application.DoEvents();
		}
	}

	static class Ui
	{
		public static T Field<T>(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null)
					return (T)f.GetValue(o);
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		public static object Call(object o, string name, params object[] args)
		{
			return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
		}

		/// <summary>
		/// The first control of type T under c (c included) that the predicate accepts.
		/// </summary>
		public static T Find<T>(Control c, Func<T, bool> match = null) where T : Control
		{
			if (c is T && (match == null || match((T)c)))
				return (T)c;
			foreach (Control child in c.Controls)
			{
				T found = Find<T>(child, match);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// The menu item at the end of a path of item texts (given without their '&'); each menu
		/// on the way is opened, so its BeforePopup runs.
		/// </summary>
		static ToolStripMenuItem Item(ToolStrip bar, string[] path)
		{
			ToolStripItemCollection items = bar.Items;
			ToolStripMenuItem item = null;
			foreach (string text in path)
			{
				if (item != null)
				{
					item.ShowDropDown();
					items = item.DropDownItems;
				}
				item = null;
				foreach (ToolStripItem candidate in items)
				{
					if (candidate is ToolStripMenuItem && candidate.Text.Replace("&", "") == text)
						item = (ToolStripMenuItem)candidate;
				}
				if (item == null)
					throw new ArgumentException("No menu item " + text);
			}
			return item;
		}

		/// <summary>
		/// Clicks a menu item the way a user does, opening the menus on the way.
		/// </summary>
		public static void Click(ToolStrip bar, params string[] path)
		{
			Item(bar, path).PerformClick();
			Application.DoEvents();
		}

		/// <summary>
		/// The texts of the items of a menu once it has opened, without their '&' ("-" a separator).
		/// </summary>
		public static string MenuTexts(ToolStrip bar, params string[] path)
		{
			ToolStripMenuItem menu = Item(bar, path);
			menu.ShowDropDown();
			StringBuilder s = new StringBuilder();
			foreach (ToolStripItem sub in menu.DropDownItems)
				s.Append(sub is ToolStripSeparator ? "-" : sub.Text.Replace("&", "")).Append('|');
			menu.HideDropDown();
			return s.ToString();
		}

		/// <summary>
		/// Selects the Map Explorer's items with these texts and right-clicks them: the explorer's
		/// context menu opens.
		/// </summary>
		public static ContextMenuStrip RightClick(MapBrowse b, params string[] texts)
		{
			ListView list = Field<ListView>(b, "lvwTags");
			foreach (ListViewItem item in list.Items)
				item.Selected = Array.IndexOf(texts, item.Text) >= 0;
			Call(list, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
			return Strip(b.RClickContextMenu);
		}

		/// <summary>
		/// The drop-down that shows a context menu.
		/// </summary>
		public static ContextMenuStrip Strip(TD.SandBar.ContextMenuBarItem menu)
		{
			return (ContextMenuStrip)typeof(TD.SandBar.ContextMenuBarItem).GetProperty("Strip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu, null);
		}

		/// <summary>
		/// Runs act, from a timer of this thread, on the first form (a modal dialog or message box
		/// included) that the predicate accepts once it is shown.
		/// </summary>
		public static void When(Func<Form, bool> match, Action<Form> act)
		{
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f.Visible && match(f))
					{
						timer.Dispose();
						try
						{
							act(f);
						}
						catch (Exception e)
						{
							// Kept for Run to throw once the test's body is back, and the dialog
							// closed so that the body gets back.
							Failure = e;
							f.Close();
						}
						return;
					}
				}
			};
			timer.Start();
		}

		public static Exception Failure;

		/// <summary>
		/// Answers the next message box and keeps its text (Mono's message box keeps it in a field).
		/// </summary>
		public static void AnswerMessage(DialogResult answer, StringBuilder text = null)
		{
			When(f => f.GetType().Name == "MessageBoxForm", f =>
			{
				if (text != null)
					text.Append(Field<string>(f, "msgbox_text"));
				f.DialogResult = answer;
			});
		}
	}

	/// <summary>
	/// A small Halo Custom Edition map: a scenario, a tag collection referring to two unicode
	/// string lists (both named main_menu, in two folders), and a bitmap whose data is in
	/// bitmaps.map. Pointers are file offsets plus BaseAddress.
	/// </summary>
	static class TestMap
	{
		public const uint BaseAddress = 0x40000000;
		public const int IndexOffset = 2048;
		public static readonly string[] Classes = { "scnr", "tagc", "ustr", "ustr", "bitm" };
		public static readonly string[] Paths = { "levels\\test\\tutorial\\tutorial", "ui\\shell\\strings", "ui\\shell\\main_menu\\main_menu", "ui\\hud\\main_menu", "ui\\shell\\bitmaps\\cursor" };
		public static readonly string[] Strings = { "Hi!", "Yo" };

		public static uint Id(int i)
		{
			return 0xE1740000 + (uint)i;
		}

		public static uint MetaOffset(int i)
		{
			return Meta[i];
		}

		static uint[] Meta = new uint[5];

		public static string Write(string file)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(new byte[IndexOffset + 40 + 32 * Classes.Length]);
			uint[] pathAt = new uint[Classes.Length];
			for (int i = 0; i < Paths.Length; i++)
			{
				pathAt[i] = (uint)ms.Position;
				w.Write(Encoding.ASCII.GetBytes(Paths[i] + "\0"));
			}
			while (ms.Position % 4 != 0)
				w.Write((byte)0);
			// scenario: nothing that the tests read
			Meta[0] = (uint)ms.Position;
			w.Write(new byte[16]);
			// tag collection: a block of two tag references
			Meta[1] = (uint)ms.Position;
			w.Write(2); w.Write(BaseAddress + Meta[1] + 12); w.Write(0);
			for (int i = 2; i <= 3; i++)
			{
				w.Write(Functions.StringToUInt("ustr")); w.Write(BaseAddress + pathAt[i]); w.Write(0); w.Write(Id(i));
			}
			// unicode string lists: a block of one data reference to the string
			for (int i = 2; i <= 3; i++)
			{
				Meta[i] = (uint)ms.Position;
				byte[] text = Encoding.Unicode.GetBytes(Strings[i - 2]);
				w.Write(1); w.Write(BaseAddress + Meta[i] + 12); w.Write(0);
				w.Write(text.Length); w.Write(0); w.Write(0); w.Write(BaseAddress + Meta[i] + 32); w.Write(0);
				w.Write(text);
			}
			Meta[4] = (uint)ms.Position;
			w.Write(new byte[8]);
			int length = (int)ms.Length;
			ms.Position = 0;
			w.Write(Functions.StringToUInt("head")); w.Write(0x261); w.Write(length); w.Write(0);
			w.Write(IndexOffset); w.Write(length - IndexOffset);
			ms.Position = 32; w.Write(Encoding.ASCII.GetBytes("tutorial"));
			ms.Position = 64; w.Write(Encoding.ASCII.GetBytes("01.00.00.0609"));
			ms.Position = 0x7FC; w.Write(Functions.StringToUInt("foot"));
			w.Write(BaseAddress + IndexOffset + 40); w.Write(Id(0)); w.Write(0); w.Write(Classes.Length);
			w.Write(new byte[20]); w.Write(Functions.StringToUInt("tags"));
			for (int i = 0; i < Classes.Length; i++)
			{
				w.Write(Functions.StringToUInt(Classes[i])); w.Write(0xFFFFFFFF); w.Write(0xFFFFFFFF); w.Write(Id(i));
				w.Write(BaseAddress + pathAt[i]); w.Write(BaseAddress + Meta[i]); w.Write(i == 4 ? 1 : 0); w.Write(0);
			}
			File.WriteAllBytes(file, ms.ToArray());
			return file;
		}

		/// <summary>
		/// A new folder for a test's files.
		/// </summary>
		public static string Folder()
		{
			string d = Path.Combine(Path.GetTempPath(), "hekplus-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(d);
			return d;
		}
	}
}
