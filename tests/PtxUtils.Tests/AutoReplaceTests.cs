using NUnit.Framework;
using Paratext.Data.AutoReplace;
using PtxUtils.AutoReplace;

namespace PtxUtils.Tests
{
	[TestFixture]
	public class AutoReplaceTests
	{
		/// <summary>
		/// A sequence the user gives a character (as the autoreplace list saves it) is the user's own: the default
		/// sequence, which the editor's Restore default offers, stays.
		/// </summary>
		[Test]
		public void UsersSequenceLeavesTheDefaultSequence()
		{
			AutoReplaceEntry nbsp = AutoReplaceAdapter.Adapter.Entries["nbsp"];
			nbsp.ReplaceVal = "^^";
			AutoReplaceAdapter.Adapter.SaveAutoReplaceEntry(nbsp);

			Assert.That(AutoReplaceEntry.DefaultEntries["nbsp"].ReplaceVal, Is.EqualTo("~"));
			Assert.That(AutoReplaceAdapter.Adapter.AutoReplace("a^^", 3, out string text, out _), Is.True);
			Assert.That(text, Is.EqualTo("a\u00A0"));
		}
	}
}
