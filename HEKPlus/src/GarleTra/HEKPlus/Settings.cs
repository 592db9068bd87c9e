/*
 * Holds the application's settings. A registry key under LocalMachine is opened or created on
 * demand, and renderer and docking choices sit in static fields, so every instance shares them.
 * Two MDI flags are kept per instance, the version comes from Application.ProductVersion, and
 * PerformUpdate raises the Update event.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;


namespace GarleTra.HEKPlus
{	
	public class Settings : Interfaces.ISettings
	{
		public static string CompiledName = "CODENAME eft";
		public string RegistryPath  = "Software\\" + Application.CompanyName + "\\" + Application.ProductName;
		
		/// <summary>
		/// The key is opened writable, and CreateSubKey is called if it is absent. Each get returns
		/// a new RegistryKey object held by the caller.
		/// </summary>
		public RegistryKey HEKPlusRegistryKey{
			get{
				RegistryKey result = Registry.LocalMachine.OpenSubKey(RegistryPath, true);
				if (result == null)
					result = Registry.LocalMachine.CreateSubKey(RegistryPath);
				return result;
			}
		}
		
		
		
		#region UI Settings
		/// <summary>
		/// The backing fields are static, so setting a value through any instance changes what
		/// every instance returns.
		/// </summary>
		public static TD.SandBar.IToolBarRenderer sbren = new TD.SandBar.WhidbeyRenderer() ;
		public TD.SandBar.IToolBarRenderer SandBarRenderer{
			get{return sbren;}
			set{sbren = value;}
		}

		static TD.SandDock.DockingHints dh = TD.SandDock.DockingHints.TranslucentFill;
		public TD.SandDock.DockingHints DockingHints{
			get{return dh;}
			set{dh = value;}
		}

		
		static TD.SandDock.DockingManager dm = TD.SandDock.DockingManager.Standard;
		public TD.SandDock.DockingManager DockingManager{
			get{return dm;}
			set{dm = value;}
		}

		static TD.SandDock.Rendering.RendererBase sdren = new TD.SandDock.Rendering.WhidbeyRenderer();
		public TD.SandDock.Rendering.RendererBase SandDockRenderer{
			get{return sdren;}
			// The old renderer is disposed before another one is stored, so it must not be used
			// again elsewhere.
			set{if(sdren != value)sdren.Dispose();sdren = value;}
		}
		#endregion
		
		#region UI Behaviour Settings
		bool setMDINextStart = false;
		public bool SetMDINextStart{
			get{return setMDINextStart;}
			set{setMDINextStart = value;}
		}
		
		bool useMDI = false;
		public bool UseMDI{
			get{return useMDI;}
			set{useMDI = value;}
		}
		
		#endregion

		public Version Version{
			get{return new Version( Application.ProductVersion);}
		}
		private EventHandler updateHandlers;
		
		/// <summary>
		/// Add and remove lock on this instance so that concurrent subscriptions cannot overwrite
		/// each other's combined delegate.
		/// </summary>
		public event EventHandler Update { add { lock(this){ updateHandlers = (EventHandler)System.Delegate.Combine(updateHandlers, value); }} remove { lock(this){ updateHandlers = (EventHandler)System.Delegate.Remove(updateHandlers, value); } } }
	
		protected void OnUpdate(EventArgs e)
		{
			// Handlers receive null as the sender, not this Settings instance.
			if(updateHandlers != null)updateHandlers(null, e);
		}
		
		public void PerformUpdate()
		{
			OnUpdate(new EventArgs());
		}

	}	
}
