using System;
using System.IO;

using Ionic.Zip;

namespace Paratext.Base
{
	/// <summary>
	/// Base class for DropBoxZip classes
	/// </summary>
	public class ZipBase : IDisposable
	{
		// our underlying Zip file
		protected ZipFile zip;
		// zip file name (Absolute path)
		protected string m_zipFileName;

		/// <summary>
		/// Set once the zip has been released, so neither Dispose nor the finalizer releases it a
		/// second time.
		/// </summary>
		private bool disposed = false;

		public ZipBase()
		{
		}

		#region Destructor

		/// <summary>
		/// Destructor.
		/// </summary>
		~ZipBase()
		{
			releaseZip();
		}
		#endregion Destructor

		#region Methods

		/// <summary>
		/// Load the underlying zip stream with the given file
		/// </summary>
		/// <param name="zipFileName">Absolute zip file name</param>
		public void Load(string zipFileName)
		{
			m_zipFileName = zipFileName;
			// An existing file is opened for reading; a missing path gives an empty archive that
			// is created only when saved.
			zip = File.Exists(zipFileName) ? ZipFile.Read(zipFileName) : new ZipFile();
		}

		public void Load(string zipFileName, System.Text.Encoding encoding)
		{
			m_zipFileName = zipFileName;
			// The encoding is used only for a new archive; an existing file is read with the
			// library's default.
			zip = File.Exists(zipFileName) ? ZipFile.Read(zipFileName) : new ZipFile(encoding);
		}

		/// <summary>
		/// release the internal zip file
		/// </summary>
		public void releaseZip()
		{
			if (disposed)
				return;

			try
			{
				// Throws, and is swallowed, if Load was never called, since zip is still null;
				// disposed is still set afterwards.
				zip.Dispose();
				zip = null;
			}
			catch
			{
				// Ignore exceptions thrown by dispose method. We are probably being called from 
				// the finalizer and the dispose method itself is wacky right now.
			}

			disposed = true;
		}

		public bool IsDisposed
		{
			get { return disposed; }
		}

		#endregion Methods


		public void Dispose()
		{
			if (!disposed)
			{
				releaseZip();
			}
		}
	}
}
