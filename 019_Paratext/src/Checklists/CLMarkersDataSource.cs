using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;

namespace Paratext.Checklists
{
	/// <summary>
	/// Data source of the markers checklist: the paragraphs of the texts with their markers. The settings
	/// "markerFilter" (markers separated by spaces; none: all) limit the paragraphs listed, and "markerMapping"
	/// (pairs "marker=equivalent" separated by spaces) lets markers of different names count as the same.
	/// </summary>
	internal class CLMarkersDataSource : CLParagraphCellsDataSource
	{
		internal CLMarkersDataSource(ScrText scrText, ChecklistType checklistType) : base(scrText, checklistType)
		{
		}

		protected override HashSet<string> GetDesiredMarkers(int bookNum)
		{
			InitializationValueMap.TryGetValue("markerFilter", out string filter);
			var markers = Split(filter);
			return markers.Length == 0 ? null : new HashSet<string>(markers.Select(m => m.TrimStart('\\')));
		}

		/// <summary>A row matches when every text has the same (or equivalent) markers, paragraph by paragraph</summary>
		protected override bool HasSameValue(CLRow row, List<CLDataSource> otherSources)
		{
			InitializationValueMap.TryGetValue("markerMapping", out string mappingSpec);
			var mapping = new Dictionary<string, string>();
			foreach (var pair in Split(mappingSpec).Select(p => p.Split('=')).Where(p => p.Length == 2))
				mapping[pair[0].TrimStart('\\')] = pair[1].TrimStart('\\');

			if (row.Cells.Any(c => c.Paragraphs.Count == 0))
				return false;
			var first = Markers(row.Cells[0], mapping);
			return row.Cells.Skip(1).All(c => Markers(c, mapping).SequenceEqual(first));
		}

		private static List<string> Markers(CLCell cell, Dictionary<string, string> mapping)
		{
			return cell.Paragraphs.Select(p => p.Marker != null && mapping.TryGetValue(p.Marker, out string eq) ? eq : p.Marker).ToList();
		}

		private static string[] Split(string spec)
		{
			return (spec ?? "").Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
