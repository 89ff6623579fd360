using System.Collections.Generic;
using System.IO;

namespace PtxUtils
{
	/// <summary>
	/// Class defining a general CSV (comma-separated values) file.  Typically this is a text file where each record
	/// is a line, and each value within a record is surrounded by quote marks and separated from the next by a comma.
	/// </summary>
	public static class CSVFile
	{
		public static IEnumerable<string[]> Read(TextReader reader)
		{
			// One list is reused for every line; each yield hands out a fresh array copy, so
			// clearing it is harmless to callers.
			List<string> valuesInEntry = new List<string>(5);

			string line;
			while ((line = reader.ReadLine()) != null)
			{
				valuesInEntry.Clear();
				bool quoting = false;
				int entryStart = 0;
				int entryEnd = -1;
				for (int i = 0; i < line.Length; i++)
				{
					char c = line[i];
					// A quote toggles quoting; the opening quote marks the value start and the
					// closing quote its end, so text outside quotes is dropped. Doubled quotes are
					// not unescaped.
					if (c == '"')
					{
						if (!quoting)
							entryStart = i + 1;
						else
							entryEnd = i;
						quoting = !quoting;
					}
					else if (c == ',' && !quoting)
					{
						AppendEntry(i, valuesInEntry, line, ref entryStart, ref entryEnd);
					}
				}
				// The last value has no trailing comma, so it is appended at line end; an empty
				// line yields one empty value.
				AppendEntry(line.Length, valuesInEntry, line, ref entryStart, ref entryEnd);
				yield return valuesInEntry.ToArray();
			}
		}

		private static void AppendEntry(int i, List<string> valuesInEntry, string line, ref int entryStart, ref int entryEnd)
		{
			// A negative end means no closing quote was seen, so the value runs up to the
			// comma or line end.
			if (entryEnd < 0)
				entryEnd = i;
			valuesInEntry.Add(line.Substring(entryStart, entryEnd - entryStart));
			entryStart = i + 1;
			entryEnd = -1;
		}
	}
}
