using System;
using System.Collections;
using System.IO;

namespace TagExtractor.Script_Parser
{
	/// <summary>
	/// The conversion script of one tag class: the commands that turn a tag's metadata in a map
	/// into the elements of a HEK tag file (ScriptParser runs them).
	/// Compiled form (little-endian), as ScriptToBinary writes it:
	///   script   uint TagClass, ushort RevisionNumber, then the root struct command
	///   command  byte CommandID, then by CommandID:
	///            0 struct         uint Offset, int Size, ushort command count, the commands
	///            1 single offset  byte Type, uint Offset
	///            2 range          byte Type, uint Start, uint End
	///            3 double offset  byte Type, uint OffsetA, uint OffsetB
	///            4 replace        byte Type, uint Offset, uint NewValue
	///            5 math           byte DataType, byte Operation, uint Offset, float Value
	///            6 raw data       byte Type, byte AttributeType, uint Offset
	///   cache    int script count, per script uint TagClass and uint position of the script in
	///            the cache, then the scripts
	/// </summary>
	public class ConversionScript
	{
		public enum CommandSingleOffsetType : byte { TagReference, Integer, Short, IntegerClear, ShortClear }
		public enum CommandRangeType : byte { Clear, Integer, Short }
		public enum CommandDoubleOffsetType : byte { SwitchInteger, SwitchShort }
		public enum CommandReplaceType : byte { Integer, Short }
		public enum CommandMathDataType : byte { Float }
		public enum CommandMathOpType : byte { Multiply, Divide }
		public enum CommandRawDataType : byte { Generic, Bitmap, Sound, GBXModel, BspCompressedVertices, BspUncompressedVertices, AnimationFrameInfo, AnimationFrameData, AnimationDefaultData, ScriptSyntax, Attribute }
		public enum CommandRawDataAttributeType : byte { AnimationData, BitmapPixelOffset }

		public abstract class CommandBase
		{
			public readonly byte CommandID;

			protected CommandBase(byte id)
			{
				CommandID = id;
			}
		}

		/// <summary>
		/// A block (count and pointer at Offset) of Size-byte elements, converted by Commands.
		/// </summary>
		public class CommandStruct : CommandBase
		{
			public uint Offset;
			public int Size;
			public ArrayList Commands = new ArrayList();
			public uint StructSize;
			public CommandStruct() : base(0) {}
		}

		public class CommandSingleOffset : CommandBase
		{
			public CommandSingleOffsetType Type;
			public uint Offset;
			public CommandSingleOffset() : base(1) {}
		}

		public class CommandRange : CommandBase
		{
			public CommandRangeType Type;
			public uint Start, End;
			public CommandRange() : base(2) {}
		}

		public class CommandDoubleOffset : CommandBase
		{
			public CommandDoubleOffsetType Type;
			public uint OffsetA, OffsetB;
			public CommandDoubleOffset() : base(3) {}
		}

		public class CommandReplace : CommandBase
		{
			public CommandReplaceType Type;
			public uint Offset, NewValue;
			public CommandReplace() : base(4) {}
		}

		public class CommandMath : CommandBase
		{
			public CommandMathDataType DataType;
			public CommandMathOpType Operation;
			public uint Offset;
			public float Value;
			public CommandMath() : base(5) {}
		}

		public class CommandRawData : CommandBase
		{
			public CommandRawDataType Type;
			public CommandRawDataAttributeType AttributeType;
			public uint Offset;
			public CommandRawData() : base(6) {}
		}

		public uint TagClass;
		public ushort RevisionNumber;
		public CommandStruct FirstCommand;
		// Tag class -> position of its script in the cache
		private Hashtable cache = new Hashtable();

		/// <summary>
		/// Reads one compiled script at the reader's position.
		/// </summary>
		public void Read(BinaryReader r)
		{
			TagClass = r.ReadUInt32();
			RevisionNumber = r.ReadUInt16();
			FirstCommand = (CommandStruct)ReadCommand(r);
		}

		/// <summary>
		/// Reads the index of a cache of compiled scripts.
		/// </summary>
		public void LoadCache(BinaryReader r)
		{
			cache.Clear();
			int count = r.ReadInt32();
			for (int i = 0; i < count; i++)
				cache[r.ReadUInt32()] = r.ReadUInt32();
		}

		/// <summary>
		/// Reads the script of a tag class from the cache; false when the cache has none.
		/// </summary>
		public bool ReadFromCache(BinaryReader r, uint tagClass)
		{
			if (!cache.ContainsKey(tagClass))
				return false;
			r.BaseStream.Position = (uint)cache[tagClass];
			Read(r);
			return true;
		}

		private static CommandBase ReadCommand(BinaryReader r)
		{
			byte id = r.ReadByte();
			switch (id)
			{
				case 0:
					CommandStruct s = new CommandStruct();
					s.Offset = r.ReadUInt32();
					s.Size = r.ReadInt32();
					int count = r.ReadUInt16();
					for (int i = 0; i < count; i++)
						s.Commands.Add(ReadCommand(r));
					return s;
				case 1:
					CommandSingleOffset so = new CommandSingleOffset();
					so.Type = (CommandSingleOffsetType)r.ReadByte();
					so.Offset = r.ReadUInt32();
					return so;
				case 2:
					CommandRange ra = new CommandRange();
					ra.Type = (CommandRangeType)r.ReadByte();
					ra.Start = r.ReadUInt32();
					ra.End = r.ReadUInt32();
					return ra;
				case 3:
					CommandDoubleOffset d = new CommandDoubleOffset();
					d.Type = (CommandDoubleOffsetType)r.ReadByte();
					d.OffsetA = r.ReadUInt32();
					d.OffsetB = r.ReadUInt32();
					return d;
				case 4:
					CommandReplace re = new CommandReplace();
					re.Type = (CommandReplaceType)r.ReadByte();
					re.Offset = r.ReadUInt32();
					re.NewValue = r.ReadUInt32();
					return re;
				case 5:
					CommandMath m = new CommandMath();
					m.DataType = (CommandMathDataType)r.ReadByte();
					m.Operation = (CommandMathOpType)r.ReadByte();
					m.Offset = r.ReadUInt32();
					m.Value = r.ReadSingle();
					return m;
				case 6:
					CommandRawData rd = new CommandRawData();
					rd.Type = (CommandRawDataType)r.ReadByte();
					rd.AttributeType = (CommandRawDataAttributeType)r.ReadByte();
					rd.Offset = r.ReadUInt32();
					return rd;
			}
			throw new InvalidDataException("Unknown conversion script command " + id + " at " + (r.BaseStream.Position - 1));
		}
	}
}
