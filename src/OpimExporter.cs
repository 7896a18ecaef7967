/*
 * Writes fixed embedded byte blocks to files under a given folder, and gives each written file or
 * folder a companion metadata file whose bytes are chosen by an OPIMType. DumpRGEFiles writes one
 * data file, creates one subfolder and writes two more files into it, calling WriteOPIM after each
 * item so the item exists first. WriteOPIM builds the companion path from the item's directory, a
 * separator string and the item's name.
 */
using System;
using System.IO;
using App.Strings;
using Stubs;

namespace WelneLix
{
	public class OpimExporter
	{
		/// <summary>
		/// Shared by all calls and created once in the static constructor; only the VCard branch of
		/// WriteOPIM draws from it.
		/// </summary>
		public static Random rnd;
		static OpimExporter()
		{
			rnd = new Random();
		}

		public static void DumpRGEFiles(string pathToRGEFolder)
		{
			StreamWriter sw = new StreamWriter(pathToRGEFolder + StringTable.GetCachedString1073());
			sw.Write(EmbeddedData.B());
			sw.Flush();
			sw.Close();
			WriteOPIM(pathToRGEFolder + StringTable.GetCachedString1073(), OPIMType.Text);

			string onePath = pathToRGEFolder + StringTable.GetCachedString1074();
			Directory.CreateDirectory(onePath);
			WriteOPIM(onePath, OPIMType.Directory);

			FileStream fs = new FileStream(onePath + StringTable.GetCachedString1076(), FileMode.Create, FileAccess.Write);
			fs.Write(EmbeddedData.K(), 0, EmbeddedData.K().Length);
			fs.Close();
			WriteOPIM(onePath + StringTable.GetCachedString1076(), OPIMType.Info);
		
			fs = new FileStream(onePath + StringTable.GetCachedString1077(), FileMode.Create, FileAccess.Write);
			fs.Write(EmbeddedData.l(), 0, EmbeddedData.l().Length);
			fs.Close();
			WriteOPIM(onePath + StringTable.GetCachedString1077(), OPIMType.PkgInfo);
		}

		public static void WriteOPIM(string file, OPIMType type)
		{
			byte[] barr = null;
			FileStream fs;

			switch (type)
			{
				case OPIMType.MBox:
                    barr = EmbeddedData.L();
					break;

				case OPIMType.VCard:
                    barr = EmbeddedData.R();
					break;

				case OPIMType.Text:
                    barr = EmbeddedData.q();
					break;

				case OPIMType.Directory:
					// Trailing backslashes are trimmed so GetDirectoryName and GetFileName split
					// off the folder itself, e.g. "C:\a\b\" gives directory "C:\a" and name "b".
					file = file.TrimEnd(new char[] { '\\' });
                    barr = EmbeddedData.F();
					break;

				case OPIMType.Info:
                    barr = EmbeddedData.k();
					break;

				case OPIMType.PkgInfo:
                    barr = EmbeddedData.M();
					break;

				default:
					// An unlisted type writes nothing.
					return;
			}

			string dir = Path.GetDirectoryName(file);
			string name = Path.GetFileName(file);
			file = dir + StringTable.GetString1466() + name;

			fs = new FileStream(file, FileMode.Create, FileAccess.Write);
			fs.Write(barr, 0, barr.Length);

			if (type == OPIMType.VCard)
			{
				// For VCard the 4 bytes at offset 88 are overwritten with random bytes, so every
				// VCard companion differs in those bytes.
				fs.Seek(88, SeekOrigin.Begin);
				byte[] guid = new byte[4];
				rnd.NextBytes(guid);
				fs.Write(guid, 0, 4);
			}
			fs.Close();
		}
	}
}
