using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Checks.CMS;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;

namespace Paratext.Checks.Checks
{
	/// <summary>
	/// Inventory of the markers that start paragraphs, notes and character styles. A marker the project's
	/// style sheet does not define is invalid unless marked valid in the inventory. (With combinations shown,
	/// the inventory pairs each marker with the one before it itself.)
	/// </summary>
	public class MarkerCheck : ScriptureInventoryBase
	{
		public const string validItemsParameter = "ValidMarkers";
		public const string invalidItemsParameter = "InvalidMarkers";

		/// <summary>
		/// How major titles (\mt, \mt1, ...) after the start of the first chapter are treated.
		/// </summary>
		public enum MajorTitleCheckingLevel
		{
			/// <summary>Like any other marker</summary>
			Allowed,
			/// <summary>A major title after the first chapter begins is an error</summary>
			Forbidden
		}

		public MajorTitleCheckingLevel MajorTitleLevel { get; set; } = MajorTitleCheckingLevel.Allowed;

		public override PtxUtils.Enum<CheckType> Type => CheckType.Marker;

		public override CheckDataFormat NeededFormat => CheckDataFormat.TextTokens;

		public override string CheckMarkSettingsKey => "Check_Markers";

		public override string LocalizedSetupCommand =>
			Localizer.Str("MarkerCheck_1", "'Tools > Checking inventories > Markers inventory'");

		public override string CheckName => "Markers";

		public override string InventoryColumnHeader => Localizer.Str("MarkerCheck_2", "Markers");

		public override List<CMSOption> InventoryOptions => null;

		protected override string ValidItemsParameterName => validItemsParameter;

		protected override string InvalidItemsParameterName => invalidItemsParameter;

		/// <summary>
		/// Markers the style sheet defines are always valid.
		/// </summary>
		public override IEnumerable<string> AlwaysValidItems
		{
			get
			{
				if (checksDataSource == null)
					return Enumerable.Empty<string>();
				return checksDataSource.ScrText.DefaultStylesheet.Tags
					.Where(t => t.StyleType != Paratext.Data.ScrStyleType.Unknown && !string.IsNullOrEmpty(t.Marker))
					.Select(t => @"\" + t.Marker);
			}
		}

		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			string errorMsg = Localizer.Str("MarkerCheck_3", "Unknown marker: {0}");
			foreach (TextTokenSubstring tts in GetReferences(source.TextTokens, "").Where(tts => !IsValid(tts)))
			{
				recordError.RecordError(tts.Token, tts.Offset, tts.Length, Type, string.Format(errorMsg, "||" + tts.InventoryText + "||"),
					MessageId.Mark_Unknown, VerseListItemType.Context);
			}

			if (MajorTitleLevel != MajorTitleCheckingLevel.Forbidden)
				return;

			string titleMsg = Localizer.Str("MarkerCheck_4", "Marker cannot occur here: {0}");
			// (before \c 1 the tokens are of chapter 1 too: the first chapter starts at its chapter number)
			foreach (ITextToken tok in source.TextTokens.SkipWhile(t => t.TextType != TextType.ChapterNumber)
				.Where(t => t.IsParagraphStart && IsMajorTitle(t.StyleName)))
			{
				recordError.RecordError(tok, 0, 0, Type, string.Format(titleMsg, @"||\" + tok.StyleName + "||"),
					MessageId.Mark_MarkerWrongPlace, VerseListItemType.Context);
			}
		}

		private static bool IsMajorTitle(string marker)
		{
			return marker == "mt" || (marker.StartsWith("mt") && marker.Length == 3 && char.IsDigit(marker[2]));
		}

		/// <summary>
		/// One item for each token that starts a paragraph, note or character style: an empty substring at
		/// the start of the token, whose inventory text is the marker.
		/// </summary>
		protected override List<TextTokenSubstring> GetReferencesInternal(IEnumerable<ITextToken> tokens, string desiredKey)
		{
			var result = new List<TextTokenSubstring>();
			string paraStyle = null;
			string prevStyle = null;
			foreach (ITextToken tok in tokens)
			{
				if (string.IsNullOrEmpty(tok.StyleName))
					continue;

				string marker = @"\" + tok.StyleName;
				if (tok.IsParagraphStart)
					paraStyle = tok.StyleName;
				// A character style starts where the style changes to one other than the paragraph's.
				bool starts = tok.IsParagraphStart || tok.IsNoteStart || (tok.StyleName != prevStyle && tok.StyleName != paraStyle);
				prevStyle = tok.StyleName;
				if (!starts)
					continue;

				if (!string.IsNullOrEmpty(desiredKey) && desiredKey != marker)
					continue;
				result.Add(new TextTokenSubstring(tok, 0, 0) { InventoryText = marker });
			}
			return result;
		}
	}
}
