/*
 * Hides the tag paths of a Halo CE map and, optionally, lets them be restored later. ProtectMap
 * overwrites eligible tag path strings, points those tags at one shared placeholder, renames the
 * first tag's class to prot, and appends a trailer that ends in the HEKP signature. When
 * StoreEncryptedData is set, the trailer also holds an RC2-encrypted copy of every tag's path
 * pointer and of the first tag's path bytes. UnprotectMap decrypts that trailer with the same key,
 * writes everything back and truncates the trailer. Both methods call open first.
 */
using System;
using System.IO;
using System.Text;
using System.Security;
using System.Windows.Forms;
using System.Collections;
using GarleTra.HEKPlus.HaloMapIO;
using System.Security.Cryptography;

namespace GarleTra.HEKPlus.MapProtector
{
	/// <summary>
	/// Map Protector Class
	/// </summary>
	public class MapProtector
	{
		string fn;
		/// <summary>
		/// Used as both the RC2 key and the IV, so UnprotectMap needs exactly the same bytes.
		/// </summary>
		byte[] k;
		Map m;
		public bool StoreEncryptedData;
		/// <summary>
		/// True only when this object opened the map from a file name, so it also closes it; a map
		/// passed in is left open.
		/// </summary>
		bool closeMap;

		/// <summary>
		/// Initialises the protector with an already open map
		/// </summary>
		/// <param name="map"></param>
		/// <param name="key">The key to use (8 bytes max)</param>
		public MapProtector(Map map, byte[] key, bool store)
		{
			closeMap = false;
			m = map;
			k = key;
			StoreEncryptedData = store;
		}

		/// <summary>
		/// Initialise the protector with a file name
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="key">The key to use (8 bytes max)</param>
		public MapProtector(string filename, byte[] key, bool store)
		{
			closeMap = true;
			fn = filename;
			k = key;
			StoreEncryptedData = store;
		}

		/// <summary>
		/// Returns true only for a Custom-version map, opening fn the first time it is called. A
		/// map it has just opened is closed again if the version is wrong.
		/// </summary>
		private bool open()
		{
			if (m != null)
			{
				if (m.Version != MapVersion.Custom)
				{
					MessageBox.Show("Map must be a Halo CE Map");
					return false;
				}
				else
				{
					return true;
				}
			}
			else
			{
				m = new Map();
				if(m.OpenMap(fn))
				{
					if (m.Version != MapVersion.Custom)
					{
						MessageBox.Show("Map must be a Halo CE Map");
						m.CloseMap();
						return false;
					}
					return true;
				}
				else return false;
			}
		}

		/// <summary>
		/// Protects the map.
		/// </summary>
		/// <returns></returns>
		public bool ProtectMap()
		{
			//Open the map
			if(!open())return false;

			//OPEN THE FILES
			BinaryReader mapReader = new BinaryReader(m.MapStream);

			//CHECK IF THE MAP IS ALREADY PROTECTED
			m.MapStream.Position = m.MapStream.Length-4; //We know that a protected map has the HEKP signature in the last 4 bytes
			// A protected file always ends with the four signature bytes, so reading the last uint
			// stops a map from being protected twice.
			uint sig = mapReader.ReadUInt32();
			
			if(Functions.UIntToString(sig) == "HEKP")
			{
				//The map is already protected
				MessageBox.Show("Map is already protected.");
				if(closeMap)m.CloseMap();
				return false;
			}
			//Map is not already protected... let's tear apart that map!

			//Get the scenario path pointer
			uint oldpath = m.Tags[0].PathOffset;

			//Store all the tag path pointers and metadata pointers
			BinaryWriter mapWriter = new BinaryWriter(m.MapStream);
			int lenMetaData;
			byte[] MetaData;

			//Encrypt the MetaData
			if(StoreEncryptedData)
			{
				// Spans from the first tag's path string to its metadata, minus two. UnprotectMap
				// recomputes the same length, so both calculations must agree.
				lenMetaData = (int)(m.Tags[0].MetaDataOffset - oldpath) -2;
				MetaData = new byte[lenMetaData];
				m.MapStream.Position = oldpath;//get the MetaData from the map
				m.MapStream.Read(MetaData,0,lenMetaData);

				//Prepare the encryption service
				RC2CryptoServiceProvider rc2 = new RC2CryptoServiceProvider();
				byte[] RgbIV, RgbKey, EncryptedMetaData;
				
				RgbIV = k; //Use the key as the IV to save space
				RgbKey = k;

				ICryptoTransform transform = rc2.CreateEncryptor(RgbKey,RgbIV);
				MemoryStream memStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memStream,transform,CryptoStreamMode.Write);

				// Encrypt the tag paths and MetaData
				byte[] buffer = new byte[4*m.Tags.Length+MetaData.Length]; //4 bytes for each tag path + the MetaData
				byte[] TagPath = new byte[4];
				int offset = 4*m.Tags.Length; //where we will start adding the MetaData
				for(int j = 0; j < m.Tags.Length; j++) //Iterate through all tags and add the path offset
				{	
					TagPath = Functions.RawSerialize(m.Tags[j].Raw.stringoffset);
					Array.Copy(TagPath,0,buffer,j*4,4);
				}
				Array.Copy(MetaData,0,buffer,offset,MetaData.Length); //add the MetaData
				cryptoStream.Write(buffer,0,buffer.Length); // ENCRYPT!!!!
				cryptoStream.FlushFinalBlock();

				EncryptedMetaData = memStream.ToArray();
				m.MapStream.Position = m.MapStream.Length;
				mapWriter.Write(EncryptedMetaData);

				// The length follows the ciphertext so that UnprotectMap can find the start of the
				// ciphertext by counting back from the end of the file.
				mapWriter.Write(EncryptedMetaData.Length);
			}

			//Remove all the paths
			ArrayList usedClasses = new ArrayList();
			usedClasses.AddRange(new uint[] {
												Functions.StringToUInt("DeLa"),
												Functions.StringToUInt("devc"),
												Functions.StringToUInt("hudg"),
												Functions.StringToUInt("matg"),
												Functions.StringToUInt("Soul"),
												Functions.StringToUInt("tagc")
											});
			uint newpath = 0;
			ArrayList short_paths = new ArrayList();
			// Only the first path that is long enough gets the placeholder string. Every other
			// cleared path becomes a single zero byte, and every processed tag points at the
			// placeholder's offset.
			foreach(Map.Tag t in m.Tags)
			{
				if(!usedClasses.Contains(t.TagClass)) //This tag class requires a path
				{
					if(t.Raw.rawdatainmap != 1) //only do this with internally stored tags
					{
						m.MapStream.Position = t.PathOffset;

						mapWriter.Write(new byte[t.Path.Length]); //clear the old path
				
						m.MapStream.Position = t.PathOffset;
						if(t.Path.Length < "<protected>\0".Length) //If the path is shorter than ours, just clear it
						{
							mapWriter.Write((byte)0);
							// Tags with short paths seen before the placeholder exists have no
							// offset to point at yet, so they are recorded and patched after the
							// loop.
							if(newpath == 0)short_paths.Add(t.Offset);
						}
						else
						{
							if(newpath == 0)
							{
								newpath = t.Raw.stringoffset;
								mapWriter.Write(Encoding.ASCII.GetBytes("<protected>\0"));
							}
							else mapWriter.Write((byte)0);
						}
						
						// Offset 16 in a tag entry is the path pointer field, and UnprotectMap
						// restores this same field.
						m.MapStream.Position = t.Offset + 16; //Skip right to the path offset
						mapWriter.Write(newpath); //Write new one

						//Make sure the scenario tag class becomes a protected tag
						if(t.Raw.id == m.Tags[0].Raw.id) 
						{
							// Renames the class of the tag whose id matches the first tag;
							// UnprotectMap writes scnr back.
							m.MapStream.Position = t.Offset;
							mapWriter.Write(Functions.StringToUInt("prot"));
						}
					}
				}
			}
			// If no path was long enough, newpath is still 0, so these tags receive 0.
			if(short_paths.Count > 0)
				foreach(uint offset in short_paths)
				{
					m.MapStream.Position = offset+16;
					mapWriter.Write(newpath);
				}

			// Write the signature
			m.MapStream.Position = m.MapStream.Length;	
			// With nothing stored, the flag is 0, and UnprotectMap rejects the map before it uses
			// the length field it reads.
			mapWriter.Write((uint)(StoreEncryptedData?1:0)); //lets the unprotector know if the metadata has been stored
			mapWriter.Write(Functions.StringToUInt("HEKP"));
			if(closeMap)m.CloseMap();
			return true;
		}

		/// <summary>
		/// Unprotects the map.
		/// </summary>
		/// <returns></returns>
		public bool UnprotectMap()
		{
			//Open the map
			if(!open())return false;
			
			//OPEN THE FILES
			BinaryReader mapReader = new BinaryReader(m.MapStream);
			
			//CHECK IF THE MAP IS PROTECTED
			mapReader.BaseStream.Position = m.MapStream.Length-0xC;
			int lenMetaData = mapReader.ReadInt32();
			uint stored = mapReader.ReadUInt32();
			string sig = Functions.UIntToString(mapReader.ReadUInt32());
			if(sig != "HEKP")
			{
				MessageBox.Show("Map is not protected");
				if(closeMap)m.CloseMap();
				return false;
			}
			if(stored == 0)
			{
				MessageBox.Show("Map has irreversable protection");
				if(closeMap)m.CloseMap();
				return false;
			}
			
			// Unpack the metadata
			uint oldpath = m.Tags[0].PathOffset; // the metadata path
			int lenOldPath = (int)(m.Tags[0].MetaDataOffset - oldpath) -2;
			byte[] data = new byte[lenOldPath]; //to store the metadata

			// The ciphertext sits just before the 12-byte trailer; a 120-byte ciphertext starts
			// 132 bytes from the end.
			m.MapStream.Position = m.MapStream.Length-0xC - lenMetaData; //go to the start of the encryptd data
			data = mapReader.ReadBytes(lenMetaData); //read the stored, encrypted metadata

			//Prepare the decryption service
			RC2CryptoServiceProvider rc2 = new RC2CryptoServiceProvider();
			byte[] decrypted;
			byte[] RgbIV = k;
			byte[] RgbKey = k;
			ICryptoTransform transform = rc2.CreateDecryptor(RgbKey,RgbIV);
			MemoryStream memStream = new MemoryStream(data);
			CryptoStream cryptoStream = new CryptoStream(memStream,transform,CryptoStreamMode.Read);
			// The plaintext size is recomputed from the current map, so the tag count and the
			// first tag's offsets must not have changed since protection.
			decrypted = new byte[lenOldPath + m.Tags.Length*4];
			try
			{
				// A wrong key can throw here, and the catch reports that.
				cryptoStream.Read(decrypted,0,lenOldPath + m.Tags.Length*4); // DECRYPT !!!
			}
			catch //decryption fails with the wrong key
			{
				MessageBox.Show("Could not decrypt data. Make sure the key is correct");
				if(closeMap)m.CloseMap();
				return false;
			}

			//Restore the tag path pointers
			BinaryWriter mapWriter = new BinaryWriter(m.MapStream);
			byte[] path = new byte[4];
			for (int j = 0;  j < m.Tags.Length; j++)
			{
				Array.Copy(decrypted,j*4,path,0,4);
				m.MapStream.Position = m.Tags[j].Offset+16;
				mapWriter.Write(path);
			}

			//Restore the MetaData
			m.MapStream.Position = oldpath;
			// Skips the pointer block and writes the saved bytes back over the first tag's path
			// area.
			mapWriter.Write(decrypted,m.Tags.Length*4,lenOldPath);

			//Remove the encrypted data and sig
			m.MapStream.SetLength(m.MapStream.Length - lenMetaData -12);

			//make sure the metadata tag is unprotected
			m.MapStream.Position = m.Tags[0].Offset;
			mapWriter.Write(Functions.StringToUInt("scnr"));

			if(closeMap)m.CloseMap();
			return true;
		}
	}
}
