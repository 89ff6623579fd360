using Paratext.Data;
using PtxUtils;
using SIL.Scripture;
using System;
using Paratext.Data.ProjectProgress;

namespace Paratext.Base.ProjectProgress
{
	/// <summary>
	/// Flags enum for displaying chapter status
	/// </summary>
	/// <remarks>Translate to flags in ProjectStageDialog.resx and PdProjectChapterList.cs when modifying</remarks>
	[Flags]
	public enum ChapterStatus
	{
		/// <summary>
		/// Each value is a single bit, so statuses can combine, e.g. Selected | Flagged is 0x05.
		/// </summary>
		Selected = 0x01,
		Unselected = 0x02,
		Flagged = 0x04,
		Disabled = 0x08, // no special images for these yet.
		/// <summary>A chapter of a task marked complete (shown selected) or not.</summary>
		Complete = Selected,
		NotComplete = Unselected,
	}
}
