using System;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.Base
{
	/// <summary>
	/// Hands on the text of another IGetText as normalized USFM of the project, so texts from different sources
	/// compare alike.
	/// </summary>
	public class NormalizingGetText : IGetText
	{
		private readonly IGetText getText;
		private readonly ScrText scrText;
		private readonly bool preserveWhitespace;

		public NormalizingGetText(IGetText getText, ScrText scrText, bool preserveWhitespace)
		{
			this.getText = getText;
			this.scrText = scrText;
			this.preserveWhitespace = preserveWhitespace;
		}

		public virtual string GetText(VerseRef vref, bool singleChapter, bool doMapIn)
		{
			string usfm = getText.GetText(vref, singleChapter, doMapIn);
			if (usfm == null)
				return null;
			return UsfmToken.NormalizeUsfm(scrText.ScrStylesheet(vref.BookNum), usfm, preserveWhitespace,
				scrText.RightToLeft, scrText);
		}

		public event EventHandler<TextChangedEventArgs> TextChanged
		{
			add { getText.TextChanged += value; }
			remove { getText.TextChanged -= value; }
		}
	}
}
