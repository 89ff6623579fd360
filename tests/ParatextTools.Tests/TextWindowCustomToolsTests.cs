using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using SIL.Scripture;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	public partial class TextWindowMenuTests
	{
		/// <summary>A custom tool in the projects folder's cms/ (test data: the verses where a word follows itself), run from its
		/// item under the text window's Tools > Custom tools: its results are listed in the list window at their verses</summary>
		[Test]
		public void CustomToolListsItsResults()
		{
			string[] files = { "repeatedwords.cms", "repeatedwords.py" };
			File.WriteAllText(Path.Combine(ScrTextCollection.CMSDirectory, files[0]), "CheckName=Repeated words\nOutputMode=Display\n");
			File.WriteAllText(Path.Combine(ScrTextCollection.CMSDirectory, files[1]), @"import re
from Paratext.Python import ScrTextPy, VerseRefPy
for match in re.finditer(r'\\v (\d+) [^\\]*?\b((\w+)\s+\3)\b', ScrTextPy(Project).GetText(VerseRefPy(40, 1, 1), 1, 0)):
    print('MAT 1:%s\t%s\tRepeated word' % (match.group(1), match.group(2)))
");
			string text = scrText.GetText(new VerseRef("MAT 1:1"), false, false);
			scrText.PutText(40, 0, false, "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 Text to the the end.\r\n", null);
			try
			{
				Paratext.EditMenu.ListForm list = null;
				InMessageLoop(() =>
				{
					Click("customToolRepeatedwordsToolStripMenuItem");
					return true;
				}, () => (list = main.Windows.ParatextWindows.OfType<Paratext.EditMenu.ListForm>().FirstOrDefault(l => !l.IsVerseListEmpty)) != null);
				Assert.That(list.Items.Select(i => i.Selection.VerseRef + " " + i.Message), Is.EqualTo(new[] { "MAT 1:1 the the\tRepeated word" }));
			}
			finally
			{
				scrText.PutText(40, 0, false, text, null);
				foreach (string file in files)
					File.Delete(Path.Combine(ScrTextCollection.CMSDirectory, file));
			}
		}
	}
}
