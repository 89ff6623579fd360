using System.Collections.Generic;
using System.Linq;
using SIL.Scripture;

namespace Paratext.Checklists
{
	/// <summary>
	/// Lines up the cells gathered from each text (one list per column, in column order) into rows: a row holds one
	/// cell per column, a blank cell where a text has nothing at the row's reference.
	/// </summary>
	internal class CLRowsBuilder
	{
		/// <summary>
		/// A row per reference, in reference order; where a text has several cells at one reference, the n-th cells
		/// of each text share a row.
		/// </summary>
		public List<CLRow> BuildRows(List<List<CLCell>> cellsForAllColumns)
		{
			var rows = new List<CLRow>();
			var keys = cellsForAllColumns.SelectMany(cells => cells.Select(Key)).Distinct().OrderBy(k => k).ToList();
			var byColumn = cellsForAllColumns.Select(cells => cells.ToLookup(Key)).ToList();
			foreach (var key in keys)
			{
				int count = byColumn.Max(column => column[key].Count());
				for (int i = 0; i < count; i++)
				{
					var row = new CLRow();
					foreach (var column in byColumn)
						row.Cells.Add(column[key].ElementAtOrDefault(i) ?? new CLCell());
					rows.Add(row);
				}
			}
			return rows;
		}

		/// <summary>
		/// Like BuildRows, but cells whose verses overlap (a verse bridge in one text, single verses in another) share
		/// one row; the cells of one text in that row are merged into one.
		/// </summary>
		public List<CLRow> BuildRowsMergingCells(List<List<CLCell>> cellsForAllColumns)
		{
			var rows = new List<CLRow>();
			var columns = cellsForAllColumns.Select(cells => cells.OrderBy(Start).ToList()).ToList();
			var next = new int[columns.Count];
			while (true)
			{
				// The row starts with the earliest cell not yet placed and takes every cell that overlaps it
				int first = -1;
				for (int c = 0; c < columns.Count; c++)
				{
					if (next[c] < columns[c].Count && (first < 0 || Start(columns[c][next[c]]) < Start(columns[first][next[first]])))
						first = c;
				}
				if (first < 0)
					break;

				var merged = new CLCell[columns.Count];
				int end = End(columns[first][next[first]]);
				bool added = true;
				while (added)
				{
					added = false;
					for (int c = 0; c < columns.Count; c++)
					{
						while (next[c] < columns[c].Count && Start(columns[c][next[c]]) <= end)
						{
							var cell = columns[c][next[c]++];
							end = System.Math.Max(end, End(cell));
							if (merged[c] == null)
								merged[c] = cell;
							else
								merged[c].MergeWithCell(cell);
							added = true;
						}
					}
				}
				var row = new CLRow();
				row.Cells.AddRange(merged.Select(cell => cell ?? new CLCell()));
				rows.Add(row);
			}
			return rows;
		}

		private static string Key(CLCell cell)
		{
			return cell.VerseRef.BBBCCCVVV.ToString("D9") + cell.VerseRef.Verse;
		}

		private static int Start(CLCell cell)
		{
			return cell.VerseRef.AllVerses().First().BBBCCCVVV;
		}

		private static int End(CLCell cell)
		{
			return cell.VerseRef.AllVerses().Last().BBBCCCVVV;
		}
	}
}
