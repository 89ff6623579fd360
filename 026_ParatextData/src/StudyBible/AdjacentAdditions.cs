using System;
using System.Collections.Generic;
using System.Linq;

namespace Paratext.Data.StudyBible
{
	/// <summary>Additions attached at the same place, in the order they are shown there.</summary>
	public class AdjacentAdditions
	{
		public AdjacentAdditions(Guid[] additionIds)
		{
			AdditionIds = additionIds;
		}

		public Guid[] AdditionIds { get; }
	}

	public partial class Attachment
	{
		/// <summary>Position of the addition among the additions at the same place (AdjacentCount of them).</summary>
		public int AdjacentIndex { get; set; }
		public int AdjacentCount { get; set; }
	}

	public partial class StudyBibleOperations
	{
		/// <summary>True when the project's data version keeps the order of additions at the same place.</summary>
		public bool SupportsAdjacentNotes
		{
			get { return scrText.Settings.MinParatextDataVersion >= ParatextInfo.MinParatextVersionSupportingAdjacentAdditionsOrdering; }
		}

		/// <summary>
		/// The groups of more than one (not deleted) addition of the same type attached at the same place (verse, type,
		/// marker, selected text and which of equal places), each ordered by AdjacentIndex.
		/// </summary>
		public List<AdjacentAdditions> GetAdjacentAdditions(List<UsfmModify> additionsToGroup)
		{
			return additionsToGroup.Where(a => !a.Deleted)
				.GroupBy(a => new { a.Type, AttachmentType = a.Attachment.Type, a.Attachment.VerseRefStr, a.Attachment.UsfmMarker,
					a.Attachment.SelectedText, a.Attachment.DuplicatesIndexs })
				.Where(g => g.Count() > 1)
				.Select(g => new AdjacentAdditions(g.OrderBy(a => a.Attachment.AdjacentIndex).Select(a => a.Guid).ToArray()))
				.ToList();
		}
	}

	public static class AdditionIdsExtensions
	{
		public static int IndexOf(this Guid[] ids, Guid id)
		{
			return Array.IndexOf(ids, id);
		}

		public static void Swap(this Guid[] ids, int index1, int index2)
		{
			Guid first = ids[index1];
			ids[index1] = ids[index2];
			ids[index2] = first;
		}
	}
}
