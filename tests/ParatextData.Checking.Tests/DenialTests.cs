/*
 * Records denials for two check results, saves them with the project, rereads them from a reloaded
 * project and filters a result list by them, then removes one denial again.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using SIL.Scripture;

namespace ParatextData.Checking.Tests
{
	[TestFixture]
	public class DenialTests : CheckingTestBase
	{
		[Test]
		public void DeniedMessagesAreLeftOutOfCheckResults()
		{
			var verse1 = new VerseRef(40, 1, 1);
			// Items 0 and 1 share id and message but differ in selected text, items 2 and 3 have
			// no id and differ only in message, and item 4 is a bare line with no verse reference.
			var results = new List<VerseListItem>
			{
				new VerseListItem(new ScriptureSelection(verse1, "In", 5), "Unknown word", MessageId.Char_CharacterInvalid, VerseListItemType.Error),
				new VerseListItem(new ScriptureSelection(verse1, "the", 8), "Unknown word", MessageId.Char_CharacterInvalid, VerseListItemType.Error),
				new VerseListItem(new ScriptureSelection(verse1, "In", 5), "Custom message A", VerseListItemType.Error),
				new VerseListItem(new ScriptureSelection(verse1, "In", 5), "Custom message B", VerseListItemType.Error),
				new VerseListItem("# No errors found."),
			};
			ErrorMessageDenials denials = ErrorMessageDenials.Get(ScrTextCollection.Get("CHK"));
			foreach (VerseListItem item in new[] { results[0], results[2] })
				denials.AddDenial(item.MessageID, item.Selection.VerseRef, item.Message, item.Selection.SelectedText);
			denials.Save();

			// A denial holds for the message id at the reference and text, whatever the message's wording; a message
			// with no id is told apart by its text
			ErrorMessageDenials reread = ErrorMessageDenials.Get(ReloadedProject());
			// Items without a valid reference can't be looked up, so item 4 is always kept; items
			// 1 and 3 differ from the denied ones in text or message and stay.
			var shown = results.Where(item => !item.ValidVerseRef ||
				!reread.IsDenied(item.MessageID, item.Selection.VerseRef, item.Message, item.Selection.SelectedText)).ToList();
			Assert.That(shown, Is.EqualTo(new[] { results[1], results[3], results[4] }));
			Assert.That(reread.IsDenied(MessageId.Char_CharacterInvalid, verse1, "Reworded", "In"), Is.True);

			// Removing uses the same key as adding; afterwards the Unknown word message on "In" is
			// shown again.
			reread.RemoveDenial(results[0].MessageID, verse1, results[0].Message, "In");
			Assert.That(reread.IsDenied(MessageId.Char_CharacterInvalid, verse1, "Unknown word", "In"), Is.False);
		}
	}
}
