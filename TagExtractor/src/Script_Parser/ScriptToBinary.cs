using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;
using GarleTra.HEKPlus.HaloMapIO;

namespace TagExtractor.Script_Parser
{
	/// <summary>
	/// Compiles XML conversion scripts into the binary form that ConversionScript reads.
	/// The root element &lt;script revision="" size=""&gt; is the root struct (the tag's
	/// revision number and the size of its root element); inside a struct one element per command,
	/// in the order they run: &lt;struct offset="" size=""&gt; (nested commands),
	/// &lt;singleoffset type="" offset=""/&gt;, &lt;range type="" start="" end=""/&gt;,
	/// &lt;doubleoffset type="" offseta="" offsetb=""/&gt;, &lt;replace type="" offset="" value=""/&gt;,
	/// &lt;math type="" op="" offset="" value=""/&gt;, &lt;rawdata type="" offset="" attribute=""/&gt;.
	/// Types are the names of ConversionScript's enums; numbers are decimal or 0x hexadecimal.
	/// </summary>
	public class ScriptToBinary
	{
		/// <summary>
		/// Compiles one XML script for the tag class id; closes both streams.
		/// </summary>
		public void ConvertScript(uint id, Stream xml, Stream bin)
		{
			XmlDocument doc = new XmlDocument();
			try { doc.Load(xml); }
			finally { xml.Close(); }
			BinaryWriter w = new BinaryWriter(bin);
			try { WriteScript(id, doc.DocumentElement, w); }
			finally { w.Close(); }
		}

		/// <summary>
		/// Compiles every .xml script of the folder into one cache; the first four characters of a
		/// script's file name are its tag class. Closes the stream.
		/// </summary>
		public void CreateCache(string folder, Stream cache)
		{
			BinaryWriter w = new BinaryWriter(cache);
			try
			{
				string[] files = Directory.GetFiles(folder, "*.xml");
				Array.Sort(files);
				MemoryStream scripts = new MemoryStream();
				BinaryWriter sw = new BinaryWriter(scripts);
				w.Write(files.Length);
				foreach (string file in files)
				{
					uint id = Functions.StringToUInt(Path.GetFileName(file).Substring(0, 4));
					w.Write(id);
					w.Write((uint)(4 + files.Length * 8 + scripts.Position));
					XmlDocument doc = new XmlDocument();
					doc.Load(file);
					WriteScript(id, doc.DocumentElement, sw);
				}
				w.Write(scripts.ToArray());
			}
			finally { w.Close(); }
		}

		private void WriteScript(uint id, XmlElement root, BinaryWriter w)
		{
			w.Write(id);
			w.Write((ushort)Number(root, "revision"));
			w.Write((byte)0);
			w.Write((uint)0);
			w.Write((int)Number(root, "size"));
			WriteCommands(root, w);
		}

		private void WriteCommands(XmlElement parent, BinaryWriter w)
		{
			ArrayList commands = new ArrayList();
			foreach (XmlNode n in parent.ChildNodes)
				if (n is XmlElement)
					commands.Add(n);
			w.Write((ushort)commands.Count);
			foreach (XmlElement e in commands)
			{
				switch (e.Name)
				{
					case "struct":
						w.Write((byte)0);
						w.Write(Number(e, "offset"));
						w.Write((int)Number(e, "size"));
						WriteCommands(e, w);
						break;
					case "singleoffset":
						w.Write((byte)1);
						w.Write(EnumValue(e, "type", typeof(ConversionScript.CommandSingleOffsetType)));
						w.Write(Number(e, "offset"));
						break;
					case "range":
						w.Write((byte)2);
						w.Write(EnumValue(e, "type", typeof(ConversionScript.CommandRangeType)));
						w.Write(Number(e, "start"));
						w.Write(Number(e, "end"));
						break;
					case "doubleoffset":
						w.Write((byte)3);
						w.Write(EnumValue(e, "type", typeof(ConversionScript.CommandDoubleOffsetType)));
						w.Write(Number(e, "offseta"));
						w.Write(Number(e, "offsetb"));
						break;
					case "replace":
						w.Write((byte)4);
						w.Write(EnumValue(e, "type", typeof(ConversionScript.CommandReplaceType)));
						w.Write(Number(e, "offset"));
						w.Write(Number(e, "value"));
						break;
					case "math":
						w.Write((byte)5);
						w.Write(EnumValue(e, "type", typeof(ConversionScript.CommandMathDataType)));
						w.Write(EnumValue(e, "op", typeof(ConversionScript.CommandMathOpType)));
						w.Write(Number(e, "offset"));
						w.Write(float.Parse(Attribute(e, "value"), CultureInfo.InvariantCulture));
						break;
					case "rawdata":
						w.Write((byte)6);
						w.Write(EnumValue(e, "type", typeof(ConversionScript.CommandRawDataType)));
						// Only raw data of type Attribute has an attribute type.
						w.Write(e.HasAttribute("attribute") ? EnumValue(e, "attribute", typeof(ConversionScript.CommandRawDataAttributeType)) : (byte)0);
						w.Write(Number(e, "offset"));
						break;
					default:
						throw new XmlException("Unknown conversion script command <" + e.Name + ">");
				}
			}
		}

		private static string Attribute(XmlElement e, string name)
		{
			if (!e.HasAttribute(name))
				throw new XmlException("<" + e.Name + "> needs the attribute '" + name + "'");
			return e.GetAttribute(name);
		}

		private static uint Number(XmlElement e, string name)
		{
			string s = Attribute(e, name);
			return s.StartsWith("0x") ? Convert.ToUInt32(s.Substring(2), 16) : Convert.ToUInt32(s);
		}

		private static byte EnumValue(XmlElement e, string name, Type enumType)
		{
			return Convert.ToByte(Enum.Parse(enumType, Attribute(e, name), true));
		}
	}
}
