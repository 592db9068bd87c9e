using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Reflection.Emit;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using TD.SandBar;
using GarleTra.Interfaces;
using GarleTra.Interfaces.ClassExports;
using GarleTra.HEKPlus.HaloMapIO;

namespace TagExtractor
{
	/// <summary>
	/// Halo Embeded Kit plus plugin for converting HaloMapIO maps to HEK tags
	/// </summary>
	public class TagConverterPlugin : IPlugin
	{
		private bool unloaded = true;
		private const bool Release = false;
		private PluginWindow pWindow;
		private IOptionsPanel currentPanel = null;
		private TagConverterExtractQueue tceq;
		private TD.SandBar.MenuButtonItem itemAddToQueue;
		private TD.SandBar.MenuButtonItem itemExtractNow;
		private RegistryKey pluginRegKey;
		private bool locked = false;
		private TD.SandBar.MenuButtonItem itemTagConverter;
		private TD.SandBar.MenuButtonItem itemTagConverterScriptCon;
		private bool PluginLocked
		{
			get { return locked; }
			set
			{
				bool oldvalue = locked;
				locked = value;
				// Menu items and the queue are only touched while loaded, and only when the lock
				// state actually changes, so setting the same value twice does nothing and setting
				// it after Unload does not reach the nulled menu items.
				if (!unloaded && locked != oldvalue)
				{
					itemTagConverter.Enabled = itemTagConverterScriptCon.Enabled = itemExtractNow.Enabled = itemAddToQueue.Enabled = tceq.Enabled = !locked;
				}

			}
		}

		#region IPlugin Members

		/// <summary>
		/// Initializes the plugin when first loaded
		/// </summary>
		/// <param name="Host">Plugin interface object</param>
		public void Initialize(IHost Host)
		{
			unloaded = false;
			Globals.Host = Host;
			Globals.Host.MapBrowser.SelectionRightClicked +=new IconEventHandler(objHost_IconRightClicked);
			Globals.Host.MainForm.ToolMenuShown +=new EventHandler(objHost_ToolMenuShown);
			tceq = new TagConverterExtractQueue();
			tceq.ExtractStart += new EventHandler(tceq_ExtractStart);
			tceq.LoadOptions += new EventHandler(tceq_LoadOptions);
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			System.Drawing.Image img = System.Drawing.Image.FromStream( assembly.GetManifestResourceStream(assembly.GetName().Name + ".Resources.icon_small.png"));
			pWindow = new PluginWindow(tceq, "Tag Extraction Queue", PluginWindow.WindowType.Dockable, img);
			pWindow.OptionsButton = false;
			pWindow.SupportDragDrop = true;
			pWindow.SupportedDragDropTypes = new Type[1]{typeof(DragDropIconCollection)};

			itemAddToQueue = new TD.SandBar.MenuButtonItem();
			itemAddToQueue.Text = "Add to Extraction Queue";
			itemAddToQueue.Activate += new EventHandler(AddItemsToQueue);
			itemAddToQueue.BeginGroup = true;
			itemAddToQueue.Image = img;
			
			itemExtractNow = new TD.SandBar.MenuButtonItem();
			itemExtractNow.Text = "Extract To...";
			itemExtractNow.Activate += new EventHandler(ExtractItems);

			itemTagConverterScriptCon = new MenuButtonItem("&XML Script Compiler");
			itemTagConverterScriptCon.Activate +=new EventHandler(ShowScriptCompiler);

			itemTagConverter = new TD.SandBar.MenuButtonItem("&Tag Extractor");
			itemTagConverter.BeginGroup = true;
			itemTagConverter.Items.AddRange(new ToolbarItemBase[]{itemTagConverterScriptCon});

			// The plugin's settings live under Plugins\Author\Name in the host's registry key; on
			// first run the key is created and "Tags Path" is seeded with the Halo HEK install
			// path plus "\Tags", or an empty string if HEK is not registered.
			RegistryKey auxRegKey = Globals.Host.AppRegKey.OpenSubKey("Plugins\\" + Author + "\\" + Name,true);
			//Register plugin in the main registry
			if (auxRegKey == null)
			{
				//create app registry key if it doesn't exist
				RegistryKey halokey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Microsoft Games\\Halo HEK");
				//by default set to the Halo folder on this machine
				string halofolder = "";
				if (halokey  != null)
					halofolder = (string)halokey.GetValue("EXE Path") + "\\Tags";
				//Creates or opens registry key
				auxRegKey = Globals.Host.AppRegKey.CreateSubKey("Plugins\\" + Author + "\\" + Name);
				auxRegKey.SetValue("Tags Path",halofolder);
			}
			pluginRegKey = auxRegKey;
		}

		private void ShowScriptCompiler(object sender, EventArgs e)
		{
			Script_Parser.ScriptConverter dlg = new TagExtractor.Script_Parser.ScriptConverter();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				if (dlg.CreateCache)
				{
					//convert xml files to a single binary cache
					if (Directory.Exists(dlg.Folder))
					{
						// The existing cache file is deleted first so File.Create starts from an
						// empty file.
						if (File.Exists(dlg.CacheFile))
						{
							File.Delete(dlg.CacheFile);
						}
						Script_Parser.ScriptToBinary conv = new TagExtractor.Script_Parser.ScriptToBinary();
						conv.CreateCache(dlg.Folder, File.Create(dlg.CacheFile));
					}
					else
						return;
				}
				else
				{
					//convert an xml file to a binary file
					if (File.Exists(dlg.XmlFile))
					{
						if (File.Exists(dlg.BinFile))
						{
							File.Delete(dlg.BinFile);
						}
						Script_Parser.ScriptToBinary conv = new TagExtractor.Script_Parser.ScriptToBinary();
						// Keeps only the file name; its first four characters become the script
						// id, so the XML file name must be at least four characters long.
						uint scrid = Functions.StringToUInt(Path.GetFileName(dlg.XmlFile).Substring(0,4));
						conv.ConvertScript(scrid, File.OpenRead(dlg.XmlFile), File.Create(dlg.BinFile));

						//parse the binary file and show the result
						if (dlg.VerifyData)
						{
							Script_Parser.ConversionScript scriptparser = new TagExtractor.Script_Parser.ConversionScript();
							System.IO.BinaryReader stream = new System.IO.BinaryReader(File.OpenRead(dlg.BinFile));
							scriptparser.Read(stream);
							stream.Close();
							Script_Parser.ConversionScript.CommandStruct currentstruct = scriptparser.FirstCommand;
							Globals.Host.MainForm.Output("[" + currentstruct.GetType().ToString() + "]\r\n");
							uint scroffset = 0;
							bool donesearching = true;
							bool noremove = true;
							ArrayList structstack = new ArrayList();
							ArrayList indexstack = new ArrayList();
							structstack.Add(currentstruct);
							indexstack.Add(0);
							do
							{
								// Walks the parsed command tree depth first without recursion:
								// structstack holds the open structs and indexstack holds, for
								// each, the next command index still to print.
								currentstruct = (Script_Parser.ConversionScript.CommandStruct)structstack[structstack.Count-1];
								int i = (int)indexstack[indexstack.Count-1];
								noremove = true;
								if (i < currentstruct.Commands.Count)
								{
									int j;
									for (j=i;j<currentstruct.Commands.Count;j++)
									{
										// The saved index is advanced before a nested struct is
										// entered, so when that struct is finished and popped,
										// printing resumes at the command after it rather than
										// re-entering it.
										indexstack[indexstack.Count-1] = (int)indexstack[indexstack.Count-1] + 1;
										string cur = "[" + currentstruct.Commands[j].GetType().ToString() + "]\r\n";
										// Indents each line by four spaces per open nesting level;
										// at the top level (one open struct) a name is padded by 4
										// spaces.
										Globals.Host.MainForm.Output(cur.PadLeft(structstack.Count * 4 + cur.Length,' '));
										// A CommandID of 0 marks a nested struct: push it with
										// index 0 and stop this loop so its children are printed
										// before the remaining siblings.
										if (((Script_Parser.ConversionScript.CommandBase)currentstruct.Commands[j]).CommandID == 0 )
										{
											//this is a struct
											structstack.Add(currentstruct.Commands[j]);
											indexstack.Add(0);
											noremove = false;
											break;
										}
									}
								}
								// Reached either when all commands of the top struct have been
								// printed or when it had none, so the struct is popped and the
								// loop falls back to its parent.
								if (noremove)
								{
									//an entire struct as been parsed. decrement nest level by removing from stacks
									structstack.RemoveAt(structstack.Count-1);
									indexstack.RemoveAt(indexstack.Count-1);
								}
								// The loop ends once the root struct itself has been popped.
								if (structstack.Count == 0)
								{
									donesearching = false;
								}
							}
							while (donesearching);
							currentstruct.StructSize = scroffset;
						}

						Globals.Host.MainForm.Output("Converted file '" + dlg.XmlFile + "' to '" + dlg.BinFile + "'\r\n");
					}
				}
			}
		}

		/// <summary>
		/// Displays the extract dialog using the selected maps and icons to supply options then start a conversion session 
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="e">Arguments</param>
		private void ExtractItems(object sender, EventArgs e)
		{
			//show extract dialog and attempt extraction (user's responsibility to make sure things don't look fukked)
			Extraction_Dialogs.ExtractTo et = new TagExtractor.Extraction_Dialogs.ExtractTo((string)pluginRegKey.GetValue("Tags Path",""),(string)pluginRegKey.GetValue("LastTagsPath",""));
			// Registry flags are stored as integers 1 or 0; a missing value falls back to the
			// given default, and only 1 counts as on.
			et.UseRecursive = ((int)pluginRegKey.GetValue("ExtractFormRecursive",0)==1);
			et.UseOriginalFolders = ((int)pluginRegKey.GetValue("ExtractFormOriginalFolders",0)==1);
			et.RenameDuplicates = ((int)pluginRegKey.GetValue("RenameDuplicates",0)==1);
			et.ShowOutput = ((int)pluginRegKey.GetValue("ExtractFormShowOutput",1)==1);
			if (et.ShowDialog() == DialogResult.OK)
			{
				pluginRegKey.SetValue("ExtractFormRecursive",et.UseRecursive? 1:0);
				pluginRegKey.SetValue("ExtractFormOriginalFolders",et.UseOriginalFolders? 1:0);
				pluginRegKey.SetValue("RenameDuplicates",et.RenameDuplicates? 1: 0);
				pluginRegKey.SetValue("LastTagsPath",et.ExtractToFolder);
				pluginRegKey.SetValue("ExtractFormShowOutput",et.ShowOutput? 1:0);
				// Disables the menu items and queue for the duration of the extraction; DoEvents
				// lets the disabled state repaint before the long-running conversion blocks the UI
				// thread.
				PluginLocked = true;
				Application.DoEvents();
				ArrayList tagssel = new ArrayList();
				foreach (ListViewItemEx item in Globals.Host.MapBrowser.SelectedItems)
				{
					// Folder entries are groups or folders and expand to every tag ID they
					// contain; any other entry is a single tag.
					if (item.Type == ListViewItemExType.Folder)
					{
						uint[] itags;
						if (item.IsTagGroup)
						{
							// The group's four-character tag class is read from the text starting
							// after its first character, e.g. a display text with a leading
							// bracket.
							itags = Globals.Host.MapBrowser.AllTagIDsInGroup(Globals.Host.MapBrowser.CurrentMap,Functions.StringToUInt(item.Text.Substring(1,4)));
						}
						else
						{
							// A folder's full path is its parent path plus its own name, with a
							// backslash between them only when the parent path is not empty.
							itags = Globals.Host.MapBrowser.AllTagIDsInFolder(Globals.Host.MapBrowser.CurrentMap,item.Path + (item.Path.Length>0? "\\":"")+item.Text);
						}
						tagssel.AddRange(itags);
					}
					else
					{
						tagssel.Add(item.TagID);
					}
				}
				Script_Parser.ScriptParser parser = new TagExtractor.Script_Parser.ScriptParser(et.ExtractToFolder,Globals.Host.MapBrowser.CurrentMap,(uint[])tagssel.ToArray(typeof(uint)));
				parser.Recursive = et.UseRecursive; //extract dependents
				parser.UseOriginalFolderNames = et.UseOriginalFolders;
				parser.RenameDuplicateTags = et.RenameDuplicates;
				parser.OverwriteFiles = et.OverwriteFiles;
				parser.UseOutput = et.ShowOutput;
				parser.BeginConversion();
				//create a tag list showing all the filenames extracted from the map (does not automatically append to the list!)
				if (et.TagListFilename != "")
				{
					parser.CreateTagList(et.TagListFilename);
				}
				PluginLocked = false;
			}
		}
		/// <summary>
		/// The plugin's name
		/// </summary>
		public string Name
		{
			get
			{
				return "Tag Extractor";
			}
		}
		/// <summary>
		/// Windows created by the plugin
		/// </summary>
		public PluginWindow[] PluginWindows
		{
			get
			{
				return new PluginWindow[] {pWindow};
			}
		}
		/// <summary>
		/// Clean up memory used by the plugin, unloads events and references
		/// </summary>
		public void Unload()
		{
			// Set first so the PluginLocked setter and OptionsPanel stop touching the menu items
			// and host that are released below.
			unloaded = true;
			Globals.Host.MapBrowser.SelectionRightClicked -= new IconEventHandler(objHost_IconRightClicked);
			Globals.Host.MainForm.ToolMenuShown -=new EventHandler(objHost_ToolMenuShown);
			itemAddToQueue.Activate -= new EventHandler(AddItemsToQueue);
			itemAddToQueue = null;
			itemExtractNow.Activate -= new EventHandler(ExtractItems);
			itemExtractNow = null;
			itemTagConverterScriptCon.Activate -=new EventHandler(ShowScriptCompiler);
			itemTagConverterScriptCon = null;
			itemTagConverter = null;
			Globals.Host = null;
			// The registry key is closed last, after every handler that reads it has been
			// detached.
			pluginRegKey.Close();
		}
		/// <summary>
		/// Requires High Def Plus version 1.0.2 or above
		/// </summary>
		public Version MinVersion
		{
			get
			{
				return new Version(1,0,2,0);
			}
		}
		/// <summary>
		/// Credits for plugin
		/// </summary>
		public string Details
		{
			get
			{
				return Name + " by " + Author + "\r\nExtracts data within Halo 1 maps to source tags useable in the Halo Editing Kit\r\n" + "Version: " + Version;
			}
		}
		/// <summary>
		/// Creator of the plugin
		/// </summary>
		public string Author
		{
			get
			{
				return "GarleTra";
			}
		}

		public string Version
		{
			get
			{
				return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major.ToString()+
					"."+
					System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString()+
					"."+
					System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build.ToString()+
					"."+
					System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Revision.ToString();
			}
		}
		/// <summary>
		/// Whether or not to load the plugin at startup (should always be true except for rare cases where the plugin is unstable)
		/// </summary>
		public bool LoadOnStart
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// Plugin icon
		/// </summary>
		public System.Drawing.Icon Icon
		{
			get
			{
				System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
				return new System.Drawing.Icon(assembly.GetManifestResourceStream(assembly.GetName().Name + ".Resources.HTC.ico"),32,32);
			}
		}
		/// <summary>
		/// Obtains the options panel for this plugin from the interface
		/// </summary>
		public Control OptionsPanel
		{
			get
			{
				// After Unload no options panel is offered.
				if (unloaded) return null;
				IOptionsPanel panel = currentPanel;
				if (panel == null)
					panel = new OptionsPanelGeneral();
				return (Control) panel;
			}
		}
		/// <summary>
		/// Options panel name
		/// </summary>
		public string OptionsPanelName
		{
			get
			{
				return "Tag Extractor";
			}
		}
		#endregion
		#region Do Stuff (not IPlugin)
		private void AddItemsToQueue(object sender, EventArgs e)
		{
			tceq.AddSelectedItems();
		}
		#endregion

		#region IPlugin events
		/// <summary>
		/// Adds the extraction menu items to the map browser's context menu
		/// </summary>
		/// <param name="o">Sender of the event</param>
		/// <param name="e">Arguments</param>
		private void objHost_IconRightClicked(object o, IconClickArgs e)
		{
			// The extraction items are offered for every map version except 8.
			if (Globals.Host.MapBrowser.CurrentMap.Version != (MapVersion)8)
			{
				Globals.Host.MapBrowser.RClickContextMenu.Items.Add(itemAddToQueue);
				Globals.Host.MapBrowser.RClickContextMenu.Items.Add(itemExtractNow);
			}
		}

		private void objHost_ToolMenuShown(object sender, EventArgs e)
		{
			Globals.Host.MainForm.ToolMenu.Items.Add(itemTagConverter);
		}
		private void tceq_ExtractStart(object sender, EventArgs e)
		{
			// A null result here means the default tags folder has never been set; this is checked
			// only after the tag-list prompt.
			string etf = (string)pluginRegKey.GetValue("Tags Path",null);
			string tagslistfile = "";
			if (tceq.SaveList)
			{
				bool tryagain = false;
				do
				{
					tryagain = false;
					SaveFileDialog sfd = new SaveFileDialog();
					sfd.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
					sfd.InitialDirectory = etf;
					if (sfd.ShowDialog() == DialogResult.OK)
					{
						tagslistfile = sfd.FileName;
					}
					else
					{
						// Answering No reopens the save dialog, Yes goes on without a tag list,
						// and Cancel aborts the whole queue extraction.
						DialogResult res = MessageBox.Show("Are you sure you do not want to save a tag list?","Tag Extractor",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Warning);
						if (res == DialogResult.No)
						{
							tryagain = true;
						}
						else if (res == DialogResult.Cancel)
						{
							return;
						}
					}
				}while(tryagain);
				// The chosen list file is cleared once, because each queued item below appends its
				// entries to it.
				if (tagslistfile != "")
					System.IO.File.Delete(tagslistfile);
			}
			bool removeonextract = ((int)pluginRegKey.GetValue("EQRemoveItems",1)==1);
			bool overwritefiles = ((int)pluginRegKey.GetValue("EQOverwrite",0)==1); 
			bool useoutput = ((int)pluginRegKey.GetValue("EQOutput",1)==1);
			if (etf == null)
			{
				MessageBox.Show("You must set your default folder before using the tag extraction queue. Set this under Tools > Settings in the Plugins > Tag Converter settings panel", Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (!Directory.Exists(etf))
			{
				MessageBox.Show("The folder '" + etf + "' does not exist. Set this under Tools > Settings in the Plugins > Tag Converter settings panel to a folder that exists", Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			HiPerfTimer stimer = new HiPerfTimer();
			stimer.Start();
			PluginLocked = true;
			foreach (ListViewItemEx lvi in tceq.QueueItems)
			{
				// Only the item currently being extracted is selected, and Update repaints the
				// queue so progress is visible while the UI thread is busy.
				foreach (ListViewItemEx l in tceq.QueueItems)
				{
					l.Selected = false;
				}
				lvi.Selected = true;
				tceq.Update();
				if (lvi.Type == ListViewItemExType.Folder)
				{
					ArrayList tagsids = new ArrayList();
					if (lvi.IsTagGroup)
					{
						tagsids.AddRange(Globals.Host.MapBrowser.AllTagIDsInGroup((Map)lvi.Tag,Functions.StringToUInt(lvi.Text.Substring(1,4))));
					}
					else
					{
						tagsids.AddRange(Globals.Host.MapBrowser.AllTagIDsInFolder((Map)lvi.Tag,lvi.Path));
					}
					Script_Parser.ScriptParser parser = new TagExtractor.Script_Parser.ScriptParser(etf,(Map)lvi.Tag,(uint[])tagsids.ToArray(typeof(uint)),lvi.Checked);
					// Queue extraction always keeps the map's original folder names and never
					// renames duplicates, unlike Extract To, which takes these from the dialog.
					parser.UseOriginalFolderNames = true;
					parser.RenameDuplicateTags = false;
					parser.OverwriteFiles = overwritefiles;
					parser.UseOutput = useoutput;
					parser.BeginConversion();
					//append to te list
					if (tceq.SaveList && tagslistfile != "")
					{
						parser.CreateTagList(tagslistfile,true);
					}
					if (removeonextract)
					{
						// QueueItems is a snapshot of the queue, so removing the item here does
						// not change the collection being iterated.
						lvi.Remove();
					}
				}
				else
				{
					Script_Parser.ScriptParser parser = new TagExtractor.Script_Parser.ScriptParser(etf,(Map)lvi.Tag,lvi.TagID,lvi.Checked);
					parser.UseOriginalFolderNames = true;
					parser.RenameDuplicateTags = false;
					parser.OverwriteFiles = overwritefiles;
					parser.UseOutput = useoutput;
					parser.BeginConversion();
					//append to te list
					if (tceq.SaveList && tagslistfile != "")
					{
						parser.CreateTagList(tagslistfile,true);
					}
					if (removeonextract)
					{
						lvi.Remove();
					}
				}
			}
			stimer.Stop();
			Globals.Host.MainForm.Output("Tags Extracted!\r\nTime Taken: " + stimer.Duration.ToString() + " seconds\r\n\r\n");
			PluginLocked = false;
		}
		#endregion

		private void tceq_LoadOptions(object sender, EventArgs e)
		{
			// The panel is kept in currentPanel only while the host shows the options, so
			// OptionsPanel returns this same instance during that call and a fresh one otherwise.
			currentPanel = new OptionsPanelGeneral();
			Globals.Host.ShowPluginOptions(currentPanel);
			currentPanel = null;
		}

	}

	internal class HiPerfTimer
	{
		
		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceFrequency(out long lpFrequency);
	
		private long startTime, stopTime;
		private long freq;

		// Constructor
		public HiPerfTimer()
		{
			startTime = 0;
			stopTime  = 0;

			// Fails at construction if the high-resolution counter is not available, so Duration
			// never divides by a zero frequency.
			if (QueryPerformanceFrequency(out freq) == false)
			{
				// high-performance counter not supported
				throw new Win32Exception();
			}
		}

		public void Start()
		{
			// let waiting threads do their work
			Thread.Sleep(0);

			QueryPerformanceCounter(out startTime);
		}

		public void Stop()
		{
			QueryPerformanceCounter(out stopTime);
		}

		public double Duration
		{
			get
			{
				// Counter ticks divided by ticks per second give seconds; e.g. 30,000,000 ticks at
				// a frequency of 10,000,000 is 3.0 seconds.
				return (double)( stopTime - startTime) / (double)freq;
			}
		}
	}

}
