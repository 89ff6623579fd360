using System;
using System.Collections.Generic;

namespace Paratext.PluginInterfaces
{
	/// <summary>A Scripture reference (a verse or verse range) in a versification</summary>
	public interface IVerseRef
	{
		string BookCode { get; }
		int BookNum { get; }
		int ChapterNum { get; }
		int VerseNum { get; }
		int BBBCCCVVV { get; }
		IVersification Versification { get; }
		bool RepresentsMultipleVerses { get; }
		IReadOnlyList<IVerseRef> AllVerses { get; }
		IVerseRef ChangeVersification(IVersification newVersification);

		/// <summary>The previous/next verse, chapter or book among the books of the project; null at the end</summary>
		IVerseRef GetPreviousVerse(IProject project);
		IVerseRef GetNextVerse(IProject project);
		IVerseRef GetPreviousChapter(IProject project);
		IVerseRef GetNextChapter(IProject project);
		IVerseRef GetPreviousBook(IProject project);
		IVerseRef GetNextBook(IProject project);
	}

	/// <summary>A versification (standard or customized)</summary>
	public interface IVersification
	{
		StandardScrVersType Type { get; }
		bool IsCustomized { get; }
		int GetLastChapter(int bookNum);
		int GetLastVerse(int bookNum, int chapterNum);
		IVerseRef CreateReference(int bookNum, int chapterNum, int verseNum);
		IVerseRef CreateReference(string reference);
		IVerseRef ChangeVersification(IVerseRef reference);
		bool IsExcluded(int bbbcccvvv);
	}

	public enum StandardScrVersType
	{
		Unknown,
		Original,
		Septuagint,
		Vulgate,
		English,
		RussianProtestant,
		RussianOrthodox
	}

	/// <summary>A selection of something</summary>
	public interface ISelection : IEquatable<ISelection>
	{
	}

	/// <summary>Selected Scripture text with its references and context</summary>
	public interface IScriptureTextSelection : ISelection
	{
		IVerseRef VerseRefStart { get; }
		IVerseRef VerseRefEnd { get; }
		string SelectedText { get; }
		int Offset { get; }
		string BeforeContext { get; }
		string AfterContext { get; }
	}
}
