// Stand-in for the outside programs HEKPlusUpdater.exe and HEKPlusPackageTool.exe that the program starts
// from its folder: each writes its own name and its arguments to standard output and appends the same
// line to <name>.log beside itself, and ends.
using System;
using System.IO;
using System.Reflection;

namespace OutsideProgram
{
	class OutsideProgram
	{
		static void Main(string[] args)
		{
			string exe = Assembly.GetEntryAssembly().Location;
			string name = Path.GetFileNameWithoutExtension(exe);
			string line = args.Length == 0 ? name : name + " " + string.Join(" ", args);
			Console.WriteLine(line);
			File.AppendAllText(Path.Combine(Path.GetDirectoryName(exe), name + ".log"), line + Environment.NewLine);
		}
	}
}
