/*
 * Holds one note comment and converts it to and from an element of a notes file. ToXml writes
 * thread, user, verse reference, language and date as attributes, and every other field as a child
 * element only when it has a value. FromXml reads them back, turning absent elements into null,
 * zero or false. The body is an XmlElement: on load it is parsed into its own XmlDocument, and on
 * save it is copied as text into the XElement. Date is kept as ISO 8601 text, and DateTime and
 * VerseRef parse on demand, falling back to a default instead of throwing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Paratext.Data.Plugins;
using Paratext.Data.StudyBible;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Data.ProjectComments
{
	/// <summary>
	/// One comment of a note thread, as it stands in a user's notes file ("Notes_&lt;user&gt;.xml": a CommentList of
	/// Comment elements with Thread, User, VerseRef, Language and Date attributes).
	/// </summary>
	public class Comment : IComparable<Comment>, ICloneable
	{
		/// <summary>
		/// Owns the Contents element of every comment made with the default constructor, so those
		/// elements all belong to this one static document.
		/// </summary>
		private static readonly XmlDocument contentsOwner = new XmlDocument();

		public Comment()
		{
			Contents = contentsOwner.CreateElement("Contents");
			// Round-trip format "o" with the invariant culture, so the text parses back to the
			// same value on any machine.
			Date = DateTimeOffset.Now.ToString("o", CultureInfo.InvariantCulture);
			Status = NoteStatus.Unspecified;
			Type = NoteType.Normal;
		}

		/// <summary>A new comment by the user.</summary>
		public Comment(string user) : this()
		{
			User = user;
		}

		/// <summary>Id of the thread the comment belongs to.</summary>
		public string Thread { get; set; }
		public string User { get; set; }
		/// <summary>When the comment was written (ISO 8601 text).</summary>
		public string Date { get; set; }
		public string VerseRefStr { get; set; }
		public string Language { get; set; }
		public string SelectedText { get; set; }
		public int StartPosition { get; set; }
		public string ContextBefore { get; set; }
		public string ContextAfter { get; set; }
		/// <summary>USFM of the verse when the note was made.</summary>
		public string Verse { get; set; }
		public Enum<NoteStatus> Status { get; set; }
		public Enum<NoteType> Type { get; set; }
		public NoteConflictType ConflictType { get; set; }
		public string ConflictMessageDetails { get; set; }
		/// <summary>User the thread is assigned to from this comment on ("" unassigns), null when the comment leaves it.</summary>
		public string AssignedUser { get; set; }
		public string ReplyToUser { get; set; }
		/// <summary>Ids of the tags the comment adds to / removes from its thread.</summary>
		public string[] TagsAdded { get; set; }
		public string[] TagsRemoved { get; set; }
		public string BiblicalTermId { get; set; }
		public bool HideInTextWindow { get; set; }
		public string Shared { get; set; }
		public bool Deleted { get; set; }
		/// <summary>Extra heading of a note on a biblical term.</summary>
		public TermNoteHeadingInfo ExtraHeadingInfo { get; set; }
		/// <summary>The study Bible addition the conflict note offers to accept.</summary>
		public UsfmModify AcceptedUsfmModify { get; set; }
		/// <summary>Body of the comment: p elements holding text and bold/italic/language elements.</summary>
		public XmlElement Contents { get; set; }

		public DateTimeOffset DateTime
		{
			get
			{
				DateTimeOffset result;
				// A missing or unparseable date gives MinValue, so such comments sort first in
				// CompareTo.
				return DateTimeOffset.TryParse(Date, CultureInfo.InvariantCulture, DateTimeStyles.None, out result)
					? result : DateTimeOffset.MinValue;
			}
			set { Date = value.ToString("o", CultureInfo.InvariantCulture); }
		}

		public VerseRef VerseRef
		{
			get
			{
				VerseRef vref;
				// Null or unparseable text gives an empty VerseRef instead of throwing.
				return VerseRef.TryParse(VerseRefStr ?? "", out vref) ? vref : new VerseRef();
			}
			set { VerseRefStr = value.ToString(); }
		}

		public int[] TagsAddedIds => ToIds(TagsAdded);
		public int[] TagsRemovedIds => ToIds(TagsRemoved);

		/// <summary>Plain text of the contents.</summary>
		public string Text => Contents?.InnerText ?? "";

		private static int[] ToIds(string[] tags)
		{
			// Non-numeric and negative tags are dropped: {"3", "x", "-2"} gives [3].
			return (tags ?? new string[0]).Select(t => { int id; return int.TryParse(t, out id) ? id : -1; })
				.Where(id => id >= 0).ToArray();
		}

		/// <summary>Sets the contents from plain text, one p element per line.</summary>
		public void AddTextToContent(string text, bool clear = true)
		{
			// With clear set to false, the new lines are appended after the existing contents.
			if (clear)
				Contents.RemoveAll();
			// "a\r\nb" gives two p elements, a and b. Null text gives one empty p.
			foreach (string line in (text ?? "").Split('\n'))
			{
				XmlElement p = Contents.OwnerDocument.CreateElement("p");
				// Created in Contents' own document, because an XmlNode can only be appended to
				// nodes of the document that created it.
				p.InnerText = line.TrimEnd('\r');
				Contents.AppendChild(p);
			}
		}

		public int CompareTo(Comment other)
		{
			// Oldest first; comments with the same date are ordered by user name, ordinal.
			int result = DateTime.CompareTo(other.DateTime);
			return result != 0 ? result : string.CompareOrdinal(User, other.User);
		}

		public object Clone()
		{
			// MemberwiseClone copies references only. Contents and the tag arrays are copied again
			// so edits to the clone do not reach the original; ExtraHeadingInfo and
			// AcceptedUsfmModify stay shared.
			var clone = (Comment)MemberwiseClone();
			clone.Contents = (XmlElement)Contents.CloneNode(true);
			clone.TagsAdded = (string[])TagsAdded?.Clone();
			clone.TagsRemoved = (string[])TagsRemoved?.Clone();
			return clone;
		}

		#region Notes file
		internal XElement ToXml()
		{
			// The five attributes are always written, as "" when null.
			var elem = new XElement("Comment",
				new XAttribute("Thread", Thread ?? ""),
				new XAttribute("User", User ?? ""),
				new XAttribute("VerseRef", VerseRefStr ?? ""),
				new XAttribute("Language", Language ?? ""),
				new XAttribute("Date", Date ?? ""));
			AddElement(elem, "SelectedText", SelectedText);
			// 0 is left out; FromXml reads a missing element back as 0.
			if (StartPosition != 0)
				elem.Add(new XElement("StartPosition", StartPosition));
			AddElement(elem, "ContextBefore", ContextBefore);
			AddElement(elem, "ContextAfter", ContextAfter);
			AddElement(elem, "Verse", Verse);
			AddElement(elem, "Status", Status.InternalValue);
			AddElement(elem, "Type", Type.InternalValue);
			if (ConflictType != NoteConflictType.None)
				elem.Add(new XElement("ConflictType", ConflictType));
			AddElement(elem, "ConflictMessageDetails", ConflictMessageDetails);
			// Written whenever not null, even when empty, because "" unassigns the thread while
			// null leaves it. AddElement would drop the empty string.
			if (AssignedUser != null)
				elem.Add(new XElement("AssignedUser", AssignedUser));
			AddElement(elem, "ReplyTo", ReplyToUser);
			// Tag ids are joined with commas; FromXml splits them again.
			if (TagsAdded?.Length > 0)
				elem.Add(new XElement("TagAdded", string.Join(",", TagsAdded)));
			if (TagsRemoved?.Length > 0)
				elem.Add(new XElement("TagRemoved", string.Join(",", TagsRemoved)));
			AddElement(elem, "BiblicalTermId", BiblicalTermId);
			if (HideInTextWindow)
				elem.Add(new XElement("HideInTextWindow", true));
			AddElement(elem, "Shared", Shared);
			if (Deleted)
				elem.Add(new XElement("Deleted", true));
			AddElement(elem, "ExtraHeadingInfo", ExtraHeadingInfo?.Text);
			if (AcceptedUsfmModify != null)
				elem.Add(new XElement("AcceptedChangeXml", AcceptedUsfmModify.ToXml()));
			// Contents is parsed again from its XML text to move it from the XmlDocument model
			// into LINQ to XML.
			elem.Add(XElement.Parse(Contents.OuterXml));
			return elem;
		}

		private static void AddElement(XElement parent, string name, string value)
		{
			if (!string.IsNullOrEmpty(value))
				parent.Add(new XElement(name, value));
		}

		internal static Comment FromXml(XElement elem)
		{
			// Missing elements become null strings, 0 or false, which matches what ToXml leaves
			// out.
			var comment = new Comment((string)elem.Attribute("User"))
			{
				Thread = (string)elem.Attribute("Thread"),
				VerseRefStr = (string)elem.Attribute("VerseRef"),
				Language = (string)elem.Attribute("Language"),
				Date = (string)elem.Attribute("Date"),
				SelectedText = (string)elem.Element("SelectedText"),
				StartPosition = (int?)elem.Element("StartPosition") ?? 0,
				ContextBefore = (string)elem.Element("ContextBefore"),
				ContextAfter = (string)elem.Element("ContextAfter"),
				Verse = (string)elem.Element("Verse"),
				Status = new Enum<NoteStatus>((string)elem.Element("Status") ?? ""),
				Type = new Enum<NoteType>((string)elem.Element("Type") ?? ""),
				ConflictMessageDetails = (string)elem.Element("ConflictMessageDetails"),
				AssignedUser = (string)elem.Element("AssignedUser"),
				ReplyToUser = (string)elem.Element("ReplyTo"),
				TagsAdded = ((string)elem.Element("TagAdded"))?.Split(','),
				TagsRemoved = ((string)elem.Element("TagRemoved"))?.Split(','),
				BiblicalTermId = (string)elem.Element("BiblicalTermId"),
				HideInTextWindow = (bool?)elem.Element("HideInTextWindow") ?? false,
				Shared = (string)elem.Element("Shared"),
				Deleted = (bool?)elem.Element("Deleted") ?? false
			};
			string heading = (string)elem.Element("ExtraHeadingInfo");
			if (heading != null)
				comment.ExtraHeadingInfo = new TermNoteHeadingInfo(heading);
			XElement accepted = elem.Element("AcceptedChangeXml")?.Element("Addition");
			if (accepted != null)
				comment.AcceptedUsfmModify = UsfmModify.FromXml(accepted);
			NoteConflictType conflict;
			// A missing or unknown conflict type leaves ConflictType at its default value.
			if (Enum.TryParse((string)elem.Element("ConflictType") ?? "", out conflict))
				comment.ConflictType = conflict;
			XElement contents = elem.Element("Contents");
			if (contents != null)
			{
				// PreserveWhitespace keeps spaces between inline elements such as bold and italic
				// runs. DisableFormatting stops ToString from adding indentation that would then
				// be kept as text.
				var doc = new XmlDocument { PreserveWhitespace = true };
				doc.LoadXml(contents.ToString(SaveOptions.DisableFormatting));
				// Each loaded comment's Contents belongs to its own document, while new comments
				// share contentsOwner.
				comment.Contents = doc.DocumentElement;
			}
			return comment;
		}
		#endregion

		public override string ToString()
		{
			return Thread + " " + User + " " + Date + ": " + Text;
		}
	}
}
