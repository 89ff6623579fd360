using System.IO;
using System.Linq;
using System.Text;
using Paratext.Data.ProjectFileAccess;
using SIL.Scripture;

namespace Paratext.Data.StudyBible
{
	/// <summary>
	/// A study Bible additions project read as one text: the books of its base project with the additions in them
	/// (sidebars, notes, paragraphs added, paragraphs and notes hidden or replaced). It is read-only.
	/// </summary>
	public class MergedStudyBible : ScrText
	{
		public MergedStudyBible(ScrText studyBibleAdditions)
			: base(studyBibleAdditions.Directory)
		{
			Additions = studyBibleAdditions;
			cachedFileManager.Set(new MergedFileManager(this, Directory));
		}

		/// <summary>The study Bible additions project.</summary>
		public ScrText Additions { get; }

		/// <summary>Additions whose place in the base text is gone are put at the end of their verse (else left out).</summary>
		internal bool ApplyDisconnectedItems { get; set; } = true;

		/// <summary>The text of the book of the base project with every addition applied.</summary>
		internal string MergedBookText(int bookNum)
		{
			ScrText baseText = Settings.TranslationInfo.BaseScrText;
			var modifier = new UsfmModifier(this, Additions.StudyBibleOperations.GetSelectedAdditions(a => a.Attachment.BookNum == bookNum, false))
			{
				ApplyDisconnectedItems = ApplyDisconnectedItems,
				AddUsfm = true,
				AddSidebar = true,
				AddParagraph = true,
				HideParagraph = true,
				ReplaceParagraph = true,
				ReplaceNote = true,
				HideNote = true
			};
			modifier.Failure += (UsfmModify modify, VerseTokens tokens, string errorString, ref bool handled, ref bool success) => handled = true;
			return modifier.Apply(baseText.GetText(bookNum), bookNum, false);
		}

		/// <summary>Book files read as the merged text; nothing is written.</summary>
		private class MergedFileManager : ProjectFileManager
		{
			public MergedFileManager(MergedStudyBible scrText, string projectDirectory)
				: base(scrText, projectDirectory)
			{
			}

			private MergedStudyBible Merged
			{
				get { return (MergedStudyBible)scrText; }
			}

			private int BookOfFile(string relFilePath)
			{
				ScrText baseText = scrText.Settings.TranslationInfo.BaseScrText;
				if (baseText == null)
					return 0;
				return baseText.Settings.BooksPresentSet.SelectedBookNumbers
					.FirstOrDefault(b => scrText.Settings.BookFileName(b) == relFilePath);
			}

			public override bool IsWritable
			{
				get { return false; }
			}

			public override bool Exists(string relFilePath)
			{
				return BookOfFile(relFilePath) != 0 || base.Exists(relFilePath);
			}

			public override TextReader OpenFileForRead(string relFilePath, Encoding encoding = null)
			{
				int bookNum = BookOfFile(relFilePath);
				return bookNum == 0 ? base.OpenFileForRead(relFilePath, encoding) : new StringReader(Merged.MergedBookText(bookNum));
			}
		}
	}
}
