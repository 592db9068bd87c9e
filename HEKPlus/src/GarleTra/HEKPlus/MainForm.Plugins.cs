using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using GarleTra.Host;
using GarleTra.Interfaces;

namespace GarleTra.HEKPlus {
	/// <summary>
	/// The start of the main form: loading the plug-ins and reading back what MainForm_Closing
	/// wrote into Plugins\Plugins.lst and Layout.cfg.
	/// </summary>
	public partial class MainForm {
		/// <summary>
		/// Every plug-in found gets an instance (its name and options are shown even when it is
		/// off). Plugins.lst says which are active and the Guids of their dockable windows; a
		/// plug-in it does not list is active when it asks to load on start.
		/// </summary>
		void LoadPlugins(PluginServices.AvailablePlugin[] ap) {
			Hashtable stored = ReadPluginList();
			if (ap.Length > 0) {
				Plugins = new PluginServices.AvailablePluginEx[ap.Length];
				for (int i = 0; i < ap.Length; i++) {
					Plugins[i] = new PluginServices.AvailablePluginEx(ap[i]);
					Plugins[i].Plugin = (IPlugin)System.Reflection.Assembly.LoadFrom(ap[i].AssemblyPath).CreateInstance(ap[i].ClassName);
					object[] entry = (object[])stored[ap[i].ClassName + "|" + Path.GetFileName(ap[i].AssemblyPath)];
					Plugins[i].PluginActive = entry == null ? Plugins[i].Plugin.LoadOnStart : (bool)entry[0];
					if (Plugins[i].PluginActive)
						LoadPlugin(Plugins[i], entry == null ? null : (string[])entry[1]);
				}
			}
			ReadLayout();
		}

		/// <summary>
		/// Reads Plugins.lst into "class|assembly file" -> { active, window Guids }.
		/// </summary>
		Hashtable ReadPluginList() {
			Hashtable stored = new Hashtable();
			string file = Application.StartupPath + "\\Plugins\\Plugins.lst";
			if (!File.Exists(file))
				return stored;
			BinaryReader br = new BinaryReader(new FileStream(file, FileMode.Open, FileAccess.Read));
			int count = br.ReadInt32();
			string[] keys = new string[count];
			int[] windows = new int[count];
			for (int i = 0; i < count; i++) {
				keys[i] = br.ReadString() + "|" + Path.GetFileName(br.ReadString());
				br.ReadString();
				windows[i] = br.ReadInt32();
				stored[keys[i]] = new object[] { br.ReadBoolean(), null };
			}
			for (int i = 0; i < count; i++) {
				string[] guids = new string[windows[i]];
				for (int j = 0; j < guids.Length; j++)
					guids[j] = br.ReadString();
				((object[])stored[keys[i]])[1] = guids;
			}
			br.Close();
			return stored;
		}

		/// <summary>
		/// Layout.cfg holds, in order: X, Y, width, height, window state, docking hints, docking
		/// manager, SandDock renderer type name, SandDock layout and Map Explorer layout. Without
		/// it the form keeps its own bounds.
		/// </summary>
		void ReadLayout() {
			XYWH = new int[] { this.Left, this.Top, this.Width, this.Height };
			string file = Application.StartupPath + "\\Layout.cfg";
			if (!File.Exists(file))
				return;
			BinaryReader br = new BinaryReader(new FileStream(file, FileMode.Open, FileAccess.Read));
			for (int i = 0; i < 4; i++)
				XYWH[i] = br.ReadInt32();
			System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(XYWH[0], XYWH[1], XYWH[2], XYWH[3]);
			FormWindowState state = (FormWindowState)Enum.Parse(typeof(FormWindowState), br.ReadString());
			ApplicationSettings.LocalSettings.DockingHints = (TD.SandDock.DockingHints)Enum.Parse(typeof(TD.SandDock.DockingHints), br.ReadString());
			ApplicationSettings.LocalSettings.DockingManager = (TD.SandDock.DockingManager)Enum.Parse(typeof(TD.SandDock.DockingManager), br.ReadString());
			string renderer = br.ReadString();
			Type t = typeof(TD.SandDock.Rendering.RendererBase).Assembly.GetType(renderer);
			if (t == null)
				t = GetType().Assembly.GetType(renderer);
			ApplicationSettings.LocalSettings.SandDockRenderer = (TD.SandDock.Rendering.RendererBase)Activator.CreateInstance(t);
			// The bars take the renderer that Customize pairs with the docks' renderer.
			ApplicationSettings.LocalSettings.SandBarRenderer = ViewCustomize.SandBarRendererFor(ApplicationSettings.LocalSettings.SandDockRenderer);
			string layout = br.ReadString();
			// Applied once the form has loaded: Load scales the designed size (AutoScaleBaseSize),
			// which must not scale the stored bounds and docked window sizes again.
			this.Load += delegate {
				this.Bounds = bounds;
				this.WindowState = state;
				sandDockManager1.SetLayout(layout);
			};
			mpbMapBrowser.SandDockLayout = br.ReadString();
			br.Close();
			ApplicationSettings.LocalSettings.PerformUpdate();
		}

		/// <summary>
		/// Starts a plug-in: a plug-in that needs a newer program is refused. Its dockable windows
		/// join the main dock system (with the Guids stored for them, so the layout finds them),
		/// its other windows open on demand; each is listed under View > Add-in Windows.
		/// </summary>
		public void LoadPlugin(PluginServices.AvailablePluginEx ap) {
			LoadPlugin(ap, null);
		}

		void LoadPlugin(PluginServices.AvailablePluginEx ap, string[] guids) {
			if (ap.Plugin.MinVersion > ApplicationSettings.LocalSettings.Version) {
				MessageBox.Show("The add-in '" + ap.Plugin.Name + "' needs Halo Editing Kit Plus " + ap.Plugin.MinVersion + " or later; it was not loaded.", "Add-in Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				ap.PluginActive = false;
				return;
			}
			ap.Plugin.Initialize(objHost);
			GarleTra.Interfaces.PluginWindow[] pws = ap.Plugin.PluginWindows;
			ap.PluginWindows = new object[pws.Length];
			int dockable = 0;
			for (int i = 0; i < pws.Length; i++) {
				GarleTra.Interfaces.PluginWindow pw = pws[i];
				if (pw.SupportDragDrop) {
					pw.WindowClient.AllowDrop = true;
					pw.WindowClient.DragEnter += new DragEventHandler(this.pluginWindow_DragEnter);
				}
				if (pw.Type == GarleTra.Interfaces.PluginWindow.WindowType.Dockable) {
					TD.SandDock.DockableWindow dw = new TD.SandDock.DockableWindow(sandDockManager1, pw.WindowClient, pw.Name);
					dw.TabImage = pw.TabbedIcon;
					dw.ShowOptions = pw.OptionsButton;
					if (guids != null && dockable < guids.Length)
						dw.Guid = new Guid(guids[dockable]);
					dockable++;
					dw.Open();
					ap.PluginWindows[i] = dw;
				} else {
					pw.OpenWindow += new System.EventHandler(this.pluginWindow_OpenWindow);
					ap.PluginWindows[i] = pw;
				}
				TD.SandBar.MenuButtonItem mbi = new TD.SandBar.MenuButtonItem(pw.Name, new System.EventHandler(this.pluginWindowButton_Activate));
				mbi.Image = pw.TabbedIcon;
				mbi.Tag = ap.PluginWindows[i];
				menuViewAddinWindows.Items.Add(mbi);
				menuViewAddinWindows.Enabled = true;
			}
		}

		/// <summary>
		/// A drag over a plug-in window that takes drops is accepted when it carries one of the
		/// types that window supports.
		/// </summary>
		void pluginWindow_DragEnter(object sender, DragEventArgs e) {
			foreach (PluginServices.AvailablePluginEx ap in Plugins) {
				if (ap.PluginActive) {
					foreach (GarleTra.Interfaces.PluginWindow pw in ap.Plugin.PluginWindows) {
						if (pw.WindowClient == sender && pw.SupportedDragDropTypes != null) {
							foreach (Type t in pw.SupportedDragDropTypes) {
								if (e.Data.GetDataPresent(t))
									e.Effect = DragDropEffects.Copy;
							}
						}
					}
				}
			}
		}
	}
}
