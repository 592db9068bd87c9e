/*
 * Reads a map file's layout into memory. OpenMap checks the header and footer markers, reads the
 * index header and every 32-byte tag entry with its NUL-terminated path, then reads each BSP's own
 * address base from the scenario tag. Addresses stored in the file become file offsets by
 * subtracting BaseAddress, and TagIndexFromID resolves tag ids against Tags. Progress and status
 * are reported through events and messages through the optional output handler. The stream stays
 * open read-write until CloseMap.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Runtime.InteropServices;

namespace GarleTra.HEKPlus.HaloMapIO
{
	/// <summary>
	/// A Halo PC / Custom Edition map, read (and written in place) through MapStream.
	/// </summary>
	public class Map
	{
		public delegate void OutputStringEventHandler(object sender, OutputStringEventArgs e);

		public class OutputStringEventArgs : EventArgs
		{
			public string OutputText;

			public OutputStringEventArgs(string text)
			{
				OutputText = text;
			}
		}

		/// <summary>
		/// The 40 bytes at the index offset.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct IndexHeaderStruct
		{
			public uint primary_magic;
			public uint scenario_id;
			public uint map_id;
			public uint tag_count;
			public uint vertex_count;
			public uint vertex_offset;
			public uint indeces_count;
			public uint indeces_offset;
			public uint model_data_size;
			public uint tags;
		}

		/// <summary>
		/// A 32-byte entry of the tag array.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct TagRaw
		{
			public uint tagclass;
			public uint parentclass;
			public uint grandparentclass;
			/// <summary>
			/// TagIndexFromID first tries the low 16 bits of this value as the array index.
			/// </summary>
			public uint id;
			/// <summary>
			/// stringoffset and metaoffset are in-memory addresses, which OpenMap turns into file
			/// offsets by subtracting BaseAddress.
			/// </summary>
			public uint stringoffset;
			public uint metaoffset;
			public uint rawdatainmap;
			public uint unused;
		}

		public class Tag
		{
			public TagRaw Raw;
			/// <summary>
			/// Offset is the file position of the tag's own index entry, and PathOffset and
			/// MetaDataOffset are file positions derived from Raw. BspBaseAddress stays 0 except
			/// for tags named in the scenario's BSP block.
			/// </summary>
			public uint Offset, PathOffset, MetaDataOffset, TagClass, BspBaseAddress;
			public string Path, TagClassLong;
		}

		// The HEK tag file extension of each tag class
		static Hashtable classNames = new Hashtable();

		static Map()
		{
			// Each entry reads code=name, with a four-character code padded by a space where
			// needed (as in 'fog '), so Substring(5) keeps the name; 'bipd=biped' stores 'biped'
			// under Functions.StringToUInt of the entry.
			foreach (string s in ("actr=actor;actv=actor_variant;ant!=antenna;antr=model_animations;bipd=biped;bitm=bitmap;" +
				"boom=spheroid;cdmg=continuous_damage_effect;coll=model_collision_geometry;colo=color_table;cont=contrail;" +
				"ctrl=device_control;deca=decal;DeLa=ui_widget_definition;devc=input_device_defaults;dobc=detail_object_collection;" +
				"effe=effect;elec=lightning;eqip=equipment;flag=flag;fog =fog;font=font;foot=material_effects;garb=garbage;" +
				"glw!=glow;grhi=grenade_hud_interface;hmt =hud_message_text;hud#=hud_number;hudg=hud_globals;itmc=item_collection;" +
				"jpt!=damage_effect;lens=lens_flare;lifi=device_light_fixture;ligh=light;lsnd=sound_looping;mach=device_machine;" +
				"matg=globals;metr=meter;mgs2=light_volume;mod2=gbxmodel;mode=model;mply=multiplayer_scenario_description;" +
				"ngpr=preferences_network_game;part=particle;pctl=particle_system;phys=physics;plac=placeholder;pphy=point_physics;" +
				"proj=projectile;rain=weather_particle_system;sbsp=scenario_structure_bsp;scen=scenery;" +
				"scex=shader_transparent_chicago_extended;schi=shader_transparent_chicago;scnr=scenario;senv=shader_environment;" +
				"sgla=shader_transparent_glass;sky =sky;smet=shader_transparent_meter;snd!=sound;snde=sound_environment;" +
				"soso=shader_model;sotr=shader_transparent_generic;Soul=ui_widget_collection;spla=shader_transparent_plasma;" +
				"ssce=sound_scenery;str#=string_list;swat=shader_transparent_water;tagc=tag_collection;trak=camera_track;" +
				"udlg=dialogue;unhi=unit_hud_interface;ustr=unicode_string_list;vcky=virtual_keyboard;vehi=vehicle;weap=weapon;" +
				"wind=wind;wphi=weapon_hud_interface").Split(';'))
				classNames[Functions.StringToUInt(s)] = s.Substring(5);
		}

		OutputStringEventHandler output;
		public string Filename, MapName;
		public MapVersion Version;
		public FileStream MapStream;
		public Tag[] Tags;
		public uint BaseAddress;
		public IndexHeaderStruct IndexHeader;

		public event EventHandler ProgressUpdated, StatusUpdated;
		public bool ProgressBarInUse, ProgressBarStep;
		public int ProgressBarMaximum, ProgressBarMinimum, ProgressBarValue;
		public string StatusString = "";

		public Map()
		{
		}

		public Map(OutputStringEventHandler outputHandler)
		{
			output = outputHandler;
		}

		void Output(string text)
		{
			if (output != null) output(this, new OutputStringEventArgs(text));
		}

		void Progress(bool inUse, int value)
		{
			ProgressBarInUse = inUse;
			ProgressBarValue = value;
			if (ProgressUpdated != null) ProgressUpdated(this, EventArgs.Empty);
		}

		void Status(string text)
		{
			StatusString = text;
			if (StatusUpdated != null) StatusUpdated(this, EventArgs.Empty);
		}

		/// <summary>
		/// Opens a map read-write and reads its header, index header and tags.
		/// </summary>
		/// <returns>false (with a message on the output) for a missing file or a file that is not a map</returns>
		public bool OpenMap(string filename)
		{
			try
			{
				// The file is opened for writing as well, so a read-only or locked file fails here
				// and is reported.
				MapStream = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite);
			}
			catch (Exception e)
			{
				Output("Could not open " + filename + ": " + e.Message + "\r\n");
				return false;
			}
			Filename = filename;
			BinaryReader r = new BinaryReader(MapStream);
			long length = MapStream.Length;
			uint indexOffset = 0;
			// A map is at least 2048 bytes long, with 'head' in its first four bytes and 'foot' in
			// the last four of those 2048 (0x7FC). The version follows at 4 and the index offset
			// at 16.
			if (length >= 2048)
			{
				MapStream.Position = 0x7FC;
				uint foot = r.ReadUInt32();
				MapStream.Position = 0;
				if (r.ReadUInt32() == Functions.StringToUInt("head") && foot == Functions.StringToUInt("foot"))
				{
					Version = (MapVersion)r.ReadInt32();
					MapStream.Position = 16;
					indexOffset = r.ReadUInt32();
				}
			}
			// indexOffset stays 0 when the markers don't match, so this one test rejects a bad
			// header, an index inside the header, and an index whose 40 bytes run past the end.
			// The long arithmetic keeps a large offset from wrapping.
			if (indexOffset < 2048 || indexOffset + 40L > length)
			{
				Output(filename + " is not a Halo map\r\n");
				CloseMap();
				return false;
			}
			MapStream.Position = 32;
			MapName = Encoding.ASCII.GetString(r.ReadBytes(32)).Split('\0')[0];
			MapStream.Position = indexOffset;
			IndexHeader = (IndexHeaderStruct)Functions.RawDeserialize(r.ReadBytes(40), typeof(IndexHeaderStruct));
			// Example: primary_magic 0x40440028 with the index at 0x100000 gives 0x40340000, so
			// address 0x40440400 lies at file offset 0x100400.
			BaseAddress = IndexHeader.primary_magic - (indexOffset + 40);
			// The whole tag array must fit in the file before any entry is read.
			if (indexOffset + 40L + IndexHeader.tag_count * 32L > length)
			{
				Output(filename + " is not a Halo map (tag index outside the file)\r\n");
				CloseMap();
				return false;
			}

			// Read the tags
			Tags = new Tag[IndexHeader.tag_count];
			ProgressBarStep = false;
			ProgressBarMinimum = 0;
			ProgressBarMaximum = Tags.Length;
			Status("Loading tags...");
			Progress(true, 0);
			for (int i = 0; i < Tags.Length; i++)
			{
				Tag t = new Tag();
				t.Offset = (uint)(indexOffset + 40 + i * 32);
				MapStream.Position = t.Offset;
				t.Raw = (TagRaw)Functions.RawDeserialize(r.ReadBytes(32), typeof(TagRaw));
				t.TagClass = t.Raw.tagclass;
				t.TagClassLong = classNames.Contains(t.TagClass) ? (string)classNames[t.TagClass] : "";
				t.PathOffset = t.Raw.stringoffset - BaseAddress;
				t.MetaDataOffset = t.Raw.metaoffset - BaseAddress;
				MapStream.Position = t.PathOffset;
				StringBuilder path = new StringBuilder();
				int c;
				while ((c = MapStream.ReadByte()) > 0) path.Append((char)c);
				t.Path = path.ToString();
				Tags[i] = t;
				Progress(true, i + 1);
			}

			// The BSPs have their own magic, found in the scenario's structure BSP block
			int scenario = TagIndexFromID(IndexHeader.scenario_id);
			// The 0x5AC bound keeps the BSP count and block address read at 0x5A4 inside the file,
			// and each 32-byte entry must also fit before it is read.
			if (scenario != -1 && Tags[scenario].MetaDataOffset + 0x5ACL <= length)
			{
				MapStream.Position = Tags[scenario].MetaDataOffset + 0x5A4;
				uint count = r.ReadUInt32();
				uint block = r.ReadUInt32() - BaseAddress;
				for (uint i = 0; i < count && block + i * 32L + 32 <= length; i++)
				{
					// An entry holds the BSP's file offset at 0, its own magic at 8 and the BSP
					// tag's id at 28. The difference is the base that turns that BSP's addresses
					// into file offsets.
					MapStream.Position = block + i * 32;
					uint bspOffset = r.ReadUInt32();
					r.ReadUInt32();
					uint bspMagic = r.ReadUInt32();
					MapStream.Position += 16;
					int bsp = TagIndexFromID(r.ReadUInt32());
					if (bsp != -1) Tags[bsp].BspBaseAddress = bspMagic - bspOffset;
				}
			}
			Progress(false, 0);
			Status("");
			Output("Opened map " + MapName + " (" + filename + "), " + Tags.Length + " tags\r\n");
			return true;
		}

		public void CloseMap()
		{
			// Tags and the other fields stay as read; only the stream is closed.
			if (MapStream != null) MapStream.Close();
		}

		/// <returns>The index in Tags of the tag with this id, or -1</returns>
		public int TagIndexFromID(uint id)
		{
			// Example: id 0xE1740005 checks Tags[5] first, and a mismatch falls back to a linear
			// scan. Tags must already have been read.
			int i = (int)(id & 0xFFFF);
			if (i < Tags.Length && Tags[i].Raw.id == id) return i;
			for (i = 0; i < Tags.Length; i++)
				if (Tags[i].Raw.id == id) return i;
			return -1;
		}
	}
}
