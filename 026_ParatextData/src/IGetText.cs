using System;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>Tells which book and chapter (0 = all) of a text changed.</summary>
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(int bookNum, int chapterNum)
		{
			BookNum = bookNum;
			ChapterNum = chapterNum;
		}

		public int BookNum { get; }

		public int ChapterNum { get; }
	}

	/// <summary>Something the text of books can be read from (a project, a revision of one, a backup ...).</summary>
	public interface IGetText
	{
		/// <summary>The text of the chapter of the reference (singleChapter set and chapter not 0), otherwise of its book.</summary>
		string GetText(VerseRef vref, bool singleChapter, bool doMapIn);

		/// <summary>Raised when the text changed.</summary>
		event EventHandler<TextChangedEventArgs> TextChanged;
	}

	/// <summary>Something the text of books can be written to.</summary>
	public interface IPutText
	{
		/// <summary>Writes the text of a chapter (0 = the whole book) under the write lock.</summary>
		void PutText(int bookNum, int chapterNum, bool doMapIn, string text, WriteLock writeLock);
	}
}
