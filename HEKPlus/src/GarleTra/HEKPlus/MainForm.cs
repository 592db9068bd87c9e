/*
 * Main window of the map editor. It hosts the Map Explorer, the Start Page and plugin windows
 * either as MDI child forms or as SandDock tabbed documents, and the registry chooses between the
 * two once, in the constructor. Opening a map records it in a registry recent-files list and
 * creates a Map whose output, progress and status events feed the output pane, progress bar and
 * status bar; the map is then handed to the Map Explorer. The Map field holds the current map:
 * each open replaces it, and so does the explorer's MapChange, and the progress and status
 * handlers read that field rather than their sender. Hosts built by AddWindow clear their controls
 * on close, so the Show methods can build a new host later; closing the explorer host while maps
 * are loaded asks before closing them all. On close the form writes Layout.cfg and Plugins.lst,
 * then closes the loaded maps.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GarleTra.HEKPlus {
	public partial class MainForm : Form, GarleTra.Interfaces.IMainForm {
		/// <summary>
		/// The map that menu actions, CloseMap and the progress and status handlers work on.
		/// OpenMap replaces it before loading and falls back to the browser's current map if
		/// loading fails, and MapChange keeps it equal to the browser's selection.
		/// </summary>
		public GarleTra.HEKPlus.HaloMapIO.Map Map;
		private TD.SandBar.SandBarManager sandBarManager1;
		private TD.SandBar.ToolBarContainer leftSandBarDock;
		private TD.SandBar.ToolBarContainer rightSandBarDock;
		private TD.SandBar.ToolBarContainer bottomSandBarDock;
		private TD.SandBar.ToolBarContainer topSandBarDock;
		private TD.SandBar.MenuBarItem mnuFile;
		private TD.SandBar.MenuBarItem mnuView;
		private TD.SandBar.MenuBarItem mnuHelp;
		private TD.SandBar.MenuButtonItem menuFileOpen;
		private TD.SandBar.MenuButtonItem menuCustomize;
		private TD.SandBar.MenuButtonItem menuFileClose;
		private TD.SandBar.MenuButtonItem menuFileRecent;
		private Skybound.VisualStyles.VisualStyleProvider visualStyleProvider1;
		private TD.SandBar.StatusBar stbStatusBar;
		private TD.SandBar.StatusBarItem sbiMain;
		private TD.SandBar.MenuButtonItem menuFileExit;
		private OpenFileDialog opnMapFile;
		private IContainer components;
		private TD.SandBar.MenuBar mnuBarMain;
		private TD.SandBar.StatusBarItem sbiProgressBar;
		private TD.SandDock.SandDockManager sandDockManager1;
		private TextBox txtOutput;
		private TD.SandBar.MenuButtonItem menuAbout;
		private TD.SandBar.MenuButtonItem menuToolsPlugins;
		private TD.SandDock.DockableWindow dcwOutput;
		public ArrayList MapDocumentArray;
		private clsHost objHost;
		private TD.SandBar.MenuButtonItem menuViewOutput;
		private TD.SandBar.MenuButtonItem menuViewAddinWindows;
		private ProgressBar pbProgressBar;
		private TD.SandBar.MenuBarItem mnuTools;
		/// <summary>
		/// Loaded plugin entries. They are used by About, Options, the Add-in Manager and the
		/// Plugins.lst writer, and each of these tests for null before walking the array.
		/// </summary>
		GarleTra.Host.PluginServices.AvailablePluginEx[] Plugins;
		/// <summary>
		/// Left, top, width and height of the restored window, at indexes 0 to 3. Resize skips its
		/// update while the array is null.
		/// </summary>
		int[] XYWH;
		private TD.SandBar.ToolBar tbStandard;
		private TD.SandBar.ButtonItem tbiOpen;
		private TD.SandBar.ButtonItem tbiViewOutput;
		private TD.SandBar.ContextMenuBarItem ctxOutputMenu;
		private TD.SandBar.MenuButtonItem menuOutputClearWindow;
		private TD.SandDock.DockContainer dockContainer1;
		private TD.SandBar.MenuButtonItem menuOutputCopy;
		private TD.SandBar.MenuButtonItem menuOutputSelectAll;
		private MapBrowse mpbMapBrowser;
		private global::HEKPlus.HEKPlusNews hekpn;
		private TD.SandBar.MenuButtonItem mnuViewMaps;
		private TD.SandBar.ButtonItem tbiViewMaps;
		private TD.SandBar.MenuButtonItem mnuFileCloseAll;
		private TD.SandBar.MenuButtonItem mnuHelpOpen;
		private Timer tmrFixZOrder;
		private TD.SandBar.MenuBarItem mnuWindow;
		private TD.SandBar.MenuButtonItem mnuCascade;
		private TD.SandBar.MenuButtonItem mnuTileHorz;
		private TD.SandBar.MenuButtonItem mnuTileVert;
		private TD.SandBar.MenuButtonItem mnuSaveOutput;
		private SaveFileDialog savSaveOutput;
		private TD.SandBar.MenuButtonItem mnuToolsSettings;
		private TD.SandBar.ButtonItem tbiOptions;
		private TD.SandBar.MenuButtonItem menuFileRecentClear;
		private TD.SandBar.MenuButtonItem menuHelpCheckForUpdates;
		private TD.SandBar.MenuButtonItem mnuToolsMapProtect;
		private TD.SandBar.MenuButtonItem mnuViewWBShow;
		private TD.SandBar.ButtonItem tbiViewStartPage;
		private TD.SandBar.MenuButtonItem menuOutputGarleTra;
		private TD.SandBar.MenuButtonItem mnuToolsPackageTool;
		bool changedWindowLayout;
		/// <summary>
		/// Recomputed on every timer tick: true when at least one bar had to be sent to the back on
		/// that tick.
		/// </summary>
		bool require_layout = false;
		/// <summary>
		/// InitializeComponent has to run first, because every later step uses the controls it
		/// builds. The settings Update handler is hooked before the mode is read, so later Options
		/// changes reach the managers. Both browsers are created before plugins load and before the
		/// recent list is filled.
		/// </summary>
		public MainForm(GarleTra.Host.PluginServices.AvailablePlugin[] Plugins) {
			InitializeComponent();
			this.objHost = new clsHost(this);
			MapDocumentArray = new ArrayList();
			changedWindowLayout = false;
			ApplicationSettings.LocalSettings.Update += new System.EventHandler(this.UpdateInterfaceFromLocalSettings);
			// The registry stores "UseTabs", so 1 (the default) means tabbed documents and UseMDI
			// is false; any other value selects MDI child windows.
			ApplicationSettings.LocalSettings.UseMDI = (int)ApplicationSettings.LocalSettings.HEKPlusRegistryKey.GetValue("UseTabs", 1) != 1;
			// Starting SetMDINextStart equal to the current mode means that saving unchanged
			// settings writes the same UseTabs value back.
			ApplicationSettings.LocalSettings.SetMDINextStart = ApplicationSettings.LocalSettings.UseMDI;
			// The MDI/tab mode is fixed here at construction; later settings changes only record
			// SetMDINextStart for the next launch.
			this.IsMdiContainer = ApplicationSettings.LocalSettings.UseMDI;
			// In tabbed mode there are no MDI children to list; mnuWindow_BeforePopup lists the
			// SandDock documents instead.
			if (!ApplicationSettings.LocalSettings.UseMDI) {
				mnuWindow.MdiWindowList = false;
			}
			// ShowStatusbar defaults to 1 (shown); any other stored value hides the bar.
			this.stbStatusBar.Visible = (int)ApplicationSettings.LocalSettings.HEKPlusRegistryKey.GetValue("ShowStatusbar", 1) == 1;
			CreateWebBrowser();
			CreateMapBrowser();
			LoadPlugins(Plugins);
			UpdateMRU();
		}
		/// <summary>
		/// Rebuilds the Recent Maps submenu from registry slots MRUItem0 to MRUItem(count-1), with
		/// MRUCount defaulting to 4. It runs at construction and on every File menu popup, so the
		/// menu always reflects the registry, including right after Clear List.
		/// </summary>
		void UpdateMRU() {
			menuFileRecent.Enabled = false;
			menuFileRecent.Items.Clear();
			// MRUCount has to be stored as a DWORD; the cast to int expects that type.
			int count = (int)ApplicationSettings.LocalSettings.HEKPlusRegistryKey.GetValue("MRUCount", 4);
			for (int i = 0; i < count; i++) {
				// A slot that holds, for example, D:\Maps\a.map in MRUItem1 appears as "&2 a.map",
				// with the full path kept in Tag.
				string mrudirectory = (string)ApplicationSettings.LocalSettings.HEKPlusRegistryKey.GetValue("MRUItem" + i, null);
				if (mrudirectory != null) {
					// Items are numbered from their slot index, so MRUItem0 shows as "&1 name". A
					// missing slot leaves a gap in the numbering.
					TD.SandBar.MenuButtonItem mi = new TD.SandBar.MenuButtonItem("&" + (i + 1) + " " + Path.GetFileName(mrudirectory), new System.EventHandler(this.MRUmbiOnClick));
					mi.Tag = mrudirectory;
					menuFileRecent.Items.Add(mi);
				}
			}
			if (menuFileRecent.Items.Count > 0) {
				menuFileRecent.Enabled = true;
				// The shared Clear List item is appended last, and only when at least one entry
				// exists; otherwise the submenu stays disabled.
				menuFileRecent.Items.Add(menuFileRecentClear);
			}
		}
		/// <summary>
		/// Opens the full path kept in the item's Tag. OpenMap then moves that path to the front of
		/// the recent list.
		/// </summary>
		void MRUmbiOnClick(object sender, EventArgs e) {
			OpenMap((string)((TD.SandBar.MenuButtonItem)sender).Tag);
		}
		/// <summary>
		/// The components container owns the z-order timer, so disposing it stops and releases the
		/// timer.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Builds the menus, the standard toolbar, the status bar, the read-only output pane with
		/// its context menu and the docked output window. The toolbar buttons use BuddyMenu, so
		/// they reuse the menu items' handlers. The z-order timer starts enabled, and Load, Resize
		/// and Closing are hooked here.
		/// </summary>
		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.sandDockManager1 = new TD.SandDock.SandDockManager();
			this.sandBarManager1 = new TD.SandBar.SandBarManager();
			this.leftSandBarDock = new TD.SandBar.ToolBarContainer();
			this.rightSandBarDock = new TD.SandBar.ToolBarContainer();
			this.bottomSandBarDock = new TD.SandBar.ToolBarContainer();
			this.topSandBarDock = new TD.SandBar.ToolBarContainer();
			this.mnuBarMain = new TD.SandBar.MenuBar();
			this.mnuFile = new TD.SandBar.MenuBarItem();
			this.menuFileOpen = new TD.SandBar.MenuButtonItem();
			this.menuFileClose = new TD.SandBar.MenuButtonItem();
			this.mnuFileCloseAll = new TD.SandBar.MenuButtonItem();
			this.menuFileRecent = new TD.SandBar.MenuButtonItem();
			this.menuFileRecentClear = new TD.SandBar.MenuButtonItem();
			this.menuFileExit = new TD.SandBar.MenuButtonItem();
			this.mnuTools = new TD.SandBar.MenuBarItem();
			this.menuToolsPlugins = new TD.SandBar.MenuButtonItem();
			this.menuCustomize = new TD.SandBar.MenuButtonItem();
			this.mnuToolsSettings = new TD.SandBar.MenuButtonItem();
			this.mnuToolsMapProtect = new TD.SandBar.MenuButtonItem();
			this.mnuToolsPackageTool = new TD.SandBar.MenuButtonItem();
			this.mnuView = new TD.SandBar.MenuBarItem();
			this.mnuViewMaps = new TD.SandBar.MenuButtonItem();
			this.mnuViewWBShow = new TD.SandBar.MenuButtonItem();
			this.menuViewOutput = new TD.SandBar.MenuButtonItem();
			this.menuViewAddinWindows = new TD.SandBar.MenuButtonItem();
			this.mnuWindow = new TD.SandBar.MenuBarItem();
			this.mnuCascade = new TD.SandBar.MenuButtonItem();
			this.mnuTileHorz = new TD.SandBar.MenuButtonItem();
			this.mnuTileVert = new TD.SandBar.MenuButtonItem();
			this.mnuHelp = new TD.SandBar.MenuBarItem();
			this.mnuHelpOpen = new TD.SandBar.MenuButtonItem();
			this.menuHelpCheckForUpdates = new TD.SandBar.MenuButtonItem();
			this.menuAbout = new TD.SandBar.MenuButtonItem();
			this.ctxOutputMenu = new TD.SandBar.ContextMenuBarItem();
			this.menuOutputClearWindow = new TD.SandBar.MenuButtonItem();
			this.menuOutputCopy = new TD.SandBar.MenuButtonItem();
			this.menuOutputSelectAll = new TD.SandBar.MenuButtonItem();
			this.mnuSaveOutput = new TD.SandBar.MenuButtonItem();
			this.menuOutputGarleTra = new TD.SandBar.MenuButtonItem();
			this.txtOutput = new System.Windows.Forms.TextBox();
			this.tbStandard = new TD.SandBar.ToolBar();
			this.tbiOpen = new TD.SandBar.ButtonItem();
			this.tbiViewMaps = new TD.SandBar.ButtonItem();
			this.tbiViewStartPage = new TD.SandBar.ButtonItem();
			this.tbiViewOutput = new TD.SandBar.ButtonItem();
			this.tbiOptions = new TD.SandBar.ButtonItem();
			this.visualStyleProvider1 = new Skybound.VisualStyles.VisualStyleProvider();
			this.stbStatusBar = new TD.SandBar.StatusBar();
			this.sbiMain = new TD.SandBar.StatusBarItem();
			this.sbiProgressBar = new TD.SandBar.StatusBarItem();
			this.opnMapFile = new System.Windows.Forms.OpenFileDialog();
			this.dcwOutput = new TD.SandDock.DockableWindow();
			this.pbProgressBar = new System.Windows.Forms.ProgressBar();
			this.dockContainer1 = new TD.SandDock.DockContainer();
			this.tmrFixZOrder = new System.Windows.Forms.Timer(this.components);
			this.savSaveOutput = new System.Windows.Forms.SaveFileDialog();
			this.topSandBarDock.SuspendLayout();
			this.dcwOutput.SuspendLayout();
			this.dockContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// sandDockManager1
			// 
			this.sandDockManager1.DockingManager = TD.SandDock.DockingManager.Standard;
			this.sandDockManager1.DockSystemContainer = this;
			this.sandDockManager1.OwnerForm = this;
			this.sandDockManager1.DockingFinished += new System.EventHandler(this.sandDockManager1_DockingFinished);
			this.sandDockManager1.ShowControlContextMenu += new TD.SandDock.ShowControlContextMenuEventHandler(this.sandDockManager1_ShowControlContextMenu);
			// 
			// sandBarManager1
			// 
			this.sandBarManager1.OwnerForm = this;
			this.sandBarManager1.Renderer = new TD.SandBar.WhidbeyRenderer();
			// 
			// leftSandBarDock
			// 
			this.leftSandBarDock.Dock = System.Windows.Forms.DockStyle.Left;
			this.leftSandBarDock.Guid = new System.Guid("dd5e2317-eb1b-4fa4-ae1a-53fbd675c3b3");
			this.leftSandBarDock.Location = new System.Drawing.Point(0, 49);
			this.leftSandBarDock.Manager = this.sandBarManager1;
			this.leftSandBarDock.Name = "leftSandBarDock";
			this.leftSandBarDock.Size = new System.Drawing.Size(0, 498);
			this.leftSandBarDock.TabIndex = 1;
			// 
			// rightSandBarDock
			// 
			this.rightSandBarDock.Dock = System.Windows.Forms.DockStyle.Right;
			this.rightSandBarDock.Guid = new System.Guid("ef25b914-68f8-413f-821d-f8379eef5567");
			this.rightSandBarDock.Location = new System.Drawing.Point(792, 49);
			this.rightSandBarDock.Manager = this.sandBarManager1;
			this.rightSandBarDock.Name = "rightSandBarDock";
			this.rightSandBarDock.Size = new System.Drawing.Size(0, 498);
			this.rightSandBarDock.TabIndex = 4;
			// 
			// bottomSandBarDock
			// 
			this.bottomSandBarDock.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomSandBarDock.Guid = new System.Guid("366e9389-c165-45d0-8034-8d392e58c711");
			this.bottomSandBarDock.Location = new System.Drawing.Point(0, 547);
			this.bottomSandBarDock.Manager = this.sandBarManager1;
			this.bottomSandBarDock.Name = "bottomSandBarDock";
			this.bottomSandBarDock.Size = new System.Drawing.Size(792, 0);
			this.bottomSandBarDock.TabIndex = 2;
			// 
			// topSandBarDock
			// 
			this.topSandBarDock.Controls.Add(this.mnuBarMain);
			this.topSandBarDock.Controls.Add(this.tbStandard);
			this.topSandBarDock.Dock = System.Windows.Forms.DockStyle.Top;
			this.topSandBarDock.Guid = new System.Guid("4969c726-d415-4261-995f-60dd391f22cd");
			this.topSandBarDock.Location = new System.Drawing.Point(0, 0);
			this.topSandBarDock.Manager = this.sandBarManager1;
			this.topSandBarDock.Name = "topSandBarDock";
			this.topSandBarDock.Size = new System.Drawing.Size(792, 49);
			this.topSandBarDock.TabIndex = 0;
			// 
			// mnuBarMain
			// 
			this.mnuBarMain.Guid = new System.Guid("288748d8-c8b8-471b-a08d-0fea339002a4");
			this.mnuBarMain.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mnuFile,
            this.mnuTools,
            this.mnuView,
            this.mnuWindow,
            this.mnuHelp,
            this.ctxOutputMenu});
			this.mnuBarMain.Location = new System.Drawing.Point(2, 0);
			this.mnuBarMain.Movable = false;
			this.mnuBarMain.Name = "mnuBarMain";
			this.mnuBarMain.OwnerForm = this;
			this.mnuBarMain.Size = new System.Drawing.Size(790, 23);
			this.mnuBarMain.TabIndex = 0;
			this.mnuBarMain.Tearable = false;
			this.mnuBarMain.Text = "Main Menu";
			this.mnuBarMain.EnterMenuLoop += new System.EventHandler(this.mnuBarMain_EnterMenuLoop);
			this.mnuBarMain.ExitMenuLoop += new System.EventHandler(this.mnuBarMain_ExitMenuLoop);
			// 
			// mnuFile
			// 
			this.mnuFile.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.menuFileOpen,
            this.menuFileClose,
            this.mnuFileCloseAll,
            this.menuFileRecent,
            this.menuFileExit});
			this.mnuFile.Text = "&File";
			this.mnuFile.BeforePopup += new TD.SandBar.MenuItemBase.BeforePopupEventHandler(this.mnuFile_BeforePopup);
			// 
			// menuFileOpen
			// 
			this.menuFileOpen.Image = ((System.Drawing.Image)(resources.GetObject("menuFileOpen.Image")));
			this.menuFileOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menuFileOpen.Text = "&Open...";
			this.menuFileOpen.Activate += new System.EventHandler(this.menuFileOpen_Activate);
			// 
			// menuFileClose
			// 
			this.menuFileClose.Text = "&Close";
			this.menuFileClose.Activate += new System.EventHandler(this.menuFileClose_Activate);
			// 
			// mnuFileCloseAll
			// 
			this.mnuFileCloseAll.Text = "Close &All Maps";
			this.mnuFileCloseAll.Visible = false;
			this.mnuFileCloseAll.Activate += new System.EventHandler(this.mnuFileCloseAll_Activate);
			// 
			// menuFileRecent
			// 
			this.menuFileRecent.BeginGroup = true;
			this.menuFileRecent.Enabled = false;
			this.menuFileRecent.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.menuFileRecentClear});
			this.menuFileRecent.Text = "Recent &Maps";
			this.menuFileRecent.Activate += new System.EventHandler(this.menuFileRecent_Activate);
			// 
			// menuFileRecentClear
			// 
			this.menuFileRecentClear.BeginGroup = true;
			this.menuFileRecentClear.Text = "Clear List";
			this.menuFileRecentClear.Activate += new System.EventHandler(this.menuFileRecentClear_Activate);
			// 
			// menuFileExit
			// 
			this.menuFileExit.BeginGroup = true;
			this.menuFileExit.Text = "E&xit";
			this.menuFileExit.Activate += new System.EventHandler(this.menuFileExit_Activate);
			// 
			// mnuTools
			// 
			this.mnuTools.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.menuToolsPlugins,
            this.menuCustomize,
            this.mnuToolsSettings,
            this.mnuToolsMapProtect,
            this.mnuToolsPackageTool});
			this.mnuTools.Text = "&Tools";
			this.mnuTools.BeforePopup += new TD.SandBar.MenuItemBase.BeforePopupEventHandler(this.mnuTools_BeforePopup);
			// 
			// menuToolsPlugins
			// 
			this.menuToolsPlugins.Text = "&Add-in Manager...";
			this.menuToolsPlugins.Activate += new System.EventHandler(this.menuToolsPlugins_Activate);
			// 
			// menuCustomize
			// 
			this.menuCustomize.BeginGroup = true;
			this.menuCustomize.Text = "&Customize...";
			this.menuCustomize.Activate += new System.EventHandler(this.menuCustomize_Activate);
			// 
			// mnuToolsSettings
			// 
			this.mnuToolsSettings.Image = ((System.Drawing.Image)(resources.GetObject("mnuToolsSettings.Image")));
			this.mnuToolsSettings.Text = "&Options...";
			this.mnuToolsSettings.Activate += new System.EventHandler(this.mnuToolsSettings_Activate);
			// 
			// mnuToolsMapProtect
			// 
			this.mnuToolsMapProtect.BeginGroup = true;
			this.mnuToolsMapProtect.Text = "Map &Protector";
			this.mnuToolsMapProtect.Activate += new System.EventHandler(this.mnuToolsMapProtect_Activate);
			// 
			// mnuToolsPackageTool
			// 
			this.mnuToolsPackageTool.Icon = ((System.Drawing.Icon)(resources.GetObject("mnuToolsPackageTool.Icon")));
			this.mnuToolsPackageTool.Text = "Pac&kage Tool";
			this.mnuToolsPackageTool.Activate += new System.EventHandler(this.mnuToolsPackageTool_Activate);
			// 
			// mnuView
			// 
			this.mnuView.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mnuViewMaps,
            this.mnuViewWBShow,
            this.menuViewOutput,
            this.menuViewAddinWindows});
			this.mnuView.Text = "&View";
			this.mnuView.BeforePopup += new TD.SandBar.MenuItemBase.BeforePopupEventHandler(this.mnuView_BeforePopup);
			// 
			// mnuViewMaps
			// 
			this.mnuViewMaps.Image = ((System.Drawing.Image)(resources.GetObject("mnuViewMaps.Image")));
			this.mnuViewMaps.Text = "Map &Explorer";
			this.mnuViewMaps.Activate += new System.EventHandler(this.mnuViewMaps_Activate);
			// 
			// mnuViewWBShow
			// 
			this.mnuViewWBShow.Image = ((System.Drawing.Image)(resources.GetObject("mnuViewWBShow.Image")));
			this.mnuViewWBShow.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftR;
			this.mnuViewWBShow.Text = "&Start Page";
			this.mnuViewWBShow.Activate += new System.EventHandler(this.mnuViewWBShow_Activate);
			// 
			// menuViewOutput
			// 
			this.menuViewOutput.BeginGroup = true;
			this.menuViewOutput.Image = ((System.Drawing.Image)(resources.GetObject("menuViewOutput.Image")));
			this.menuViewOutput.Text = "&Output";
			this.menuViewOutput.Activate += new System.EventHandler(this.menuViewOutput_Activate);
			// 
			// menuViewAddinWindows
			// 
			this.menuViewAddinWindows.Enabled = false;
			this.menuViewAddinWindows.Text = "&Add-in Windows";
			// 
			// mnuWindow
			// 
			this.mnuWindow.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mnuCascade,
            this.mnuTileHorz,
            this.mnuTileVert});
			this.mnuWindow.MdiWindowList = true;
			this.mnuWindow.ShowIconsOnMdiWindowList = true;
			this.mnuWindow.Text = "&Window";
			this.mnuWindow.BeforePopup += new TD.SandBar.MenuItemBase.BeforePopupEventHandler(this.mnuWindow_BeforePopup);
			// 
			// mnuCascade
			// 
			this.mnuCascade.Image = ((System.Drawing.Image)(resources.GetObject("mnuCascade.Image")));
			this.mnuCascade.Text = "&Cascade";
			this.mnuCascade.Activate += new System.EventHandler(this.mnuCascade_Activate);
			// 
			// mnuTileHorz
			// 
			this.mnuTileHorz.Image = ((System.Drawing.Image)(resources.GetObject("mnuTileHorz.Image")));
			this.mnuTileHorz.Text = "Tile Hori&zontally";
			this.mnuTileHorz.Activate += new System.EventHandler(this.mnuTileHorz_Activate);
			// 
			// mnuTileVert
			// 
			this.mnuTileVert.Image = ((System.Drawing.Image)(resources.GetObject("mnuTileVert.Image")));
			this.mnuTileVert.Text = "Tile &Vertically";
			this.mnuTileVert.Activate += new System.EventHandler(this.mnuTileVert_Activate);
			// 
			// mnuHelp
			// 
			this.mnuHelp.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mnuHelpOpen,
            this.menuHelpCheckForUpdates,
            this.menuAbout});
			this.mnuHelp.Text = "&Help";
			// 
			// mnuHelpOpen
			// 
			this.mnuHelpOpen.Enabled = false;
			this.mnuHelpOpen.Image = ((System.Drawing.Image)(resources.GetObject("mnuHelpOpen.Image")));
			this.mnuHelpOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlF1;
			this.mnuHelpOpen.Text = "HEKPlus Help - Unavailable";
			// 
			// menuHelpCheckForUpdates
			// 
			this.menuHelpCheckForUpdates.BeginGroup = true;
			this.menuHelpCheckForUpdates.Icon = ((System.Drawing.Icon)(resources.GetObject("menuHelpCheckForUpdates.Icon")));
			this.menuHelpCheckForUpdates.Text = "Chec&k for Updates";
			this.menuHelpCheckForUpdates.Activate += new System.EventHandler(this.menuHelpCheckForUpdates_Activate);
			// 
			// menuAbout
			// 
			this.menuAbout.BeginGroup = true;
			this.menuAbout.Text = "&About Halo Editing Kit Plus...";
			this.menuAbout.Activate += new System.EventHandler(this.menuAbout_Activate);
			// 
			// ctxOutputMenu
			// 
			this.ctxOutputMenu.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.menuOutputClearWindow,
            this.menuOutputCopy,
            this.menuOutputSelectAll,
            this.mnuSaveOutput,
            this.menuOutputGarleTra});
			this.ctxOutputMenu.Text = "(context menu) - Output";
			this.ctxOutputMenu.BeforePopup += new TD.SandBar.MenuItemBase.BeforePopupEventHandler(this.ctxOutputMenu_BeforePopup);
			// 
			// menuOutputClearWindow
			// 
			this.menuOutputClearWindow.Enabled = false;
			this.menuOutputClearWindow.Text = "Clear Al&l";
			this.menuOutputClearWindow.Activate += new System.EventHandler(this.menuOutputClearWindow_Activate);
			// 
			// menuOutputCopy
			// 
			this.menuOutputCopy.BeginGroup = true;
			this.menuOutputCopy.Enabled = false;
			this.menuOutputCopy.Image = ((System.Drawing.Image)(resources.GetObject("menuOutputCopy.Image")));
			this.menuOutputCopy.Text = "Cop&y";
			this.menuOutputCopy.Activate += new System.EventHandler(this.menuOutputCopy_Activate);
			// 
			// menuOutputSelectAll
			// 
			this.menuOutputSelectAll.Enabled = false;
			this.menuOutputSelectAll.Text = "&Select All";
			this.menuOutputSelectAll.Activate += new System.EventHandler(this.menuOutputSelectAll_Activate);
			// 
			// mnuSaveOutput
			// 
			this.mnuSaveOutput.BeginGroup = true;
			this.mnuSaveOutput.Enabled = false;
			this.mnuSaveOutput.Image = ((System.Drawing.Image)(resources.GetObject("mnuSaveOutput.Image")));
			this.mnuSaveOutput.Text = "Save info";
			this.mnuSaveOutput.Activate += new System.EventHandler(this.mnuSaveOutput_Activate);
			// 
			// menuOutputGarleTra
			// 
			this.menuOutputGarleTra.Font = new System.Drawing.Font("MS Gothic", 2.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.menuOutputGarleTra.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.menuOutputGarleTra.Text = "Not an Easter Egg";
			this.menuOutputGarleTra.Activate += new System.EventHandler(this.menuOutputGarleTra_Activate);
			// 
			// txtOutput
			// 
			this.txtOutput.AcceptsReturn = true;
			this.txtOutput.AcceptsTab = true;
			this.txtOutput.BackColor = System.Drawing.SystemColors.Window;
			this.txtOutput.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtOutput.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtOutput.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtOutput.Location = new System.Drawing.Point(1, 1);
			this.txtOutput.Multiline = true;
			this.txtOutput.Name = "txtOutput";
			this.txtOutput.ReadOnly = true;
			this.mnuBarMain.SetSandBarMenu(this.txtOutput, this.ctxOutputMenu);
			this.txtOutput.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtOutput.Size = new System.Drawing.Size(788, 49);
			this.txtOutput.TabIndex = 0;
			this.txtOutput.Text = "";
			this.visualStyleProvider1.SetVisualStyleSupport(this.txtOutput, false);
			// 
			// tbStandard
			// 
			this.tbStandard.DockLine = 1;
			this.tbStandard.Guid = new System.Guid("d8de8d81-459d-438c-b5bf-e222c7727e26");
			this.tbStandard.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.tbiOpen,
            this.tbiViewMaps,
            this.tbiViewStartPage,
            this.tbiViewOutput,
            this.tbiOptions});
			this.tbStandard.Location = new System.Drawing.Point(2, 23);
			this.tbStandard.Name = "tbStandard";
			this.tbStandard.Size = new System.Drawing.Size(153, 26);
			this.tbStandard.TabIndex = 1;
			this.tbStandard.Text = "Standard";
			// 
			// tbiOpen
			// 
			this.tbiOpen.BuddyMenu = this.menuFileOpen;
			this.tbiOpen.Image = ((System.Drawing.Image)(resources.GetObject("tbiOpen.Image")));
			this.tbiOpen.ToolTipText = "Open";
			// 
			// tbiViewMaps
			// 
			this.tbiViewMaps.BeginGroup = true;
			this.tbiViewMaps.BuddyMenu = this.mnuViewMaps;
			this.tbiViewMaps.Image = ((System.Drawing.Image)(resources.GetObject("tbiViewMaps.Image")));
			this.tbiViewMaps.ToolTipText = "Map Explorer";
			// 
			// tbiViewStartPage
			// 
			this.tbiViewStartPage.BuddyMenu = this.mnuViewWBShow;
			this.tbiViewStartPage.Image = ((System.Drawing.Image)(resources.GetObject("tbiViewStartPage.Image")));
			this.tbiViewStartPage.ToolTipText = "Start Page";
			// 
			// tbiViewOutput
			// 
			this.tbiViewOutput.BuddyMenu = this.menuViewOutput;
			this.tbiViewOutput.Image = ((System.Drawing.Image)(resources.GetObject("tbiViewOutput.Image")));
			this.tbiViewOutput.ToolTipText = "Output";
			// 
			// tbiOptions
			// 
			this.tbiOptions.BeginGroup = true;
			this.tbiOptions.BuddyMenu = this.mnuToolsSettings;
			this.tbiOptions.Image = ((System.Drawing.Image)(resources.GetObject("tbiOptions.Image")));
			this.tbiOptions.ToolTipText = "Options";
			// 
			// stbStatusBar
			// 
			this.stbStatusBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.stbStatusBar.FlipLastItem = true;
			this.stbStatusBar.Guid = new System.Guid("98183a3e-ce03-4c6f-8f21-415aee0361d9");
			this.stbStatusBar.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.sbiMain,
            this.sbiProgressBar});
			this.stbStatusBar.Location = new System.Drawing.Point(0, 547);
			this.stbStatusBar.Name = "stbStatusBar";
			this.stbStatusBar.OwnerForm = this;
			this.stbStatusBar.Renderer = new TD.SandBar.WhidbeyRenderer();
			this.stbStatusBar.Size = new System.Drawing.Size(792, 19);
			this.stbStatusBar.TabIndex = 9;
			this.stbStatusBar.Text = "statusBar1";
			// 
			// sbiMain
			// 
			this.sbiMain.Stretch = true;
			this.sbiMain.Text = "Halo Editing Kit Plus";
			// 
			// sbiProgressBar
			// 
			this.sbiProgressBar.BeginGroup = true;
			this.sbiProgressBar.MinimumSize = 337;
			this.sbiProgressBar.Text = "";
			this.sbiProgressBar.Visible = false;
			// 
			// opnMapFile
			// 
			this.opnMapFile.Filter = "Halo Map Cache files (*.map;*.hld)|*.map;*.hld|All Files (*.*)|*.*";
			this.opnMapFile.Multiselect = true;
			// 
			// dcwOutput
			// 
			this.dcwOutput.BorderStyle = TD.SandDock.Rendering.BorderStyle.Flat;
			this.dcwOutput.Controls.Add(this.txtOutput);
			this.dcwOutput.Guid = new System.Guid("6ac39d3f-6093-4d49-9d55-549852fa4d4c");
			this.dcwOutput.Location = new System.Drawing.Point(1, 22);
			this.dcwOutput.Name = "dcwOutput";
			this.dcwOutput.Size = new System.Drawing.Size(790, 51);
			this.dcwOutput.TabImage = ((System.Drawing.Image)(resources.GetObject("dcwOutput.TabImage")));
			this.dcwOutput.TabIndex = 0;
			this.dcwOutput.Text = "Output";
			// 
			// pbProgressBar
			// 
			this.pbProgressBar.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.pbProgressBar.Location = new System.Drawing.Point(440, 548);
			this.pbProgressBar.Name = "pbProgressBar";
			this.pbProgressBar.Size = new System.Drawing.Size(337, 17);
			this.pbProgressBar.TabIndex = 3;
			this.pbProgressBar.Visible = false;
			this.pbProgressBar.VisibleChanged += new System.EventHandler(this.pbProgressBar_VisibleChanged);
			// 
			// dockContainer1
			// 
			this.dockContainer1.Controls.Add(this.dcwOutput);
			this.dockContainer1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.dockContainer1.LayoutSystem = new TD.SandDock.SplitLayoutSystem(250, 400, System.Windows.Forms.Orientation.Vertical, new TD.SandDock.LayoutSystemBase[] {
            new TD.SandDock.ControlLayoutSystem(792, 92, new TD.SandDock.DockControl[] {
                        this.dcwOutput}, this.dcwOutput, false)});
			this.dockContainer1.Location = new System.Drawing.Point(0, 451);
			this.dockContainer1.Manager = this.sandDockManager1;
			this.dockContainer1.Name = "dockContainer1";
			this.dockContainer1.Size = new System.Drawing.Size(792, 96);
			this.dockContainer1.TabIndex = 1;
			// 
			// tmrFixZOrder
			// 
			this.tmrFixZOrder.Enabled = true;
			this.tmrFixZOrder.Interval = 1;
			this.tmrFixZOrder.Tick += new System.EventHandler(this.tmrFixZOrder_Tick);
			// 
			// savSaveOutput
			// 
			this.savSaveOutput.DefaultExt = "txt";
			this.savSaveOutput.Filter = "Text Files (*.txt)|*.txt";
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.ClientSize = new System.Drawing.Size(792, 566);
			this.Controls.Add(this.pbProgressBar);
			this.Controls.Add(this.dockContainer1);
			this.Controls.Add(this.rightSandBarDock);
			this.Controls.Add(this.leftSandBarDock);
			this.Controls.Add(this.bottomSandBarDock);
			this.Controls.Add(this.topSandBarDock);
			this.Controls.Add(this.stbStatusBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Halo Editing Kit Plus";
			this.Resize += new System.EventHandler(this.MainForm_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Load += new System.EventHandler(this.frmOnLoad);
			this.topSandBarDock.ResumeLayout(false);
			this.dcwOutput.ResumeLayout(false);
			this.dockContainer1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Shows the customize dialog modally, as a form owned by this window.
		/// </summary>
		void menuCustomize_Activate(object sender, EventArgs e) {
			ViewCustomize cst = new ViewCustomize();
			this.AddOwnedForm(cst);
			cst.ShowDialog();
		}
		/// <summary>
		/// Handler for LocalSettings.Update. It copies the renderers, docking manager and docking
		/// hints into the SandBar and SandDock managers and the status bar. It also persists the
		/// next-start mode and re-reads the status bar setting, so an Options change to the status
		/// bar shows at once.
		/// </summary>
		public void UpdateInterfaceFromLocalSettings(object sender, EventArgs e) {
			// Latches to true on the first settings update and is never reset.
			if (!changedWindowLayout) {
				changedWindowLayout = true;
			}
			sandBarManager1.Renderer = this.objHost.LocalSettings.SandBarRenderer;
			sandDockManager1.Renderer = this.objHost.LocalSettings.SandDockRenderer;
			sandDockManager1.DockingManager = this.objHost.LocalSettings.DockingManager;
			sandDockManager1.DockingHints = this.objHost.LocalSettings.DockingHints;
			stbStatusBar.Renderer = this.objHost.LocalSettings.SandBarRenderer;
			// SetMDINextStart is persisted but UseMDI and IsMdiContainer are left as they are, so
			// a mode change takes effect only after restart.
			ApplicationSettings.LocalSettings.HEKPlusRegistryKey.SetValue("UseTabs", (this.objHost.LocalSettings.SetMDINextStart ? 0 : 1)); //has to be this way for comparing in constructor
			this.stbStatusBar.Visible = (int)ApplicationSettings.LocalSettings.HEKPlusRegistryKey.GetValue("ShowStatusbar", 1) == 1;
		}
		/// <summary>
		/// Also handles the Start Page's OpenMapCalled. The dialog allows multiple selection, and
		/// every chosen file goes through OpenMap one at a time.
		/// </summary>
		void menuFileOpen_Activate(object sender, EventArgs e) {
			string defaultDir = "";
			// The default folder comes from the Halo install path in the registry. A MapsFolder
			// setting overrides it, and the default stays empty when Halo is not registered.
			Microsoft.Win32.RegistryKey l = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Microsoft Games\\Halo");
			if (l != null) {
				// When EXE Path is absent the cast yields null, and the concatenation gives just
				// "\Maps".
				defaultDir = (string)l.GetValue("EXE Path") + "\\Maps";
				l.Close();
			}
			// A stored MapsFolder value replaces the Halo-derived default.
			opnMapFile.InitialDirectory = (string)ApplicationSettings.LocalSettings.HEKPlusRegistryKey.GetValue("MapsFolder", defaultDir);
			if (opnMapFile.ShowDialog() == DialogResult.OK) {
				OpenMap(opnMapFile.FileNames);
			}
		}
		/// <summary>
		/// Works in three stages: it updates the recent list, selects the map if it is already
		/// open, and otherwise creates a Map, hooks its events, loads it and adds it to the
		/// explorer. The Map field points at the new map before loading, so progress and status
		/// events raised while loading reach this form's handlers.
		/// </summary>
		public void OpenMap(string filename) {
			// Update the recent file list
			int count = (int)ApplicationSettings.LocalSettings.HEKPlusRegistryKey.GetValue("MRUCount", 4);
			ArrayList mrudirectories = new ArrayList();
			// Runs count + 1 times: slot 0 is the file being opened and slots 1..count are the
			// stored MRUItem0..MRUItem(count-1). An entry seen again is moved to the front. With
			// count 4 and [a,b,c,d], opening e gives [e,a,b,c,d] and only the first 4 are written
			// back; opening c gives [c,a,b,d].
			for (int i = 0; i < count + 1; i++) {
				string mrudirectory;
				if (i == 0)
					mrudirectory = filename;
				else
					mrudirectory = (string)ApplicationSettings.LocalSettings.HEKPlusRegistryKey.GetValue("MRUItem" + (i - 1), null);
				// Empty slots are skipped, so gaps in the stored numbering close up when the list
				// is written back.
				if (mrudirectory != null) {
					if (mrudirectories.Contains(mrudirectory)) {
						mrudirectories.Remove(mrudirectory);
						mrudirectories.Insert(0, mrudirectory);
					} else {
						mrudirectories.Add(mrudirectory);
					}
				}
			}
			// All 24 possible slots are cleared, not just count, so entries left from a larger
			// earlier MRUCount are also removed. The false argument keeps a missing value from
			// throwing.
			for (int i = 0; i < 24; i++) {
				ApplicationSettings.LocalSettings.HEKPlusRegistryKey.DeleteValue("MRUItem" + i, false);
			}
			// Writes at most count entries. For example, three collected paths with MRUCount 4
			// write only MRUItem0 to MRUItem2.
			for (int i = 0; i < Math.Min(count, mrudirectories.Count); i++) {
				ApplicationSettings.LocalSettings.HEKPlusRegistryKey.SetValue("MRUItem" + i, (string)mrudirectories[i]);
			}
            
			// A map that is already open is only selected in the Map Explorer, not loaded again.
			// The recent list above has still been updated.
			foreach (HaloMapIO.Map o in mpbMapBrowser.Maps) {
				if (o.Filename == filename) {
					mpbMapBrowser.SelectMap(o);
					ShowMapBrowser();
					return;
				}
			}
			// Each new Map sends its text to onMapOutput and raises the progress and status events
			// handled below. Those handlers read the Map field, which now holds this map.
			Map = new HaloMapIO.Map(new GarleTra.HEKPlus.HaloMapIO.Map.OutputStringEventHandler(onMapOutput));
			Map.ProgressUpdated += new EventHandler(Map_ProgressUpdated);
			Map.StatusUpdated += new EventHandler(Map_StatusUpdated);
			// OpenMap reports success as a bool; only a loaded map is added to the explorer.
			if (Map.OpenMap(filename)) {
				mpbMapBrowser.AddMap(Map);
			} else {
				// A map that fails to open is dropped from the recent list, which is then
				// rewritten the same way as above.
				mrudirectories.Remove(filename);
				for (int i = 0; i < 24; i++) {
					ApplicationSettings.LocalSettings.HEKPlusRegistryKey.DeleteValue("MRUItem" + i, false);
				}
				for (int i = 0; i < Math.Min(count, mrudirectories.Count); i++) {
					ApplicationSettings.LocalSettings.HEKPlusRegistryKey.SetValue("MRUItem" + i, (string)mrudirectories[i]);
				}
				// Restoring the browser's current map keeps Close, progress and status pointing at
				// a loaded map.
				Map = mpbMapBrowser.CurrentMap;
			}
			// Runs after both success and failure, so the explorer is created or brought forward
			// either way.
			ShowMapBrowser();
		}
		/// <summary>
		/// With plugins loaded, the About box gets three parallel arrays in which index i describes
		/// the same plugin.
		/// </summary>
		void menuAbout_Activate(object sender, EventArgs e) {
			About about;
			if (Plugins == null) {
				about = new About();
				about.ShowDialog(this);
			} else {
				string[] names = new string[Plugins.Length];
				string[] details = new string[Plugins.Length];
				Icon[] icons = new Icon[Plugins.Length];
				for (int i = 0; i < Plugins.Length; i++) {
					names[i] = Plugins[i].Plugin.Name;
					details[i] = Plugins[i].Plugin.Details;
					icons[i] = Plugins[i].Plugin.Icon;
				}
				about = new About(names, details, icons);
				about.ShowDialog(this);
			}
		}
		/// <summary>
		/// Keeps the Map field and the window title in step with the explorer's selection; no
		/// selection gives the plain title.
		/// </summary>
		void mpbMapBrowser_MapChange(object sender, EventArgs e) {
			Map = mpbMapBrowser.CurrentMap;
			if (Map != null) {
				this.Text = "Halo Editing Kit Plus - " + Map.MapName;
			} else
				this.Text = "Halo Editing Kit Plus";
		}
		/// <summary>
		/// The progress bar is a separate form control anchored bottom-right over the status bar.
		/// The status item follows its visibility so that the space it covers is reserved.
		/// </summary>
		private void pbProgressBar_VisibleChanged(object sender, System.EventArgs e) {
			sbiProgressBar.Visible = pbProgressBar.Visible;
			stbStatusBar.Update();
		}
		/// <summary>
		/// The Start Page opens when the form first loads.
		/// </summary>
		void frmOnLoad(object sender, EventArgs e) {
			ShowWebBrowser();
		}
		void onMapOutput(object sender, GarleTra.HEKPlus.HaloMapIO.Map.OutputStringEventArgs e) {
			if (txtOutput.Lines.Length >= 20) {
				string[] x = new string[20];
				Array.Copy(txtOutput.Lines, x, 20);
				txtOutput.Clear();
				for (int i = 0; i < 19; i++) {
					txtOutput.AppendText(x[i + 1] + "\r\n");
				}
			}
			txtOutput.AppendText(e.OutputText);
		}
		/// <summary>
		/// Closes and removes the current map and resets the title. Nothing happens when Map is
		/// null, and the field itself is not reset here.
		/// </summary>
		public void CloseMap() {
			if (Map != null) {
				Map.CloseMap();
				this.Text = "Halo Editing Kit Plus";
				mpbMapBrowser.RemoveMap(Map);
			}
		}
		void menuFileClose_Activate(object sender, EventArgs e) {
			// "Close" closes the current map only when the Map Explorer host is the active window
			// or tab. When the last map goes, its host closes too. Otherwise the active child or
			// tabbed document is closed.
			if ((objHost.LocalSettings.UseMDI && mpbMapBrowser.Parent != null && this.ActiveMdiChild == (Form)mpbMapBrowser.Parent) || (!objHost.LocalSettings.UseMDI && mpbMapBrowser.Parent != null && this.sandDockManager1.ActiveTabbedDocument == (TD.SandDock.TabbedDocument)mpbMapBrowser.Parent)) {
				CloseMap();
				if (mpbMapBrowser.Maps.Count == 0) {
					// The test is on the exact Form type, which matches the plain Form that
					// AddWindowAsForm creates.
					if (mpbMapBrowser.Parent.GetType() == typeof(System.Windows.Forms.Form)) {
						((Form)mpbMapBrowser.Parent).Close();
					} else {
						((TD.SandDock.TabbedDocument)mpbMapBrowser.Parent).Close();
					}
				}
			} else if (objHost.LocalSettings.UseMDI && this.ActiveMdiChild != null) {
				// Closing a child runs frmMaps_Closing, which may still cancel the close.
				this.ActiveMdiChild.Close();
			} else if (!objHost.LocalSettings.UseMDI && sandDockManager1.ActiveTabbedDocument != null) {
				sandDockManager1.ActiveTabbedDocument.Close();
			}
		}
		void menuFileRecent_Activate(object sender, EventArgs e) {

		}
		/// <summary>
		/// Files open in array order and each one updates the recent list, so the last file ends up
		/// first in Recent Maps.
		/// </summary>
		public void OpenMap(string[] filenames) {
			foreach (string ms in filenames)
				OpenMap(ms);
		}

		/// <summary>
		/// Layout.cfg is written in a fixed order that the reader has to match: X, Y, width,
		/// height, window state, docking hints, docking manager, SandDock renderer type name,
		/// SandDock layout, Map Explorer layout.
		/// </summary>
		void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// The old file is deleted first because OpenOrCreate does not truncate; a shorter
			// layout would otherwise leave stale bytes at the end.
			if (System.IO.File.Exists(Application.StartupPath + "\\Layout.cfg"))
				System.IO.File.Delete(Application.StartupPath + "\\Layout.cfg");
			System.IO.BinaryWriter bw = new System.IO.BinaryWriter(new System.IO.FileStream(Application.StartupPath + "\\Layout.cfg", System.IO.FileMode.OpenOrCreate));
			// Bounds are refreshed only in the Normal state, so a maximized or minimized window
			// saves its last restored bounds.
			if (this.WindowState == FormWindowState.Normal) {
				XYWH[0] = this.Left;
				XYWH[1] = this.Top;
				XYWH[2] = this.Width;
				XYWH[3] = this.Height;
			}
			// The four bounds are 32-bit ints, and the fields after them are length-prefixed
			// strings; WindowState is written as its enum name, for example "Maximized".
			bw.Write(XYWH[0]);
			bw.Write(XYWH[1]);
			bw.Write(XYWH[2]);
			bw.Write(XYWH[3]);
			bw.Write(this.WindowState.ToString());
			bw.Write(objHost.LocalSettings.DockingHints.ToString());
			bw.Write(objHost.LocalSettings.DockingManager.ToString());
			bw.Write(objHost.LocalSettings.SandDockRenderer.GetType().ToString());
			bw.Write(sandDockManager1.GetLayout());
			bw.Write(mpbMapBrowser.SandDockLayout);
			bw.Close();
			// Plugins.lst layout: plugin count, then for each plugin its class name, its assembly
			// path relative to the Plugins folder, its name, its count of DockableWindow windows
			// and its active flag. After that come the GUIDs of all those DockableWindows, in the
			// same plugin order. The per-plugin counts are what let a reader split the GUID list.
			if (Plugins != null && Plugins.Length > 0) {
				// Deleted first for the same reason as Layout.cfg, since OpenOrCreate does not
				// truncate.
				if (System.IO.File.Exists(Application.StartupPath + "\\Plugins\\Plugins.lst"))
					System.IO.File.Delete(Application.StartupPath + "\\Plugins\\Plugins.lst");
				bw = new System.IO.BinaryWriter(new System.IO.FileStream(Application.StartupPath + "\\Plugins\\Plugins.lst", System.IO.FileMode.OpenOrCreate));
				bw.Write(Plugins.Length);
				foreach (GarleTra.Host.PluginServices.AvailablePluginEx ap in Plugins) {
					bw.Write(ap.PluginClassData.ClassName);
					// Assumes the assembly path starts with StartupPath\Plugins\; only the part
					// after that prefix is stored.
					bw.Write(ap.PluginClassData.AssemblyPath.Remove(0, (Application.StartupPath + "\\Plugins\\").Length));
					bw.Write(ap.Plugin.Name);
					// A plugin with no window array writes a count of 0 and contributes no GUIDs
					// below.
					if (ap.PluginWindows == null) {
						bw.Write(0);
					} else {
						int local_count = 0;
						// Only windows whose exact type is DockableWindow are counted. The GUID
						// loop below uses the same test, so each count matches the GUIDs written
						// for that plugin.
						foreach (object w in ap.PluginWindows) {
							if (w.GetType() == typeof(TD.SandDock.DockableWindow)) {
								local_count++;
							}
						}
						bw.Write(local_count);
					}
					// The active flag is written as a one-byte bool.
					bw.Write(ap.PluginActive);
				}
				foreach (GarleTra.Host.PluginServices.AvailablePluginEx ap in Plugins) {
					if (ap.PluginWindows != null) {
						foreach (object w in ap.PluginWindows) {
							if (w.GetType() == typeof(TD.SandDock.DockableWindow)) {
								bw.Write(((TD.SandDock.DockableWindow)w).Guid.ToString());
							}
						}
					}
				}
				bw.Close();
			}
			// Maps are closed only after both files have been written.
			CloseAllMaps();
		}
		/// <summary>
		/// A plugin window is either a DockableWindow or a PluginWindow hosted in a form or tabbed
		/// document. Its Add-in Windows menu entry is matched through Tag. Controls are cleared
		/// before the host is disposed so that disposing the host does not dispose the client along
		/// with it.
		/// </summary>
		public void UnloadPlugin(GarleTra.Host.PluginServices.AvailablePluginEx ap) {
			if (ap.PluginWindows != null && ap.PluginWindows.Length > 0) {
				foreach (object w in ap.PluginWindows) {
					if (w.GetType() == typeof(TD.SandDock.DockableWindow)) {
						TD.SandDock.DockableWindow ww = (TD.SandDock.DockableWindow)w;
						// Menu entries are matched by reference on Tag, and the click handler is
						// unhooked before the entry is removed.
						for (int i = 0; i < menuViewAddinWindows.Items.Count; i++) {
							if (menuViewAddinWindows.Items[i].Tag == ww) {
								menuViewAddinWindows.Items[i].Activate -= new System.EventHandler(this.pluginWindowButton_Activate);
								menuViewAddinWindows.Items.Remove(menuViewAddinWindows.Items[i]);
							}
						}
						ww.Controls.Clear();
						ww.Dispose();
					} else {
						GarleTra.Interfaces.PluginWindow ww = (GarleTra.Interfaces.PluginWindow)w;
						// Parent is the form or tabbed document that AddWindow created. It is null
						// when the window was never shown or its host has already been closed, and
						// in that case the client itself is disposed.
						Control wwPW = ww.WindowClient.Parent;
						if (wwPW != null) {
							wwPW.Controls.Clear();
							wwPW.Dispose();
						} else {
							ww.WindowClient.Dispose();
						}
						for (int i = 0; i < menuViewAddinWindows.Items.Count; i++) {
							if (menuViewAddinWindows.Items[i].Tag == ww) {
								menuViewAddinWindows.Items[i].Activate -= new System.EventHandler(this.pluginWindowButton_Activate);
								menuViewAddinWindows.Items.Remove(menuViewAddinWindows.Items[i]);
							}
						}
					}
				}
			}
			// PluginWindows is cleared before Unload, so nothing else can reach the disposed
			// windows.
			ap.PluginWindows = null;
			// The plugin is told to unload only after its windows and menu entries are gone.
			ap.Plugin.Unload();
		}

		/// <summary>
		/// Re-opens the output window if it was closed, then gives it focus.
		/// </summary>
		private void menuViewOutput_Activate(object sender, EventArgs e) {
			dcwOutput.Open();
			dcwOutput.Select();
		}
		void pluginWindowButton_Activate(object sender, EventArgs e) {
			// The menu Tag holds either a PluginWindow, which is shown through ActivateWindow, or
			// a DockableWindow, which is opened in place.
			if (((TD.SandBar.MenuButtonItem)sender).Tag.GetType() == typeof(GarleTra.Interfaces.PluginWindow)) {
				ActivateWindow((GarleTra.Interfaces.PluginWindow)((TD.SandBar.MenuButtonItem)sender).Tag);
			} else {
				((TD.SandDock.DockableWindow)((TD.SandBar.MenuButtonItem)sender).Tag).Open();
				((TD.SandDock.DockableWindow)((TD.SandBar.MenuButtonItem)sender).Tag).Select();
			}
		}
		/// <summary>
		/// With no host yet, a form or tabbed document is created according to the current mode; an
		/// existing host is just brought forward.
		/// </summary>
		void ActivateWindow(GarleTra.Interfaces.PluginWindow pw) {
			if (pw.WindowClient.Parent == null) {
				if (objHost.LocalSettings.UseMDI) {
					AddWindowAsForm(pw.WindowClient, pw.Name);
				} else {
					TD.SandDock.TabbedDocument td = AddWindowAsTabbed(pw.WindowClient, pw.Name);
					// The icon is cloned, so the tab holds its own Image object rather than the
					// plugin's.
					td.TabImage = (Image)pw.TabbedIcon.Clone();
				}
			} else {
				if (objHost.LocalSettings.UseMDI) {
					// In MDI mode the host is the client's ParentForm, which is brought to the
					// front.
					pw.WindowClient.ParentForm.Activate();
				} else {
					((TD.SandDock.TabbedDocument)pw.WindowClient.Parent).Open();
					((TD.SandDock.TabbedDocument)pw.WindowClient.Parent).Select();
				}
			}
		}

		/// <summary>
		/// The Tools menu is rebuilt on every popup so that items added by ToolMenuShown handlers
		/// do not pile up. The first item a handler adds starts a new group.
		/// </summary>
		void mnuTools_BeforePopup(object sender, TD.SandBar.MenuPopupEventArgs e) {
			mnuTools.Items.Clear();
			mnuTools.Items.Add(menuToolsPlugins);
			mnuTools.Items.Add(menuCustomize);
			mnuTools.Items.Add(mnuToolsSettings);
			mnuTools.Items.Add(mnuToolsMapProtect);
			mnuTools.Items.Add(mnuToolsPackageTool);

			// With the five fixed items, beginCount is 5, so the first handler-added item sits at
			// index 5 and gets the separator.
			int beginCount = mnuTools.Items.Count;
			// Handlers receive this form as sender and can add items through ToolMenu.
			OnToolMenuShown(new EventArgs());
			if (mnuTools.Items.Count > beginCount)
				mnuTools.Items[beginCount].BeginGroup = true;
		}

		/// <summary>
		/// Bounds are tracked only while the window is Normal, so they hold the restored size when
		/// the window is maximized.
		/// </summary>
		private void MainForm_Resize(object sender, System.EventArgs e) {
			if (XYWH != null && this.WindowState == FormWindowState.Normal) {
				XYWH[0] = this.Left;
				XYWH[1] = this.Top;
				XYWH[2] = this.Width;
				XYWH[3] = this.Height;
			}
		}

		/// <summary>
		/// Only the output window gets the context menu; other dock controls are ignored here.
		/// </summary>
		private void sandDockManager1_ShowControlContextMenu(object sender, TD.SandDock.ShowControlContextMenuEventArgs e) {
			if (e.DockControl == dcwOutput) {
				ctxOutputMenu.Show(e.DockControl, e.Position);
			}
		}

		void menuOutputClearWindow_Activate(object sender, System.EventArgs e) {
			txtOutput.Clear();
		}

		/// <summary>
		/// Copy needs a selection; Save, Select All and Clear All need non-empty text.
		/// </summary>
		void ctxOutputMenu_BeforePopup(object sender, TD.SandBar.MenuPopupEventArgs e) {
			menuOutputCopy.Enabled = txtOutput.SelectionLength > 0;
			mnuSaveOutput.Enabled = menuOutputSelectAll.Enabled = menuOutputClearWindow.Enabled = (txtOutput.Text != null && txtOutput.Text.Length > 0);
		}

		void menuOutputCopy_Activate(object sender, System.EventArgs e) {
			// Passing true keeps the copied text on the clipboard after the application exits.
			Clipboard.SetDataObject(txtOutput.SelectedText, true);
		}

		void menuOutputSelectAll_Activate(object sender, System.EventArgs e) {
			txtOutput.SelectAll();
		}
		public MapBrowse MapBrowser {
			get {
				return mpbMapBrowser;
			}
		}

		public TD.SandBar.MenuBar MenuBar {
			get {
				return this.mnuBarMain;
			}
		}

		public TD.SandBar.MenuBarItem ToolMenu {
			get {
				return this.mnuTools;
			}
		}
		/// <summary>
		/// Raised on every Tools menu popup, after the fixed items have been restored.
		/// </summary>
		public event System.EventHandler ToolMenuShown;

		/// <summary>
		/// Add-in output goes through the same handler, so it shares the 20-line cap.
		/// </summary>
		public void Output(string text) {
			onMapOutput(this, new HaloMapIO.Map.OutputStringEventArgs(text));
		}

		public ProgressBar ProgressBar {
			get {
				return pbProgressBar;
			}
		}

		/// <summary>
		/// Value is reset so each use of the bar starts at 0.
		/// </summary>
		public void ActivateProgressBar() {
			this.ProgressBar.Value = 0;
			this.ProgressBar.Visible = true;
		}

		public void DeactivateProgressBar() {
			this.ProgressBar.Visible = false;
		}

		/// <summary>
		/// The menu-loop handlers also toggle this flag while the start page is visible.
		/// </summary>
		public bool StartPageEnabled {
			get {
				return (hekpn.Enabled);
			}
			set {
				hekpn.Enabled = value;
			}
		}
		/// <summary>
		/// With no subscribers the event is null and nothing is raised.
		/// </summary>
		protected virtual void OnToolMenuShown(EventArgs e) {
			if (ToolMenuShown != null)
				ToolMenuShown(this, e);
		}
		/// <summary>
		/// Wraps the control in a new MDI child form and shows it. This needs IsMdiContainer,
		/// because setting MdiParent on a form that is not an MDI container throws
		/// ArgumentException.
		/// </summary>
		public System.Windows.Forms.Form AddWindowAsForm(System.Windows.Forms.Control c, System.String title) {
			System.Windows.Forms.Form f = new System.Windows.Forms.Form();
			f.Closing += new CancelEventHandler(this.frmMaps_Closing);
			f.Controls.Add(c);
			f.Text = title;
			f.MdiParent = this;
			f.Show();
			return f;
		}

		/// <summary>
		/// Creates a SandDock tabbed document on this form's dock manager, with td_Closing hooked,
		/// and opens it.
		/// </summary>
		public TD.SandDock.TabbedDocument AddWindowAsTabbed(System.Windows.Forms.Control c, System.String title) {
			TD.SandDock.TabbedDocument td = new TD.SandDock.TabbedDocument(this.sandDockManager1, c, title);
			td.Closing += new TD.SandDock.DockControlClosingEventHandler(this.td_Closing);
			td.Open();
			return td;
		}
		/// <summary>
		/// Picks the host type from the mode fixed at startup. Callers test the returned Control's
		/// type to learn which host they got.
		/// </summary>
		public System.Windows.Forms.Control AddWindow(System.Windows.Forms.Control c, System.String title) {
			if (objHost.LocalSettings.UseMDI) {
				return AddWindowAsForm(c, title);
			} else {
				return AddWindowAsTabbed(c, title);
			}
		}
		/// <summary>
		/// The assignment to e.Cancel is intentional: TestForClose returns true when the close
		/// should be cancelled. Clearing Controls detaches the hosted control, leaving its Parent
		/// null so the Show methods build a new host next time.
		/// </summary>
		void frmMaps_Closing(object sender, CancelEventArgs e) {
            if (e.Cancel = TestForClose(sender))
                return; //don't destroy the list otherwise!
			((Form)sender).Controls.Clear();
		}
		/// <summary>
		/// The browser is built here, not in InitializeComponent, and gets no parent until
		/// ShowMapBrowser hosts it. It shares the menu-loop handlers, so its menus also disable the
		/// start page while they are open.
		/// </summary>
		void CreateMapBrowser() {
			this.mpbMapBrowser = new GarleTra.HEKPlus.MapBrowse();
			this.mpbMapBrowser.BackColor = System.Drawing.SystemColors.Control;
			// The browser starts with no map selected.
			this.mpbMapBrowser.CurrentMap = null;
			this.mpbMapBrowser.CurrentMapIndex = 0;
			this.mpbMapBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mpbMapBrowser.DockPadding.All = 2;
			this.mpbMapBrowser.Location = new System.Drawing.Point(0, 0);
			this.mpbMapBrowser.Name = "mpbMapBrowser";
			this.mpbMapBrowser.TabIndex = 2;
			this.mpbMapBrowser.EnterMenuLoop += new System.EventHandler(this.mnuBarMain_EnterMenuLoop);
			this.mpbMapBrowser.ExitMenuLoop += new System.EventHandler(this.mnuBarMain_ExitMenuLoop);
			this.visualStyleProvider1.SetVisualStyleSupport(this.mpbMapBrowser, true);
			this.mpbMapBrowser.MapChange += new System.EventHandler(this.mpbMapBrowser_MapChange);
		}
		/// <summary>
		/// A null Parent means the explorer was never shown or its host was closed; the closing
		/// handlers clear Controls, which detaches it.
		/// </summary>
		void ShowMapBrowser() {
			if (mpbMapBrowser.Parent == null) {
				Control c = AddWindow(mpbMapBrowser, "Map Explorer");
				// A form host gets a 640x480 size and an icon built from the menu image; a tabbed
				// host gets a copy of that image as its tab image.
				if (c.GetType() == typeof(System.Windows.Forms.Form)) {
					((Form)c).Size = new System.Drawing.Size(640, 480);
					((Form)c).Icon = (Icon)System.Drawing.Icon.FromHandle(new Bitmap(mnuViewMaps.Image).GetHicon()).Clone();
				} else
					((TD.SandDock.TabbedDocument)c).TabImage = (Image)mnuViewMaps.Image.Clone();
			} else {
				Control c = mpbMapBrowser.Parent;
				if (c.GetType() == typeof(System.Windows.Forms.Form)) {
					((Form)c).Activate();
				} else {
					((TD.SandDock.TabbedDocument)c).Select();
				}
			}
		}
		/// <summary>
		/// The Start Page's events go to the Open dialog, to OpenMap for recent-map clicks, and to
		/// the updater launch.
		/// </summary>
		void CreateWebBrowser() {
			hekpn = new global::HEKPlus.HEKPlusNews();
			hekpn.BackColor = System.Drawing.SystemColors.Control;
			hekpn.Dock = System.Windows.Forms.DockStyle.Fill;
			hekpn.DockPadding.All = 2;
			hekpn.Location = new System.Drawing.Point(0, 0);
			hekpn.Name = "hekpn";
			hekpn.OpenMapCalled += new System.EventHandler(menuFileOpen_Activate);
			hekpn.OpenChosenMapCalled += new global::HEKPlus.HEKPlusNews.HEKPlusMRUEventHandler(hekpn_OpenChosenMapCalled);
			hekpn.CheckForUpdatesClicked += new EventHandler(this.menuHelpCheckForUpdates_Activate);
			hekpn.TabIndex = 2;
			this.visualStyleProvider1.SetVisualStyleSupport(hekpn, true);
		}

		/// <summary>
		/// Same host logic as ShowMapBrowser, applied to the Start Page with its own menu image.
		/// </summary>
		void ShowWebBrowser() {
			if (hekpn.Parent == null) {
				Control c = AddWindow(hekpn, "Start Page");
				if (c.GetType() == typeof(System.Windows.Forms.Form)) {
					((Form)c).Size = new System.Drawing.Size(640, 480);
					((Form)c).Icon = (Icon)System.Drawing.Icon.FromHandle(new Bitmap(mnuViewWBShow.Image).GetHicon()).Clone();
				} else
					((TD.SandDock.TabbedDocument)c).TabImage = (Image)mnuViewWBShow.Image.Clone();
			} else {
				Control c = hekpn.Parent;
				if (c.GetType() == typeof(System.Windows.Forms.Form)) {
					((Form)c).Activate();
				} else {
					((TD.SandDock.TabbedDocument)c).Select();
				}
			}
		}
		/// <summary>
		/// Tabbed counterpart of frmMaps_Closing: it cancels on a refusal and otherwise detaches
		/// the hosted control.
		/// </summary>
		void td_Closing(object sender, TD.SandDock.DockControlClosingEventArgs e) {
            if (e.Cancel = TestForClose(sender))
                return; //don't destroy the list otherwise!
            ((TD.SandDock.TabbedDocument)sender).Controls.Clear();
		}

        /// <summary>
        /// Only the Map Explorer host with maps loaded asks for confirmation. Yes closes every map
        /// and lets the close go ahead; No cancels it.
        /// </summary>
        bool TestForClose(object sender)
        {
            // Parent is compared to sender by reference, so closing the Start Page or a plugin
            // host never prompts.
            if (mpbMapBrowser.Parent == sender && mpbMapBrowser.Maps.Count > 0)
            {
                if (MessageBox.Show("All maps will be closed, are you sure you would like to continue?", "Map Browser", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    CloseAllMaps();
                else
                    return true;
            }
            return false;
        }
		/// <summary>
		/// This item is visible only while the explorer host is active, so Parent is set here.
		/// After CloseAllMaps the map count is 0, so closing the host brings no prompt.
		/// </summary>
		private void mnuFileCloseAll_Activate(object sender, System.EventArgs e) {
			CloseAllMaps();
			if (mpbMapBrowser.Parent.GetType() == typeof(System.Windows.Forms.Form)) {
				((Form)mpbMapBrowser.Parent).Close();
			} else {
				((TD.SandDock.TabbedDocument)mpbMapBrowser.Parent).Close();
			}
		}

		/// <summary>
		/// Each pass closes the current Map. RemoveMap is expected to raise MapChange, which moves
		/// Map to the next remaining map, until the browser is empty.
		/// </summary>
		void CloseAllMaps() {
			do {
				if (Map != null) {
					Map.CloseMap();
					this.Text = "Halo Editing Kit Plus";
					mpbMapBrowser.RemoveMap(Map);
				}
			} while (mpbMapBrowser.Maps.Count > 0);
		}
		/// <summary>
		/// Visibility follows Map.ProgressBarInUse; once the bar is hidden nothing more is applied.
		/// Step mode advances by the bar's own step. Otherwise the range is set before Value, so
		/// the value lands inside the new range.
		/// </summary>
		void Map_ProgressUpdated(object sender, EventArgs e) {
			if (Map.ProgressBarInUse != pbProgressBar.Visible) {
				pbProgressBar.Visible = Map.ProgressBarInUse;
				if (pbProgressBar.Visible == false)
					return;
			}
			if (Map.ProgressBarStep) {
				pbProgressBar.PerformStep();
				pbProgressBar.Update();
			} else {
				if (Map.ProgressBarMaximum != pbProgressBar.Maximum)
					pbProgressBar.Maximum = Map.ProgressBarMaximum;
				if (Map.ProgressBarMinimum != pbProgressBar.Minimum)
					pbProgressBar.Minimum = Map.ProgressBarMinimum;
				pbProgressBar.Value = Map.ProgressBarValue;
			}
		}
		/// <summary>
		/// An empty status shows the default text. Update repaints the bar immediately rather than
		/// waiting for the message loop.
		/// </summary>
		private void Map_StatusUpdated(object sender, System.EventArgs e) {
			if (Map.StatusString == "")
				sbiMain.Text = "Halo Editing Kit Plus";
			else
				sbiMain.Text = Map.StatusString;
			stbStatusBar.Update();
		}

		/// <summary>
		/// Interval is 1 ms. Each tick sends any toolbar container or status bar that has moved off
		/// its edge to the back. The timer disables itself once every edge lines up, and
		/// DockingFinished turns it back on.
		/// </summary>
		private void tmrFixZOrder_Tick(object sender, System.EventArgs e) {
			//this timer has to be used since you can't find out when the docking manager has changed the zorder of a control manually.

			require_layout = false;
			// With the designer sizes, the top dock is 49 pixels tall, so the left dock has to
			// start at y 49 and end at the bottom dock's top.
			if (leftSandBarDock.Left != 0 || leftSandBarDock.Top != topSandBarDock.Height || leftSandBarDock.Bottom != bottomSandBarDock.Top) {
				require_layout = true;
				leftSandBarDock.SendToBack();
			}
			if (rightSandBarDock.Right != this.ClientRectangle.Right || rightSandBarDock.Top != topSandBarDock.Height || rightSandBarDock.Bottom != bottomSandBarDock.Top) {
				require_layout = true;
				rightSandBarDock.SendToBack();
			}
			if (bottomSandBarDock.Bottom != stbStatusBar.Top || bottomSandBarDock.Left != 0 || bottomSandBarDock.Right != this.ClientRectangle.Right) {
				require_layout = true;
				bottomSandBarDock.SendToBack();
			}
			if (stbStatusBar.Bottom != this.ClientRectangle.Bottom || stbStatusBar.Left != 0 || stbStatusBar.Right != this.ClientRectangle.Right) {
				require_layout = true;
				stbStatusBar.SendToBack();
			}
			if (topSandBarDock.Top != 0 || topSandBarDock.Left != 0 || topSandBarDock.Right != this.ClientRectangle.Right) {
				require_layout = true;
				topSandBarDock.SendToBack();
			}
			if (!require_layout)
				tmrFixZOrder.Enabled = false;
		}

		/// <summary>
		/// A finished drag may reorder controls, so the timer is turned back on to re-check the
		/// edges.
		/// </summary>
		private void sandDockManager1_DockingFinished(object sender, System.EventArgs e) {
			tmrFixZOrder.Enabled = true;
		}

		/// <summary>
		/// In MDI mode the built-in MDI window list and the layout commands are used. In tabbed
		/// mode those commands are hidden and one item per SandDock document is listed instead,
		/// grouped after them.
		/// </summary>
		private void mnuWindow_BeforePopup(object sender, TD.SandBar.MenuPopupEventArgs e) {
			if (ApplicationSettings.LocalSettings.UseMDI) {
				mnuTileHorz.Visible = true;
				mnuTileVert.Visible = true;
				mnuCascade.Visible = true;
				return;
			}

			// Rebuilt on each popup so that the previous popup's document entries are dropped; the
			// layout commands stay but are hidden.
			mnuWindow.Items.Clear();
			mnuWindow.Items.AddRange(new TD.SandBar.ToolbarItemBase[] { mnuTileHorz, mnuTileVert, mnuCascade });
			mnuTileHorz.Visible = false;
			mnuTileVert.Visible = false;
			mnuCascade.Visible = false;

			bool newone = true;
			foreach (TD.SandDock.DockControl c in sandDockManager1.Documents) {
				// Each entry keeps its document in Tag for menuDocumentActivate, which casts it to
				// TabbedDocument.
				TD.SandBar.MenuButtonItem mabi = new TD.SandBar.MenuButtonItem(c.TabText, new EventHandler(this.menuDocumentActivate));
				if (newone)
					mabi.BeginGroup = true;
				mabi.Image = c.TabImage;
				mabi.Tag = c;
				mnuWindow.Items.Add(mabi);
				newone = false;
			}

		}

		/// <summary>
		/// These three arrange the MDI children; they are visible only in MDI mode.
		/// </summary>
		private void mnuTileHorz_Activate(object sender, System.EventArgs e) {
			LayoutMdi(System.Windows.Forms.MdiLayout.TileHorizontal);
		}

		private void mnuCascade_Activate(object sender, System.EventArgs e) {
			LayoutMdi(System.Windows.Forms.MdiLayout.Cascade);
		}

		private void mnuTileVert_Activate(object sender, System.EventArgs e) {
			LayoutMdi(System.Windows.Forms.MdiLayout.TileVertical);
		}
		/// <summary>
		/// Re-opens the chosen tabbed document if it was closed, then selects it.
		/// </summary>
		void menuDocumentActivate(System.Object sender, System.EventArgs e) {
			((TD.SandDock.TabbedDocument)((TD.SandBar.MenuButtonItem)sender).Tag).Open();
			((TD.SandDock.TabbedDocument)((TD.SandBar.MenuButtonItem)sender).Tag).Select();
		}

		/// <summary>
		/// Saves the output pane's whole text with StreamWriter's default UTF-8 encoding, replacing
		/// any existing file.
		/// </summary>
		private void mnuSaveOutput_Activate(object sender, System.EventArgs e) {
			if (savSaveOutput.ShowDialog(this) == DialogResult.OK) {
				if (System.IO.File.Exists(savSaveOutput.FileName))
					System.IO.File.Delete(savSaveOutput.FileName);
				System.IO.StreamWriter sw = new System.IO.StreamWriter(savSaveOutput.FileName);
				sw.Write(txtOutput.Text);
				sw.Close();
			}
		}

		private void mnuView_BeforePopup(object sender, TD.SandBar.MenuPopupEventArgs e) {

		}
		/// <summary>
		/// The Environment folder is always added. The Plugins folder is added only when at least
		/// one plugin provides an options panel.
		/// </summary>
		public void ShowOptions(GarleTra.Interfaces.IOptionsPanel OptionsPanel) {
			// The panel argument goes to the form's constructor; the Tools menu passes null.
			Options.SettingsForm frm = new GarleTra.HEKPlus.Options.SettingsForm(OptionsPanel);
			this.AddOwnedForm(frm);
			Options.SettingsFormFolderNode enf = new GarleTra.HEKPlus.Options.SettingsFormFolderNode("Environment");
			Options.SettingsFormNode cn = new GarleTra.HEKPlus.Options.SettingsFormNode(new GarleTra.HEKPlus.Options.OptionsPanelGeneral(), "General");
			enf.Nodes.Add(cn);
			cn = new GarleTra.HEKPlus.Options.SettingsFormNode(new GarleTra.HEKPlus.Options.OptionsPanelFolders(), "Folders");
			enf.Nodes.Add(cn);
			frm.AddNode(enf);
			// enf is reused for the Plugins folder, and null means the folder has not been created
			// yet.
			enf = null;
			if (Plugins != null) {
				foreach (GarleTra.Host.PluginServices.AvailablePluginEx ap in Plugins) {
					if (ap.Plugin.OptionsPanel != null) {
						if (enf == null) {
							enf = new GarleTra.HEKPlus.Options.SettingsFormFolderNode("Plugins");
						}
						cn = new GarleTra.HEKPlus.Options.SettingsFormNode(ap.Plugin.OptionsPanel, ap.Plugin.OptionsPanelName);
						enf.Nodes.Add(cn);
					}
				}
			}
			if (enf != null)
				frm.AddNode(enf);
			frm.ShowDialog();
		}

		private void mnuToolsSettings_Activate(object sender, System.EventArgs e) {
			ShowOptions(null);
		}

		/// <summary>
		/// Only the first MRUCount slots are deleted. The menu itself is rebuilt the next time the
		/// File menu opens.
		/// </summary>
		private void menuFileRecentClear_Activate(object sender, System.EventArgs e) {
			int count = (int)ApplicationSettings.LocalSettings.HEKPlusRegistryKey.GetValue("MRUCount", 4);
			for (int i = 0; i < count; i++) {
				ApplicationSettings.LocalSettings.HEKPlusRegistryKey.DeleteValue("MRUItem" + i, false);
			}
		}

		private void mnuFile_BeforePopup(object sender, TD.SandBar.MenuPopupEventArgs e) {
			// The recent list is rebuilt first, so the submenu matches the registry on every
			// popup.
			UpdateMRU();
			// Close All Maps is shown, and Close is relabelled, only when the Map Explorer host is
			// the active window or tab; this is the same test "Close" uses.
			mnuFileCloseAll.Visible = ((objHost.LocalSettings.UseMDI && mpbMapBrowser.Parent != null && this.ActiveMdiChild == (Form)mpbMapBrowser.Parent) || (!objHost.LocalSettings.UseMDI && mpbMapBrowser.Parent != null && this.sandDockManager1.ActiveTabbedDocument == (TD.SandDock.TabbedDocument)mpbMapBrowser.Parent));
			if (mnuFileCloseAll.Visible)
				menuFileClose.Text = "&Close Map";
			else
				menuFileClose.Text = "&Close";
		}
		private void menuHelpCheckForUpdates_Activate(object sender, EventArgs e) {
			// The updater gets the running product version as its single argument.
			System.Diagnostics.Process.Start(Application.StartupPath + "\\HEKPlusUpdater.exe", Application.ProductVersion);
		}

		/// <summary>
		/// The dialog gets the open maps as an array copied from the explorer's list.
		/// </summary>
		private void mnuToolsMapProtect_Activate(object sender, EventArgs e) {
			MapProtector.MapProtectorForm mpForm = new GarleTra.HEKPlus.MapProtector.MapProtectorForm();
			mpForm.OpenMaps = (HaloMapIO.Map[])mpbMapBrowser.Maps.ToArray(typeof(HaloMapIO.Map));
			mpForm.ShowDialog(this);
			// The map changed by the protector is closed, removed, and then loaded again from its
			// file, so the browser shows what is now on disk. If loading fails, the map stays out
			// of the browser.
			if (mpForm.ChangedMap != null) {
				string filename = mpForm.ChangedMap.Filename;
				mpForm.ChangedMap.CloseMap();
				mpbMapBrowser.RemoveMap(mpForm.ChangedMap);
				Map = new HaloMapIO.Map(new GarleTra.HEKPlus.HaloMapIO.Map.OutputStringEventHandler(onMapOutput));
				Map.ProgressUpdated += new EventHandler(Map_ProgressUpdated);
				Map.StatusUpdated += new EventHandler(Map_StatusUpdated);
				if (Map.OpenMap(filename)) {
					mpbMapBrowser.AddMap(Map);
				}
			}
		}

		private void menuOutputGarleTra_Activate(object sender, EventArgs e) {
			GarleTraForm frm = new GarleTraForm();
			frm.ShowDialog();
		}

		/// <summary>
		/// Going through Close runs MainForm_Closing, so layout, plugin state and map closing
		/// happen on Exit too.
		/// </summary>
		private void menuFileExit_Activate(object sender, System.EventArgs e) {
			this.Close();
		}
		public void mnuViewMaps_Activate(object sender, System.EventArgs e) {
			ShowMapBrowser();
		}

		private void mnuViewWBShow_Activate(object sender, System.EventArgs e) {
			ShowWebBrowser();
		}

		/// <summary>
		/// A recent map chosen on the Start Page goes through OpenMap, so it also moves to the
		/// front of the recent list.
		/// </summary>
		private void hekpn_OpenChosenMapCalled(object sender, global::HEKPlus.HEKPlusMRUEventArgs e) {
			OpenMap(e.FileName);
		}
		/// <summary>
		/// The start page is disabled while a menu is open, and only if it is visible, then
		/// re-enabled when the menu loop ends.
		/// </summary>
		private void mnuBarMain_EnterMenuLoop(object sender, System.EventArgs e) {
			if (hekpn.Visible)
				hekpn.Enabled = false;
		}

		private void mnuBarMain_ExitMenuLoop(object sender, System.EventArgs e) {
			if (hekpn.Visible)
				hekpn.Enabled = true;
		}
		/// <summary>
		/// The sender is the plugin window itself; it is shown through the same path as its menu
		/// entry.
		/// </summary>
		void pluginWindow_OpenWindow(object sender, System.EventArgs e) {
			ActivateWindow((GarleTra.Interfaces.PluginWindow)sender);
		}
		private void menuToolsPlugins_Activate(object sender, System.EventArgs e) {
			global::HEKPlus.AddinManager aaf = new global::HEKPlus.AddinManager(Plugins);
			// Results are applied only on OK, and only to plugins whose active state actually
			// changed, so each one is loaded or unloaded once.
			if (aaf.ShowDialog() == DialogResult.OK && Plugins != null && Plugins.Length > 0) {
				global::HEKPlus.PluginResult[] prl = aaf.PluginResults;
				for (int i = 0; i < prl.Length; i++) {
					if (prl[i].Activate != prl[i].Plugin.PluginActive) {
						// The stored flag is updated before the load or unload runs.
						prl[i].Plugin.PluginActive = prl[i].Activate;

						if (prl[i].Activate) {
							LoadPlugin(prl[i].Plugin);
						} else {
							UnloadPlugin(prl[i].Plugin);
						}
					}
				}
			}
		}

		/// <summary>
		/// Starts the package tool from the application folder, with no arguments.
		/// </summary>
		private void mnuToolsPackageTool_Activate(object sender, System.EventArgs e) {
			System.Diagnostics.Process.Start(Application.StartupPath + "\\HEKPlusPackageTool.exe");
		}
	}
}
