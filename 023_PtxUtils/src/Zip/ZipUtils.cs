using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace PtxUtils.Zip
{
	/// <summary>Helpers for changing zip files.</summary>
	public static class ZipUtils
	{
		/// <summary>
		/// Gives an entry a new name (its data stored under the new name, the old entry deleted). Must be called
		/// between the zip file's BeginUpdate and CommitUpdate.
		/// </summary>
		public static void RenameEntry(ZipFile file, ZipEntry entry, string newName)
		{
			var data = new MemoryStream();
			using (var input = file.GetInputStream(entry))
				input.CopyTo(data);
			data.Position = 0;
			file.Add(new StreamSource(data), newName);
			file.Delete(entry);
		}

		private sealed class StreamSource : IStaticDataSource
		{
			private readonly Stream stream;

			public StreamSource(Stream stream)
			{
				this.stream = stream;
			}

			public Stream GetSource() => stream;
		}
	}
}
