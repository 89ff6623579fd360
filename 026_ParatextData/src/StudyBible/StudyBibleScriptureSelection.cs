using System;

namespace Paratext.Data.StudyBible
{
	/// <summary>The place of a study Bible addition in the base text, with the addition's id.</summary>
	public class StudyBibleScriptureSelection : ScriptureSelection
	{
		public StudyBibleScriptureSelection(ScrText scrText, UsfmModify addition)
			: base(addition.Attachment.GetVerseRef(scrText), addition.Attachment.SelectedText ?? "", addition.Attachment.StartPosition,
				addition.Attachment.BeforeContext ?? "", addition.Attachment.AfterContext ?? "")
		{
			Guid = addition.Guid;
		}

		/// <summary>Id of the addition.</summary>
		public Guid Guid { get; }
	}
}
