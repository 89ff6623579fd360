/*
 * An IO exception that records which file failed to be written and wraps the cause.
 */
using System;

namespace PtxUtils
{
	[Serializable]
	public class FileWriteException : System.IO.IOException
	{
		public readonly string Filename;

		public FileWriteException(string filename, Exception innerException) :
			base($"Error writing to file '{filename}'", innerException)
		{
			Filename = filename;
		}
	}
}
