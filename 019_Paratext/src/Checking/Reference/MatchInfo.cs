using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.RegularExpressions;
using PtxUtils;

namespace Paratext.Checking.Reference
{
	/// <summary>
	/// Holds the matches all the components of the given RefRangeMatch.
	/// </summary>
	/// <remarks>
	/// The basic Description components, such as Book, Chapter and Verse(s), have a group name that begins with a capital
	/// letter and may be null if no match was made. Other, extra, non-"standard" groupings that are not referenced by name
	/// begin with a lower-case letter. Such groupings will never be null but may not have a Checking.Success.
	/// </remarks>
	public class MatchInfo
	{
		/// <summary>Offset of the beginning of the overall match (ExtraStart)</summary>
		public int Offset {get; set;}

		/// <summary>This includes ExtraStart and ExtraEnd.</summary>
		public string WholeRef
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				// Each GroupInfo converts implicitly to its Text. An unmatched group has null
				// Text, which StringBuilder appends as nothing, so missing parts simply drop out.
				sb.Append(ExtraStart);
				sb.Append(Book);
				sb.Append(BookChapSep);
				sb.Append(Chapter);
				sb.Append(ChapVerseSep);
				sb.Append(AllVerses);
				// ExtraEnd is kept as matched, like ExtraStart, so WholeRef covers the matched
				// span that starts at Offset.
				if (ExtraEnd.Matched)
					sb.Append(ExtraEnd);
				// Final comes after ExtraEnd, so a trailing character such as a period appears at
				// the very end of the rebuilt text.
				sb.Append(Final);
				return sb.ToString();
			}
		}

		/// <summary>Includes from the beginning of the Book to the end of the last verse.</summary>
		public string RefOnly
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				// The text starts at Book, so it begins at RefOnlyOffset rather than at Offset.
				sb.Append(Book);
				sb.Append(BookChapSep);
				sb.Append(Chapter);
				sb.Append(ChapVerseSep);
				sb.Append(AllVerses);
				return sb.ToString();
			}
		}

		/// <summary>
		/// Offset of the beginning of the reference itself (after ExtraStart). When something unexamined is checked as a
		/// reference, this should be the offset where examination should resume if the reference check indicates the
		/// candidate is not a reference.
		/// </summary>
		public int RefOnlyOffset { get { return ExtraStart.Matched ? Offset + ExtraStart.Length : Offset; } }

		/// <summary>
		/// Concatenation of all matched verse segments including "dividers" for multiple verses. This returns unconverted
		/// string values, meaning that all verses are returned in the verse numbering system as it appears in the reference
		/// text (including any vernacular numbers).
		/// </summary>
		public string AllVerses
		{
			get
			{
				// FollowingVerses stays null until AddFollowingVerse is first called, so a
				// single-verse reference returns Verse alone. That value is null if no verse
				// matched.
				if (FollowingVerses == null)
					return Verse;

				StringBuilder sb = new StringBuilder();
				sb.Append(Verse);
				// Each separator is written before its verse. For example, Verse "3" with
				// following ("-", "5") and (",", "7") gives "3-5,7".
				foreach (VerseInfo vInfo in FollowingVerses)
					sb.Append(vInfo.VerseSep).Append(vInfo.Verse);

				return sb.ToString();
			}
		}

		/// <summary>
		/// Concatenation of all matched verse segments including "dividers" for multiple verses. This returns converted
		/// string values, meaning that all verses are returned in Western (Latin) numbering system.
		/// </summary>
		public string AllCleanedVerses
		{
			get
			{
				if (FollowingVerses == null)
					return Verse.CleanedText;

				StringBuilder sb = new StringBuilder();
				// Only verse numbers are converted; separators are appended exactly as they appear
				// in the text.
				sb.Append(Verse.CleanedText);
				foreach (VerseInfo vInfo in FollowingVerses)
					sb.Append(vInfo.VerseSep).Append(vInfo.Verse.CleanedText);

				return sb.ToString();
			}
		}

		#region Standard Description Groupings
		/// <summary>Extra characters that may or may not precede a standard reference such as quotes.</summary>
		public GroupInfo ExtraStart;

		/// <summary>The Book component of a full reference, such as: <c>GEN</c> in <c>GEN 1:2</c></summary>
		public GroupInfo Book;

		/// <summary>
		/// The characters between the Book and Chapter components of a full reference, such as: <c> </c> in <c>GEN 1:2</c>
		/// </summary>
		public GroupInfo BookChapSep;

		/// <summary>
		/// The Chapter component of a full reference, such as: <c>1</c> in <c>GEN 1:2</c>
		/// </summary>
		public GroupInfo Chapter;

		/// <summary>The characters between the Chapter and Verse components of a full reference, such as: <c>:</c> in <c>GEN 1:2</c></summary>
		public GroupInfo ChapVerseSep;

		/// <summary>The first Verse component of a full reference, such as: <c>2</c> in <c>GEN 1:2</c></summary>
		public GroupInfo Verse;

		/// <summary>
		/// All following verse, separator, or verse, elements that separate multiple verses for a single reference. Each
		/// element is a VerseInfo.
		/// </summary>
		public List<VerseInfo> FollowingVerses;

		/// <summary>Extra characters that may or may not follow a standard reference such as ")".</summary>
		public GroupInfo ExtraEnd;

		/// <summary>Used by CrossRefScanner; indicates a different Reference from the last one with prefix <c>; </c></summary>
		public GroupInfo MajorRangeSep;
		#endregion // Standard Description Groupings

		/// <summary>
		/// Matches the first character after a standalone Ref, which isn't BookChapSep, ChapVerseSep
		/// or verse separator. This allows us to verify that we don't have a Ref followed immediately by a period for example.
		/// </summary>
		public GroupInfo Final;

		/// <summary>
		/// True if something is matched for any part (other than extra) that could indicate a reference (e.g. not matching
		/// only separators). This can be overridden in sub types if the types require additional rules.
		/// </summary>
		public virtual bool AnyRefPart { get { return Book.Matched || Chapter.Matched || Verse.Matched; } }

		/// <summary>True if a Book and only a Book component was matched.</summary>
		public bool BookOnly { get { return Book.Matched && !Chapter.Matched && !Verse.Matched; } }

		/// <summary>True if a Chapter and only a Chapter component was matched.</summary>
		public bool ChapterOnly { get { return !Book.Matched && Chapter.Matched && !Verse.Matched; } }

		/// <summary>
		/// Adds the following verse for a multi-verse reference.
		/// </summary>
		public void AddFollowingVerse(VerseInfo verseInfo, int index = -1)
		{
			// The list is created only on first use, so single-verse references keep the null path
			// in AllVerses and AllCleanedVerses.
			if (FollowingVerses == null)
				FollowingVerses = new List<VerseInfo>(1);
			// A negative index appends at the end. An index greater than Count makes List.Insert
			// throw ArgumentOutOfRangeException.
			FollowingVerses.Insert((index >= 0) ? index : FollowingVerses.Count, verseInfo);
		}

		/// <summary>
		/// String representation, for debugging purposes only; do not rely on exact details.
		/// </summary>
		public override string ToString()
		{
			return WholeRef;
		}
	}

	/// <summary>
	/// This struct holds information about a matched group in a RefRangeMatch. None of it's contained information is
	/// required and may be null.
	/// </summary>
	public struct GroupInfo
	{
		/// <summary>Gets the instance of GroupInfo that represents no information node.</summary>
		public static readonly GroupInfo NotMatched;

		/// <summary>Always a readonly value. This cannot be changed.</summary>
		public readonly string Text;

		/// <summary>Always a readonly value. This cannot be changed.</summary>
		public readonly int Index;

		/// <summary>
		/// Initialization constructor for using Capture as the arg.
		/// </summary>
		public GroupInfo(Capture capture)
			: this(capture.Value, capture.Index)
		{ }

		/// <summary>
		/// Initialization constructor for using text and index as the arg.
		/// </summary>
		public GroupInfo(string text, int index)
		{
			// Null and empty text both count as not matched. The default value, as in NotMatched,
			// has null Text and Index 0.
			Text = text;
			Index = index;
		}

		/// <summary>
		/// Whether or not a match was found
		/// </summary>
		public bool Matched { get { return !String.IsNullOrEmpty(Text); } }

		/// <summary>
		/// The length of the found matched text
		/// </summary>
		public int Length { get { return (Text == null) ? 0 : Text.Length; } }

		/// <summary>
		/// The matched text, with vernacular characters changed to Western Arabic numbers
		/// </summary>
		public string CleanedText
		{
			// Equality and hashing use Text only, so two groups with the same text at different
			// Index values compare equal.
			get { return Text.ConvertVernacularNumbers(); }
		}

		/// <summary>
		/// Evaluates to true if this node in the match structure contains a match to the same point in the input text.
		/// </summary>
		public override bool Equals(object obj) { return (obj is GroupInfo) && ((GroupInfo)obj).Text == Text; }

		/// <summary>
		/// Implements the required override.
		/// </summary>
		[ExcludeFromCodeCoverage]
		public override int GetHashCode() { return (Text == null) ? 0 : Text.GetHashCode(); }

		/// <summary>
		/// Gets the string representation of this value.
		/// </summary>
		public override string ToString() { return Text ?? "- not matched -"; }

		/// <summary>
		/// Casts this object to a string directly.
		/// </summary>
		public static implicit operator string(GroupInfo info) { return info.Text; }

		/// <summary>
		/// Evaluates to true if the two instances contain a reference to the same string.
		/// </summary>
		public static bool operator ==(GroupInfo i1, GroupInfo i2) { return i1.Text == i2.Text; }

		/// <summary>
		/// Evaluates to true if the two instances do not contain a reference to the same string.
		/// </summary>
		public static bool operator !=(GroupInfo i1, GroupInfo i2) { return i1.Text != i2.Text; }
	}

	/// <summary>
	/// Holds information about a VerseInfo. Since there may be multiple verse (and separator) components, other properties
	/// are provided to access these components collectively.
	/// </summary>
	public sealed class VerseInfo
	{
		/// <summary>
		/// A separator between two verses in a single reference
		/// </summary>
		public GroupInfo VerseSep;

		/// <summary>
		/// One of possibly many verse components.
		/// </summary>
		public GroupInfo Verse;

		/// <summary>Initializes the instance with the specified data.</summary>
		public VerseInfo(Capture vSep, Capture verse)
			: this(new GroupInfo(vSep), new GroupInfo(verse))
		{}

		/// <summary>Initializes the instance with the specified data.</summary>
		public VerseInfo(GroupInfo vSep, GroupInfo verse)
		{
			VerseSep = vSep;
			Verse = verse;
		}

		/// <summary>
		/// String representation, for debugging purposes only; do not rely on exact details.
		/// </summary>
		public override string ToString()
		{
			// Both fields convert to strings, and null Text concatenates as empty, so an unmatched
			// separator leaves only the verse.
			return VerseSep + Verse;
		}
	}
}
