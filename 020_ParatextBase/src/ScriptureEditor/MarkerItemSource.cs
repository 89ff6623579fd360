using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.StudyBible;
using Paratext.InternalShared;
using Paratext.InternalShared.ScriptureEditor;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Builds the tags the marker popup offers, from the stylesheet and the current paragraph,
	/// character and note context. Notes, special styles and close tags are on unless switched off,
	/// while extended notes and the empty tag are off unless switched on.
	/// </summary>
	public class MarkerItemSource
	{
		public enum Modes
		{
			Paragraph, // Paragraph styles
			Character, // Character styles
			ParagraphThenCharacter, // Paragraph styles, then listing character styles
			CharacterThenParagraph, // Character styles, then listing paragraph styles
		}

		readonly ScrStylesheet scrStylesheet;
		readonly Modes mode;
		bool allowExtendedNotes;
		bool includeEmptyTag;
		bool includeNotes = true;
		bool includeSpecialStyles = true;
		bool includeCloseTag = true;

		public MarkerItemSource(ScrStylesheet scrStylesheet, Modes mode)
		{
			this.scrStylesheet = scrStylesheet;
			this.mode = mode;
		}

		/// <summary>
		/// Whether to include Notes (and extended notes if that is allowed).
		/// </summary>
		public bool IncludeNotes
		{
			set { includeNotes = value; }
		}

		/// <summary>
		/// Whether to allow extended notes to be displayed (or inserted). These can only show when notes are
		/// enabled.
		/// </summary>
		public bool AllowExtendedNotes
		{
			set { allowExtendedNotes = value; }
		}

		/// <summary>
		/// Whether to include special styles like Chapter or Verse, which are very special
		/// </summary>
		public bool IncludeSpecialStyles
		{
			set { includeSpecialStyles = value; }
		}

		/// <summary>
		/// Whether to include any close marker for the character styles.
		/// </summary>
		public bool IncludeCloseTag
		{
			set { includeCloseTag = value; }
		}

		/// <summary>
		/// Whether to include the blank marker, for attaching character styles to a paragraph.
		/// </summary>
		public bool IncludeEmptyTag
		{
			set { includeEmptyTag = value; }
		}

		/// <summary>
		/// Takes in a selection and the sheet against which it should provide its markers
		/// </summary>
		public List<ScrTag> GetTags(SelectionStyleTags styleTags)
		{
			return GetTags(styleTags.ParagraphStyle,
				styleTags.CharacterStyles, styleTags.NoteStyle, styleTags.PreviousTags);
		}

		/// <summary>
		/// Takes in a selection and the sheet against which it should provide its markers
		/// </summary>
		public List<ScrTag> GetTags(ScrTag paraStyle, IEnumerable<ScrTag> characterStyles, ScrTag noteStyle, IEnumerable<ScrTag> previousTags)
		{
			List<ScrTag> resultList = new List<ScrTag>();
			switch (mode)
			{
				case Modes.Paragraph:
					resultList.AddRange(GetParagraphTags(noteStyle, previousTags));
					break;
				case Modes.Character:
					resultList.AddRange(GetCharacterMarkerItems(paraStyle, characterStyles, noteStyle));
					break;
				case Modes.CharacterThenParagraph:
					resultList.AddRange(GetCharacterMarkerItems(paraStyle, characterStyles, noteStyle));
					resultList.AddRange(GetParagraphTags(noteStyle, previousTags));
					break;
				case Modes.ParagraphThenCharacter:
					resultList.AddRange(GetParagraphTags(noteStyle, previousTags));
					resultList.AddRange(GetCharacterMarkerItems(paraStyle, characterStyles, noteStyle));
					break;
				default:
					throw new ArgumentException("Invalid mode");
			}

			// OrderBy is stable, so basic tags move first and each group keeps the order built
			// above.
			resultList = resultList.OrderBy(tag => tag.IsBasic ? 0 : 1).ToList();

			if (!includeSpecialStyles)
			{
				resultList = resultList.Where(t =>
					t.Marker != "id" && t.Marker != "c" && t.Marker != "cl" && t.Marker != "v").ToList();
			}

			return resultList;
		}

		private IEnumerable<ScrTag> GetCharacterMarkerItems(ScrTag paraStyle, IEnumerable<ScrTag> characterStyles, ScrTag noteStyle)
		{
			List<ScrTag> tags = new List<ScrTag>();
			// Inside a note, only character styles allowed under that note are offered.
			if (noteStyle != null)
				tags.AddRange(scrStylesheet.Tags.Where(tag => tag.StyleType == ScrStyleType.Character
					&& tag.OccursUnderList.Contains(noteStyle.Marker)));
			else if (paraStyle != null)
			{
				// We are in the main Scripture editor
				foreach (ScrTag tag in scrStylesheet.Tags)
				{
					if (tag.StyleType == ScrStyleType.Note)
					{
						if (includeNotes || allowExtendedNotes && StudyBibleUtils.IsExtendedFootnoteMarker(tag.Marker))
							tags.Add(tag);
					}
					else if (tag.StyleType == ScrStyleType.Character)
					{
						List<string> occursUnderList = tag.OccursUnderList;
						// An empty OccursUnder list means the style is allowed under any
						// paragraph.
						if (occursUnderList.Count == 0 || occursUnderList.Contains(paraStyle.Marker))
							tags.Add(tag);
					}
				}
			}
			else
			{
				// Without a paragraph or note style there are no character markers to offer.
				return tags;
			}

			// Sorting happens before close tags and the empty tag are inserted, so those stay at
			// the top in insertion order.
			tags.Sort(new TagComparer());
			if (includeCloseTag)
			{
				// Adds one close tag per open character style, in the order given, and all but the
				// last get a '+' prefix. For example, end markers "w*" and "bd*" give "+w*" then
				// "bd*".
				ScrTag[] cStylesArr = characterStyles.ToArray();
				for (int i = 0; i < cStylesArr.Length; i++)
				{
					bool more = cStylesArr.Length > 0 && i < cStylesArr.Length - 1;
					tags.Insert(i, UsfmHtmlUtilities.MarkerToTag((more ? "+" : "") + cStylesArr[i].Endmarker, scrStylesheet));
				}
			}

			// Add an empty tag before character tags so you can place character markup on paragraphs
			// where some previous markup also exists.
			if (includeEmptyTag)
				tags.Insert(0, new ScrTag(""));

			return tags;
		}

		IEnumerable<ScrTag> GetParagraphTags(ScrTag noteStyle, IEnumerable<ScrTag> previousTags)
		{
			var resultList = new List<ScrTag>();
			// No paragraph styles are offered inside a note.
			if (noteStyle != null)
				return resultList;

			resultList.AddRange(GetValidParagraphTags(previousTags));
			resultList.Sort(new TagComparer());
			return resultList;
		}

		private IEnumerable<ScrTag> GetValidParagraphTags(IEnumerable<ScrTag> previousTags)
		{
			// Previous paragraph tags are replayed in reverse order into stack, which then decides
			// which stylesheet paragraph styles are valid here. The Where is lazy, so that check
			// runs when the caller enumerates the result.
			List<ScrTag> prevTags = new List<ScrTag>(previousTags);
			prevTags = prevTags.FindAll(
				test => test.StyleType == ScrStyleType.Paragraph);
			prevTags.Reverse();
			List<ScrTag> stack = new List<ScrTag>();
			foreach (ScrTag tag in prevTags)
				TagValidator.IsParagraphTagValid(stack, tag, true);
			return
				scrStylesheet.Tags.Where(
					tag =>
						tag.StyleType == ScrStyleType.Paragraph &&
						TagValidator.IsParagraphTagValid(stack, tag, false));
		}

		// Sort tags in a "natural" way, including any embedded numbers.
		private sealed class TagComparer : IComparer<ScrTag>
		{
			/// <summary>
			/// Basic tags come first. Markers are then compared run by run, splitting where digits
			/// and non-digits change. Digit runs compare by numeric value and other runs as text,
			/// so when the text before them matches, "2" sorts before "10". If every run matches
			/// until one marker ends, the shorter marker comes first.
			/// </summary>
			public int Compare(ScrTag x, ScrTag y)
			{
				// Put all non-basic markers at the end.
				if (x.IsBasic != y.IsBasic)
					return y.IsBasic.CompareTo(x.IsBasic);

				// Local variables for readability and to not disrupt the passed in values.
				// We will use these variables to split each string into numbers and non-numbers, to
				// sort within numbers independently of non-numbers.
				string marker1 = x.Marker;
				string marker2 = y.Marker;
				int length1 = marker1.Length;
				int length2 = marker2.Length;
				int j = 0;
				int k = 0;

				// Loop through each string until we find a segment that differs.
				while (j < length1 && k < length2)
				{
					char ch1 = marker1[j];
					char ch2 = marker2[k];

					// Create another string to hold the segment of numeric / non-numeric characters,
					// stripping from the string along the way.
					char[] seg1 = new char[length1];
					int segLength1 = 0;
					char[] seg2 = new char[length2];
					int segLength2 = 0;

					do
					{
						seg1[segLength1++] = ch1;
						j++;
						if (j >= length1)
							break;
						ch1 = marker1[j];
						// Our current segment ends if we hit a non-digit.
					} while (Char.IsDigit(ch1) == Char.IsDigit(seg1[0]));

					// Same thing as above, but for the second string.
					do
					{
						seg2[segLength2++] = ch2;
						k++;
						if (k >= length2)
							break;
						ch2 = marker2[k];
					} while (Char.IsDigit(ch2) == Char.IsDigit(seg2[0]));

					// Compare the remaining segment.
					string str1 = new string(seg1);
					string str2 = new string(seg2);
					int result;

					// If both strings segments start are numbers, compare the remaining numeric segments
					// as their appropriate numeric types.
					if (Char.IsDigit(seg1[0]) && Char.IsDigit(seg2[0]))
					{
						int numericResult1 = Int32.Parse(str1);
						int numericResult2 = Int32.Parse(str2);
						result = numericResult1.CompareTo(numericResult2);
					}
					else
					{
						result = str1.CompareTo(str2);
					}

					// If this segment is different, return now.
					if (result != 0)
						return result;
				}

				// All compared segments are equal, so the shorter marker comes first.
				return length1 - length2;
			}
		}
	}
}
