using Paratext.Data;
using Paratext.Data.Checking;
using SIL.Scripture;

namespace Paratext.Checks
{
	/// <summary>
	/// This interface should be implemented by AddInControllers for ValidationAddins
	/// to record project errors for the validation window
	/// </summary>
	public interface IRecordCheckError
	{
		/// <summary>
		/// Locates the error by verse reference, with selectionStart as an offset into the given
		/// text.
		/// </summary>
		void RecordError(SIL.Scripture.VerseRef vref, string text, int selectionStart, string message,
			PtxUtils.Enum<CheckType> check, PtxUtils.Enum<MessageId> messageId,
			Paratext.Data.Find.VerseListItemType type = Paratext.Data.Find.VerseListItemType.Note);

		/// <summary>
		/// Locates the error by an offset and length within a text token, attributed to the given
		/// check type.
		/// </summary>
		void RecordError(ITextToken token, int offset, int length, PtxUtils.Enum<CheckType> check, string message,
			PtxUtils.Enum<MessageId> messageId, Paratext.Data.Find.VerseListItemType type = Paratext.Data.Find.VerseListItemType.Note);
	}

}
