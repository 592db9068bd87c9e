using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace HEKPlus.Tests
{
	/// <summary>
	/// The tests run the program's code where it sees what HEKPlus.exe sees: its folder (a copy
	/// of the build's program folder under app/, made by the test project) as
	/// Application.StartupPath, HEKPlus.exe as the entry assembly (its version, company and
	/// product), and a registry of its own. For the entry assembly the program is started in an
	/// application domain of its own through clsMain.Main, and closed as soon as it idles; every
	/// test then runs in that domain (Run.In).
	/// </summary>
	public class AppFixture
	{
		// Mono's embedding API: Application.StartupPath is the folder of the process's argv[0].
		[DllImport("__Internal")]
		static extern int mono_runtime_set_main_args(int argc, string[] argv);

		static readonly string TestDir = Path.GetDirectoryName(typeof(AppFixture).Assembly.Location);
		public static readonly string AppDir = Path.Combine(TestDir, "app");
		public static AppDomain Domain;

		public AppFixture()
		{
			string registry = Path.Combine(Path.GetTempPath(), "hekplus-tests-registry");
			if (Directory.Exists(registry))
				Directory.Delete(registry, true);
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
			mono_runtime_set_main_args(1, new string[] { Path.Combine(AppDir, "HEKPlus.exe") });
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = TestDir;
			Domain = AppDomain.CreateDomain("HEKPlus", null, setup);
			Domain.DoCallBack(CloseWhenIdle);
			Domain.ExecuteAssembly(Path.Combine(TestDir, "HEKPlus.exe"));
			Domain.DoCallBack(RemoveExceptionHandler);
		}

		static void CloseWhenIdle()
		{
			Application.Idle += CloseMainForm;
		}

		static void CloseMainForm(object sender, EventArgs e)
		{
			Application.Idle -= CloseMainForm;
			Application.OpenForms[0].Close();
		}

		/// <summary>
		/// The program's handler of unhandled errors ends the process: the tests go without it.
		/// </summary>
		static void RemoveExceptionHandler()
		{
			Type manager = typeof(GarleTra.HEKPlus.Exceptions.ExceptionManager);
			Application.ThreadException -= (System.Threading.ThreadExceptionEventHandler)Delegate.CreateDelegate(typeof(System.Threading.ThreadExceptionEventHandler), manager.GetMethod("Application_ThreadException", BindingFlags.Static | BindingFlags.NonPublic));
		}
	}

	[CollectionDefinition("App")]
	public class AppCollection : ICollectionFixture<AppFixture>
	{
	}

	/// <summary>
	/// Runs a test's body in the program's domain; a failure there comes back as its text.
	/// </summary>
	public class Run : MarshalByRefObject
	{
		static Run runner;

		public string Body(CrossAppDomainDelegate body)
		{
			try
			{
				Ui.Failure = null;
				body();
				if (Ui.Failure != null)
					throw Ui.Failure;
				return null;
			}
			catch (Exception e)
			{
				return e.ToString();
			}
		}

		public static void In(CrossAppDomainDelegate body)
		{
			if (runner == null)
				runner = (Run)AppFixture.Domain.CreateInstanceAndUnwrap(typeof(Run).Assembly.FullName, typeof(Run).FullName);
			string failure = runner.Body(body);
			if (failure != null)
				throw new Xunit.Sdk.XunitException(failure);
		}
	}
}
