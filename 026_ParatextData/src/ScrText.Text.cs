using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Data.ProjectSettingsAccess;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// Reading and writing the text of a project: one USFM file per book; a chapter runs from its \c marker to the next
	/// one (chapter 1 includes the book's introduction before it).
	/// </summary>
	public partial class ScrText : IGetText, IPutText
	{
		/// <summary>Raised after the text of a book was written through this project.</summary>
		public event EventHandler<TextChangedEventArgs> TextChanged;

		private static readonly Regex chapterMarker = new Regex(@"\\c\s+(\d+)", RegexOptions.Compiled);

		/// <summary>Encoding of the book files.</summary>
		public Encoding BookEncoding
		{
			get { return Settings.Encoder.Encoding; }
		}

		public BookSet BooksPresentSet
		{
			get { return Settings.BooksPresentSet; }
		}

		/// <summary>True when the project has a file of the book (or, for study Bible additions with includeBaseProject,
		/// when their base project has one).</summary>
		public bool BookPresent(int bookNum)
		{
			return BookPresent(bookNum, true);
		}

		public bool BookPresent(int bookNum, bool includeBaseProject)
		{
			if (FileManager.Exists(Settings.BookFileName(bookNum)))
				return true;
			ScrText baseScrText = includeBaseProject && Settings.IsStudyBibleAdditions ? Settings.TranslationInfo.BaseScrText : null;
			return baseScrText != null && baseScrText.BookPresent(bookNum, false);
		}

		/// <summary>Full path of the file of a book.</summary>
		public string BookFilePath(int bookNum)
		{
			return Path.Combine(Directory, Settings.BookFileName(bookNum));
		}

		/// <summary>The books present (for the book list of the verse control).</summary>
		public BookSet BooksPresentForVerseControl
		{
			get { return BooksPresentSet; }
		}

		/// <summary>True when the project has a canonical book (or, with includeLimited, any book at all).</summary>
		public bool HasScriptureBooks(bool includeLimited = false)
		{
			return BooksPresentSet.SelectedBookNumbers.Any(b => includeLimited || Canon.IsCanonical(b));
		}

		/// <summary>
		/// Splits the text of a book into its chapters, chapter 1 first (with the book's introduction). A book whose
		/// chapters are not numbered 1, 2, 3 ... is reported through ScrTextCollection.ScrTextChapterizationError.
		/// </summary>
		public static List<string> SplitIntoChapters(string projectName, int bookNum, string bookText)
		{
			var chapters = new List<string>();
			MatchCollection markers = chapterMarker.Matches(bookText);
			int start = 0;
			for (int i = 1; i < markers.Count; i++)
			{
				chapters.Add(bookText.Substring(start, markers[i].Index - start));
				start = markers[i].Index;
			}
			chapters.Add(bookText.Substring(start));
			for (int i = 0; i < markers.Count; i++)
			{
				if (int.Parse(markers[i].Groups[1].Value) != i + 1)
				{
					ScrText scrText = ScrTextCollection.Find(projectName, false);
					if (scrText != null)
					{
						ScrTextCollection.OnScrTextChapterizationError(scrText, bookNum, string.Format(
							"Chapter {0} of {1} is out of order in {2}", markers[i].Groups[1].Value, Canon.BookNumberToId(bookNum), projectName));
					}
					break;
				}
			}
			return chapters;
		}

		/// <summary>The project holding the text of the book (for a project joined from others); this project itself.</summary>
		public ScrText GetJoinedText(int bookNum)
		{
			return this;
		}

		/// <summary>True when the user may write the text of the book (0 = any) and chapter (0 = the whole book).</summary>
		public bool Writable(int bookNum = 0, int chapterNum = 0)
		{
			return Settings.Editable && !IsResourceProject && FileManager.IsWritable &&
				(bookNum == 0 || Permissions.CanEdit(bookNum, chapterNum));
		}

		/// <summary>The whole text of a book; empty when the book is not present.</summary>
		public string GetText(int bookNum)
		{
			string fileName = Settings.BookFileName(bookNum);
			if (!FileManager.Exists(fileName))
				return "";
			using (TextReader reader = FileManager.OpenFileForRead(fileName, BookEncoding))
				return reader.ReadToEnd();
		}

		/// <summary>
		/// The text of the chapter of the reference (singleChapter set and chapter not 0), otherwise of its whole book.
		/// With doMapIn the reference is taken as being in its own versification and mapped into the project's.
		/// </summary>
		public string GetText(VerseRef vref, bool singleChapter = true, bool doMapIn = false)
		{
			if (doMapIn && vref.Versification != null && vref.Versification != Settings.Versification)
			{
				vref = vref.Clone();
				vref.ChangeVersification(Settings.Versification);
			}
			string bookText = GetText(vref.BookNum);
			if (!singleChapter || vref.ChapterNum == 0)
				return bookText;
			int start, length;
			FindChapter(bookText, vref.ChapterNum, out start, out length);
			return bookText.Substring(start, length);
		}

		/// <summary>
		/// Writes the text of a chapter (chapterNum 0 = the whole book). The write lock must cover the chapter; with none,
		/// one is obtained for the write. Change listeners are told of the change.
		/// </summary>
		/// <param name="doMapIn">as GetText's; the chapter number carries no versification of its own, so it is the project's
		/// (callers pass the chapter they read with GetText)</param>
		public void PutText(int bookNum, int chapterNum, bool doMapIn, string text, WriteLock writeLock)
		{
			WriteLock ownLock = null;
			if (writeLock == null)
			{
				ownLock = ObtainLock(bookNum, chapterNum, null, false);
				if (ownLock == null)
					throw new LockNotObtainedException("The text of " + Name + " is being edited elsewhere");
				writeLock = ownLock;
			}
			try
			{
				writeLock.VerifyTextLock(this, bookNum, chapterNum);
				bool newBook = !BookPresent(bookNum);
				string bookText = text;
				if (chapterNum != 0)
				{
					bookText = GetText(bookNum);
					int start, length;
					FindChapter(bookText, chapterNum, out start, out length);
					if (length == 0)
						start = InsertionPoint(bookText, chapterNum);
					bookText = bookText.Substring(0, start) + text + bookText.Substring(start + length);
				}
				using (TextWriter writer = FileManager.OpenFileForWrite(Settings.BookFileName(bookNum), BookEncoding))
					writer.Write(bookText);
				OnBookTextChanged(bookNum);
				writeLock.NotifyChange(WriteScope.ProjectText(this, bookNum, chapterNum));
				TextChanged?.Invoke(this, new TextChangedEventArgs(bookNum, chapterNum));
				if (newBook)
					ScrTextCollection.OnScrTextBooksPresentChanged(this);
			}
			finally
			{
				ownLock?.Release();
			}
		}

		/// <summary>Called after the text of a book was written (to drop what was read from it before).</summary>
		partial void OnBookTextChanged(int bookNum);

		/// <summary>Finds where a chapter stands in the text of a book (length 0 when it is not there).</summary>
		private static void FindChapter(string bookText, int chapterNum, out int start, out int length)
		{
			start = -1;
			int end = bookText.Length;
			foreach (Match match in chapterMarker.Matches(bookText))
			{
				int number = int.Parse(match.Groups[1].Value);
				if (start >= 0)
				{
					end = match.Index;
					break;
				}
				if (number == chapterNum)
					start = chapterNum == 1 ? 0 : match.Index;
			}
			if (start < 0 && chapterNum == 1)
			{
				// a book without chapter 1 (front matter, a glossary): its text before any chapter
				Match first = chapterMarker.Match(bookText);
				start = 0;
				end = first.Success ? first.Index : bookText.Length;
			}
			if (start < 0)
			{
				start = 0;
				length = 0;
				return;
			}
			length = end - start;
		}

		/// <summary>Where a missing chapter goes: before the first chapter with a higher number, else at the end.</summary>
		private static int InsertionPoint(string bookText, int chapterNum)
		{
			foreach (Match match in chapterMarker.Matches(bookText))
			{
				if (int.Parse(match.Groups[1].Value) > chapterNum)
					return match.Index;
			}
			return bookText.Length;
		}
	}
}
