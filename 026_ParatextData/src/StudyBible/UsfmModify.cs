using System;
using System.Linq;
using System.Xml.Linq;
using SIL.Scripture;

namespace Paratext.Data.StudyBible
{
	/// <summary>What a study Bible addition does to the base text at its attachment.</summary>
	public enum ModificationType
	{
		AddUsfm,
		AddSidebar,
		AddParagraph,
		HideParagraph,
		ReplaceParagraph,
		HideNote,
		ReplaceNote
	}

	/// <summary>Where in a verse a study Bible addition is attached.</summary>
	public enum AttachmentType
	{
		Unspecified,
		VerseStart,
		VerseEnd,
		Word,
		Selection,
		Paragraph,
		Note
	}

	/// <summary>Why an addition no longer attaches to the place it was made for.</summary>
	public enum DisconnectReason
	{
		NotFound,
		MultipleVerses,
		MultipleVersesAtWordOrSelectionLevel,
		ReferencedWasMultipleVerses
	}

	/// <summary>
	/// The place in the base text an addition belongs to: a verse, and within it the word or selection (with the text
	/// around it), the paragraph marker or the note; DuplicatesIndex tells which of DuplicatesTotal equal places it is.
	/// </summary>
	public partial class Attachment
	{
		public AttachmentType Type { get; set; }
		public string VerseRefStr { get; set; }
		public string UsfmMarker { get; set; }
		public string SelectedText { get; set; }
		public string BeforeContext { get; set; }
		public string AfterContext { get; set; }
		public bool? PlaceCallerBeforeSelection { get; set; }
		/// <summary>For an attachment to several markers (UsfmMarker "p q1"), the index of each among the equal ones
		/// (space-separated); otherwise one number.</summary>
		public string DuplicatesIndexs { get; set; } = "0";
		/// <summary>How many equal places each marker has (space-separated, like DuplicatesIndexs).</summary>
		public string DuplicatesTotals { get; set; } = "1";

		public bool MultipleMarkerAttachment
		{
			get { return UsfmMarker != null && UsfmMarker.Trim().Contains(" "); }
		}

		/// <summary>Which of the equal places (of the first marker) the attachment is.</summary>
		public uint DuplicatesIndex
		{
			get { return First(DuplicatesIndexs); }
			set { DuplicatesIndexs = ReplaceFirst(DuplicatesIndexs, value); }
		}

		public uint DuplicatesTotal
		{
			get { return First(DuplicatesTotals); }
			set { DuplicatesTotals = ReplaceFirst(DuplicatesTotals, value); }
		}

		private static string[] Numbers(string list)
		{
			return (list ?? "").Split(new char[0], StringSplitOptions.RemoveEmptyEntries);
		}

		private static uint First(string list)
		{
			uint value;
			return uint.TryParse(Numbers(list).FirstOrDefault(), out value) ? value : 0;
		}

		private static string ReplaceFirst(string list, uint value)
		{
			return string.Join(" ", new[] { value.ToString() }.Concat(Numbers(list).Skip(1)));
		}
		public int InsertPosition { get; set; }
		public int StartPosition { get; set; }
		public string VerseUsfmAtCreation { get; set; }

		public int BookNum
		{
			get
			{
				VerseRef vref;
				return VerseRef.TryParse(VerseRefStr ?? "", out vref) ? vref.BookNum : 0;
			}
		}

		public string GetBookId()
		{
			return Canon.BookNumberToId(BookNum);
		}

		/// <summary>The verse attached to, in the versification of the project.</summary>
		public VerseRef GetVerseRef(ScrText scrText)
		{
			return new VerseRef(VerseRefStr, scrText.Settings.Versification);
		}

		public Attachment DeepClone()
		{
			return (Attachment)MemberwiseClone();
		}

		internal XElement ToXml()
		{
			return new XElement("Attachment",
				new XAttribute("Type", Type),
				new XAttribute("VerseRef", VerseRefStr ?? ""),
				Attr("Marker", UsfmMarker), Attr("Selected", SelectedText), Attr("Before", BeforeContext), Attr("After", AfterContext),
				PlaceCallerBeforeSelection.HasValue ? new XAttribute("CallerBefore", PlaceCallerBeforeSelection.Value) : null,
				new XAttribute("DuplicatesIndex", DuplicatesIndexs ?? "0"),
				new XAttribute("DuplicatesTotal", DuplicatesTotals ?? "1"),
				new XAttribute("InsertPosition", InsertPosition),
				new XAttribute("StartPosition", StartPosition),
				new XAttribute("AdjacentIndex", AdjacentIndex), new XAttribute("AdjacentCount", AdjacentCount),
				VerseUsfmAtCreation == null ? null : new XElement("VerseUsfm", VerseUsfmAtCreation));
		}

		internal static Attachment FromXml(XElement element)
		{
			string callerBefore = (string)element.Attribute("CallerBefore");
			return new Attachment
			{
				Type = (AttachmentType)Enum.Parse(typeof(AttachmentType), (string)element.Attribute("Type")),
				VerseRefStr = (string)element.Attribute("VerseRef"),
				UsfmMarker = (string)element.Attribute("Marker"),
				SelectedText = (string)element.Attribute("Selected"),
				BeforeContext = (string)element.Attribute("Before"),
				AfterContext = (string)element.Attribute("After"),
				PlaceCallerBeforeSelection = callerBefore == null ? (bool?)null : bool.Parse(callerBefore),
				DuplicatesIndexs = (string)element.Attribute("DuplicatesIndex") ?? "0",
				DuplicatesTotals = (string)element.Attribute("DuplicatesTotal") ?? "1",
				InsertPosition = (int?)element.Attribute("InsertPosition") ?? 0,
				StartPosition = (int?)element.Attribute("StartPosition") ?? 0,
				AdjacentIndex = (int?)element.Attribute("AdjacentIndex") ?? 0,
				AdjacentCount = (int?)element.Attribute("AdjacentCount") ?? 0,
				VerseUsfmAtCreation = (string)element.Element("VerseUsfm")
			};
		}

		private static XAttribute Attr(string name, string value)
		{
			return value == null ? null : new XAttribute(name, value);
		}
	}

	/// <summary>One study Bible addition: a change (ModificationType) of the base text at an attachment.</summary>
	public partial class UsfmModify
	{
		public UsfmModify()
		{
			Guid = Guid.NewGuid();
			Attachment = new Attachment();
		}

		public Guid Guid { get; set; }
		public ModificationType Type { get; set; }
		public Attachment Attachment { get; set; }
		/// <summary>The USFM added or put in place of the paragraph or note.</summary>
		public string UsfmContent { get; private set; } = "";
		public bool Deleted { get; set; }

		/// <summary>The base text the addition quotes: the selected word or text of the attachment.</summary>
		public string QuotedText
		{
			get { return Attachment.SelectedText ?? ""; }
		}

		/// <summary>Sets the USFM of the addition; with normalize, line ends become spaces and runs of spaces one.</summary>
		public void SetUsfmContent(string usfm, ScrText scrText, int bookNum, bool normalize = true)
		{
			usfm = usfm ?? "";
			if (normalize)
				usfm = System.Text.RegularExpressions.Regex.Replace(usfm.Replace("\r", "").Replace("\n", " "), " {2,}", " ");
			UsfmContent = usfm;
		}

		public UsfmModify DeepClone()
		{
			var clone = (UsfmModify)MemberwiseClone();
			clone.Attachment = Attachment.DeepClone();
			return clone;
		}

		internal XElement ToXml()
		{
			return new XElement("Addition",
				new XAttribute("Id", Guid),
				new XAttribute("Type", Type),
				Deleted ? new XAttribute("Deleted", true) : null,
				Attachment.ToXml(),
				new XElement("Usfm", UsfmContent));
		}

		internal static UsfmModify FromXml(XElement element)
		{
			return new UsfmModify
			{
				Guid = new Guid((string)element.Attribute("Id")),
				Type = (ModificationType)Enum.Parse(typeof(ModificationType), (string)element.Attribute("Type")),
				Deleted = (bool?)element.Attribute("Deleted") ?? false,
				Attachment = Attachment.FromXml(element.Element("Attachment")),
				UsfmContent = (string)element.Element("Usfm") ?? ""
			};
		}
	}
}
