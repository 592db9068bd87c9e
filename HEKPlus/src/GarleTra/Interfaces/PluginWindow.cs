using System;
using System.Drawing;
using System.Windows.Forms;

namespace GarleTra.Interfaces
{
	/// <summary>
	/// A window of a plug-in: the host docks a Dockable one beside its own windows and opens a
	/// Document one as a tabbed document or MDI child when it is asked for.
	/// </summary>
	public class PluginWindow
	{
		public enum WindowType
		{
			Dockable,
			Document
		}

		public ContainerControl WindowClient;
		public string Name;
		public WindowType Type;
		public Image TabbedIcon;
		public bool OptionsButton;
		public bool SupportDragDrop;
		public Type[] SupportedDragDropTypes;

		public event EventHandler OpenWindow;

		public PluginWindow(ContainerControl client, string name, WindowType type, Image tabbedIcon)
		{
			WindowClient = client;
			Name = name;
			Type = type;
			TabbedIcon = tabbedIcon;
		}

		/// <summary>
		/// Asks the host to show this window.
		/// </summary>
		public void Open()
		{
			if (OpenWindow != null)
				OpenWindow(this, EventArgs.Empty);
		}
	}
}
