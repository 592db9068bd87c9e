/*
 * Converts tags from an open map into standalone tag files, driven by per-class command lists that
 * ConversionScript loads from a definitions cache. The constructors and AddItem fill a queue of
 * tag IDs. BeginConversion takes IDs from the end of the queue, resolves an output path and writes
 * a 64-byte header. It then walks the tag's block tree depth first, byte-swapping and patching
 * each block with the class commands before writing it. Items found while patching a block (nested
 * blocks, tag reference strings, raw data) are collected in that block's data_array and written
 * after it, so each block is followed by its children in order. Processed IDs are recorded so that
 * CreateTagList can list them afterwards.
 */
using System;
using System.Collections;
using System.IO;

using GarleTra.HEKPlus.HaloMapIO;
using System.Windows.Forms;


namespace TagExtractor.Script_Parser
{
	/// <summary>
	/// A single instance holds one queue. BeginConversion drains it, so a later call returns at
	/// once unless items were added in between.
	/// </summary>
	public class ScriptParser
	{
		/// <summary>
		/// Common base for the pending items of a block; offset is the position in the map stream
		/// where the item's bytes are read.
		/// </summary>
		private class data_Base
		{
			public uint offset;
		}
		
		/// <summary>
		/// A run of elementCount consecutive elements, each command.Size bytes, starting at offset.
		/// data_array collects its child items in command order, and lastIndexInArray records how
		/// far the output walk has got, so the walk can resume after a nested block is finished.
		/// </summary>
		private sealed class data_Block : data_Base
		{
			public ConversionScript.CommandStruct command;
			public int elementCount;
			public ArrayList data_array;
			public int lastIndexInArray;
		}
		
		/// <summary>
		/// A tag reference whose offset points at the referenced tag's zero-terminated path string
		/// in the map.
		/// </summary>
		private sealed class data_TagRef : data_Base
		{
		}
		
		/// <summary>
		/// A raw data item; size 0 means there are no stored bytes at offset. extraData carries the
		/// arrays built during patching, such as node masks, vertex counts, bitmap or sound ranges,
		/// or the finished model bytes.
		/// </summary>
		private sealed class data_RawData : data_Base
		{
			public ConversionScript.CommandRawData command;
			public int size;
			public object extraData;
		}
		
		#region Tag Conversion Section
		
		#region Node Equivalent Method
		/// <summary>
		/// Tests bit index of mask. For example, mask 5 (binary 101) gives true for index 0 and 2
		/// and false for index 1. Callers keep index in 0..31 by masking it with 0x1F.
		/// </summary>
		private bool node_equals(int index, uint mask)
		{
			return (mask >> index & 0x01) == 0x01;
		}
		#endregion
		
		private bool rec;
		private Map m;
		private string defPath;
		private bool usefn;
		private bool rename;
		private bool ovr;
		private bool userecArray;
		private bool outputt;
		/// <summary>
		/// Pending IDs. BeginConversion always takes the last entry, so IDs appended during
		/// conversion are processed before older ones.
		/// </summary>
		private ArrayList tagIDsToConvert;
		/// <summary>
		/// IDs taken off the queue, in processing order, including tags whose conversion threw. It
		/// is used to avoid queuing a reference twice, and it is read by CreateTagList.
		/// </summary>
		private ArrayList tagIDsConverted;
		/// <summary>
		/// Per-ID flags kept parallel to tagIDsToConvert, filled only through the bool[]
		/// constructor and AddItem(uint, bool); null unless UseRecursiveArray is on.
		/// </summary>
		private ArrayList tagIDsToConvertRecursive;
		
		public bool UseRecursiveArray {
			get { return userecArray; }
			// Turning the flag on always replaces the list with an empty one, discarding earlier
			// flags; turning it off drops the list.
			set
			{
				userecArray = value;
				if (userecArray) {
					tagIDsToConvertRecursive = new ArrayList();
				} else {
					tagIDsToConvertRecursive = null;
				}
			}
		}
		
		public bool OverwriteFiles {
			get { return ovr; }
			set { ovr = value; }
		}
		
		public bool RenameDuplicateTags {
			get { return rename; }
			set { rename = value; }
		}
		
		public bool UseOriginalFolderNames {
			get { return usefn; }
			set { usefn = value; }
		}
		
		public string DefaultPath {
			get { return defPath; }
			set { defPath = value; }
		}
		public Map Map {
			get { return m; }
			set { m = value; }
		}
		/// <summary>
		/// Returns the live queue, so changes made by callers affect what BeginConversion
		/// processes.
		/// </summary>
		public ArrayList TagQueue {
			get { return tagIDsToConvert; }
		}
		/// <summary>
		/// When true, tag references found during patching are queued, so the referenced tags are
		/// extracted as well.
		/// </summary>
		public bool Recursive {
			get { return rec; }
			set { rec = value; }
		}
		
		public bool UseOutput {
			get { return outputt; }
			set { outputt = value; }
		}
		
		/// <summary>
		/// Shared setup for all constructors: fresh queues, with folder-preserving names and log
		/// output turned on. OverwriteFiles and RenameDuplicateTags stay false until set.
		/// </summary>
		private void Init(string dPath, Map map, bool recursive)
		{
			m = map;
			defPath = dPath;
			tagIDsToConvert = new ArrayList();
			tagIDsConverted = new ArrayList();
			rec = recursive;
			usefn = true;
			outputt = true;
		}

		#region Public Constructors
		public ScriptParser(string dPath, Map map, uint tagID, bool recursive)
		{
			Init(dPath, map, recursive);
			
			tagIDsToConvert.Add(tagID);
		}
		
		public ScriptParser(string dPath, Map map, uint tagID)
		{
			Init(dPath, map, false);
			
			tagIDsToConvert.Add(tagID);
		}
		
		public ScriptParser(string dPath, Map map, uint[] tagID, bool recursive)
		{
			Init(dPath, map, recursive);
			
			tagIDsToConvert.AddRange(tagID);
		}

		public ScriptParser(string dPath, Map map, uint[] tagID, bool[] tagIDrec)
		{
			Init(dPath, map, false);
			
			tagIDsToConvert.AddRange(tagID);
			
			// Must come before AddRange, because the setter is what allocates the flag list.
			UseRecursiveArray = true;
			tagIDsToConvertRecursive.AddRange(tagIDrec);
		}
		
		public ScriptParser(string dPath, Map map, uint[] tagID)
		{
			Init(dPath, map, false);
			
			tagIDsToConvert.AddRange(tagID);
		}
		
		public void AddItem(uint item, bool rec)
		{
			// Duplicate IDs are ignored; otherwise the ID and its flag are appended together.
			if (!UseRecursiveArray) { UseRecursiveArray = true; }
			if (!tagIDsToConvert.Contains(item)) { tagIDsToConvert.Add(item); tagIDsToConvertRecursive.Add(rec); }
		}
		
		public void AddItem(uint item)
		{
			// Unlike the overload above, this adds duplicates and records no recursion flag.
			tagIDsToConvert.Add(item);
		}
		
		public ScriptParser(string dPath, Map map, string path, bool recursive)
		{
			Init(dPath, map, recursive);
			if (path.EndsWith("\\")) { path.Remove(path.Length-1, 1); }
			
			foreach (Map.Tag t in map.Tags) {
				// Queues every tag whose path starts with path and is strictly longer. A prefix of
				// weapons\pistol picks up weapons\pistol\pistol but not a tag named exactly
				// weapons\pistol. The comparison is case-sensitive.
				if (t.Path.Length > path.Length && t.Path.Substring(0,path.Length)==path) {
					tagIDsToConvert.Add(t.Raw.id);
				}
			}
		}
		
		/// <summary>
		/// Same selection as the constructor above, with recursion off.
		/// </summary>
		public ScriptParser(string dPath, Map map, string path)
		{
			Init(dPath, map, false);
			if (path.EndsWith("\\")) { path.Remove(path.Length-1, 1); }
			
			foreach (Map.Tag t in map.Tags) {
				if (t.Path.Length > path.Length && t.Path.Substring(0,path.Length)==path) {
					tagIDsToConvert.Add(t.Raw.id);
				}
			}
		}
		#endregion
		
		/// <summary>
		/// Processes one tag at a time until the queue is empty or the user cancels an error
		/// dialog, showing progress on the host's main form. Returns at once if the queue is empty.
		/// </summary>
		public void BeginConversion()
		{
			int i;
			Map.Tag t;
			string fPath, tPath, nPath;
			if (tagIDsToConvert.Count == 0) { return; }
			ConversionScript con = new ConversionScript();
			// The definitions cache stays open for the whole run, because ReadFromCache reads each
			// tag class's commands from it on demand.
			FileStream fs = new FileStream(Globals.Host.PluginDataFolder + @"\GarleTra\Tag Converter\definitions.scc", FileMode.Open);
			BinaryReader conr = new BinaryReader(fs);
			con.LoadCache(conr);
			
			bool rawden;
			data_Block current;
			
			BinaryWriter output=null;
			BinaryReader map, rmap, r;
			
			ArrayList struct_list;
			
			byte[] tdata, t2, t3;
			
			// All metadata reads go through this one reader, so every read first sets its
			// position.
			map = new BinaryReader(Map.MapStream);
			
			Globals.Host.MainForm.ActivateProgressBar();
			Globals.Host.MainForm.ProgressBar.Step = 1;
			
			do {
				// Setup
				Globals.Host.MainForm.ProgressBar.Maximum = tagIDsToConvert.Count +
					tagIDsConverted.Count;
				// Always the last queued ID. References appended while this tag is converted land
				// after index i, so i still names this tag when finally removes it.
				i = tagIDsToConvert.Count - 1;
				t = Map.Tags[Map.TagIndexFromID((uint)tagIDsToConvert[i])];
				
				// If Tag Class while not a valid conversion tag class, remove the ID, move on
				if ( (t.TagClassLong.Length == 0) || (!con.ReadFromCache(conr, t.TagClass)) )
				{
					// Tags whose class has no definition in the cache are dropped without being
					// recorded as converted. continue jumps to the loop test, and the next pass
					// reads the queue from its end again.
					tagIDsToConvert.RemoveAt(i);
					if (tagIDsToConvert.Count > 0) { continue; }
					else { break; }
				}
				// rawden selects where sound and bitmap raw data are read: from this map when set,
				// otherwise from the separate sounds.map or bitmaps.map. It is set only for non-PC
				// maps whose tag is not flagged as having its raw data in the map.
				if (t.Raw.rawdatainmap != 1 && m.Version != MapVersion.PC)
				{
					rawden = true;
				} else {
					rawden = false;
				}
				
				// A tag whose path leads out of the chosen folder is not extracted
				if (Array.IndexOf(t.Path.Split('\\', '/'), "..") != -1)
				{
					tagIDsToConvert.RemoveAt(i);
					if (tagIDsToConvert.Count > 0) { continue; }
					else { break; }
				}
				
				// Check filenames for name overwriting
				if (usefn)
				{
					// fPath is the folder part of the tag path; weapons\pistol\pistol gives
					// weapons\pistol. A path without a backslash lands in the root of DefaultPath.
					if (t.Path.IndexOf('\\') != -1)
					{ fPath = t.Path.Remove(t.Path.LastIndexOf('\\'),
					                        t.Path.Length-t.Path.LastIndexOf('\\')); }
					else { fPath = ""; }
					if (!Directory.Exists(DefaultPath + @"\" + fPath))
					{
						Directory.CreateDirectory(DefaultPath + @"\" + fPath);
					}
					// Without overwrite, an existing file means the tag is skipped and not
					// recorded.
					if (!ovr)
					{
						if (File.Exists(DefaultPath + @"\" + t.Path + "." + t.TagClassLong))
						{
							tagIDsToConvert.RemoveAt(i);
							if (tagIDsToConvert.Count > 0) { continue; }
							else { break; }
						}
					}
					tPath = DefaultPath + @"\" + t.Path + "." + t.TagClassLong;
				} else {
					if (!Directory.Exists(DefaultPath))
					{
						Directory.CreateDirectory(DefaultPath);
					}
					// Flat layout: only the last path segment is kept, so tags from different
					// folders can end up with the same file name.
					nPath = t.Path.Remove(0,t.Path.LastIndexOf('\\') + 1);
					// Existing files are skipped only when neither overwriting nor renaming is on;
					// with overwrite alone, the file is replaced.
					if (!ovr & !rename)
					{
						if (File.Exists(DefaultPath + @"\" + nPath + "." + t.TagClassLong))
						{
							tagIDsToConvert.RemoveAt(i);
							if (tagIDsToConvert.Count > 0) { continue; }
							else { break; }
						}
					}
					// Renaming takes priority over overwriting. The first free name of the form
					// name[n].class, with n from 1 to 255, is used; pistol.weapon existing gives
					// pistol[1].weapon. If all 255 names exist, the tag is skipped.
					if (File.Exists(DefaultPath + @"\" + nPath + "." + t.TagClassLong) & rename)
					{
						int tempnamec = 0;
						tPath = null;
						do
						{
							tempnamec++;
							if (!File.Exists(DefaultPath + @"\" + nPath + "[" + tempnamec + "]." + t.TagClassLong))
							{
								tPath = DefaultPath + @"\" + nPath + "[" + tempnamec + "]." + t.TagClassLong;
							}
						} while ((tPath == null) && (tempnamec < 255));
						if (tPath == null)
						{
							tagIDsToConvert.RemoveAt(i);
							if (tagIDsToConvert.Count > 0) { continue; }
							else { break; }
						}
					} else { tPath = DefaultPath + @"\" + nPath + "." + t.TagClassLong; }
				}
				
				// Begin tag conversion
				r = null;
				
				try
				{
					// FileMode.Create truncates any existing file, which is how overwriting takes
					// effect.
					output = new BinaryWriter(new FileStream(tPath, FileMode.Create));
					if (outputt) { Globals.Host.MainForm.Output(t.Path + "." + t.TagClassLong + "\r\n"); }
					// Positions the reader for the root block, which is read on the first pass of
					// the walk below.
					map.BaseStream.Position = t.MetaDataOffset;
					struct_list = new ArrayList();
					current = null;
					
					// Tag file header: 64 bytes, zero except for three fields. The class code goes
					// at 36 and the revision at 56, both with their bytes reversed from
					// RawSerialize's order, and a fixed four-character code goes at 60 unreversed.
					tdata = new byte[64];
					t2 = new byte[4];
					t2 = Functions.RawSerialize(con.TagClass);
					Array.Reverse(t2);
					Array.Copy(t2, 0, tdata, 36, 4);
					
					t2 = new byte[2];
					t2 = Functions.RawSerialize(con.RevisionNumber);
					Array.Reverse(t2);
					Array.Copy(t2, 0, tdata, 56, 2);

					t2 = new byte[4];
					t2 = Functions.RawSerialize(Functions.StringToUInt("malb"));
					Array.Copy(t2, 0, tdata, 60, 4);
					
					output.Write(tdata);
					
					// Open sounds.map if available
					string sndLoc;
	
					// sounds.map is looked for next to the map file and opened once per tag. r
					// stays null when the file is absent, and it is closed in finally.
					sndLoc = Path.GetDirectoryName(m.Filename);
					sndLoc += @"\sounds.map";
					if (File.Exists(sndLoc))
					{
						r = new BinaryReader(new FileStream(sndLoc, FileMode.Open));
					}
					
					uint tagBaseAddress;
					bool move_on = false;

					// Pointers inside sbsp tags are relative to the tag's own BSP base, all others
					// to the map base. Subtracting the base turns a pointer into a stream offset.
					if (t.TagClass == Functions.StringToUInt("sbsp"))
					{
						tagBaseAddress = t.BspBaseAddress;
					} else {
						tagBaseAddress = m.BaseAddress;
					}

					// Running byte position within animation buffers, shared by several raw data
					// cases and reset before each use.
					int dataOffset = 0;
					
					// Depth-first walk with struct_list as a stack whose top is current. Each pass
					// either writes the pending items of current, or patches and writes a block
					// that has just been entered.
					while (true)
					{
						if (current != null)
						{
							move_on = false;
							if (current.data_array.Count > 0)
							{
								// Set by an AnimationData attribute item earlier in this run over
								// the array, and needed by the animation default and frame data
								// cases. It starts null again whenever the walk enters or resumes
								// this block.
								uint[] anim_data=null;
								
								// Writes current's items in the order patching queued them.
								// lastIndexInArray survives across nested blocks, so the parent
								// resumes right after the child it descended into.
								while (current.lastIndexInArray != current.data_array.Count)
								{
									data_Base d;
									
									d = current.data_array[current.lastIndexInArray] as data_Base;
									
									current.lastIndexInArray++;
									
									// A non-empty nested block is entered at once. It is pushed,
									// all elementCount * command.Size bytes are read into tdata,
									// and the loop exits so the block is patched and written below
									// before the parent's remaining items. Blocks with zero
									// elements produce no output.
									if (d.GetType() == typeof(data_Block) &&
									    ((data_Block)d).elementCount > 0)
									{
										current = d as data_Block;
										struct_list.Add(current);
										map.BaseStream.Position = current.offset;
										tdata = map.ReadBytes((current.elementCount)
										                      * current.command.Size);
										
										move_on = true;
										break;
									} else if (d.GetType() == typeof(data_TagRef)) {
										// Copies the referenced path up to and including its
										// terminating zero byte.
										map.BaseStream.Position = (d as data_TagRef).offset;
										byte nChar;
										do
										{
											nChar = map.ReadByte();
											output.Write(nChar);
										} while (nChar != 0x00);
									} else if (d.GetType() == typeof(data_RawData)) {
										data_RawData currentData = d as data_RawData;
										switch (currentData.command.Type)
										{
											case ConversionScript.CommandRawDataType.Attribute:
												switch (currentData.command.AttributeType)
												{
													case ConversionScript.CommandRawDataAttributeType.AnimationData:
														// Attributes write nothing; this one only records
														// the masks for the animation items that follow.
														anim_data = (uint[])currentData.extraData;
														break;
													default:
														break;
												}
												break;
											case ConversionScript.CommandRawDataType.BspCompressedVertices:
												// With no stored data, writes zero bytes sized from
												// the two counts: 10 and 4 give 10*32 + 4*8 = 352
												// bytes. This matches the size patched into the
												// block when the item was collected.
												if (currentData.size == 0)
												{
													uint[] vertexCounts = (uint[])currentData.extraData;
													if ((vertexCounts[0] + vertexCounts[1]) <= 0) { break; }
													
													byte[] dataa;
													
													dataa = new byte[(vertexCounts[0] * 32) + (vertexCounts[1] * 8)];
													output.Write(dataa);
												} else {
													map.BaseStream.Position = currentData.offset;
													output.Write(map.ReadBytes(
														currentData.size));
												}
												break;
											case ConversionScript.CommandRawDataType.Generic:
											case ConversionScript.CommandRawDataType.BspUncompressedVertices:
												if (currentData.size == 0) { break; }
												map.BaseStream.Position = currentData.offset;
												output.Write(map.ReadBytes(
													currentData.size));
												break;
											case ConversionScript.CommandRawDataType.AnimationFrameInfo:
												if (currentData.size == 0) { break; }
												map.BaseStream.Position = currentData.offset;
												t2 = map.ReadBytes(currentData.size);
												// Reverses each 4-byte word; for size 12, j runs 0,
												// 4, 8.
												for (int j = 0; j < currentData.size - 2; j += 4)
												{
													Array.Reverse(t2,j,4);
												}
												output.Write(t2);
												break;
											case ConversionScript.CommandRawDataType.AnimationDefaultData:
												if (currentData.size == 0) { break; }
												map.BaseStream.Position = currentData.offset;
												t2 = map.ReadBytes(currentData.size);
												dataOffset = 0;
												
												// Walks the nodes. The 8-, 12- and 4-byte components
												// present in default data are those whose mask bit
												// is clear, swapped in 2-byte or 4-byte units.
												if (anim_data[0] > 0)
												{
													for (byte index = 0;
													     index < anim_data[0];
													     index++)
													{ 
														// Nodes 0 to 31 use the first mask word and nodes
														// from 32 on use the second. Node 37 gives nodeBit 5
														// and maskWord 1, so masks [4], [2] and [6] are
														// read.
														int nodeBit = index & 0x1F;
														int maskWord = 0;
														if (index > nodeBit)
														{
															maskWord = 1;
														}
														
														if (!node_equals(nodeBit, (maskWord == 0) ? anim_data[3] : anim_data[4]))
														{
															Array.Reverse(t2,dataOffset,2);
															Array.Reverse(t2,dataOffset+2,2);
															Array.Reverse(t2,dataOffset+4,2);
															Array.Reverse(t2,dataOffset+6,2);
															dataOffset += 8;
														}
														if (!node_equals(nodeBit, (maskWord == 0) ? anim_data[1] : anim_data[2]))
														{
															Array.Reverse(t2,dataOffset,4);
															Array.Reverse(t2,dataOffset+4,4);
															Array.Reverse(t2,dataOffset+8,4);
															dataOffset += 12;
														}
														if (!node_equals(nodeBit, (maskWord == 0) ? anim_data[5] : anim_data[6]))
														{
															Array.Reverse(t2,dataOffset,4);
															dataOffset += 4;
														}
													}
												}
												
												output.Write(t2);
												break;
											case ConversionScript.CommandRawDataType.AnimationFrameData:
												if (currentData.size == 0) { break; }
												map.BaseStream.Position = currentData.offset;
												t3 = map.ReadBytes(currentData.size);
												dataOffset = 0;
												// When the flag from attribute bit 0 is set, writes
												// a zero prefix of anim_data[10] + anim_data[11]
												// bytes, the sizes worked out in the AnimationData
												// step.
												if (anim_data[9] == 1)
												{
													t2 = new byte[anim_data[10] + anim_data[11]];
													output.Write(t2);
													output.Write(map.ReadBytes(currentData.size));
												} else if (anim_data[0] > 0 &&
												           anim_data[7] > 0)
												{
													// Otherwise, for each of anim_data[7] frames, swaps
													// the components whose mask bit is set, the
													// complement of the default data layout.
													for (long index3 = 0; index3 < anim_data[7];
													     index3++)
													{
														for (byte index = 0;
														     index < anim_data[0];
														     index++)
														{ 
															int nodeBit = index & 0x1F;
															int maskWord = 0;
															if (index > nodeBit)
															{
																maskWord = 1;
															}
															
															if (node_equals(nodeBit, (maskWord == 0) ? anim_data[3] : anim_data[4]))
															{
																Array.Reverse(t3,dataOffset,2);
																Array.Reverse(t3,dataOffset+2,2);
																Array.Reverse(t3,dataOffset+4,2);
																Array.Reverse(t3,dataOffset+6,2);
																dataOffset += 8;
															}
															if (node_equals(nodeBit, (maskWord == 0) ? anim_data[1] : anim_data[2]))
															{
																Array.Reverse(t3,dataOffset,4);
																Array.Reverse(t3,dataOffset+4,4);
																Array.Reverse(t3,dataOffset+8,4);
																dataOffset += 12;
															}
															if (node_equals(nodeBit, (maskWord == 0) ? anim_data[5] : anim_data[6]))
															{
																Array.Reverse(t3,dataOffset,4);
																dataOffset += 4;
															}
														}
													}
												}
												output.Write(t3);
												break;												
											case ConversionScript.CommandRawDataType.ScriptSyntax:
												if (currentData.size == 0) { break; }
												map.BaseStream.Position = currentData.offset;
												t3 = map.ReadBytes(currentData.size);
												// Fixed fields from byte 32 to 55 are swapped first.
												// Records of 20 bytes then start at 56, each holding
												// four 2-byte values and three 4-byte values.
												Array.Reverse(t3,32,2);
												Array.Reverse(t3,34,2);
												Array.Reverse(t3,40,4);
												Array.Reverse(t3,44,2);
												Array.Reverse(t3,46,2);
												Array.Reverse(t3,48,2);
												Array.Reverse(t3,50,2);
												Array.Reverse(t3,52,4);
												// Only whole records are swapped; for size 96, index
												// takes 56 and 76.
												for (int index = 56; index <= currentData.size - 20; index += 20)
												{
													Array.Reverse(t3,index,2);
													Array.Reverse(t3,index+2,2);
													Array.Reverse(t3,index+4,2);
													Array.Reverse(t3,index+6,2);
													Array.Reverse(t3,index+8,4);
													Array.Reverse(t3,index+12,4);
													Array.Reverse(t3,index+16,4);
												}
												output.Write(t3);
												break;
											case ConversionScript.CommandRawDataType.GBXModel:
												// The model bytes were fully built during patching.
												output.Write((byte[])currentData.extraData);
												break;
											case ConversionScript.CommandRawDataType.Sound:
												// Three size/offset pairs. The first pair is read
												// from this map when rawden is set and from
												// sounds.map otherwise; the other two are always
												// read from this map. A zero size skips its pair.
												uint[] extradata_sound = (uint[])currentData.extraData;
												if (extradata_sound[0] > 0)
												{
													if (rawden)
													{
														map.BaseStream.Position = extradata_sound[1];
														output.Write(map.ReadBytes((int)extradata_sound[0]));
													} else {
														r.BaseStream.Position = extradata_sound[1];
														output.Write(r.ReadBytes((int)extradata_sound[0]));
													}
												}
												if (extradata_sound[2] > 0)
												{
													map.BaseStream.Position = extradata_sound[3];
													output.Write(map.ReadBytes((int)extradata_sound[2]));
												}
												if (extradata_sound[4] > 0)
												{
													map.BaseStream.Position = extradata_sound[5];
													output.Write(map.ReadBytes((int)extradata_sound[4]));
												}
												break;
											case ConversionScript.CommandRawDataType.Bitmap:
												// extraData holds offset and size pairs, one per
												// bitmap. They are read from this map when rawden is
												// set or the map version is Custom; otherwise they
												// come from bitmaps.map beside the map file, which
												// is opened for this item only.
												if (rawden || m.Version == MapVersion.Custom)
												{
													uint[] extraData2 = (uint[])currentData.extraData;
													for (int j = 0; j < extraData2.Length; j+=2)
													{
														map.BaseStream.Position = extraData2[j];
														output.Write(map.ReadBytes((int)extraData2[j+1]));
													}
												} else {
													string bitmaploc;
													
													bitmaploc = Path.GetDirectoryName(m.Filename);
													bitmaploc += @"\bitmaps.map";
													rmap = new BinaryReader(new FileStream(bitmaploc, FileMode.Open));
													
													uint[] extraData2 = (uint[])currentData.extraData;
													for (int j = 0; j < extraData2.Length; j+=2)
													{
														rmap.BaseStream.Position = extraData2[j];
														output.Write(rmap.ReadBytes((int)extraData2[j+1]));
													}
													rmap.Close();
												}
												break;
											default:
												break;
										}
									}
								}
							}
							
							// No child was entered, so current is finished: it is popped and its
							// parent resumed. Popping the root ends the tag.
							if (!move_on)
							{
								struct_list.RemoveAt(struct_list.Count-1);
								
								if (struct_list.Count == 0) { break; }
								
								current = struct_list[struct_list.Count-1] as data_Block;
								continue;
							}
						} else {
							// First pass: the root is a single element read at MetaDataOffset,
							// where the reader was placed earlier.
							data_Block root = new data_Block();
							root.command = con.FirstCommand;
							root.offset = t.MetaDataOffset;
							root.elementCount = 1;
							
							tdata = map.ReadBytes(root.command.Size);
							
							current = root;
							struct_list.Add(root);
						}
						// Items are collected afresh each time a block is entered; resuming a
						// parent bypasses this through continue.
						current.data_array = new ArrayList();
						
						if (current.command.Commands.Count > 0)
						{
							// Every command runs once per element, with ind_off the element's
							// start in tdata; element 2 of a 40-byte block starts at 80.
							for (int i1 = 0; i1 < current.elementCount; i1++)
							{
								// Serialize metadata based on block definition
								int ind_off = i1 * current.command.Size;
								
								ConversionScript.CommandBase mdcmd;
								// Commands run in the order the definition lists them, so a later
								// command sees the patches made to tdata by earlier ones.
								mdcmd = current.command.Commands[0] as ConversionScript.CommandBase;
								
								int md_counter = 0;
								do
								{
									switch (mdcmd.CommandID)
									{
										case 0x00:
											// Nested block: its element count and pointer are read
											// from the map, not from the patched tdata, and the
											// pointer is rebased. A pointer of 0x40440100 with a
											// base of 0x40440000 gives offset 0x100.
											ConversionScript.CommandStruct cStruct = mdcmd as ConversionScript.CommandStruct;
											
											data_Block newData = new data_Block();
											newData.command = cStruct;
											
											map.BaseStream.Position = current.offset + ind_off + cStruct.Offset;
											newData.elementCount = map.ReadInt32();
											newData.offset = map.ReadUInt32() - tagBaseAddress;
										
											current.data_array.Add(newData);
											break;
			
										#region Section 2: Single Offset
										case 0x01:
											ConversionScript.CommandSingleOffset sOffCmd = mdcmd as ConversionScript.CommandSingleOffset;
											
											int sOffset = (int)(ind_off + sOffCmd.Offset);
											switch (sOffCmd.Type)
											{
												case ConversionScript.CommandSingleOffsetType.TagReference:
													byte[] ndata3;
													int itemlen, i3;
		
													// Reads the referenced tag ID, 12 bytes into the
													// reference field.
													map.BaseStream.Position = current.offset + sOffset + 12;
													uint itemref = map.ReadUInt32();
	
													// IDs not found in the map leave the field unpatched
													// and produce no path string.
													if (m.TagIndexFromID(itemref) != -1)
													{
														// With recursion on, an ID is queued once, and only
														// if it is neither queued nor already processed.
														if (rec && !tagIDsConverted.Contains(itemref)
														    && !tagIDsToConvert.Contains(itemref))
														{
															tagIDsToConvert.Add(itemref);
														}
														
														itemlen = m.Tags[m.TagIndexFromID(itemref)].Path.Length;
														
														// Patches the field, putting the path length at +8
														// and 0xFF in the four ID bytes at +12, and queues
														// the path string to be written after this block.
														ndata3 = Functions.RawSerialize(itemlen);
														
														Array.Copy(ndata3, 0, tdata, sOffset + 8, 4);
														
														for (i3 = 12; i3 < 16; i3++) {
															tdata[sOffset+i3] = 0xFF;
														}
														
														data_TagRef newRef = new data_TagRef();
														// String offsets are rebased on the map base, even
														// inside sbsp tags.
														newRef.offset = (m.Tags[m.TagIndexFromID(itemref)].Raw.stringoffset
														                 - m.BaseAddress);
														
														current.data_array.Add(newRef);
													}
													break;
												case ConversionScript.CommandSingleOffsetType.Integer:
													// Integer and Short reverse byte order in place; the
													// Clear variants zero the field.
													Array.Reverse(tdata, sOffset, 4);
													break;
												case ConversionScript.CommandSingleOffsetType.Short:
													Array.Reverse(tdata, sOffset, 2);
													break;
												case ConversionScript.CommandSingleOffsetType.IntegerClear:
													Array.Clear(tdata, sOffset, 4);
													break;
												case ConversionScript.CommandSingleOffsetType.ShortClear:
													Array.Clear(tdata, sOffset, 2);
													break;
											}
											break;
										#endregion
										
										#region Section 3: Range
										case 0x02:
											ConversionScript.CommandRange rangeCmd = mdcmd as ConversionScript.CommandRange;
											
											int rangeStart = (int)(ind_off + rangeCmd.Start);
											
											int max_range;
											switch (rangeCmd.Type)
											{
												case ConversionScript.CommandRangeType.Clear:
													// Clear zeroes End - Start bytes. Integer and Short
													// reverse each word from Start up to End; Start 8
													// and End 20 reverse the 4-byte words at 8, 12 and
													// 16.
													Array.Clear(tdata, rangeStart,
														(int)(rangeCmd.End - rangeCmd.Start));
													break;
												case ConversionScript.CommandRangeType.Integer:
													for (max_range = rangeStart;
													     max_range < ind_off + rangeCmd.End;
													     max_range += 4)
													{
														Array.Reverse(tdata, max_range, 4);
													}
													break;
												case ConversionScript.CommandRangeType.Short:
													for (max_range = rangeStart;
													     max_range < ind_off + rangeCmd.End;
													     max_range += 2)
													{
														Array.Reverse(tdata, max_range, 2);
													}
													break;
											}
											break;
										#endregion
										
										#region Section 4: Double Offset
										case 0x03:
											ConversionScript.CommandDoubleOffset doubleOffsetCmd = mdcmd as ConversionScript.CommandDoubleOffset;
											switch (doubleOffsetCmd.Type)
											{
												// Swaps two 4-byte or 2-byte fields within the
												// element through a temporary copy.
												case ConversionScript.CommandDoubleOffsetType.SwitchInteger:
													byte[] tCopy;
													tCopy = new byte[4];
													Array.Copy(tdata, (int)(ind_off + doubleOffsetCmd.OffsetA), tCopy, 0, 4); 
													Array.Copy(tdata, (int)(ind_off + doubleOffsetCmd.OffsetB), tdata, (int)(ind_off + doubleOffsetCmd.OffsetA), 4);
													Array.Copy(tCopy, 0, tdata, (int)(ind_off + doubleOffsetCmd.OffsetB), 4);
													break;
												case ConversionScript.CommandDoubleOffsetType.SwitchShort:
													tCopy = new byte[2];
													Array.Copy(tdata, (int)(ind_off + doubleOffsetCmd.OffsetA), tCopy, 0, 2); 
													Array.Copy(tdata, (int)(ind_off + doubleOffsetCmd.OffsetB), tdata, (int)(ind_off + doubleOffsetCmd.OffsetA), 2);
													Array.Copy(tCopy, 0, tdata, (int)(ind_off + doubleOffsetCmd.OffsetB), 2);
													break;
											}
											break;
										#endregion
										
										#region Section 5: Replace
										case 0x04:
											ConversionScript.CommandReplace replaceCmd = mdcmd as ConversionScript.CommandReplace;
											switch (replaceCmd.Type)
											{
												case ConversionScript.CommandReplaceType.Integer:
													byte[] tmpinteger = new byte[4];
													// Writes NewValue in the byte order RawSerialize
													// returns, with no reversal.
													tmpinteger = Functions.RawSerialize(replaceCmd.NewValue);
													Array.Copy(tmpinteger, 0, tdata, (int)(ind_off + replaceCmd.Offset), 4);
													break;
												case ConversionScript.CommandReplaceType.Short:
													byte[] tmpshort = new byte[2];
													tmpshort = Functions.RawSerialize((UInt16)replaceCmd.NewValue);
													Array.Copy(tmpshort, 0, tdata, (int)(ind_off + replaceCmd.Offset), 2);
													break;
											}
											break;
										#endregion
										
										#region Section 6: Math
										case 0x05:
											ConversionScript.CommandMath cmdMath = mdcmd as ConversionScript.CommandMath;
											switch (cmdMath.DataType)
											{
												case ConversionScript.CommandMathDataType.Float:
													byte[] tmpFloat = new byte[4];
													// Reads the float as stored, multiplies or divides
													// it by Value and writes it back; 2.0 with Multiply
													// 0.5 gives 1.0. Other operation types write the
													// value back unchanged.
													Array.Copy(tdata, ind_off + cmdMath.Offset, tmpFloat, 0, 4);
													float tmpresult;
													
													tmpresult = (float)Functions.RawDeserialize(tmpFloat, typeof(float));
													switch (cmdMath.Operation) {
														case ConversionScript.CommandMathOpType.Multiply:
															tmpresult *= (float)cmdMath.Value;
															break;
														case ConversionScript.CommandMathOpType.Divide:
															tmpresult /= (float)cmdMath.Value;
															break;
													}
													
													tmpFloat = Functions.RawSerialize(tmpresult);
													
													Array.Copy(tmpFloat, 0, tdata, ind_off + cmdMath.Offset, 4);
													break;
													
											}
											break;
										#endregion
										#region Section 7: Raw Data
										case 0x06:
											ConversionScript.CommandRawData rawDataCmd = mdcmd as ConversionScript.CommandRawData;
											switch (rawDataCmd.Type)
											{
												case ConversionScript.CommandRawDataType.Generic:
												case ConversionScript.CommandRawDataType.AnimationFrameInfo:
												case ConversionScript.CommandRawDataType.AnimationFrameData:
												case ConversionScript.CommandRawDataType.AnimationDefaultData:
												case ConversionScript.CommandRawDataType.BspUncompressedVertices:
												case ConversionScript.CommandRawDataType.ScriptSyntax:
													data_RawData raw_items = new data_RawData();
													raw_items.command = rawDataCmd;
													
													// Reads the size, skips 8 bytes and reads the
													// pointer. A zero size leaves offset at 0, and the
													// output step then writes nothing.
													map.BaseStream.Position = current.offset + ind_off + rawDataCmd.Offset;
													raw_items.size = map.ReadInt32();
													map.BaseStream.Position += 8;
													if (raw_items.size > 0)
													{
														raw_items.offset = map.ReadUInt32() - tagBaseAddress;
													}
													
													current.data_array.Add(raw_items);
													break;
												case ConversionScript.CommandRawDataType.BspCompressedVertices:
													data_RawData raw_items2 = new data_RawData();
													raw_items2.command = rawDataCmd;
													
													map.BaseStream.Position = current.offset + ind_off + rawDataCmd.Offset;
													raw_items2.size = map.ReadInt32();
													map.BaseStream.Position += 8;
													if (raw_items2.size > 0)
													{
														raw_items2.offset = map.ReadUInt32() - tagBaseAddress;
													} else {
														// With no stored vertices, two counts are read 56
														// and 36 bytes before the field. The size field is
														// replaced by count0 * 32 + count1 * 8, the length
														// of the zero block written later.
														uint[] s2vertexspecial = new uint[2];
														raw_items2.extraData = s2vertexspecial;
														map.BaseStream.Position = current.offset + ind_off + rawDataCmd.Offset - 56;
														s2vertexspecial[0] = map.ReadUInt32();
														map.BaseStream.Position = current.offset + ind_off + rawDataCmd.Offset - 36;
														s2vertexspecial[1] = map.ReadUInt32();
														byte[] raw_items_data = Functions.RawSerialize((s2vertexspecial[0] * 32) + (s2vertexspecial[1] * 8));
														Array.Copy(raw_items_data, 0, tdata, ind_off + rawDataCmd.Offset, 4);
													}
													current.data_array.Add(raw_items2);
													break;
												case ConversionScript.CommandRawDataType.Bitmap:
													data_RawData raw_bitmaps = new data_RawData();
													raw_bitmaps.command = rawDataCmd;
													
													// The bitmap count sits at +96, with its pointer
													// right after it. Each 48-byte entry supplies an
													// offset at +24 and a size at +28.
													map.BaseStream.Position = current.offset + ind_off + 96;
													uint BitmapCount = map.ReadUInt32();
												
													if (0 < BitmapCount)
													{
														uint BitmapOffset = map.ReadUInt32() - tagBaseAddress;
														uint TotalSize = 0;
														uint[] BitmapExtra;
														
														// Two entries of sizes 1024 and 256 give extraData
														// {off0, 1024, off1, 256} and a total of 1280. The
														// total is written into the field at the command's
														// offset after bytes 28 to 31 of the element are
														// zeroed. Nothing is queued when the count is zero.
														BitmapExtra = new uint[BitmapCount * 2];
														TotalSize = 0;
														for (int i2 = 0; i2 < BitmapCount; i2++)
														{
															map.BaseStream.Position = BitmapOffset + (48*i2) + 24;
															BitmapExtra[i2*2] = map.ReadUInt32();
															BitmapExtra[(i2*2)+1] = map.ReadUInt32();
															TotalSize += BitmapExtra[(i2*2)+1];
														}
														
														byte[] bmpend;
														
														bmpend = new byte[4];
														Array.Copy(bmpend, 0, tdata, ind_off + 28,4);
														bmpend = Functions.RawSerialize(TotalSize);
														Array.Copy(bmpend, 0, tdata, ind_off + rawDataCmd.Offset, 4);
														
														raw_bitmaps.extraData = BitmapExtra;
														
														current.data_array.Add(raw_bitmaps);
													}
													break;
												case ConversionScript.CommandRawDataType.Sound:
													data_RawData raw_sound = new data_RawData();
													raw_sound.command = rawDataCmd;
													uint[]snd_extra = new uint[6];
													
													// Three size/pointer pairs sit at +64/+72, +84/+96
													// and +104/+116. The first pointer is kept as read
													// and the other two are rebased. Each pointer is
													// read only when its size is non-zero; otherwise it
													// stays 0.
													map.BaseStream.Position = current.offset + ind_off + 64;
													snd_extra[0] = map.ReadUInt32();
													map.BaseStream.Position = current.offset + ind_off + 72;
													if (snd_extra[0] > 0)
													{
													        snd_extra[1] =  map.ReadUInt32();
													}
													raw_sound.size = (int)snd_extra[0];
													raw_sound.offset = snd_extra[1];
													
													map.BaseStream.Position = current.offset + ind_off + 84;
													snd_extra[2] = map.ReadUInt32();
													map.BaseStream.Position = current.offset + ind_off + 96;
													if (snd_extra[2] > 0)
													{
														snd_extra[3] = map.ReadUInt32() - tagBaseAddress;
													}
													
													map.BaseStream.Position = current.offset + ind_off + 104;
													snd_extra[4] = map.ReadUInt32();
													map.BaseStream.Position = current.offset + ind_off + 116;
													if (snd_extra[4] > 0)
													{
														snd_extra[5] = map.ReadUInt32() - tagBaseAddress;
													}
													
													raw_sound.extraData = snd_extra;
													current.data_array.Add(raw_sound);
													break;
												case ConversionScript.CommandRawDataType.GBXModel:
													data_RawData raw_model = new data_RawData();
													raw_model.command = rawDataCmd;
													
													// Vertex data is the count at +88 times 68-byte
													// entries, starting at the pointer at +100 plus the
													// index header's vertex offset.
													map.BaseStream.Position = current.offset + ind_off + 88;
													uint mdlcount = map.ReadUInt32();
													mdlcount *= 68;
													map.BaseStream.Position = current.offset + ind_off + 100;
													uint mdloffs = map.ReadUInt32() + m.IndexHeader.vertex_offset;
													map.BaseStream.Position = current.offset + ind_off + 72;
													
													// Index length in bytes is the count at +72 divided
													// by 3, rounded, plus 1, times 6; a count of 300
													// gives 101 and 606 bytes. intCount is written to
													// +56, and the dword at +88 is copied to +32.
													double of3 = Math.Round(((double) map.ReadUInt32() / 3)) + 1;
													uint intCount = (uint)of3;

													of3 = intCount * 6;
													
													map.BaseStream.Position = current.offset + ind_off + 80;
													uint indoffs  = map.ReadUInt32() + m.IndexHeader.vertex_offset + m.IndexHeader.indeces_offset;
													
													// The seven extra bytes keep mdlx[indc + 1] in range
													// even after the six-byte extension below. With 606
													// bytes, mdlx has 613 and indc stops at 610.
													byte[] mdlx = new byte[(long)of3 + 7];
													byte[] int_rem = new byte[6];
													
													Array.Copy(tdata, ind_off + 88, tdata,
													           ind_off + 32, 4);
													
													int struct_size;
													struct_size = 68;

													byte[] int2 = Functions.RawSerialize(intCount);
													Array.Copy(int2, 0, tdata, ind_off + 56, 4);
													
													byte[] rawp = new byte[mdlcount + (long)of3];
													byte[] rawp2 = new byte[4];
													
													// Every 4-byte word of each vertex entry is
													// reversed, except bytes 56 to 59, which are two
													// shorts swapped separately; a second short of
													// 0xFFFF is replaced by zero.
													for (int offc = 0; offc < mdlcount; offc += struct_size)
													{
														for (int offc1 = 0; offc1 < struct_size; offc1 += 4)
														{
															if ((offc1 < 56) || (offc1 > 59))
															{
																map.BaseStream.Position = mdloffs + offc + offc1;
																rawp2 = Functions.RawSerialize(map.ReadUInt32());
																Array.Reverse(rawp2);
															} else {
																map.BaseStream.Position = mdloffs + offc + offc1;
																rawp2 = Functions.RawSerialize(map.ReadUInt32());
																Array.Reverse(rawp2,0,2);
																Array.Reverse(rawp2,2,2);
																
																if (rawp2[2] == 0xFF && rawp2[3] == 0xFF)
																{
																	rawp2[2] = rawp2[3] = 0x00;
																}
															}
															Array.Copy(rawp2, 0, rawp, offc + offc1, 4);
														}
													}

													// tcount is where the indices start in rawp, right
													// after the vertex bytes.
													int tcount = (int)(rawp.Length - of3);
													map.BaseStream.Position = indoffs;
													Array.Copy(map.ReadBytes(mdlx.Length), 0, mdlx, 0, mdlx.Length);
													map.BaseStream.Position = indoffs + mdlx.Length - 6;
													// int_rem holds the last six bytes of the index
													// window read above.
													Array.Copy(map.ReadBytes(int_rem.Length), 0, int_rem, 0, int_rem.Length);

													// Hack for xref model tags
													if (int_rem[4] == 0xFF)
													{
														byte[] t_rawp2 = rawp;
														rawp = new byte[rawp.Length + 6];
														Array.Copy(t_rawp2, rawp, t_rawp2.Length);
														of3 += 6;
													}
													
													// Indices are copied after the vertices, with the
													// bytes of each 16-bit value swapped.
													for (int indc = 0; indc < of3; indc+=2) {
														rawp[indc + tcount] = mdlx[indc+1];
														rawp[indc + tcount + 1] = mdlx[indc];
													}

													raw_model.extraData = rawp;
													current.data_array.Add(raw_model);
													break;
												case ConversionScript.CommandRawDataType.Attribute:
													switch (rawDataCmd.AttributeType)
													{
														case ConversionScript.CommandRawDataAttributeType.AnimationData:
															data_RawData raw_animdata = new data_RawData();
															raw_animdata.command = rawDataCmd;
															uint[] anim_extra = new uint[12];
														
															// Reads the node count at +44, three pairs of mask
															// words from +92 to +128, two 16-bit counts at +34
															// and +36, and bit 0 of the flags at +58 into
															// anim_extra[9]. anim_extra[7] is the frame count
															// used by frame data.
															map.BaseStream.Position = current.offset + ind_off + 44;
															anim_extra[0] = map.ReadUInt16();
															
															map.BaseStream.Position = current.offset + ind_off + 92;
															anim_extra[1] = map.ReadUInt32();
															map.BaseStream.Position = current.offset + ind_off + 96;
															anim_extra[2] = map.ReadUInt32();
															map.BaseStream.Position = current.offset + ind_off + 108;
															anim_extra[3] = map.ReadUInt32();
															map.BaseStream.Position = current.offset + ind_off + 112;
															anim_extra[4] = map.ReadUInt32();
															map.BaseStream.Position = current.offset + ind_off + 124;
															anim_extra[5] = map.ReadUInt32();
															map.BaseStream.Position = current.offset + ind_off + 128;
															anim_extra[6] = map.ReadUInt32();
															
															map.BaseStream.Position = current.offset + ind_off + 34;
															anim_extra[7] = map.ReadUInt16();
															map.BaseStream.Position = current.offset + ind_off + 36;
															anim_extra[8] = map.ReadUInt16();
																
															map.BaseStream.Position = current.offset + ind_off + 58;
															anim_extra[9] = (node_equals(0, map.ReadUInt16()))?(uint)1:(uint)0;
															
															// With the flag set, computes the default data size
															// [10] from components whose mask bit is clear, and
															// the per-frame size [11] from those whose bit is
															// set. Two nodes with masks [3] = 1, [1] = 0 and [5]
															// = 3 give a default size of 12 + 8 + 12 = 32 and a
															// per-frame size of 8 + 4 + 4 = 16.
															if (anim_extra[9] == 1)
															{
																dataOffset = 0;
																if (anim_extra[0] > 0)
																{
																	for (byte index = 0;
																	     index < anim_extra[0];
																	     index++)
																	{ 
																		int nodeBit = index & 0x1F;
																		int maskWord = 0;
																		if (index > nodeBit)
																		{
																			maskWord = 1;
																		}
																		
																		if (!node_equals(nodeBit, (maskWord == 0) ? anim_extra[3] : anim_extra[4]))
																		{
																			dataOffset += 8;
																		}
																		if (!node_equals(nodeBit, (maskWord == 0) ? anim_extra[1] : anim_extra[2]))
																		{
																			dataOffset += 12;
																		}
																		if (!node_equals(nodeBit, (maskWord == 0) ? anim_extra[5] : anim_extra[6]))
																		{
																			dataOffset += 4;
																		}
																	}
																}
																anim_extra[10] = (uint)dataOffset;
																dataOffset = 0;
																if (anim_extra[0] > 0)
																{
																	for (byte index = 0;
																	     index < anim_extra[0];
																	     index++)
																	{ 
																		int nodeBit = index & 0x1F;
																		int maskWord = 0;
																		if (index > nodeBit)
																		{
																			maskWord = 1;
																		}
																		
																		if (node_equals(nodeBit, (maskWord == 0) ? anim_extra[3] : anim_extra[4]))
																		{
																			dataOffset += 8;
																		}
																		if (node_equals(nodeBit, (maskWord == 0) ? anim_extra[1] : anim_extra[2]))
																		{
																			dataOffset += 12;
																		}
																		if (node_equals(nodeBit, (maskWord == 0) ? anim_extra[5] : anim_extra[6]))
																		{
																			dataOffset += 4;
																		}
																	}
																}
																anim_extra[11] = (uint)dataOffset;
																// The sizes are patched into the element at +140,
																// +160 and +136, and also kept in extraData for the
																// output step.
																t2 = Functions.RawSerialize(anim_extra[10]);
																Array.Copy(t2, 0, tdata,
																		ind_off + 140, 4);
																
																t2 = Functions.RawSerialize(anim_extra[11] + raw_animdata.size);
																Array.Copy(t2, 0, tdata,
																		ind_off + 160, 4);

																t2 = Functions.RawSerialize(anim_extra[11]);
																Array.Copy(t2, 0, tdata,
																		ind_off + 136, 4);
															}
															
															raw_animdata.extraData = anim_extra;
															current.data_array.Add(raw_animdata);
															break;
														case ConversionScript.CommandRawDataAttributeType.BitmapPixelOffset:
															// Runs once, on the first element, and rewrites the
															// field of every element relative to the first;
															// values 0x1000, 0x1400 and 0x1500 become 0, 0x400
															// and 0x500.
															if (i1 <= 0)
															{
																uint prevOffset = 0, curOffset;
																int ind_off2 = 0;
																for (int i3 = 0; i3 < current.elementCount; i3++)
																{
																	ind_off2 = i3 * current.command.Size;
																	map.BaseStream.Position = (current.offset + ind_off2) + rawDataCmd.Offset;
																	curOffset = map.ReadUInt32();
																	if (i3 == 0)
																	{
																		prevOffset = curOffset;
																	}
																	curOffset -= prevOffset;
																	byte[] bDatum = Functions.RawSerialize(curOffset);
																	Array.Copy(bDatum, 0, tdata, ind_off2 + rawDataCmd.Offset, 4);
																}
															}
															break;
													}
													break;
											}
											break;
										#endregion
									}

									// Moves to the next command. The do loop needs at least one
									// command, which the Count check above guarantees.
									md_counter++;
									if (md_counter < current.command.Commands.Count)
									{
										mdcmd = current.command.Commands[md_counter] as ConversionScript.CommandBase;
									} else {
										mdcmd = null;
									}
								} while (mdcmd != null);
							}
						}
						
						// The block is written only after every command has patched tdata for
						// every element; its items follow on later passes.
						output.Write(tdata);
					}
				
				} catch (Exception ex)
				{
					// On error, the partial file is deleted and a dialog is shown. Cancel closes
					// the open readers and ends the run, while any other result moves on to the
					// next tag.
					ConversionError ce = new ConversionError(t.Path + "." + t.TagClassLong,
					                                         ex.Message + "\n" + ex.StackTrace);
					
					if (output != null) { output.Close(); }
					if (File.Exists(tPath)) { File.Delete(tPath); }
					if (ce.ShowDialog() == DialogResult.Cancel)
					{
						if (output != null) { output.Close(); }
						if (r != null) { r.Close(); }
						Globals.Host.MainForm.DeactivateProgressBar();
						Application.DoEvents();
						conr.Close();
						return;
					}
				} finally {
					// Runs for every tag that reached the try block, including failed or cancelled
					// ones, so the ID leaves the queue and is recorded as converted either way.
					tagIDsToConvert.RemoveAt(i);
					tagIDsConverted.Add(t.Raw.id);
					if (output != null) { output.Close(); }
					if (r != null) { r.Close(); }
					Globals.Host.MainForm.ProgressBar.PerformStep();
					Application.DoEvents();
				}
			} while (tagIDsToConvert.Count > 0);
			Globals.Host.MainForm.DeactivateProgressBar();
			conr.Close();
		}
		
		/// <summary>
		/// Writes the path and class extension of each processed ID, one per line, replacing the
		/// file.
		/// </summary>
		public void CreateTagList(string filename)
		{
			CreateTagList(filename, false);
		}
		
		public void CreateTagList(string filename, bool append)
		{
			StreamWriter w;
			Map.Tag t;
			w = new System.IO.StreamWriter(filename, append);
			
			// Lines follow processing order; tags skipped before the try block are not listed.
			foreach (uint id in tagIDsConverted)
			{
				t = m.Tags[m.TagIndexFromID(id)];
				w.WriteLine(t.Path + "." + t.TagClassLong);
			}
			
			w.Close();
		}
		#endregion
	}
}
