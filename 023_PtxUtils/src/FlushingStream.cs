/*
 * A file stream, created or truncated on open, that flushes through to disk before it closes or is
 * disposed.
 */
using System.IO;
using PtxUtils;

namespace PtxUtils
{
	public class FlushingStream : FileStream
	{
		private bool disposed;

		public FlushingStream(string path) : base(path, FileMode.Create)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Flush(true);
			base.Dispose(disposing);
			disposed = true;
		}

		public override void Close()
		{
			if (!disposed)
			{
				Flush(true);
				base.Close();
			}
		}
	}
}
