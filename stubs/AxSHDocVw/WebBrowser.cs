// Stand-in for the web browser control and its interop libraries (AxSHDocVw, SHDocVw, MSHTML) that the
// Start Page hosts. A page is shown as plain text (tags stripped, entities decoded, scripts and styles
// dropped) with its links and buttons as clickable entries; a click navigates to the target through
// BeforeNavigate2, and a navigation that no handler cancels loads the file or web page.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);

	public class DWebBrowserEvents2_BeforeNavigate2Event
	{
		public object uRL;
		public bool cancel;

		public DWebBrowserEvents2_BeforeNavigate2Event(object uRL)
		{
			this.uRL = uRL;
		}
	}

	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

	/// <summary>Raised once a page that was navigated to is on screen.</summary>
	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
	}

	/// <summary>
	/// The browser: a scrolling flow of labels, links and buttons, one page at a time, with a history
	/// of the addresses navigated to.
	/// </summary>
	public class AxWebBrowser : Control, ISupportInitialize
	{
		static readonly Regex token = new Regex(@"<!--.*?-->|<(script|style|title)\b.*?</\1\s*>|<(/?)(\w+)((?:[^>""']|""[^""]*""|'[^']*')*)>|[^<]+|<", RegexOptions.Singleline | RegexOptions.IgnoreCase);
		static readonly Regex attribute = new Regex(@"(\w+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]*)))?");
		static readonly Regex goToUrl = new Regex(@"FP_goToURL\(\s*(?:/\*.*?\*/)?\s*['""]([^'""]*)['""]");
		static readonly Regex block = new Regex("^(br|p|div|tr|table|h[1-6]|li|ul|ol|hr|form|center|blockquote|pre|dl|dt|dd)$");

		private FlowLayoutPanel page = new FlowLayoutPanel();
		private WrittenDocument document;
		private List<string> history = new List<string>();
		private int historyIndex = -1;
		private int loadNumber;		// a later load or write wins over a slower fetch
		private string written;		// the written page on screen (null when it was loaded)
		private string pending;		// the page to show once the handle exists

		public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

		public AxWebBrowser()
		{
			document = new WrittenDocument(this);
			page.Dock = DockStyle.Fill;
			page.AutoScroll = true;
			page.BackColor = SystemColors.Window;
			page.Resize += delegate { foreach (Control c in page.Controls) Fit(c); };
			Controls.Add(page);
		}

		public ContainerControl ContainingControl { get; set; }

		public AxHost.State OcxState { get; set; }

		/// <summary>The page written through MSHTML.IHTMLDocument2 (clear, writeln, close).</summary>
		public object Document
		{
			get { return document; }
		}

		public void BeginInit()
		{
			SuspendLayout();
		}

		public void EndInit()
		{
			ResumeLayout();
		}

		public void Navigate(string url, ref object flags, ref object targetFrameName, ref object postData, ref object headers)
		{
			if (Cancelled(url))
				return;
			history.RemoveRange(historyIndex + 1, history.Count - historyIndex - 1);
			history.Add(url);
			historyIndex++;
			Load(url);
		}

		public void GoBack()
		{
			Go(historyIndex - 1);
		}

		public void GoForward()
		{
			Go(historyIndex + 1);
		}

		public void Stop()
		{
			Interlocked.Increment(ref loadNumber);
		}

		public void Refresh2()
		{
			if (written != null)
				Show(written);
			else if (historyIndex >= 0)
				Load(history[historyIndex]);
		}

		public void ExecWB(SHDocVw.OLECMDID cmdID, SHDocVw.OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut)
		{
			// OLECMDID_UPDATECOMMANDS: this control has no command buttons whose state could change.
		}

		private void Go(int index)
		{
			if (index >= 0 && index < history.Count && !Cancelled(history[index]))
			{
				historyIndex = index;
				Load(history[index]);
			}
		}

		private bool Cancelled(string url)
		{
			DWebBrowserEvents2_BeforeNavigate2Event e = new DWebBrowserEvents2_BeforeNavigate2Event(url);
			if (BeforeNavigate2 != null)
				BeforeNavigate2(this, e);
			return e.cancel;
		}

		/// <summary>Shows a file (a path or file: URL) or fetches a web page on a worker thread.</summary>
		private void Load(string url)
		{
			int number = Interlocked.Increment(ref loadNumber);
			written = null;
			Match scheme = Regex.Match(url, "^([a-zA-Z][a-zA-Z0-9+.-]+):");
			string name = scheme.Success ? scheme.Groups[1].Value.ToLowerInvariant() : "file";
			if (name == "http" || name == "https")
			{
				ThreadPool.QueueUserWorkItem(delegate
				{
					string html;
					try
					{
						using (WebClient client = new WebClient())
						{
							html = client.DownloadString(url);
							html = AsHtml(html, (client.ResponseHeaders["Content-Type"] ?? "html").Contains("html"));
						}
					}
					catch (Exception ex)
					{
						html = Line("Cannot open " + url + ": " + ex.Message);
					}
					if (number == loadNumber)
						Show(html);
				});
			}
			else if (name == "file")
			{
				string path = scheme.Success ? new Uri(url).LocalPath : url;
				Show(File.Exists(path) ? AsHtml(File.ReadAllText(path), Regex.IsMatch(path, @"\.html?$", RegexOptions.IgnoreCase)) : Line("Cannot find " + url));
			}
			else
				Show(Line("Cannot open " + url));
		}

		private static string AsHtml(string text, bool html)
		{
			return html ? text : WebUtility.HtmlEncode(text).Replace("\n", "<br>");
		}

		private static string Line(string text)
		{
			return "<p>" + WebUtility.HtmlEncode(text) + "</p>";
		}

		internal void Write(string html)
		{
			Interlocked.Increment(ref loadNumber);
			written = html;
			Show(html);
		}

		/// <summary>Puts a page on screen through the control's own thread, or keeps it until the handle exists.</summary>
		private void Show(string html)
		{
			lock (this)
			{
				if (!IsHandleCreated)
				{
					pending = html;
					return;
				}
			}
			if (InvokeRequired)
				BeginInvoke(new Action<string>(Render), html);
			else
				Render(html);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			string html;
			lock (this)
			{
				html = pending;
				pending = null;
			}
			if (html != null)
				Render(html);
		}

		private void Fit(Control c)
		{
			if (c is Label)
				c.MaximumSize = new Size(Math.Max(page.ClientSize.Width - 30, 50), 0);
		}

		/// <summary>
		/// Text runs become labels (links: link labels), input buttons become buttons; block tags
		/// start a new line and table cells leave a gap.
		/// </summary>
		private void Render(string html)
		{
			page.SuspendLayout();
			while (page.Controls.Count > 0)
				page.Controls[0].Dispose();
			StringBuilder run = new StringBuilder();
			string link = null;
			Control last = null;
			int gap = 0;

			void Add(Control c, string target)
			{
				c.AutoSize = true;
				c.Margin = new Padding(gap + 3, 3, 3, 3);
				c.Tag = target;
				Fit(c);
				page.Controls.Add(c);
				last = c;
				gap = 0;
			}
			void Flush()
			{
				string text = Regex.Replace(WebUtility.HtmlDecode(run.ToString()).Replace('\u00A0', ' '), @"\s+", " ");
				run.Length = 0;
				if (text.Trim().Length == 0)
					return;
				if (last == null || page.GetFlowBreak(last))
					text = text.TrimStart();
				if (link == null)
					Add(new Label { Text = text, UseMnemonic = false }, null);
				else
				{
					LinkLabel l = new LinkLabel { Text = text, UseMnemonic = false };
					l.LinkClicked += delegate { Follow((string)l.Tag); };
					Add(l, link);
				}
			}

			foreach (Match m in token.Matches(html))
			{
				if (m.Value[0] != '<' || m.Value == "<")
				{
					run.Append(m.Value);
					continue;
				}
				string tag = m.Groups[3].Value.ToLowerInvariant();
				bool closing = m.Groups[2].Value == "/";
				if (tag != "a" && tag != "td" && tag != "th" && tag != "input" && !block.IsMatch(tag))
					continue;
				Flush();
				Dictionary<string, string> attributes = new Dictionary<string, string>();
				foreach (Match a in attribute.Matches(m.Groups[4].Value))
					attributes[a.Groups[1].Value.ToLowerInvariant()] = WebUtility.HtmlDecode(a.Groups[2].Value + a.Groups[3].Value + a.Groups[4].Value);
				string value;
				if (tag == "a")
					link = closing || !attributes.TryGetValue("href", out value) ? null : value;
				else if (block.IsMatch(tag))
				{
					if (last != null)
						page.SetFlowBreak(last, true);
				}
				else if (tag != "input")
					gap = closing || last == null || page.GetFlowBreak(last) ? 0 : 24;
				else if (attributes.TryGetValue("type", out value) && Regex.IsMatch(value, "^(button|submit|reset)$", RegexOptions.IgnoreCase))
				{
					string onclick = attributes.TryGetValue("onclick", out value) ? value : "";
					Match target = goToUrl.Match(onclick);
					Button b = new Button { Text = attributes.TryGetValue("value", out value) ? value : "", UseMnemonic = false, Enabled = !attributes.ContainsKey("disabled") };
					b.Click += delegate { Follow((string)b.Tag); };
					Add(b, target.Success ? target.Groups[1].Value : onclick.StartsWith("scroll(") ? "#top" : null);
				}
			}
			Flush();
			page.ResumeLayout();
			page.AutoScrollPosition = Point.Empty;
			if (written == null && DocumentComplete != null)
				DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent());
		}

		private void Follow(string target)
		{
			object none = null;
			if (target == "#top")
				page.AutoScrollPosition = Point.Empty;
			else if (target != null)
				Navigate(target, ref none, ref none, ref none, ref none);
		}

		/// <summary>The document of the page: what is written between clear and close is shown at close.</summary>
		private class WrittenDocument : MSHTML.IHTMLDocument2
		{
			private AxWebBrowser browser;
			private StringBuilder text = new StringBuilder();

			public WrittenDocument(AxWebBrowser browser)
			{
				this.browser = browser;
			}

			public void clear()
			{
				text.Length = 0;
			}

			public void writeln(string line)
			{
				text.Append(line).Append('\n');
			}

			public void close()
			{
				browser.Write(text.ToString());
				text.Length = 0;
			}
		}
	}
}

namespace SHDocVw
{
	public enum OLECMDID
	{
		OLECMDID_UPDATECOMMANDS
	}

	public enum OLECMDEXECOPT
	{
		OLECMDEXECOPT_DONTPROMPTUSER
	}
}

namespace MSHTML
{
	public interface IHTMLDocument2
	{
		void clear();
		void writeln(string text);
		void close();
	}
}
