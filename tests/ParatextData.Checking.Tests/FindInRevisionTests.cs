/*
 * Runs find and replace against a revision supplied through IGetText instead of the project's
 * current text. Revision returns the same two-verse Matthew text for any request and keeps no
 * change subscribers, so the test can count hits in it and confirm that a replace in a revision
 * changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Find;
using SIL.Scripture;

namespace ParatextData.Checking.Tests
{
	[TestFixture]
	public class FindInRevisionTests : CheckingTestBase
	{
		private sealed class Revision : IGetText
		{
			/// <summary>
			/// Every reference and flag gets this same text, in which the word old occurs once in
			/// each verse.
			/// </summary>
			public string GetText(VerseRef vref, bool singleChapter, bool doMapIn) =>
				"\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 An old word.\r\n\\v 2 Another old word.\r\n";

			public event EventHandler<TextChangedEventArgs> TextChanged { add { } remove { } }
		}

		[Test]
		public void FindSearchesTheRevisionNotTheCurrentText()
		{
			ScrText scrText = ScrTextCollection.Get("CHK");
			var find = new FindInRevision(scrText, new Revision());
			var items = new List<VerseListItem>();
			Assert.That(find.DoFind("old", new SelectedPassages(new BookSet("MAT")), new FindReplaceOptions(), false, items), Is.EqualTo(2));
			Assert.That(items.Select(i => i.Selection.VerseRef.ToString()), Is.EqualTo(new[] { "MAT 1:1", "MAT 1:2" }));
			// Replacing in the revision reports 0 changes even though two matches were just found.
			Assert.That(find.DoReplace("old", "new", new FindReplaceOptions(), new SelectedPassages(new BookSet("MAT")), false, false, false), Is.EqualTo(0));
		}
	}
}
