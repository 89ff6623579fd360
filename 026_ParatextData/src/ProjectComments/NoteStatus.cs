using PtxUtils;

namespace Paratext.Data.ProjectComments
{
	/// <summary>Status of a note thread, as its comments set it (the last comment that sets one wins). Held by name in
	/// the notes files.</summary>
	public sealed class NoteStatus : EnumType
	{
		public static readonly Enum<NoteStatus> Unspecified = new Enum<NoteStatus>("");
		public static readonly Enum<NoteStatus> Todo = new Enum<NoteStatus>("todo");
		public static readonly Enum<NoteStatus> Done = new Enum<NoteStatus>("done");
		public static readonly Enum<NoteStatus> Resolved = new Enum<NoteStatus>("resolved");
	}

	/// <summary>Kind of a note thread.</summary>
	public sealed class NoteType : EnumType
	{
		public static readonly Enum<NoteType> Normal = new Enum<NoteType>("");
		public static readonly Enum<NoteType> Conflict = new Enum<NoteType>("conflict");
	}

	/// <summary>Kind of conflict a conflict note reports (written by a merge of project files).</summary>
	public enum NoteConflictType
	{
		None,
		VerseTextConflict,
		InvalidVerses,
		VerseBridgeDifferences,
		DuplicateVerses,
		ReadError,
		VerseOrderError,
		StudyBibleChangeConflict,
		StudyBibleOverlappingChanges,
		StudyBibleChangeDeleteConflict
	}

	/// <summary>Whether the current user has read the newest comment of a thread.</summary>
	public enum TagReadStatus
	{
		Read,
		Unread
	}
}
