/*
 * Checks DatLoader against the shipped data file. GetItem finds an entry under either slash style
 * and returns null for an unknown name. LoadDataFile returns null for a file that lacks the header
 * and for a path that doesn't exist.
 */
using System.IO;
using System.Text;
using Xunit;

namespace zalvofen
{
	public class DatLoaderTests
	{
		[Fact]
		public void GetItemReturnsTheItemsBytesOrNullForAnUnknownName()
		{
			DatLoader dat = DatLoader.LoadDataFile("blue-dish-te.dat");

			string help = new StreamReader(dat.GetItem("text/help.txt"), Encoding.UTF8).ReadToEnd();
			Assert.StartsWith("NÁPOVĚDA", help);
			Assert.Equal(help, new StreamReader(dat.GetItem(@"text\help.txt"), Encoding.UTF8).ReadToEnd());
			Assert.Null(dat.GetItem("text/none.txt"));
		}

		[Fact]
		public void LoadDataFileRefusesAFileWithoutTheHeader()
		{
			string path = Path.GetTempFileName();
			// These bytes aren't the header LoadDataFile looks for, so it must return null rather
			// than throw.
			File.WriteAllBytes(path, new byte[] { 0x89, 0x44, 0x41, 0x54, 0x0D, 0x0A, 0x31, 0x2E, 0x31, 0x1A, 0x0A, 0, 0, 0, 0 });

			Assert.Null(DatLoader.LoadDataFile(path));
			Assert.Null(DatLoader.LoadDataFile(path + ".missing"));
			File.Delete(path);
		}
	}
}
