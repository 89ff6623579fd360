/*
 * Checks DiffData, an edit made of a position, a count of deleted characters and an inserted
 * string, which turns one text into another. Create and Apply must undo each other. Inserted text
 * must round-trip through UTF-8 Base64, and XmlSerializer must carry both a diff with inserted
 * text and one with none.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using NUnit.Framework;
using PTLiveBase;

namespace PTLiveBase.Tests
{
	[TestFixture]
	public class DiffDataTests
	{
		/// <summary>
		/// In the first case the texts share their first 22 characters and the tail "d created", so
		/// "Go" is deleted at 22 and "the Wor" is inserted. The second case inserts "a" at the end,
		/// and the third deletes the final dot.
		/// </summary>
		[TestCase("\\v 1 In the beginning God created", "\\v 1 In the beginning the Word created", 22, 2, "the Wor")]
		[TestCase("\\v 2 aaa", "\\v 2 aaaa", 8, 0, "a")]
		[TestCase("\\v 3 void.", "\\v 3 void", 9, 1, "")]
		public void DiffBetweenTwoTextsTurnsTheFirstIntoTheSecond(string from, string to, int position, int deleted, string inserted)
		{
			DiffData diff = DiffData.Create(from, to);
			Assert.That(diff, Is.EqualTo(new DiffData { Position = position, Deleted = deleted, Inserted = inserted }));
			Assert.That(diff.Apply(from), Is.EqualTo(to));
		}

		[Test]
		public void InsertedTextCrossesAsUtf8Base64AndAnEmptyInsertAsNothing()
		{
			DiffData diff = DiffData.Create("λόγος", "ὁ λόγος");
			DiffData encoded = diff.ToBase64();
			Assert.That(encoded.Inserted, Is.EqualTo(Convert.ToBase64String(Encoding.UTF8.GetBytes("ὁ "))));
			// InsertedFromBase64 decodes the encoded diff in place, after which it equals the diff
			// it came from.
			encoded.InsertedFromBase64();
			Assert.That(encoded, Is.EqualTo(diff));

			var serializer = new XmlSerializer(typeof(DiffData));
			foreach (DiffData sent in new[] { diff, DiffData.Create("ab", "a") })
			{
				var xml = new StringWriter();
				serializer.Serialize(xml, sent);
				var received = (DiffData)serializer.Deserialize(new StringReader(xml.ToString()));
				Assert.That(received, Is.EqualTo(sent));
			}
			// A diff that inserts nothing gives null for InsertedBase64.
			Assert.That(DiffData.Create("ab", "a").InsertedBase64, Is.Null);
		}
	}
}
