using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NetLoc;

namespace Paratext.Data.Repository.Mergers
{
	/// <summary>
	/// Three-way merge of a text file by lines: changes made on one side are taken; where both sides changed the same
	/// lines differently, this side's lines are kept and a message tells of the other side's.
	/// </summary>
	public class TextFileMerger : IProjectFileMerger
	{
		public void Merge(IProjectFileMergeData mergeData)
		{
			string[] parent = SplitLines(mergeData.Parent.Text);
			string[] mine = SplitLines(mergeData.Mine.Text);
			string[] theirs = SplitLines(mergeData.Theirs.Text);
			List<Hunk> myHunks = Hunks(parent, mine);
			List<Hunk> theirHunks = Hunks(parent, theirs);

			var result = new List<string>();
			int pos = 0, mi = 0, ti = 0;
			while (mi < myHunks.Count || ti < theirHunks.Count)
			{
				Hunk my = mi < myHunks.Count ? myHunks[mi] : null;
				Hunk their = ti < theirHunks.Count ? theirHunks[ti] : null;
				Hunk first = their == null || my != null && my.Start <= their.Start ? my : their;
				int start = first.Start, end = first.End;
				var mineGroup = new List<Hunk>();
				var theirGroup = new List<Hunk>();
				// gather all hunks of both sides overlapping the range
				bool grown = true;
				while (grown)
				{
					grown = false;
					while (mi < myHunks.Count && Overlaps(myHunks[mi], start, end))
					{
						end = System.Math.Max(end, myHunks[mi].End);
						mineGroup.Add(myHunks[mi++]);
						grown = true;
					}
					while (ti < theirHunks.Count && Overlaps(theirHunks[ti], start, end))
					{
						end = System.Math.Max(end, theirHunks[ti].End);
						theirGroup.Add(theirHunks[ti++]);
						grown = true;
					}
				}
				result.AddRange(parent.Skip(pos).Take(start - pos));
				List<string> myLines = Apply(parent, start, end, mineGroup);
				List<string> theirLines = Apply(parent, start, end, theirGroup);
				if (theirGroup.Count == 0 || myLines.SequenceEqual(theirLines))
					result.AddRange(myLines);
				else if (mineGroup.Count == 0)
					result.AddRange(theirLines);
				else
				{
					result.AddRange(myLines);
					mergeData.Messages.Add(MergeMessage.Create(mergeData.Mine, string.Format(
						Localizer.Str("{0} and {1} both changed this text. Kept: {2} Not kept: {3}"), mergeData.MyUserName,
						mergeData.TheirUserName, string.Join("\n", myLines), string.Join("\n", theirLines))));
				}
				pos = end;
			}
			result.AddRange(parent.Skip(pos));
			mergeData.Mine.Text = string.Join("\n", result);
		}

		private static bool Overlaps(Hunk hunk, int start, int end)
		{
			return hunk.Start < end || hunk.Start == start || (hunk.Start == end && hunk.Start == hunk.End && start == end);
		}

		/// <summary>The parent's lines start..end with the side's hunks applied.</summary>
		private static List<string> Apply(string[] parent, int start, int end, List<Hunk> hunks)
		{
			var lines = new List<string>();
			int pos = start;
			foreach (Hunk hunk in hunks)
			{
				lines.AddRange(parent.Skip(pos).Take(hunk.Start - pos));
				lines.AddRange(hunk.Lines);
				pos = hunk.End;
			}
			lines.AddRange(parent.Skip(pos).Take(end - pos));
			return lines;
		}

		private static string[] SplitLines(string text)
		{
			return text.Replace("\r\n", "\n").Split('\n');
		}

		/// <summary>A range of the parent's lines a side replaced.</summary>
		private class Hunk
		{
			public int Start, End;
			public List<string> Lines = new List<string>();
		}

		/// <summary>Ranges where the other text differs from the parent (through the longest common subsequence of lines).</summary>
		private static List<Hunk> Hunks(string[] parent, string[] other)
		{
			int n = parent.Length, m = other.Length;
			var lcs = new int[n + 1, m + 1];
			for (int i = n - 1; i >= 0; i--)
				for (int j = m - 1; j >= 0; j--)
					lcs[i, j] = parent[i] == other[j] ? lcs[i + 1, j + 1] + 1 : System.Math.Max(lcs[i + 1, j], lcs[i, j + 1]);

			var hunks = new List<Hunk>();
			Hunk current = null;
			int p = 0, o = 0;
			while (p < n || o < m)
			{
				if (p < n && o < m && parent[p] == other[o])
				{
					current = null;
					p++;
					o++;
					continue;
				}
				if (current == null)
				{
					current = new Hunk { Start = p, End = p };
					hunks.Add(current);
				}
				if (o < m && (p == n || lcs[p, o + 1] >= lcs[p + 1, o]))
					current.Lines.Add(other[o++]);
				else
					current.End = ++p;
			}
			return hunks;
		}
	}

	/// <summary>Merge of a notes file: the comments of both copies (a comment is known by its thread, user and date).</summary>
	public class NotesFileMerger : IProjectFileMerger
	{
		public void Merge(IProjectFileMergeData mergeData)
		{
			XDocument mine = XDocument.Parse(mergeData.Mine.Text);
			var known = new HashSet<string>(mine.Root.Elements("Comment").Select(Key));
			foreach (XElement comment in XDocument.Parse(mergeData.Theirs.Text).Root.Elements("Comment"))
			{
				if (known.Add(Key(comment)))
					mine.Root.Add(comment);
			}
			mergeData.Mine.Text = mine.ToString();
		}

		private static string Key(XElement comment)
		{
			return (string)comment.Attribute("Thread") + "|" + (string)comment.Attribute("User") + "|" + (string)comment.Attribute("Date");
		}
	}
}
