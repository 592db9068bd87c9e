using System;
using System.ComponentModel;
using TD.SandDock;
using TD.SandDock.Rendering;
using GarleTra.HEKPlus.SandDock;

namespace GarleTra.HEKPlus.Options
{
	/// <summary>
	/// External options for the application. Inherits
	/// from component, passed as the Selected Object.
	/// <para>
	/// Whenever you feel like adding things to this
	/// object, you must do it on the getters and setters
	/// </para>
	/// </summary>
	[DesignerCategory("Component")]
	public class OptionsObject : System.ComponentModel.Component
	{
		private TD.SandDock.Rendering.RendererBase renderer;
		
		/// <summary>
		/// The assignement is using the /renderer/ member from SandDock
		/// and hence does NOT need to be dispose()d.
		/// </summary>
		/// <param name="r">The renderer to be used by HEKPlus</param>
		public void SetRenderer(RendererBase r)
		{
			renderer = r;
		}


		/// <summary>
		/// Gets the renderer currently in use.
		/// </summary>
		/// <returns></returns>
		public RendererBase GetRenderer()
		{
			return renderer;
		}

		/// <summary>
		/// The renderer used to calculate object metrics and draw contents.
		/// </summary>
		[DescriptionAttribute("The renderer used to calculate object metrics and draw contents."), 
			CategoryAttribute("Appearance"),
		DefaultValueAttribute(typeof(OptionsObjectRenderer), "Whidbey")]
		public OptionsObjectRenderer Renderer
		{
			get
			{
				// The type checks use exact matches, so a subclass of one of these renderers falls
				// through to HEKPlus.
				if(renderer.GetType() == typeof(EverettRenderer))
					return OptionsObjectRenderer.Everret;

				if(renderer.GetType() == typeof(Office2003Renderer))
					return OptionsObjectRenderer.Office2003;

				if(renderer.GetType() == typeof(WhidbeyRenderer))
					return OptionsObjectRenderer.Whidbey;

				// Any renderer not matched above, including HEKPlusRenderer, reports as HEKPlus.
				return OptionsObjectRenderer.HEKPlus;
			}

			set
			{
				// The current renderer is disposed before the replacement is built, unless it is
				// the one the main window uses (as given to SetRenderer).
				if(renderer != GarleTra.HEKPlus.ApplicationSettings.LocalSettings.SandDockRenderer)
					renderer.Dispose();
				
				// Each enum value maps to a new renderer instance; a value with no case leaves the
				// field holding the disposed renderer.
				switch (value)
				{
					case OptionsObjectRenderer.Everret:
						renderer = new EverettRenderer();
						break;
					
					case OptionsObjectRenderer.Office2003:
						renderer = new Office2003Renderer();
						break;
					
					case OptionsObjectRenderer.Whidbey:
						renderer = new WhidbeyRenderer();
						break;

					case OptionsObjectRenderer.HEKPlus:
						renderer = new HEKPlusRenderer();
						break;
				}
			}
		}

		
		/// <summary>
		/// The default here matches the DefaultValue attribute, so the property grid shows it as
		/// unchanged.
		/// </summary>
		private DockingManager dockingManager = DockingManager.Standard;
		/// <summary>
		/// Indicates the method of user interaction during a docking operation.
		/// </summary>
		[DefaultValueAttribute(typeof(DockingManager), "Standard"), 
			CategoryAttribute("Behaviour"),
		DescriptionAttribute("Indicates the method of user interaction during a docking operation.")]
		public DockingManager DockingManager
		{
			get
			{
				return dockingManager;
			}

			set
			{
				dockingManager = value;
			}
		}


		/// <summary>
		/// Kept in step with the DefaultValue of TranslucentFill so the grid does not mark it as
		/// modified.
		/// </summary>
		private DockingHints dockingHints = DockingHints.TranslucentFill;

		/// <summary>
		/// Indicates the type of visual artifacts drawn to the screen to indicate
		/// size and postion while docking
		/// </summary>
		[CategoryAttribute("Appearance"),
			DefaultValueAttribute(typeof(DockingHints), "TranslucentFill"),
		DescriptionAttribute("Indicates the type of visual artifacts drawn to the screen to indicate size and position while docking.")]
		public DockingHints DockingHints
		{
			get
			{
				return dockingHints;
			}
			set
			{
				dockingHints = value;
			}
		}


		/// <summary>
		/// The field starts true, as DefaultValue says, so the grid shows the initial value as
		/// unchanged.
		/// </summary>
		private bool useTabbedDocuments = true;
		/// <summary>
		/// Indicates whether to use a 'Tabbed Document' interface as 
		/// opposed to an 'MDI Environment'
		/// </summary>
		[CategoryAttribute("Behaviour"),
			DefaultValueAttribute(typeof(bool), "True"),
		DescriptionAttribute("Indicates whether to use a 'Tabbed Document' interface as opposed to an 'MDI Environment'")]
		public bool UseTabbedDocuments
		{
			get
			{
				return useTabbedDocuments;
			}
			set
			{
				// When this is true, the next time we come to the options
				// dialog, we will update the form...this is quite a hack.
				tabbedChanged = true;
				useTabbedDocuments = value;
			}
		}

		/// <summary>
		/// Hidden from the property grid; the caller is expected to reset it after acting on it.
		/// </summary>
		private bool tabbedChanged = false;
		/// <summary>
		/// Indicates whether the setting with UseTabbedDocuments has changed
		/// </summary>
		[BrowsableAttribute(false)]
		public bool TabbedChanged
		{
			get
			{
				return tabbedChanged;
			}
			set
			{
				tabbedChanged = value;
			}
		}

		/// <summary>
		/// Constructs a new OptionsObject.
		/// Sets the renderer to Whidbey to provide a decent look by default.
		/// </summary>
		public OptionsObject() 
		{
			// A renderer is always set here, so the Renderer getter and setter never see a null
			// field.
			renderer = new WhidbeyRenderer();
		}
	}
}
