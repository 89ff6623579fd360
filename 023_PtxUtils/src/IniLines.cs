/*
 * Holds INI-style text as an editable list of raw lines, so comments, blank lines and ordering
 * survive edits. A section header is a trimmed line wrapped in brackets, and a data line is split
 * at its first '='. FindLine is the shared locator behind Write, Read and Remove. Values are
 * escaped on the way in and unescaped on the way out through overridable hooks. The list is filled
 * by the constructor, Load or LoadIfChanged, and written out by Save or ToString.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace PtxUtils
{
	public class IniLines
	{
		private List<string> lines = new List<string>();

		/// <summary/>
		public IniLines()
		{
		}

		/// <summary/>
		public IniLines(IEnumerable<string> iniLines)
		{
			Load(iniLines);
		}

		protected void Load(IEnumerable<string> iniLines)
		{
			lines = iniLines.ToList();
		}

		/// <summary>
		/// Replaces the whole list when the line counts differ; otherwise copies only the lines
		/// that differ. For example, a file with the same count and one edited line updates that
		/// one index and returns true.
		/// </summary>
		public bool LoadIfChanged(string path)
		{
			var items = SIL.IO.RobustFile.ReadAllLines(path, Encoding.UTF8);
			var changed = false;

			if (lines == null || items.Count() != lines.Count)
			{
				Load(items);
				changed = true;
			}
			else
			{
				for (var i = 0; i < lines.Count; i++)
				{
					if (items[i] != lines[i])
					{
						changed = true;
						lines[i] = items[i];
					}
				}
			}

			return changed;
		}

		public void Save(string path)
		{
			if (lines.Count > 0)
			{
				// Drops a single trailing blank line, such as the separator Write adds after a new
				// section. An empty list writes nothing, so an existing file is left as it was.
				if (lines[lines.Count - 1].Trim().Length == 0)
					lines.RemoveAt(lines.Count - 1);

				File.WriteAllLines(path, lines, Encoding.UTF8);
			}
		}

		public void Write(string section, string key, string value)
		{
			var newLine = FormatLine(key, value);
			// FindLine gives the matching key's line (replace it), the last data line or header of
			// the section (insert after it), or -1 when the section is absent.
			int index = FindLine(section, key, out var existingPair);
			if (index >= 0)
			{
				if (existingPair.Key != null)
					lines[index] = newLine;
				else
					lines.Insert(index + 1, newLine);
			}
			else
			{
				lines.Add("[" + section + "]");
				lines.Add(newLine);
				// A new section is appended with its header and line, followed by a blank
				// separator line.
				lines.Add("");
			}
		}

		public string Read(string section, string key)
		{
			return Read(section, key, null);
		}

		public string Read(string section, string key, string defaultValue)
		{
			FindLine(section, key, out var item);
			// A null Key means "not found". A present key written as "k=" still returns the
			// unescaped empty value rather than the default.
			return item.Key == null ? defaultValue : item.Value;
		}

		public void Remove(string section, string key)
		{
			int index = FindLine(section, key, out var item);
			// A non-negative index alone may point at the header or at another key, so a line is
			// removed only when the key itself matched.
			if (index >= 0 && item.Key != null)
				lines.RemoveAt(index);
		}

		/// <summary>
		/// Lazily yields every header name in file order, including duplicates.
		/// </summary>
		public IEnumerable<string> GetSections()
		{
			return
				from line in lines
				select GetSection(line) into section
				where section != null
				select section;
		}

		public IEnumerable<KeyValuePair<string, string>> ReadSection(string section)
		{
			string foundSection = null;
			foreach (var line in lines)
			{
				// Tracks the last header seen. Lines before any header have a null section, so
				// ReadSection(null) yields them.
				foundSection = GetSection(line) ?? foundSection;
				if (foundSection == section)
				{
					KeyValuePair<string, string> item = GetData(line);
					if (item.Key != null)
						yield return item;
				}
			}
		}

		public void WriteSection(string section, IEnumerable<KeyValuePair<string, string>> items)
		{
			// Only the first matching header is used. Its body runs up to the next header or the
			// end of the list.
			int i = lines.FindIndex(l => GetSection(l) == section);
			if (i != -1) {
				int e = lines.FindIndex(i + 1, l => GetSection(l) != null);
				if (e != -1)
					lines.RemoveRange(i + 1, e - i - 1);
				else
					lines.RemoveRange(i + 1, lines.Count - i - 1);
			} else {
				lines.Add("[" + section + "]");
				i = lines.Count - 1;
			}

			// The blank line is inserted first so that InsertRange at the same index places the
			// items ahead of it.
			lines.Insert(i + 1, "");
			lines.InsertRange(
				i + 1,
				items
				.Select(item => FormatLine(item.Key, item.Value))
			);
		}

		public override string ToString()
		{
			// strip any training blank lines
			if (lines.Count > 0 && lines[lines.Count - 1].Trim().Length == 0)
				lines.RemoveAt(lines.Count - 1);

			return String.Join("\r\n", lines) + "\r\n";
		}

		private string FormatLine(string key, string value)
		{
			return key + "=" + Escape(value);
		}

		/// <summary>
		/// Brackets are removed but the inner text is not trimmed: "[ A ]" gives " A ".
		/// </summary>
		private static string GetSection(string line)
		{
			line = line.Trim();
			return
				line.StartsWith("[", StringComparison.Ordinal)
				&& line.EndsWith("]", StringComparison.Ordinal)
				? line.Substring(1, line.Length - 2) : null;
		}

		/// <summary>
		/// Comment lines ('#' after leading whitespace) and lines without '=' return a pair with a
		/// null Key. Keys are not trimmed: "a = b" gives key "a " and the unescaped value " b".
		/// </summary>
		private KeyValuePair<string, string> GetData(string line)
		{
			line = line.TrimStart();
			if (line.StartsWith("#", StringComparison.Ordinal))
				return new KeyValuePair<string, string>();

			string[] parts = line.Split(new char[] { '=' }, 2);
			if (parts.Length <= 1)
				return new KeyValuePair<string, string>();

			return new KeyValuePair<string, string>(parts[0], Unescape(parts[1]));
		}

		/// <summary>
		/// Example: for lines "[S]", "a=1", "b=2", looking up "c" returns 2 with a null
		/// foundItem.Key, so Write inserts at 3.
		/// </summary>
		private int FindLine(string section, string key, out KeyValuePair<string, string> foundItem)
		{
			foundItem = new KeyValuePair<string, string>();
			int index = -1;

			int s = lines.FindIndex(l => GetSection(l) == section);
			if (s >= 0) {
				index = s;
				for (int i = s + 1; i < lines.Count; i++) {
					if (GetSection(lines[i]) != null) break;
					var item = GetData(lines[i]);
					if (item.Key == null)
						continue;
					if (item.Key != key)
						index = i;
					else {
						foundItem = item;
						return i;
					}
				}
			}

			return index;
		}

		/// <summary>
		/// Subclasses can change how values are encoded. Keys and section names are never escaped.
		/// </summary>
		protected virtual string Escape(string value)
		{
			return StringUtils.EscapeText(value);
		}

		protected virtual string Unescape(string value)
		{
			return StringUtils.UnescapeText(value);
		}
	}
}
