using System;
using System.Collections;
using System.IO;
using System.Reflection;
using GarleTra.Interfaces;

namespace GarleTra.Host
{
	/// <summary>
	/// Finds the plug-in classes in a folder of assemblies.
	/// </summary>
	public class PluginServices
	{
		/// <summary>
		/// A plug-in class found in an assembly, not yet created.
		/// </summary>
		public struct AvailablePlugin
		{
			public string AssemblyPath;
			public string ClassName;
		}

		/// <summary>
		/// A plug-in as the host keeps it: its instance, where it was found, the windows the host
		/// made for it (DockableWindow or PluginWindow) and whether it is active.
		/// </summary>
		public class AvailablePluginEx
		{
			public IPlugin Plugin;
			public AvailablePlugin PluginClassData;
			public object[] PluginWindows;
			public bool PluginActive;

			public AvailablePluginEx(AvailablePlugin classData)
			{
				PluginClassData = classData;
			}
		}

		/// <summary>
		/// Every public, non-abstract class implementing the named interface in the DLLs of the
		/// folder; none when the folder does not exist.
		/// </summary>
		public static AvailablePlugin[] FindPlugins(string folder, string interfaceName)
		{
			ArrayList found = new ArrayList();
			// Mono looks for a plug-in's .config (its dllmaps) beside the path it was loaded from,
			// taken literally, so the path is given with this system's separators.
			folder = folder.Replace('\\', Path.DirectorySeparatorChar);
			if (Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder, "*.dll"))
				{
					Assembly asm;
					try
					{
						asm = Assembly.LoadFrom(file);
					}
					catch (BadImageFormatException)
					{
						continue;
					}
					foreach (Type t in asm.GetExportedTypes())
					{
						if (t.IsClass && !t.IsAbstract && t.GetInterface(interfaceName) != null)
						{
							AvailablePlugin ap = new AvailablePlugin();
							ap.AssemblyPath = file;
							ap.ClassName = t.FullName;
							found.Add(ap);
						}
					}
				}
			}
			return (AvailablePlugin[])found.ToArray(typeof(AvailablePlugin));
		}
	}
}
