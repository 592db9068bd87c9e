/*
 * A settings dialog where docking and toolbar styles are edited in a property grid while a small
 * sample layout shows the result live. The constructor loads the stored application settings into
 * the grid's options object and into the preview managers. Each grid edit copies the options
 * object into the preview managers. Apply copies the preview managers' renderers and docking
 * settings back into the application settings and calls PerformUpdate. The applied flag records
 * whether the current preview has been saved, and OK uses it to decide whether to apply first.
 * Renderer instances can be shared between the preview and the stored settings, so the Default and
 * Apply paths compare identity before disposing one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Reflection;

using TD.SandBar;
using TD.SandDock;
using TD.SandDock.Rendering;

using GarleTra.HEKPlus.Options;

namespace GarleTra.HEKPlus
{
	public class ViewCustomize : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel pnlPropGroupCon;
		private System.Windows.Forms.GroupBox grpProperties;
		private System.Windows.Forms.PropertyGrid prgPropertyGrid;
		/// <summary>
		/// Its DockSystemContainer is the preview panel, so these docks and tabbed documents live
		/// inside the dialog's preview and do not affect the form itself.
		/// </summary>
		private TD.SandDock.SandDockManager sandDockManager1;
		private TD.SandDock.DockableWindow prev_dcwDockableWindow1;
		private System.Windows.Forms.Panel pnlPreviewMainContainer;
		private System.Windows.Forms.GroupBox grpPreviewGroup;
		private System.Windows.Forms.Panel pnlPreviewContainerBorder;
		private System.Windows.Forms.Panel pnlPreviewContainer;
		private TD.SandBar.SandBarManager sandBarManager1;
		private TD.SandBar.ToolBarContainer leftSandBarDock;
		private TD.SandBar.ToolBarContainer rightSandBarDock;
		private TD.SandBar.ToolBarContainer bottomSandBarDock;
		private TD.SandBar.ToolBarContainer topSandBarDock;
		private TD.SandBar.StatusBar prev_sbStatusBar;
		private TD.SandBar.StatusBarItem prev_sbiMainItem;
		private TD.SandBar.MenuBar prev_mnbMainMenu;
		private TD.SandBar.MenuBarItem prev_mnuFile;
		private TD.SandBar.MenuBarItem prev_mnuEdit;
		private TD.SandBar.MenuBarItem prev_mnuView;
		private TD.SandBar.MenuBarItem prev_mnuWindow;
		private TD.SandBar.MenuBarItem prev_mnuHelp;
		private TD.SandBar.ToolBar prev_tbStandard;
		private TD.SandDock.DockableWindow prev_dcwDockableWindow2;
		private TD.SandDock.DockContainer dockContainer1;
		private System.Windows.Forms.Panel pnlPreviewSettings;
		private System.Windows.Forms.Button btnResetPreview;
		private System.Windows.Forms.Panel pnlMainFormPanel;
		private System.Windows.Forms.Panel pnlMasterSettings;
		private System.Windows.Forms.Splitter splWindowSplitter;
		private System.Windows.Forms.Button btnDefault;
		private System.Windows.Forms.Button btnShowHidePreview;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private TD.SandDock.DocumentContainer documentContainer1;
		private TD.SandDock.TabbedDocument prev_tbdTabbedDocument1;
		private TD.SandDock.TabbedDocument prev_tbdTabbedDocument2;
		private System.Windows.Forms.Button btnApply;

		/// <summary>
		/// Selected object of the property grid. It holds the user's choices, but Apply saves the
		/// preview managers' renderer objects, not values read from this object.
		/// </summary>
		private GarleTra.HEKPlus.Options.OptionsObject oobPropertyObject;
		/// <summary>
		/// Starts false and is set false by any grid edit or Default, and true by Apply. OK reads
		/// it to decide whether Apply still has to run.
		/// </summary>
		private bool applied;

		public ViewCustomize()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Copy style settings from options object
			//
			this.oobPropertyObject.SetRenderer(ApplicationSettings.LocalSettings.SandDockRenderer);
			this.oobPropertyObject.DockingManager = ApplicationSettings.LocalSettings.DockingManager;
			this.oobPropertyObject.DockingHints = ApplicationSettings.LocalSettings.DockingHints;
			// The setting stores MDI mode, so tabbed documents are its negation here and again
			// when saving.
			this.oobPropertyObject.UseTabbedDocuments = !ApplicationSettings.LocalSettings.SetMDINextStart;
			// Cleared after loading so that only edits made in the grid count as a document-mode
			// change when Apply runs.
			this.oobPropertyObject.TabbedChanged = false;

			//
			// Set Control preview styles
			//
			this.sandBarManager1.Renderer = ApplicationSettings.LocalSettings.SandBarRenderer;
			// The preview starts with the very renderer instance the main window uses, which is
			// why the dispose calls in Default and Apply first check that the instance differs.
			this.sandDockManager1.Renderer = ApplicationSettings.LocalSettings.SandDockRenderer;
			this.sandDockManager1.DockingManager = ApplicationSettings.LocalSettings.DockingManager;
			this.sandDockManager1.DockingHints = ApplicationSettings.LocalSettings.DockingHints;
			this.prev_sbStatusBar.Renderer = ApplicationSettings.LocalSettings.SandBarRenderer;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Form Designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlPropGroupCon = new System.Windows.Forms.Panel();
			this.grpProperties = new System.Windows.Forms.GroupBox();
			this.prgPropertyGrid = new System.Windows.Forms.PropertyGrid();
			this.oobPropertyObject = new GarleTra.HEKPlus.Options.OptionsObject();
			this.prev_mnuEdit = new TD.SandBar.MenuBarItem();
			this.sandDockManager1 = new TD.SandDock.SandDockManager();
			this.pnlPreviewContainer = new System.Windows.Forms.Panel();
			this.documentContainer1 = new TD.SandDock.DocumentContainer();
			this.prev_tbdTabbedDocument1 = new TD.SandDock.TabbedDocument();
			this.prev_tbdTabbedDocument2 = new TD.SandDock.TabbedDocument();
			this.dockContainer1 = new TD.SandDock.DockContainer();
			this.prev_dcwDockableWindow1 = new TD.SandDock.DockableWindow();
			this.prev_dcwDockableWindow2 = new TD.SandDock.DockableWindow();
			this.topSandBarDock = new TD.SandBar.ToolBarContainer();
			this.prev_mnbMainMenu = new TD.SandBar.MenuBar();
			this.prev_mnuFile = new TD.SandBar.MenuBarItem();
			this.prev_mnuView = new TD.SandBar.MenuBarItem();
			this.prev_mnuWindow = new TD.SandBar.MenuBarItem();
			this.prev_mnuHelp = new TD.SandBar.MenuBarItem();
			this.prev_tbStandard = new TD.SandBar.ToolBar();
			this.sandBarManager1 = new TD.SandBar.SandBarManager();
			this.leftSandBarDock = new TD.SandBar.ToolBarContainer();
			this.rightSandBarDock = new TD.SandBar.ToolBarContainer();
			this.bottomSandBarDock = new TD.SandBar.ToolBarContainer();
			this.prev_sbStatusBar = new TD.SandBar.StatusBar();
			this.prev_sbiMainItem = new TD.SandBar.StatusBarItem();
			this.pnlPreviewMainContainer = new System.Windows.Forms.Panel();
			this.grpPreviewGroup = new System.Windows.Forms.GroupBox();
			this.pnlPreviewContainerBorder = new System.Windows.Forms.Panel();
			this.pnlPreviewSettings = new System.Windows.Forms.Panel();
			this.btnResetPreview = new System.Windows.Forms.Button();
			this.btnShowHidePreview = new System.Windows.Forms.Button();
			this.pnlMainFormPanel = new System.Windows.Forms.Panel();
			this.splWindowSplitter = new System.Windows.Forms.Splitter();
			this.pnlMasterSettings = new System.Windows.Forms.Panel();
			this.btnApply = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnDefault = new System.Windows.Forms.Button();
			this.pnlPropGroupCon.SuspendLayout();
			this.grpProperties.SuspendLayout();
			this.pnlPreviewContainer.SuspendLayout();
			this.documentContainer1.SuspendLayout();
			this.dockContainer1.SuspendLayout();
			this.topSandBarDock.SuspendLayout();
			this.pnlPreviewMainContainer.SuspendLayout();
			this.grpPreviewGroup.SuspendLayout();
			this.pnlPreviewContainerBorder.SuspendLayout();
			this.pnlPreviewSettings.SuspendLayout();
			this.pnlMainFormPanel.SuspendLayout();
			this.pnlMasterSettings.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlPropGroupCon
			// 
			this.pnlPropGroupCon.Controls.Add(this.grpProperties);
			this.pnlPropGroupCon.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnlPropGroupCon.Location = new System.Drawing.Point(0, 0);
			this.pnlPropGroupCon.Name = "pnlPropGroupCon";
			this.pnlPropGroupCon.Size = new System.Drawing.Size(200, 438);
			this.pnlPropGroupCon.TabIndex = 0;
			// 
			// grpProperties
			// 
			this.grpProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grpProperties.Controls.Add(this.prgPropertyGrid);
			this.grpProperties.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpProperties.Location = new System.Drawing.Point(8, 8);
			this.grpProperties.Name = "grpProperties";
			this.grpProperties.Size = new System.Drawing.Size(192, 424);
			this.grpProperties.TabIndex = 0;
			this.grpProperties.TabStop = false;
			this.grpProperties.Text = "Properties";
			// 
			// prgPropertyGrid
			// 
			this.prgPropertyGrid.BackColor = System.Drawing.SystemColors.Control;
			this.prgPropertyGrid.CommandsVisibleIfAvailable = true;
			this.prgPropertyGrid.Cursor = System.Windows.Forms.Cursors.HSplit;
			this.prgPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.prgPropertyGrid.LargeButtons = false;
			this.prgPropertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.prgPropertyGrid.Location = new System.Drawing.Point(3, 16);
			this.prgPropertyGrid.Name = "prgPropertyGrid";
			this.prgPropertyGrid.SelectedObject = this.oobPropertyObject;
			this.prgPropertyGrid.Size = new System.Drawing.Size(186, 405);
			this.prgPropertyGrid.TabIndex = 0;
			this.prgPropertyGrid.Text = "propertyGrid1";
			this.prgPropertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
			this.prgPropertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
			this.prgPropertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.prgPropertyGrid_PropertyValueChanged);
			// 
			// oobPropertyObject
			// 
			this.oobPropertyObject.TabbedChanged = true;
			this.oobPropertyObject.UseTabbedDocuments = false;
			// 
			// prev_mnuEdit
			// 
			this.prev_mnuEdit.Text = "&Edit";
			// 
			// sandDockManager1
			// 
			this.sandDockManager1.DockingManager = TD.SandDock.DockingManager.Standard;
			this.sandDockManager1.DockSystemContainer = this.pnlPreviewContainer;
			this.sandDockManager1.OwnerForm = this;
			// 
			// pnlPreviewContainer
			// 
			this.pnlPreviewContainer.BackColor = System.Drawing.SystemColors.Control;
			this.pnlPreviewContainer.Controls.Add(this.documentContainer1);
			this.pnlPreviewContainer.Controls.Add(this.dockContainer1);
			this.pnlPreviewContainer.Controls.Add(this.topSandBarDock);
			this.pnlPreviewContainer.Controls.Add(this.leftSandBarDock);
			this.pnlPreviewContainer.Controls.Add(this.rightSandBarDock);
			this.pnlPreviewContainer.Controls.Add(this.bottomSandBarDock);
			this.pnlPreviewContainer.Controls.Add(this.prev_sbStatusBar);
			this.pnlPreviewContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlPreviewContainer.Location = new System.Drawing.Point(8, 8);
			this.pnlPreviewContainer.Name = "pnlPreviewContainer";
			this.pnlPreviewContainer.Size = new System.Drawing.Size(432, 349);
			this.pnlPreviewContainer.TabIndex = 0;
			// 
			// documentContainer1
			// 
			this.documentContainer1.Controls.Add(this.prev_tbdTabbedDocument1);
			this.documentContainer1.Controls.Add(this.prev_tbdTabbedDocument2);
			this.documentContainer1.LayoutSystem = new TD.SandDock.SplitLayoutSystem(250, 400, System.Windows.Forms.Orientation.Horizontal, new TD.SandDock.LayoutSystemBase[] {
																																  new TD.SandDock.DocumentLayoutSystem(286, 287, new TD.SandDock.DockControl[] {
																																																			   this.prev_tbdTabbedDocument1,
																																																			   this.prev_tbdTabbedDocument2}, this.prev_tbdTabbedDocument1)});
			this.documentContainer1.Location = new System.Drawing.Point(0, 41);
			this.documentContainer1.Manager = this.sandDockManager1;
			this.documentContainer1.Name = "documentContainer1";
			this.documentContainer1.Size = new System.Drawing.Size(288, 289);
			this.documentContainer1.TabIndex = 1;
			// 
			// prev_tbdTabbedDocument1
			// 
			this.prev_tbdTabbedDocument1.FloatingSize = new System.Drawing.Size(550, 400);
			this.prev_tbdTabbedDocument1.Guid = new System.Guid("67635459-0f55-419b-baa1-801d30a4737e");
			this.prev_tbdTabbedDocument1.Location = new System.Drawing.Point(3, 23);
			this.prev_tbdTabbedDocument1.Name = "prev_tbdTabbedDocument1";
			this.prev_tbdTabbedDocument1.Size = new System.Drawing.Size(282, 263);
			this.prev_tbdTabbedDocument1.TabIndex = 0;
			this.prev_tbdTabbedDocument1.Text = "tabbedDocument1";
			// 
			// prev_tbdTabbedDocument2
			// 
			this.prev_tbdTabbedDocument2.FloatingSize = new System.Drawing.Size(550, 400);
			this.prev_tbdTabbedDocument2.Guid = new System.Guid("3a42ba57-b079-48a2-adf9-9beb14f6fee5");
			this.prev_tbdTabbedDocument2.Location = new System.Drawing.Point(3, 23);
			this.prev_tbdTabbedDocument2.Name = "prev_tbdTabbedDocument2";
			this.prev_tbdTabbedDocument2.Size = new System.Drawing.Size(282, 263);
			this.prev_tbdTabbedDocument2.TabIndex = 1;
			this.prev_tbdTabbedDocument2.Text = "tabbedDocument2";
			// 
			// dockContainer1
			// 
			this.dockContainer1.Controls.Add(this.prev_dcwDockableWindow1);
			this.dockContainer1.Controls.Add(this.prev_dcwDockableWindow2);
			this.dockContainer1.Dock = System.Windows.Forms.DockStyle.Right;
			this.dockContainer1.LayoutSystem = new TD.SandDock.SplitLayoutSystem(250, 400, System.Windows.Forms.Orientation.Horizontal, new TD.SandDock.LayoutSystemBase[] {
																																 new TD.SandDock.ControlLayoutSystem(140, 289, new TD.SandDock.DockControl[] {
																																																				  this.prev_dcwDockableWindow1,
																																																				  this.prev_dcwDockableWindow2}, this.prev_dcwDockableWindow2, false)});
			this.dockContainer1.Location = new System.Drawing.Point(288, 41);
			this.dockContainer1.Manager = this.sandDockManager1;
			this.dockContainer1.Name = "dockContainer1";
			this.dockContainer1.Size = new System.Drawing.Size(144, 289);
			this.dockContainer1.TabIndex = 2;
			// 
			// prev_dcwDockableWindow1
			// 
			this.prev_dcwDockableWindow1.AllowClose = false;
			this.prev_dcwDockableWindow1.AllowFloat = false;
			this.prev_dcwDockableWindow1.BorderStyle = TD.SandDock.Rendering.BorderStyle.Flat;
			this.prev_dcwDockableWindow1.Guid = new System.Guid("deb02a09-fa78-4455-a010-c96037f24a21");
			this.prev_dcwDockableWindow1.Location = new System.Drawing.Point(5, 18);
			this.prev_dcwDockableWindow1.Name = "prev_dcwDockableWindow1";
			this.prev_dcwDockableWindow1.ShowOptions = false;
			this.prev_dcwDockableWindow1.Size = new System.Drawing.Size(138, 249);
			this.prev_dcwDockableWindow1.TabIndex = 0;
			this.prev_dcwDockableWindow1.Text = "Example1";
			// 
			// prev_dcwDockableWindow2
			// 
			this.prev_dcwDockableWindow2.AllowClose = false;
			this.prev_dcwDockableWindow2.AllowFloat = false;
			this.prev_dcwDockableWindow2.BorderStyle = TD.SandDock.Rendering.BorderStyle.Flat;
			this.prev_dcwDockableWindow2.Guid = new System.Guid("1a5289b8-e047-4947-a093-02ffba6e7ade");
			this.prev_dcwDockableWindow2.Location = new System.Drawing.Point(5, 18);
			this.prev_dcwDockableWindow2.Name = "prev_dcwDockableWindow2";
			this.prev_dcwDockableWindow2.ShowOptions = false;
			this.prev_dcwDockableWindow2.Size = new System.Drawing.Size(138, 249);
			this.prev_dcwDockableWindow2.TabIndex = 0;
			this.prev_dcwDockableWindow2.Text = "Example 2";
			// 
			// topSandBarDock
			// 
			this.topSandBarDock.Controls.Add(this.prev_mnbMainMenu);
			this.topSandBarDock.Controls.Add(this.prev_tbStandard);
			this.topSandBarDock.Dock = System.Windows.Forms.DockStyle.Top;
			this.topSandBarDock.Guid = new System.Guid("37078ea9-ff0d-492d-b3e1-06f79dd18875");
			this.topSandBarDock.Location = new System.Drawing.Point(0, 0);
			this.topSandBarDock.Manager = this.sandBarManager1;
			this.topSandBarDock.Name = "topSandBarDock";
			this.topSandBarDock.Size = new System.Drawing.Size(432, 41);
			this.topSandBarDock.TabIndex = 7;
			// 
			// prev_mnbMainMenu
			// 
			this.prev_mnbMainMenu.Guid = new System.Guid("00525f57-4e09-4b90-85d4-b4b5f9913500");
			this.prev_mnbMainMenu.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
																					 this.prev_mnuFile,
																					 this.prev_mnuEdit,
																					 this.prev_mnuView,
																					 this.prev_mnuWindow,
																					 this.prev_mnuHelp});
			this.prev_mnbMainMenu.Location = new System.Drawing.Point(2, 0);
			this.prev_mnbMainMenu.Movable = false;
			this.prev_mnbMainMenu.Name = "prev_mnbMainMenu";
			this.prev_mnbMainMenu.OwnerForm = this;
			this.prev_mnbMainMenu.Size = new System.Drawing.Size(430, 23);
			this.prev_mnbMainMenu.TabIndex = 0;
			this.prev_mnbMainMenu.Tearable = false;
			this.prev_mnbMainMenu.Text = "menuBar1";
			// 
			// prev_mnuFile
			// 
			this.prev_mnuFile.Text = "&File";
			// 
			// prev_mnuView
			// 
			this.prev_mnuView.Text = "&View";
			// 
			// prev_mnuWindow
			// 
			this.prev_mnuWindow.Text = "&Window";
			// 
			// prev_mnuHelp
			// 
			this.prev_mnuHelp.Text = "&Help";
			// 
			// prev_tbStandard
			// 
			this.prev_tbStandard.DockLine = 1;
			this.prev_tbStandard.Guid = new System.Guid("6ec13c6e-1a05-4686-a610-c0e7e2947210");
			this.prev_tbStandard.Location = new System.Drawing.Point(2, 23);
			this.prev_tbStandard.Name = "prev_tbStandard";
			this.prev_tbStandard.Size = new System.Drawing.Size(24, 18);
			this.prev_tbStandard.TabIndex = 1;
			this.prev_tbStandard.Tearable = false;
			this.prev_tbStandard.Text = "Standard";
			// 
			// sandBarManager1
			// 
			this.sandBarManager1.OwnerForm = this;
			this.sandBarManager1.Renderer = new TD.SandBar.WhidbeyRenderer();
			// 
			// leftSandBarDock
			// 
			this.leftSandBarDock.Dock = System.Windows.Forms.DockStyle.Left;
			this.leftSandBarDock.Guid = new System.Guid("c0083df1-782d-437f-8c6a-d28d3490f37f");
			this.leftSandBarDock.Location = new System.Drawing.Point(0, 0);
			this.leftSandBarDock.Manager = this.sandBarManager1;
			this.leftSandBarDock.Name = "leftSandBarDock";
			this.leftSandBarDock.Size = new System.Drawing.Size(0, 330);
			this.leftSandBarDock.TabIndex = 4;
			// 
			// rightSandBarDock
			// 
			this.rightSandBarDock.Dock = System.Windows.Forms.DockStyle.Right;
			this.rightSandBarDock.Guid = new System.Guid("fe32ffd7-b3ea-4b1d-a1ab-66e2d46cae87");
			this.rightSandBarDock.Location = new System.Drawing.Point(432, 0);
			this.rightSandBarDock.Manager = this.sandBarManager1;
			this.rightSandBarDock.Name = "rightSandBarDock";
			this.rightSandBarDock.Size = new System.Drawing.Size(0, 330);
			this.rightSandBarDock.TabIndex = 0;
			// 
			// bottomSandBarDock
			// 
			this.bottomSandBarDock.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomSandBarDock.Guid = new System.Guid("dff66317-ef8f-46f0-aa55-c5c6dd38def6");
			this.bottomSandBarDock.Location = new System.Drawing.Point(0, 330);
			this.bottomSandBarDock.Manager = this.sandBarManager1;
			this.bottomSandBarDock.Name = "bottomSandBarDock";
			this.bottomSandBarDock.Size = new System.Drawing.Size(432, 0);
			this.bottomSandBarDock.TabIndex = 3;
			// 
			// prev_sbStatusBar
			// 
			this.prev_sbStatusBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.prev_sbStatusBar.Guid = new System.Guid("6d2f2b22-97ff-451c-aa8d-0f04753350d8");
			this.prev_sbStatusBar.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
																					 this.prev_sbiMainItem});
			this.prev_sbStatusBar.Location = new System.Drawing.Point(0, 330);
			this.prev_sbStatusBar.Name = "prev_sbStatusBar";
			this.prev_sbStatusBar.OwnerForm = this;
			this.prev_sbStatusBar.ShowGripper = false;
			this.prev_sbStatusBar.Size = new System.Drawing.Size(432, 19);
			this.prev_sbStatusBar.TabIndex = 8;
			this.prev_sbStatusBar.Text = "statusBar1";
			// 
			// prev_sbiMainItem
			// 
			this.prev_sbiMainItem.Stretch = true;
			this.prev_sbiMainItem.Text = "Halo Editing Kit Plus";
			// 
			// pnlPreviewMainContainer
			// 
			this.pnlPreviewMainContainer.Controls.Add(this.grpPreviewGroup);
			this.pnlPreviewMainContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlPreviewMainContainer.Location = new System.Drawing.Point(208, 0);
			this.pnlPreviewMainContainer.Name = "pnlPreviewMainContainer";
			this.pnlPreviewMainContainer.Size = new System.Drawing.Size(464, 438);
			this.pnlPreviewMainContainer.TabIndex = 2;
			// 
			// grpPreviewGroup
			// 
			this.grpPreviewGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grpPreviewGroup.Controls.Add(this.pnlPreviewContainerBorder);
			this.grpPreviewGroup.Controls.Add(this.pnlPreviewSettings);
			this.grpPreviewGroup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpPreviewGroup.Location = new System.Drawing.Point(0, 8);
			this.grpPreviewGroup.Name = "grpPreviewGroup";
			this.grpPreviewGroup.Size = new System.Drawing.Size(454, 424);
			this.grpPreviewGroup.TabIndex = 0;
			this.grpPreviewGroup.TabStop = false;
			this.grpPreviewGroup.Text = "Preview";
			// 
			// pnlPreviewContainerBorder
			// 
			this.pnlPreviewContainerBorder.BackColor = System.Drawing.SystemColors.ControlDark;
			this.pnlPreviewContainerBorder.Controls.Add(this.pnlPreviewContainer);
			this.pnlPreviewContainerBorder.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlPreviewContainerBorder.DockPadding.All = 8;
			this.pnlPreviewContainerBorder.Location = new System.Drawing.Point(3, 16);
			this.pnlPreviewContainerBorder.Name = "pnlPreviewContainerBorder";
			this.pnlPreviewContainerBorder.Size = new System.Drawing.Size(448, 365);
			this.pnlPreviewContainerBorder.TabIndex = 0;
			// 
			// pnlPreviewSettings
			// 
			this.pnlPreviewSettings.Controls.Add(this.btnResetPreview);
			this.pnlPreviewSettings.Controls.Add(this.btnShowHidePreview);
			this.pnlPreviewSettings.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlPreviewSettings.Location = new System.Drawing.Point(3, 381);
			this.pnlPreviewSettings.Name = "pnlPreviewSettings";
			this.pnlPreviewSettings.Size = new System.Drawing.Size(448, 40);
			this.pnlPreviewSettings.TabIndex = 1;
			// 
			// btnResetPreview
			// 
			this.btnResetPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnResetPreview.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnResetPreview.Location = new System.Drawing.Point(344, 8);
			this.btnResetPreview.Name = "btnResetPreview";
			this.btnResetPreview.Size = new System.Drawing.Size(88, 23);
			this.btnResetPreview.TabIndex = 1;
			this.btnResetPreview.Text = "Reset Preview";
			this.btnResetPreview.Click += new System.EventHandler(this.btnResetPreview_Click);
			// 
			// btnShowHidePreview
			// 
			this.btnShowHidePreview.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnShowHidePreview.Location = new System.Drawing.Point(8, 8);
			this.btnShowHidePreview.Name = "btnShowHidePreview";
			this.btnShowHidePreview.Size = new System.Drawing.Size(128, 23);
			this.btnShowHidePreview.TabIndex = 0;
			this.btnShowHidePreview.Text = "Hide / Show Preview";
			this.btnShowHidePreview.Click += new System.EventHandler(this.btnShowHidePreview_Click);
			// 
			// pnlMainFormPanel
			// 
			this.pnlMainFormPanel.Controls.Add(this.pnlPreviewMainContainer);
			this.pnlMainFormPanel.Controls.Add(this.splWindowSplitter);
			this.pnlMainFormPanel.Controls.Add(this.pnlPropGroupCon);
			this.pnlMainFormPanel.Controls.Add(this.pnlMasterSettings);
			this.pnlMainFormPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlMainFormPanel.Location = new System.Drawing.Point(0, 0);
			this.pnlMainFormPanel.Name = "pnlMainFormPanel";
			this.pnlMainFormPanel.Size = new System.Drawing.Size(672, 478);
			this.pnlMainFormPanel.TabIndex = 4;
			// 
			// splWindowSplitter
			// 
			this.splWindowSplitter.Location = new System.Drawing.Point(200, 0);
			this.splWindowSplitter.Name = "splWindowSplitter";
			this.splWindowSplitter.Size = new System.Drawing.Size(8, 438);
			this.splWindowSplitter.TabIndex = 1;
			this.splWindowSplitter.TabStop = false;
			// 
			// pnlMasterSettings
			// 
			this.pnlMasterSettings.Controls.Add(this.btnApply);
			this.pnlMasterSettings.Controls.Add(this.btnOk);
			this.pnlMasterSettings.Controls.Add(this.btnCancel);
			this.pnlMasterSettings.Controls.Add(this.btnDefault);
			this.pnlMasterSettings.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlMasterSettings.Location = new System.Drawing.Point(0, 438);
			this.pnlMasterSettings.Name = "pnlMasterSettings";
			this.pnlMasterSettings.Size = new System.Drawing.Size(672, 40);
			this.pnlMasterSettings.TabIndex = 3;
			// 
			// btnApply
			// 
			this.btnApply.Enabled = false;
			this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnApply.Location = new System.Drawing.Point(592, 8);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(72, 23);
			this.btnApply.TabIndex = 3;
			this.btnApply.Text = "Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOk.Location = new System.Drawing.Point(432, 8);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(72, 23);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(512, 8);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// btnDefault
			// 
			this.btnDefault.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDefault.Location = new System.Drawing.Point(8, 8);
			this.btnDefault.Name = "btnDefault";
			this.btnDefault.Size = new System.Drawing.Size(64, 23);
			this.btnDefault.TabIndex = 0;
			this.btnDefault.Text = "Default";
			this.btnDefault.Click += new System.EventHandler(this.btnDefault_Click);
			// 
			// ViewCustomize
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(672, 478);
			this.Controls.Add(this.pnlMainFormPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ViewCustomize";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "View Customize";
			this.pnlPropGroupCon.ResumeLayout(false);
			this.grpProperties.ResumeLayout(false);
			this.pnlPreviewContainer.ResumeLayout(false);
			this.documentContainer1.ResumeLayout(false);
			this.dockContainer1.ResumeLayout(false);
			this.topSandBarDock.ResumeLayout(false);
			this.pnlPreviewMainContainer.ResumeLayout(false);
			this.grpPreviewGroup.ResumeLayout(false);
			this.pnlPreviewContainerBorder.ResumeLayout(false);
			this.pnlPreviewSettings.ResumeLayout(false);
			this.pnlMainFormPanel.ResumeLayout(false);
			this.pnlMasterSettings.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Only the arrangement of bars and docks is restored here; renderers and docking options
		/// in the preview keep their current values.
		/// </summary>
		private void btnResetPreview_Click(object sender, System.EventArgs e)
		{
			// Set Layout
			Assembly asm = Assembly.GetExecutingAssembly();
			// The resource holds two length-prefixed ASCII strings, the SandBar layout first and
			// then the SandDock layout. If the resource is missing, the preview is left unchanged.
			Stream strLayout = asm.GetManifestResourceStream(asm.GetName().Name + ".Options.Resources.Layout.cfg");
			if(strLayout != null)
			{
				// Read sandbar info
				BinaryReader sbReader = new BinaryReader(strLayout, System.Text.Encoding.ASCII);

				// Set layouts
				this.sandBarManager1.SetLayout(sbReader.ReadString());
				// This must stay the second read, because the reader is positioned after the
				// SandBar string.
				this.sandDockManager1.SetLayout(sbReader.ReadString());

				// Close reader
				sbReader.Close();
			}
		}

		/// <summary>
		/// Rebuilds the preview from the whole options object rather than only the changed
		/// property. The bar renderer is not a grid value; it is derived from the dock renderer
		/// chosen in the grid.
		/// </summary>
		private void prgPropertyGrid_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{
			// Activate apply button
			this.applied = false;
			this.btnApply.Enabled = true;
			this.btnApply.Invalidate();

			// Set sand dock preview styles
			this.sandDockManager1.Renderer = oobPropertyObject.GetRenderer();
			// Hints and manager are copied before the bar renderer is derived, but the derivation
			// depends only on the dock renderer set just above.
			this.sandDockManager1.DockingHints = oobPropertyObject.DockingHints;
			this.sandDockManager1.DockingManager = oobPropertyObject.DockingManager;

			// Set sandbar preview styles
			this.sandBarManager1.Renderer = SandBarRendererFor(this.sandDockManager1.Renderer);

			// Sync status bars
			this.prev_sbStatusBar.Renderer = this.sandBarManager1.Renderer;
		}

		/// <summary>
		/// The bars' renderer that goes with a renderer of the docks.
		/// </summary>
		internal static TD.SandBar.IToolBarRenderer SandBarRendererFor(TD.SandDock.Rendering.RendererBase renderer)
		{
			// Types are compared exactly, so a subclass of one of these renderers falls through to
			// the last branch. For example an Office2003 dock renderer yields a new Office2003 bar
			// renderer, while an unlisted type yields the HEKPlus renderer. Each call creates a
			// new instance.
			if(renderer.GetType() == typeof(TD.SandDock.Rendering.EverettRenderer))
			{
				return new TD.SandBar.Office2002Renderer();
			}
			else if(renderer.GetType() == typeof(TD.SandDock.Rendering.Office2003Renderer))
			{
				return new TD.SandBar.Office2003Renderer();
			}
			else if(renderer.GetType() == typeof(TD.SandDock.Rendering.WhidbeyRenderer))
			{
				return new TD.SandBar.WhidbeyRenderer();
			}
			else
			{
				return new GarleTra.HEKPlus.SandBar.HEKPlusRenderer();
			}
		}

		/// <summary>
		/// Unlike a grid edit, this builds fresh Whidbey renderers and standard docking values
		/// first, then copies them into the options object, so preview and grid end up showing the
		/// same state.
		/// </summary>
		private void btnDefault_Click(object sender, System.EventArgs e)
		{
			// Activate apply button, as a change in the grid does
			this.applied = false;
			this.btnApply.Enabled = true;

			// Default settings; the renderer that the main window still uses is not disposed
			if(this.sandDockManager1.Renderer != ApplicationSettings.LocalSettings.SandDockRenderer)
				this.sandDockManager1.Renderer.Dispose();
			// The bar renderer is replaced before the status bar takes it, so both preview bars
			// share this one new instance.
			this.sandBarManager1.Renderer = new TD.SandBar.WhidbeyRenderer();
			this.sandDockManager1.Renderer = new TD.SandDock.Rendering.WhidbeyRenderer();
			this.prev_sbStatusBar.Renderer = this.sandBarManager1.Renderer;
			this.sandDockManager1.DockingManager = TD.SandDock.DockingManager.Standard;
			this.sandDockManager1.DockingHints = TD.SandDock.DockingHints.TranslucentFill;

			// Reset properties
			this.oobPropertyObject.DockingHints = this.sandDockManager1.DockingHints;
			this.oobPropertyObject.DockingManager = this.sandDockManager1.DockingManager;
			// The grid values are pushed back from the manager so that both show the same
			// defaults.
			this.oobPropertyObject.SetRenderer(this.sandDockManager1.Renderer);
			// Reassigning the selected object makes the grid reread the values changed in code.
			this.prgPropertyGrid.SelectedObject = this.oobPropertyObject;
		}

		/// <summary>
		/// The button's Tag holds the state: null or 0 means the preview is shown, 1 means hidden.
		/// On the first click Tag is null, so the preview is hidden and the caption changes from
		/// its designer text to Show Preview.
		/// </summary>
		private void btnShowHidePreview_Click(object sender, System.EventArgs e)
		{
			// Set show and hide layout
			if(this.btnShowHidePreview.Tag == null || (int)this.btnShowHidePreview.Tag == 0)
			{
				// Hide
				this.btnShowHidePreview.Tag = 1;
				this.btnShowHidePreview.Text = "Show Preview";
				this.pnlPreviewContainer.Visible = false;
			}
			else
			{
				// Show
				this.btnShowHidePreview.Tag = 0;
				this.btnShowHidePreview.Text = "Hide Preview";
				this.pnlPreviewContainer.Visible = true;
			}
		}

		/// <summary>
		/// The button also carries DialogResult.OK from the designer, so the dialog closes with OK
		/// after this handler, whether or not Apply ran.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// Check apply
			if(!this.applied)
			{
				// OK saves pending grid edits through the Apply handler before closing.
				this.btnApply.PerformClick();
			}

			// Close
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// The stored dock renderer is disposed before its reference is overwritten below; after
		/// the assignment the old instance would no longer be reachable from the settings.
		/// </summary>
		private void btnApply_Click(object sender, System.EventArgs e)
		{
			// Deactivate apply button
			this.applied = true;
			this.btnApply.Enabled = false;
			this.btnApply.Invalidate();

			// Dispose, unless the same renderer is applied again
			if(ApplicationSettings.LocalSettings.SandDockRenderer != this.sandDockManager1.Renderer)
				ApplicationSettings.LocalSettings.SandDockRenderer.Dispose();

			// Save values
			ApplicationSettings.LocalSettings.SandBarRenderer = this.sandBarManager1.Renderer;
			// Renderers are stored by reference, so the preview managers and the application
			// settings now share these instances until the next change.
			ApplicationSettings.LocalSettings.SandDockRenderer = this.sandDockManager1.Renderer;
			ApplicationSettings.LocalSettings.DockingManager = this.sandDockManager1.DockingManager;
			ApplicationSettings.LocalSettings.DockingHints = this.sandDockManager1.DockingHints;
			// The setting is stored as MDI mode, so the tabbed choice is inverted when saved.
			ApplicationSettings.LocalSettings.SetMDINextStart = !this.oobPropertyObject.UseTabbedDocuments;
			// The document mode is only read at startup, so the user is told once and the flag is
			// cleared to avoid repeating the message on later applies.
			if(this.oobPropertyObject.TabbedChanged)
			{
				// TabbedChanged is cleared by the constructor after loading, so this message
				// appears only after the user changed the document mode in the grid during this
				// dialog.
				MessageBox.Show("Changes to the document interface will not take place until HEKPlus is restarted", "Document Interface Changed...");
				this.oobPropertyObject.TabbedChanged = false;
			}

			// Update changes
			ApplicationSettings.LocalSettings.PerformUpdate();
		}
	}
}
