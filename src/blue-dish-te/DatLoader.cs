namespace zalvofen
{
	using System;
	using System.IO;

	/// <summary>
	/// Loads data from datafile.
	/// </summary>
	public class DatLoader
	{
		private const int HEADERLENGTH = 11;

		/// <summary>
		/// Structure for keeping one file.
		/// </summary>
		private struct struct_files
		{
			public string fileName;
			public long Length;
			public long Position;
		}
		FileStream fsin;
		BinaryReader br;
		struct_files[] files;

		/// <summary>
		/// Test input file, if it's not datafile, return false.
		/// </summary>
		/// <param name="bytes">Bytes of header file.</param>
		/// <returns>False if is corupted, otherwise true.</returns>
		private static bool TestFile(byte[] bytes)
		{
			byte[] bToTest = {137, 68, 65, 84, 13, 10, 49, 46, 48, 26, 10};

			// Datový soubor obsahuje od začátku neměnnou informaci: hexa dump
			// 89 44 41 54 (D) 0D 0A 31 2E 30 1A 0A
			if (bytes.Length != bToTest.Length)
				return false;

			for (int i = 0; i < bToTest.Length; i++)
			{
				if (bytes[i] != bToTest[i])
					return false;
			}

			return true;
		}

		/// <summary>
		/// Load datafile.
		/// </summary>
		/// <param name="filename">Path to datafile.</param>
		/// <returns>DatLoader with loaded files, otherwise null.</returns>
		public static DatLoader LoadDataFile(string filename)
		{
			DatLoader dat = new DatLoader();

			try
			{
				dat.fsin = new FileStream(filename, FileMode.Open, FileAccess.Read);

				dat.br = new BinaryReader(dat.fsin);

				if (!TestFile(dat.br.ReadBytes(HEADERLENGTH)))
					return null;

				// Datový soubor obsahuje za identifikační smyčkou
				// jedenáctým bytem počet obsažených souborů
				dat.files = new struct_files[(uint)dat.br.ReadInt32()];

				for (int i = 0; i < dat.files.Length; i++)
				{
					// Za počtem obsažených souborů je pak seznam obsažených
					// souborů ve formátu
					// délkaJménaSJménem 1 byte, jméno (bez nuly na konci) variabilní,
					// velikost dat 4 byty (uint), potom data
					byte namelen = dat.br.ReadByte();
					dat.files[i].fileName = new string(dat.br.ReadChars(namelen));

					dat.files[i].Length = (uint)dat.br.ReadInt32();
					dat.files[i].Position = dat.fsin.Position;

					// Přeskočím na další soubor
					dat.fsin.Seek(dat.files[i].Length, SeekOrigin.Current); 
				}

				return dat;
			}
			catch (IOException e)
			{
				Console.WriteLine(e);
				return null;
			}
		}

		/// <summary>
		/// Get file from datafile.
		/// </summary>
		/// <param name="filename">Filename of file in datafile.</param>
		/// <returns>Readed file as Stream, otherwise null.</returns>
		public Stream GetItem(string filename)
		{
			filename = filename.Replace(@"\", "/");

			long index = -1;

			for (int i = 0; i < files.Length; i++)
			{
				if (files[i].fileName.CompareTo (filename) == 0)
				{
					index = i;
					break;
				}
			}

			if (index == -1) 
				return null;

			// Umístění souboru do nového streamu
			MemoryStream ms = new MemoryStream((int)files[index].Length);

			fsin.Seek(files[index].Position, SeekOrigin.Begin);
			
			ms.Write(br.ReadBytes((int)files[index].Length), 0,  (int)files[index].Length);

			ms.Seek(0, SeekOrigin.Begin);
			
			return ms;
		}
	}
}
