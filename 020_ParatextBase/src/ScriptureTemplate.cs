using System.Text;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.Base
{
	/// <summary>
	/// Makes the books of a project that it lacks, as empty books (\id line, and the chapters and verses of the
	/// project's versification when asked).
	/// </summary>
	public class ScriptureTemplate
	{
		private readonly ScrText template;

		/// <param name="template">Project whose text a new book starts from; null for empty books.</param>
		public ScriptureTemplate(ScrText template)
		{
			this.template = template;
		}

		public void CreateOneBook(ScrText scrText, int bookNum, bool withChapters, bool withVerses)
		{
			if (scrText.BookPresent(bookNum))
				return;
			string text = template != null && template.BookPresent(bookNum) ? template.GetText(bookNum) : null;
			if (text == null)
			{
				var sb = new StringBuilder();
				sb.AppendLine("\\id " + Canon.BookNumberToId(bookNum));
				ScrVers vers = scrText.Settings.Versification;
				for (int chapter = 1; withChapters && chapter <= vers.GetLastChapter(bookNum); chapter++)
				{
					sb.AppendLine("\\c " + chapter);
					sb.AppendLine("\\p");
					for (int verse = 1; withVerses && verse <= vers.GetLastVerse(bookNum, chapter); verse++)
						sb.AppendLine("\\v " + verse);
				}
				text = sb.ToString();
			}
			scrText.PutText(bookNum, 0, false, text, null);
		}
	}
}
