using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace PtxUtils.Zip
{
	/// <summary>
	/// Reads the text of one zip entry, locking the zip file for each read, since one ZipFile is
	/// shared by every reader of its entries.
	/// </summary>
	public sealed class LockingStreamReader : StreamReader
	{
		private readonly ZipFile zipFile;

		public LockingStreamReader(ZipFile zipFile, ZipEntry entry, Encoding encoding)
			: base(Open(zipFile, entry), encoding)
		{
			this.zipFile = zipFile;
		}

		private static Stream Open(ZipFile zipFile, ZipEntry entry)
		{
			lock (zipFile)
				return zipFile.GetInputStream(entry);
		}

		public override int Read()
		{
			lock (zipFile)
				return base.Read();
		}

		public override int Read(char[] buffer, int index, int count)
		{
			lock (zipFile)
				return base.Read(buffer, index, count);
		}

		public override string ReadLine()
		{
			lock (zipFile)
				return base.ReadLine();
		}

		public override string ReadToEnd()
		{
			lock (zipFile)
				return base.ReadToEnd();
		}
	}
}
