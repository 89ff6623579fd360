using System;
using Paratext.Data;
using Paratext.Data.ParallelPassages;
using SIL.Scripture;

namespace Paratext.ParallelPassages
{
	/// <summary>
	/// The current text of a verse of a parallel passage in a project, for comparing with its text when the passage
	/// was approved (ParallelPassageStatuses.GetPreviousPassageVersion).
	/// </summary>
	public class ParallelPassageCurrentVersion : IGetText
	{
		private readonly ScrText scrText;
		private readonly VerseRef verse;

		public ParallelPassageCurrentVersion(ScrText scrText, VerseRef verse)
		{
			this.scrText = scrText;
			this.verse = verse;
		}

		public event EventHandler<TextChangedEventArgs> TextChanged
		{
			add { scrText.TextChanged += value; }
			remove { scrText.TextChanged -= value; }
		}

		public string GetText(VerseRef vref, bool singleChapter, bool doMapIn)
		{
			return ParallelPassageStatuses.VerseAsChapterText(verse, scrText.Parser.GetVerseText(verse));
		}
	}
}
