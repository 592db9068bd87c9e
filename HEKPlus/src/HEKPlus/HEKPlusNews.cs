/*
 * Hosts a web browser control that shows a generated start page with a Maps tab (recent map files
 * from the registry) and a Tutorials tab (pages downloaded on background threads). Buttons and
 * links in the pages navigate to hekplus: URLs, which wb_BeforeNavigate2 cancels and turns into
 * tab switches, page rewrites or events for the host. tabIndex is the shared state: it picks what
 * WritePage builds, which commands a page may issue and whether a finished download is shown.
 * Every page is written through setBrowserHtml.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace HEKPlus
{
	/// <summary>
	/// Summary description for HEKPlusNews.
	/// </summary>
	public class HEKPlusNews : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Every page begins with this text. Its script blocks text selection and defines
		/// FP_goToURL, which sets window.location and so raises BeforeNavigate2 for the buttons.
		/// The banner image path uses the startup folder and is fixed when the type is first used.
		/// </summary>
		private static readonly string constCommonFirstPart =
			 ("<html>\n" +
				"<head>\n" +
				"<meta http-equiv=\"Content-Language\" content=\"en-gb\" />\n" +
				"<meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1252\" />\n" +
				"<meta name=\"vs_targetSchema\" content=\"http://schemas.microsoft.com/intellisense/ie5\" />\n" +
				"<script language=\"JavaScript\">\n" +
				"var omitformtags=[\"input\", \"textarea\", \"select\"]\n\n" +

				"omitformtags=omitformtags.join(\"|\")\n\n" +

				"function disableselect(e){\n" +
				"//FP_goToURL(\"hekplus:debug?\" + e.target.id.toLowerCase());\n" +
				"if (omitformtags.indexOf(e.target.tagName.toLowerCase())==-1)\n" +
				"return false;\n" +
				"}\n" +

				"if (typeof document.onselectstart!=\"undefined\")\n" +
				"document.onselectstart=new Function (\"return false\")\n" +
				"else{\n" +
				"document.onmousedown=disableselect\n" +
				"document.onmouseup=reEnable\n" +
				"}\n" +
				"function FP_goToURL(url) {//v1.0\n" +
				"window.location=url\n" +
				"}\n" +
				"</script>\n" +
				"<style fprolloverstyle>\n" +
				"A:hover {color: #FF9900; text-decoration: underline;}\n" +
				"A{color: #556677; text-decoration: none;}\n" +
				"</style>\n" +
				"</head>\n" +

				"<body bgcolor=\"#C7D5E7\" style=\"cursor:default;font-size:10pt; font-family:Tahoma\" oncontextmenu=\"return false;\">\n<p>" +
				"<img border=\"0\" src=\"" + Application.StartupPath + "\\HTML\\images\\HEKPlus.gif\" width=\"346\" height=\"79\" />\n" +
				"<font face=\"Tahoma\" size=\"1\"><b>by GarleTra</b></font>" +
				"</p>\n");

		/// <summary>
		/// In the Tutorials header, Maps navigates to hekplus:mapsTab and Tutorials is disabled.
		/// The header leaves its tables open inside the tutorialarea cell, so appended content
		/// lands there; constLastPartT closes them and ends the page.
		/// </summary>
		private static readonly string constFirstPartT =
			"<p>\n" +
			"<input type=\"button\" value=\"Maps\" name=\"btnMaps\" style=\"cursor:hand;border:1px solid #99AABB; padding:0; background-color: #E8EDF4; font-family:Tahoma; font-size:8pt; font-weight:bold; height:24; width:93\" onclick=\"FP_goToURL(/*href*/\'hekplus:mapsTab\')\" />" +
			"<input type=\"button\" disabled=true value=\"Tutorials\" name=\"btnTutorials\" style=\"border:1px solid #99AABB; cursor:hand;padding:0; background-color: #FFFFFF; font-family:Tahoma; font-size:8pt; font-weight:bold; height:24; width:93\" />" +
			"<table border=\"1\" width=\"100%\" id=\"table1\" bgcolor=\"#FFFFFF\" style=\"border-collapse: collapse\" cellpadding=\"8\" bordercolor=\"#99AABB\">\n" +
			"<tr>\n" +
			"<td width=\"100%\" valign=\"top\">\n" +
			"<table border=\"1\" width=\"100%\" bordercolor=\"#99AABB\" style=\"border-collapse: collapse\" id=\"table2\" bgcolor=\"#C7D5E7\" cellpadding=\"4\">\n" +
			"<tr>\n" +
			"<th height=\"23\" width=\"100%\">\n" +
			"<p align=\"left\"><font face=\"Tahoma\" size=\"2\">Tutorials</font></p>\n" +
			"</th>\n" +
			"</tr>\n" +
			"<tr>\n" +
			"<td height=\"100%\" width=\"100%\" valign=\"top\">\n\n" +
			"<table border=\"1\" cellpadding=\"4\" style=\"border-collapse: collapse\" width=\"100%\" height=\"100%\" bordercolor=\"#99AABB\" bgcolor=\"#FFFFFF\" id=\"table3\">\n"+
			"<tr>\n<td id=\"tutorialarea\" valign=\"top\">\n";
	
		private static readonly string constLastPartT =
			"</td>\n</tr>\n</table>\n</td>\n</tr>\n</table>\n</td>\n</tr>\n</table>\n</p>\n" +
			"</body>\n\n</html>\n";

		/// <summary>
		/// This row is used when no MRU entry was read.
		/// </summary>
		private static readonly string constEmptyList =
			"<tr><td colspan=\"2\"><font face=\"Tahoma\" size=\"2\">(empty)</font></td>\n</tr>";

		/// <summary>
		/// Closes the tables opened by constFirstPart.
		/// </summary>
		private static readonly string constLastPart =
			"</table>" +
			"</tr>" +
			"</table>\n" +
			"<p>&nbsp;</p>\n</td>\n" +
			"</tr>\n" +
			"</table>\n" +
			"</td>\n</tr>\n</table>\n" +
			"</p>\n</body>\n</html>";

		/// <summary>
		/// In the Maps header, Tutorials navigates to hekplus:tutorialsTab and Maps is disabled. It
		/// ends after the Name/Location header row, so WritePage appends one row per MRU entry.
		/// </summary>
		private static readonly string constFirstPart = "<p>\n" +
			"<input type=\"button\" value=\"Maps\" name=\"btnMaps\" style=\"border:1px solid #99AABB; padding:0; background-color: #FFFFFF; font-family:Tahoma; font-size:8pt; font-weight:bold; height:24; width:93\"  disabled=true/>" +
			"<input type=\"button\" value=\"Tutorials\" name=\"btnTutorials\" style=\"border:1px solid #99AABB; cursor:hand;padding:0; background-color: #E8EDF4; font-family:Tahoma; font-size:8pt; font-weight:bold; height:24; width:93\" onclick=\"FP_goToURL(\'hekplus:tutorialsTab\')\" />" +
			"<table border=\"1\" width=\"100%\" id=\"table1\" bgcolor=\"#FFFFFF\" style=\"border-collapse: collapse\" cellpadding=\"8\" bordercolor=\"#99AABB\">\n" +
			"<tr>\n" +
			"<td width=\"85%\" valign=\"top\" height=\"45\">\n"+
			"<input type=\"button\" value=\"Open Map\" name=\"btnOpenMap\" style=\"border:1px solid #99AABB; cursor:hand;padding:0; background-color: #E8EDF4; font-family:Tahoma; font-size:8pt; font-weight:bold; height:24; width:93\" onclick=\"FP_goToURL(\'hekplus:openMap\')\" />&nbsp;\n" +
			"<input type=\"button\" value=\"Refresh List\" name=\"btnOpenMap0\" style=\"border:1px solid #99AABB; cursor:hand;padding:0; background-color: #E8EDF4; font-family:Tahoma; font-size:8pt; font-weight:bold; height:24; width:93\" onclick=\"FP_goToURL(\'hekplus:refreshPage\')\" />&nbsp;\n" +
			"</td>\n" +
			"<td width=\"11%\" valign=\"top\" height=\"45\">\n"+
			"<input type=\"button\" value=\"Check for Updates\" name=\"btnOpenMap1\" style=\"border:1px solid #BE9696; cursor:hand;padding:0; background-color: #F4E8E8; font-family:Tahoma; font-size:8pt; font-weight:bold; height:24; width:119\" onclick=\"FP_goToURL(\'hekplus:checkForUpdates\')\" />" +
			"</td>\n"+
			"</tr>\n" +
			"<tr>\n" +
			"<td width=\"100%\" valign=\"top\" colspan=\"2\">\n" +
			"<table border=\"1\" width=\"100%\" bordercolor=\"#99AABB\" style=\"border-collapse: collapse\" id=\"table2\" bgcolor=\"#C7D5E7\" cellpadding=\"4\">\n" +
			"<tr>\n" +
			"<th height=\"23\" width=\"100%\">\n<p align=\"left\"><b>" +
			"<font face=\"Tahoma\" size=\"2\">Recent Maps</font>" +
			"</b></p>\n</th>\n</tr>\n<tr>\n<td height=\"100%\" width=\"100%\" valign=\"top\">\n"+
			"<table border=\"1\" cellpadding=\"4\" style=\"border-collapse: collapse\" width=\"100%\" height=\"100%\" bordercolor=\"#99AABB\" bgcolor=\"#FFFFFF\"><tr><td id=\"centerPanel\" valign=\"top\">" +
			"<table border=\"1\" width=\"100%\" id=\"table1\" style=\"border-collapse: collapse\" bordercolor=\"#E8EDF4\">\n" +
			"<tr style=\"background-color:#E8EDF4\">\n" +
			"<td><b><font face=\"Tahoma\" size=\"2\">Name</font></b></td>\n" +
			"<td><b><font face=\"Tahoma\" size=\"2\">Location</font></b></td>\n" +
			"</tr>\n";

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// 0 shows Maps and 1 shows Tutorials; it starts at 0 and only the tab links in
		/// wb_BeforeNavigate2 change it.
		/// </summary>
		private int tabIndex;
		/// <summary>
		/// Holds the folder URL from tutorials.txt without trailing slashes, and relative loadPage
		/// targets are joined to it. It stays empty until loadTutorialPage reads it.
		/// </summary>
		private string currentTutorialFolder = "";
		private AxSHDocVw.AxWebBrowser wb;
		/// <summary>
		/// The loadPage link sets this on the control's thread, and the loadTutorial thread reads
		/// it.
		/// </summary>
		private string pageToLoad;
		/// <summary>
		/// Holds a page waiting for a browser document; wb_DocumentComplete writes it and clears
		/// it.
		/// </summary>
		private string pendingHtml;

		/// <summary>
		/// The handlers are attached here, before Load navigates, so the first DocumentComplete is
		/// caught.
		/// </summary>
		public HEKPlusNews()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			wb.BeginInit();
			//
			// wb
			//
			this.wb.Dock = System.Windows.Forms.DockStyle.Fill;
			this.wb.TabIndex = 1;
			this.wb.BeforeNavigate2 += new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(this.wb_BeforeNavigate2);
			this.wb.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.wb_DocumentComplete);
			this.Controls.Add(this.wb);
			this.wb.BringToFront();
			wb.EndInit();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HEKPlusNews));
			this.wb = new AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.wb)).BeginInit();
			// 
			// wb
			// 
			this.wb.ContainingControl = this;
			this.wb.Enabled = true;
			this.wb.Location = new System.Drawing.Point(0, 0);
			this.wb.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("wb.OcxState")));
			this.wb.TabIndex = 0;
			// 
			// HEKPlusNews
			// 
			this.Name = "HEKPlusNews";
			this.Size = new System.Drawing.Size(560, 432);
			this.Load += new System.EventHandler(this.HEKPlusNews_Load);
			((System.ComponentModel.ISupportInitialize)(this.wb)).EndInit();

		}
		#endregion

		public void BrowseBack()
		{
			wb.GoBack();
		}

		public void BrowseForward()
		{
			wb.GoForward();
		}

		public void BrowseStop()
		{
			wb.Stop();
		}

		public void BrowseRefresh()
		{
			wb.Refresh2();
		}

		/// <summary>
		/// Navigating to HTML\main.htm gives the browser a document to write into. Navigate returns
		/// before that page loads, so WritePage's page may be held in pendingHtml until
		/// DocumentComplete.
		/// </summary>
		private void HEKPlusNews_Load(object sender, System.EventArgs e)
		{
			object empty = null;
			wb.ExecWB(SHDocVw.OLECMDID.OLECMDID_UPDATECOMMANDS, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref empty, ref empty);

			// Set Content to Main
			object o=System.Reflection.Missing.Value;
			wb.Navigate(Application.StartupPath + "\\HTML\\main.htm", ref o, ref o, ref o, ref o);
			WritePage();
		}

		/// <summary>
		/// For Maps, the page is built and written here on the control's thread. For Tutorials, the
		/// work moves to a background thread and this method writes nothing.
		/// </summary>
		private void WritePage()
		{
			string html = constCommonFirstPart;

			// If Main
			if (tabIndex == 0)
			{
				html += constFirstPart;

				// Most Recently Used
				int maxItems = (int)GarleTra.HEKPlus.ApplicationSettings.LocalSettings.HEKPlusRegistryKey.GetValue("MRUCount", 4);
				int itemCount = 0;

				if (maxItems > 0)
				{
					// Reads MRUItem0 onward, up to MRUCount (4 if unset), and stops at the first
					// missing item, so a gap hides all later entries.
					for (int i = 0; i < maxItems; i++)
					{
						string MRUString = (string)GarleTra.HEKPlus.ApplicationSettings.LocalSettings.HEKPlusRegistryKey.GetValue("MRUItem" + i.ToString());

						if (MRUString == null)
						{
							break;
						}

						// The path is escaped into the link's query and shown by file name. For
						// example, C:\maps\a.map gives hekplus:openMap?C%3A%5Cmaps%5Ca.map with
						// the text a.
						html +=	"<tr><td><font face=\"Tahoma\" size=\"2\"><a href=\"hekplus:openMap?" + Uri.EscapeDataString(MRUString) + "\">" + Path.GetFileNameWithoutExtension(MRUString) + "</a></font></td>\n" +
							"<td><font face=\"Tahoma\" size=\"2\">" + MRUString + "</a></font></td>\n" +
							"</tr>";

						itemCount++;
					}
				}

				if (itemCount == 0)
				{
					html += constEmptyList;
				}

				html += constLastPart;
			}
				// If Tutorial
			else
			{

				// This keeps the download off the control's thread; loadTutorialPage writes
				// through setBrowserHtml, which hands its pages back to that thread.
				Thread runTutorialPage = new Thread(new ThreadStart(this.loadTutorialPage)); 
				runTutorialPage.Start(); // Start the thread.

				// Leave - Another thread takes care of this
				return;


			}

			// Set HTML
			setBrowserHtml(html);
		}

		/// <summary>
		/// Shows pageToLoad: first a loading message with only the top Back button, then the
		/// downloaded page with Back and Go to Top at top and bottom. Any exception shows a Could
		/// not connect message with its text.
		/// </summary>
		private void loadTutorial()
		{
			//Set Working Message
			string html = getTutorialText("<font face=\"Tahoma\" size=\"2\"><b>Loading Page...</b></font>", true, true);

			//Set Content to Tutorials
			setBrowserHtml(html);

			try
			{ 			
				// Open!
				using (System.Net.WebClient wClient = new System.Net.WebClient())
				using (StreamReader myReader = new StreamReader(wClient.OpenRead(pageToLoad)))
				{
					html = getTutorialText(myReader.ReadToEnd(), true);
				}
				setBrowserHtml(html);
			}
			catch (Exception ex)
			{
				html = getTutorialText("<font face=\"Tahoma\" size=\"2\"><b>Could not connect... " + ex.Message + "</b></font>", true, true);
				setBrowserHtml(html);
			}
		}

		/// <summary>
		/// Loads the tutorial menu: the first line of tutorials.txt gives the folder URL, and the
		/// first line of that folder's tutorialindex.txt gives the index page. The index page gets
		/// Refresh buttons that navigate to hekplus:tutorialBack and so rerun this method. If
		/// tutorials.txt is empty, ReadLine returns null and the resulting exception shows as Could
		/// not connect.
		/// </summary>
		private void loadTutorialPage()
		{
			//Set Working Message
			string html = getTutorialText("<font face=\"Tahoma\" size=\"2\"><b>Loading Page...</b></font>", true, true);

			//Set Content to Tutorials
			setBrowserHtml(html);

			try
			{ 
				//Read URL
				using (StreamReader myReader = new StreamReader(Application.StartupPath + "\\tutorials.txt"))
					currentTutorialFolder = myReader.ReadLine().TrimEnd('/');

				//Open connection again
				using (System.Net.WebClient wClient = new System.Net.WebClient())
				{
					// Kept here, not in pageToLoad, which a tutorial link may be loading meanwhile
					string indexPage;
					// A folder line ending in tut/ was trimmed to tut, so this reads
					// tut/tutorialindex.txt.
					using (StreamReader myReader = new StreamReader(wClient.OpenRead(currentTutorialFolder + "/" + "tutorialindex.txt")))
						indexPage = myReader.ReadLine();

					// Open!
					using (StreamReader myReader = new StreamReader(wClient.OpenRead(indexPage)))
						html = getTutorialText(myReader.ReadToEnd(), true, "Refresh");
				}
				setBrowserHtml(html);
			}
			catch (Exception ex)
			{
				html = getTutorialText("<font face=\"Tahoma\" size=\"2\"><b>Could not connect... " + ex.Message + "</b></font>", true, true);
				setBrowserHtml(html);
			}
		}

		/// <summary>
		/// With allowBack, a Back to Menu button goes above the content, which gets its own row.
		/// Unless buttonTopOnly is set, a last row adds Back to Menu and a Go to Top button that
		/// scrolls to 0,0.
		/// </summary>
		private string getTutorialText(string inner, bool allowBack, bool buttonTopOnly)
		{
			string html = constCommonFirstPart;
			html += constFirstPartT;

			if (allowBack)
			{
			html +=	"<input type=\"button\" value=\"Back to Menu\" name=\"btnTutorialBack\" style=\"border:1px solid #99AABB; cursor:hand;padding:0; background-color: #E8EDF4; font-family:Tahoma; font-size:8pt; font-weight:bold; height:24; width:93\" onclick=\"FP_goToURL(\'hekplus:tutorialBack\')\" />\n" +
				"</td>\n" +
				"</tr>\n" +
				"<tr>\n" +
				"<td height=\"100%\" width=\"100%\" valign=\"top\">";
			}

			html += inner;

			if (allowBack && !buttonTopOnly)
			{
			html +=	"</td>\n" +
			"</tr>\n" +
			"<tr>\n" +
			"<td height=\"100%\" width=\"100%\" valign=\"top\"><input type=\"button\" value=\"Back to Menu\" name=\"btnTutorialBack\" style=\"border:1px solid #99AABB; cursor:hand;padding:0; background-color: #E8EDF4; font-family:Tahoma; font-size:8pt; font-weight:bold; height:24; width:93\" onclick=\"FP_goToURL(\'hekplus:tutorialBack\')\" />&nbsp;<input type=\"button\" value=\"Go to Top\" name=\"btnTutorialBack\" style=\"border:1px solid #99AABB; cursor:hand;padding:0; background-color: #E8EDF4; font-family:Tahoma; font-size:8pt; font-weight:bold; height:24; width:93\" onclick=\"scroll(0,0)\" />\n\n";
			}

			html += constLastPartT;

			return html;
		}


		private string getTutorialText(string inner, bool allowBack)
		{
			return getTutorialText(inner, allowBack, false);
		}
		/// <summary>
		/// Uses the same layout as the three-argument version, with buttonText as both captions and
		/// the bottom row always added; both buttons still navigate to hekplus:tutorialBack.
		/// </summary>
		private string getTutorialText(string inner, bool allowBack, string buttonText)
		{
			string html = constCommonFirstPart;
			html += constFirstPartT;

			if (allowBack)
			{
				html +=	"<input type=\"button\" value=\"" + buttonText + "\" name=\"btnTutorialBack\" style=\"border:1px solid #99AABB; cursor:hand;padding:0; background-color: #E8EDF4; font-family:Tahoma; font-size:8pt; font-weight:bold; height:24; width:93\" onclick=\"FP_goToURL(\'hekplus:tutorialBack\')\" />\n" +
					"</td>\n" +
					"</tr>\n" +
					"<tr>\n" +
					"<td height=\"100%\" width=\"100%\" valign=\"top\">";
			}

			html += inner;

			if (allowBack)
			{
				html +=	"</td>\n" +
					"</tr>\n" +
					"<tr>\n" +
					"<td height=\"100%\" width=\"100%\" valign=\"top\"><input type=\"button\" value=\"" + buttonText + "\" name=\"btnTutorialBack\" style=\"border:1px solid #99AABB; cursor:hand;padding:0; background-color: #E8EDF4; font-family:Tahoma; font-size:8pt; font-weight:bold; height:24; width:93\" onclick=\"FP_goToURL(\'hekplus:tutorialBack\')\" />&nbsp;<input type=\"button\" value=\"Go to Top\" name=\"btnTutorialBack\" style=\"border:1px solid #99AABB; cursor:hand;padding:0; background-color: #E8EDF4; font-family:Tahoma; font-size:8pt; font-weight:bold; height:24; width:93\" onclick=\"scroll(0,0)\" />\n\n";
			}

			html += constLastPartT;

			return html;
		}

		private void setBrowserHtml(string html)
		{
			// The tutorial loaders hand their page to the control's thread, which drops it once
			// the Maps tab has been chosen again
			if (InvokeRequired)
			{
				// The tab check runs when the delegate executes on the control's thread, so it
				// sees the latest tab choice; calls already on that thread write without a check.
				BeginInvoke(new MethodInvoker(delegate { if (tabIndex == 1) setBrowserHtml(html); }));
				return;
			}

			// Use the interface; right after Navigate the document may not exist yet, and the
			// page is then written once it has loaded
			MSHTML.IHTMLDocument2 doc = wb.Document as MSHTML.IHTMLDocument2;
			if (doc == null)
			{
				pendingHtml = html;
				return;
			}
			// clear, writeln and close replace the whole document with html.
			doc.clear();
			doc.writeln(html);
			doc.close();
		}

		private void wb_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			if (pendingHtml != null)
			{
				// This is cleared before the call: if the document is still missing,
				// setBrowserHtml stores the page again, and clearing afterwards would lose it.
				string html = pendingHtml;
				pendingHtml = null;
				setBrowserHtml(html);
			}
		}

		/// <summary>
		/// Runs for every navigation, including clicks in the written pages; URLs with other
		/// schemes load normally. LocalPath holds the command, and Query holds the argument with
		/// its leading '?'.
		/// </summary>
		private void wb_BeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
		{
			Uri url = new Uri((string)e.uRL, true);
			string urlString = (string)e.uRL;
			if (url.Scheme == "hekplus")
			{
				// A tutorial page comes from the tutorials server: from there only another
				// tutorial page, the tutorial menu or the Maps tab can be asked for
				if (tabIndex == 1 && url.LocalPath != "loadPage" && url.LocalPath != "tutorialBack" && url.LocalPath != "mapsTab")
				{
					e.cancel = true;
					return;
				}
				switch (url.LocalPath)
				{
					case "openMap":
						// Without a query, OpenMapCalled is raised. Otherwise ?C%3A%5Ca.map
						// becomes C:\a.map. Handled commands cancel the navigation, so the browser
						// never loads a hekplus: URL.
						if (url.Query.Length == 0)
							OpenMap();
						else 
						{
							urlString = Uri.UnescapeDataString(url.Query.Remove(0,1));
							OpenChosenMap(urlString);
						}
						e.cancel = true;
						break;
					case "refreshPage":
						WritePage();
						e.cancel = true;
						break;
					case "checkForUpdates":
						CheckForUpdates();
						e.cancel = true;
						break;
					case "tutorialsTab":
						tabIndex = 1;
						WritePage();
						e.cancel = true;
						break;
					case "mapsTab":
						// Maps is written at once; tutorial pages still downloading are dropped by
						// setBrowserHtml's tab check.
						tabIndex = 0;
						WritePage();
						e.cancel = true;
						break;
					case "tutorialBack":
						Thread runTutorialPage = new Thread(new ThreadStart(this.loadTutorialPage)); 
						runTutorialPage.Start(); // Start the thread.
						e.cancel = true;
						break;
					case "loadPage":
						urlString = Uri.UnescapeDataString(url.Query.Remove(0,1));
						pageToLoad = urlString;
						if (!urlString.StartsWith("http://") && !urlString.StartsWith("https://")) 
						{
							pageToLoad = this.currentTutorialFolder + "/" + pageToLoad;
						}
						runTutorialPage = new Thread(new ThreadStart(this.loadTutorial)); 
						runTutorialPage.Start(); // Start the thread.
						e.cancel = true;
						break;
					default:
						// Any other hekplus command reports its name and is cancelled.
						MessageBox.Show("Unrecognised HEKPlus Function - '" + url.LocalPath + "'");
						e.cancel = true;
						break;
				}
			}
		}

		//                                     EVENTS
		//---------------------------------------------------------------------------------------------------

		//---------------------------------------------------------------------------------------------------
		public delegate void HEKPlusMRUEventHandler(object sender, HEKPlusMRUEventArgs e);

		/// <summary>
		/// Raised for the Open Map button or an openMap link with no path; if no handler is
		/// attached, nothing happens.
		/// </summary>
		public event System.EventHandler OpenMapCalled;

		public void OpenMap()
		{
			if(OpenMapCalled != null)
				OpenMapCalled(this, new System.EventArgs());
		}
		//---------------------------------------------------------------------------------------------------
		public event System.EventHandler CheckForUpdatesClicked;

		public void CheckForUpdates()
		{
			if(CheckForUpdatesClicked != null)
				CheckForUpdatesClicked(this, new System.EventArgs());
		}
		//---------------------------------------------------------------------------------------------------

		public event HEKPlusMRUEventHandler OpenChosenMapCalled;

		/// <summary>
		/// Raises OpenChosenMapCalled with the path decoded from a Recent Maps link.
		/// </summary>
		public void OpenChosenMap(string fn)
		{
			if(OpenChosenMapCalled != null)
				OpenChosenMapCalled(this, new HEKPlusMRUEventArgs(fn));
		}
		//---------------------------------------------------------------------------------------------------
	}
    
	/// <summary>
	/// FileName holds the map path as stored in the MRU registry value.
	/// </summary>
	public class HEKPlusMRUEventArgs : System.EventArgs
	{
		public string FileName;

		public HEKPlusMRUEventArgs(string fn)
		{
			this.FileName = fn;
		}
	}
}
