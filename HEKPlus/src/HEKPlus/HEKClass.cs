/*
 * Main registers the exception handler, enables visual styles, finds plugins in the Plugins folder
 * beside the executable and runs MainForm with them. clsHost is the IHost given to plugins and
 * passes their requests on to the main form and the local settings. PluginResult pairs a plugin
 * with an activate flag.
 */
using System;
using System.Windows.Forms;
using GarleTra.Host;
using GarleTra.Interfaces;
using GarleTra.HEKPlus.Exceptions;

namespace HEKPlus
{
	public class PluginResult
	{
		public PluginServices.AvailablePluginEx Plugin;
		public bool Activate;

		public PluginResult(PluginServices.AvailablePluginEx p, bool a)
		{
			Plugin = p;
			Activate = a;
		}
	}
}

namespace GarleTra.HEKPlus
{
	internal class clsHost : GarleTra.Interfaces.IHost
	{
		public MainForm form;

		public clsHost(MainForm m)
		{
			form = m;
		}

		public IMainForm MainForm
		{
			get { return form; }
		}

		public ISettings LocalSettings
		{
			get { return ApplicationSettings.LocalSettings; }
		}

		public Microsoft.Win32.RegistryKey AppRegKey
		{
			get { return ApplicationSettings.LocalSettings.HEKPlusRegistryKey; }
		}

		public string PluginDataFolder
		{
			// The path is built from the startup directory, so it is always relative to the
			// install location.
			get { return Application.StartupPath + "\\Data\\Plugins"; }
		}

		public void ShowPluginOptions(IOptionsPanel op)
		{
			form.ShowOptions(op);
		}

		public string MapCheck
		{
			get { throw new NotImplementedException(); }
		}

		public IMapBrowserBase MapBrowser
		{
			get
			{
				return form.MapBrowser;
			}
		}
	}

	public class clsMain
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			// This runs before plugin discovery and form creation.
			ExceptionManager.AddHandler();

			Skybound.VisualStyles.VisualStyleProvider.EnableVisualStyles();
			
			// Plugins are matched by the full interface name, which is passed in as a string.
			PluginServices.AvailablePlugin[] ap = PluginServices.FindPlugins(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Plugins", "GarleTra.Interfaces.IPlugin");
			
			MainForm mc = new MainForm(ap);

			Application.Run(mc);
		}



	}
}
