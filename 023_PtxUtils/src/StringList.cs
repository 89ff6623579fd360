/*
 * A list of strings that can add formatted entries, join them with CRLF after each entry (the last
 * one included), or write them to a file one per line.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PtxUtils
{
	public class StringList : List<string>
	{
		public override string ToString()
		{
			StringBuilder strBldr = new StringBuilder();
			foreach (string str in this)
				strBldr.AppendFormat("{0}\r\n", str);

			return strBldr.ToString();
		}

		public void AddFormat(string format, params object[] args)
		{
			Add(string.Format(format, args));
		}

		public void WriteLines(string FileName)
		{
			// This StreamWriter constructor replaces any existing file.
			using (StreamWriter stream = new StreamWriter(FileName))
			{
				foreach (string line in this)
					stream.WriteLine(line);
			}
		}
	}
}
