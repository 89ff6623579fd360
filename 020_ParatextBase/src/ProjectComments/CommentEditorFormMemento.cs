namespace Paratext.Base.ProjectComments
{
	/// <summary>What the note editor remembers between runs (kept in the shared settings)</summary>
	public class CommentEditorFormMemento
	{
		/// <summary>Name of the consultant notes project last made or written in</summary>
		public string LastConsultantNoteProject { get; set; }
	}
}
