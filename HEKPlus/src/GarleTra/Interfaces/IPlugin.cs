using System;
using System.Drawing;
using System.Windows.Forms;

namespace GarleTra.Interfaces
{
	/// <summary>
	/// What a plug-in gives the host: it is created from its class name, checked against
	/// MinVersion, handed the host through Initialize and asked for its windows.
	/// </summary>
	public interface IPlugin
	{
		void Initialize(IHost Host);
		string Name { get; }
		PluginWindow[] PluginWindows { get; }
		void Unload();
		Version MinVersion { get; }
		string Details { get; }
		string Author { get; }
		string Version { get; }
		bool LoadOnStart { get; }
		Icon Icon { get; }
		Control OptionsPanel { get; }
		string OptionsPanelName { get; }
	}

	/// <summary>
	/// What the host gives a plug-in.
	/// </summary>
	public interface IHost
	{
		IMainForm MainForm { get; }
		ISettings LocalSettings { get; }
		Microsoft.Win32.RegistryKey AppRegKey { get; }
		string PluginDataFolder { get; }
		void ShowPluginOptions(IOptionsPanel op);
		string MapCheck { get; }
		IMapBrowserBase MapBrowser { get; }
	}

	public interface IMainForm
	{
		void Output(string text);
		event EventHandler ToolMenuShown;
		TD.SandBar.MenuBarItem ToolMenu { get; }
		ProgressBar ProgressBar { get; }
		void ActivateProgressBar();
		void DeactivateProgressBar();
	}

	public interface ISettings
	{
		bool UseMDI { get; }
		bool SetMDINextStart { get; }
		TD.SandBar.IToolBarRenderer SandBarRenderer { get; }
		TD.SandDock.Rendering.RendererBase SandDockRenderer { get; }
		TD.SandDock.DockingManager DockingManager { get; }
		TD.SandDock.DockingHints DockingHints { get; }
	}

	/// <summary>
	/// A page of the Options dialog: Valid is asked of every page before any SaveSettings.
	/// </summary>
	public interface IOptionsPanel
	{
		void SaveSettings();
		bool Valid();
	}
}
