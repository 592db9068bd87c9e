using System.Media;
using System.Windows.Forms;



using Microsoft.Win32;

namespace GarleTra.HEKPlus
{
// Shares one settings instance with all forms and user controls.


	public class ApplicationSettings
	{
		/// <summary>
		/// Created once when the type loads; every caller reads and writes this same instance.
		/// </summary>
		public static Settings LocalSettings = new Settings();
	}
}
