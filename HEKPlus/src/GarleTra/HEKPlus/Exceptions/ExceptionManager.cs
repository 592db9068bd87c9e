using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;

namespace GarleTra.HEKPlus.Exceptions
{
	/// <summary>
	/// Provides manisipulation facilities for displaying exceptions
	/// to users.
	/// </summary>
	public class ExceptionManager
	{
		/// <summary>
		/// Creates a new <c>ExceptionManager</c>
		/// </summary>
		private ExceptionManager(){}

		/// <summary>
		/// The form used for exception displaying.
		/// </summary>
		public static ExceptionWindow ExceptionForm;

		/// <summary>
		/// Parent assembly that will be used for the handling of unknown exceptions.
		/// </summary>
		private static Assembly _objParentAssembly = null;

		/// <summary>
		/// Encapsulates the handling of unknown exceptions.
		/// </summary>
		/// <param name="sender">Object that triggered the event</param>
		/// <param name="e">Event params</param>
		private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			if(!File.Exists(Application.StartupPath + @"\error.log"))
			{
				File.Delete(Application.StartupPath + @"\error.log");
			}

			// File.Create truncates any earlier log, so error.log only ever holds the most recent
			// crash.
			FileStream FS = File.Create(Application.StartupPath + @"\error.log");
			StreamWriter SW = new StreamWriter(FS);
			SW.WriteLine("");
			SW.WriteLine("");
			SW.WriteLine("--Exception log--");
			SW.WriteLine("");
			SW.WriteLine("Date: " + DateTime.Now.Date.ToShortDateString());
			SW.WriteLine("Assembly Name: " + e.Exception.Source);
			SW.WriteLine("Product Version: " + Application.ProductVersion);
			SW.WriteLine("Exception: " + e.Exception.Message);
			SW.WriteLine("");
			SW.WriteLine("");
			SW.WriteLine("--Stack Trace--");
			SW.WriteLine("");
			// The trace is written without a trailing newline; nothing is appended after it before
			// the flush.
			SW.Write(e.Exception.StackTrace);
			SW.Flush();
			// Closing the stream before the dialog opens means the log is complete on disk even if
			// the window itself fails.
			FS.Close();

			// The dialog is modal, so the process is only ended after the user dismisses the error
			// window.
			ExceptionForm = new ExceptionWindow(e.Exception);
			ExceptionForm.ShowDialog();

			// Kill the app because it is now unstable.
			Process.GetCurrentProcess().Kill();

			Application.Exit();
		}

		/// <summary>
		/// Adds the event listeners to the current application
		/// for the handling of unknown exceptions.
		/// </summary>
		public static void AddHandler()
		{
			// With a debugger attached, no handler is registered, so unhandled UI exceptions break
			// into the debugger instead.
			if(Debugger.IsAttached) return;
			
			ParentAssembly();
			// Removing before adding keeps the handler registered once, however often AddHandler
			// is called.
			Application.ThreadException -= new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
		}


		/// <summary>
		/// Gets the parent assembly
		/// </summary>
		private static Assembly ParentAssembly()
		{
			// The assembly is resolved once and cached for later calls.
			if (_objParentAssembly == null) 
			{
				// GetEntryAssembly is null when started from unmanaged code, so the caller's
				// assembly is used instead.
				if (Assembly.GetEntryAssembly() == null) 
				{
					_objParentAssembly = Assembly.GetCallingAssembly();
				} 
				else 
				{
					_objParentAssembly = Assembly.GetEntryAssembly();
				}
			}

			return _objParentAssembly;
		}
	}
}
