using System;
using System.Runtime.InteropServices;

namespace GarleTra.HEKPlus.HaloMapIO
{
	/// <summary>
	/// Conversions used with map data.
	/// </summary>
	public class Functions
	{
		/// <summary>
		/// A four-character code as stored in a map: its little-endian bytes spell the code reversed ("head" -> "daeh").
		/// </summary>
		public static uint StringToUInt(string s)
		{
			return (uint)((byte)s[0] << 24 | (byte)s[1] << 16 | (byte)s[2] << 8 | (byte)s[3]);
		}

		public static string UIntToString(uint value)
		{
			return new string(new char[] { (char)(value >> 24), (char)(value >> 16 & 0xFF), (char)(value >> 8 & 0xFF), (char)(value & 0xFF) });
		}

		/// <summary>
		/// The bytes of a primitive or blittable struct, little-endian.
		/// </summary>
		public static byte[] RawSerialize(object o)
		{
			byte[] data = new byte[Marshal.SizeOf(o)];
			GCHandle h = GCHandle.Alloc(data, GCHandleType.Pinned);
			Marshal.StructureToPtr(o, h.AddrOfPinnedObject(), false);
			h.Free();
			return data;
		}

		public static object RawDeserialize(byte[] data, Type type)
		{
			GCHandle h = GCHandle.Alloc(data, GCHandleType.Pinned);
			object o = Marshal.PtrToStructure(h.AddrOfPinnedObject(), type);
			h.Free();
			return o;
		}
	}
}
