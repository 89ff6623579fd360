using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Paratext.Checks.CMS;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Filters;
using Paratext.Data.Languages;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.StudyBible;
using SIL.Scripture;

namespace Paratext.Checks
{
	public class ChecksDataSource
	{
		public const string AdvancedViewParameterName = "AdvancedView";
		public const string CharacterAdvancedViewParameterName = "CharacterAdvancedView";
		public const string MarkersAdvancedViewParameterName = "MarkerAdvancedView";
		public const string SentenceFinalAdvancedViewParameterName = "SentenceFinalAdvancedView";

		private static readonly List<string> styleParams = new List<string>
		{
			"PoeticStyles",
			"IntroductionOutlineStyles",
			"ContinueAt"
		};

		public const string nonTextParameterSuffix = "_NonText";
		public const string studyBibleParameterSuffix = "_StudyBible";

		protected List<UsfmToken> usfmTokens = null;
		protected List<ParatextTextToken> textTokens = null;
		protected string bookUsfm = null;
		protected readonly ScrText scrText;

		protected int bookNum;

		public ChecksDataSource(ScrText _ScriptureText)
		{
			scrText = _ScriptureText;

			// From here on scrText is the merged study-bible view, so every later read, including
			// ScrText, sees base text plus additions.
			if (scrText.Settings.IsStudyBibleAdditions)
				scrText = new MergedStudyBible(scrText);

			this.SelectedPassageSet = new SelectedPassages(scrText.SettingsScrText.Settings.BooksPresentSet);
		}

		public ScrText ScrText
		{
			get
			{
				return this.scrText;
			}
		}

		public SelectedPassages SelectedPassageSet
		{
			get;
			set;
		}

		public int BookNum
		{
			get
			{
				return bookNum;
			}
		}

		public bool SbaContentOnly
		{
			get;
			set;
		}

		public bool MarkStudyBibleContent
		{
			get;
			set;
		}

		/// <summary>
		/// Get's a parameter's value, adjusting backslash to space.
		/// </summary>
		/// <param name="key">Parameter name.</param>
		public string GetParameterValue(string key)
		{
			// Style parameters are stored with spaces. Reading swaps each space for the same
			// character that SetParameterValue swaps back, so a value survives a read-then-write
			// round trip.
			if (styleParams.Contains(key))
				return scrText.SettingsScrText.Settings.GetSetting(key, "", true).Replace(' ', '�');

			// Study-bible keys are read from this text's own settings rather than SettingsScrText,
			// matching where SetParameterValue writes them.
			if (key.EndsWith(studyBibleParameterSuffix, StringComparison.Ordinal))
				return scrText.Settings.GetSetting(key, "", true);

			// No special adjustment or checking
			return scrText.SettingsScrText.Settings.GetSetting(key, "", true);
		}

		public string GetParameterValue(Setting setting)
		{
			return scrText.SettingsScrText.Settings.GetSetting(setting, "", true);
		}

		/// <summary>
		/// Sets a parameter's value, adjusting backslash to space.
		/// </summary>
		/// <param name="key">Parameter name.</param>
		/// <param name="value">The value to set Parameter to.</param>
		public void SetParameterValue(string key, string value)
		{
			if (styleParams.Contains(key))
				scrText.SettingsScrText.Settings.SetSetting(key, value.Replace('�', ' '));
			else if (key.EndsWith(studyBibleParameterSuffix, StringComparison.Ordinal))
				scrText.Settings.SetSetting(key, value);
			else
				scrText.SettingsScrText.Settings.SetSetting(key, value);
		}

		public void SetParameterValue(Setting setting, string value)
		{
			// Routed by name, so style and study-bible keys get the same handling as the string
			// overload.
			SetParameterValue(setting.ToString(), value);
		}

		public LanguageCharacters LanguageCharacters
		{
			get
			{
				return scrText.SettingsScrText.Language.Characters;
			}
		}

		public ScrLanguage LanguageEngine
		{
			get
			{
				return scrText.SettingsScrText.Language;
			}
		}

		//Advanced View settings for Marker tab and Character tab

		/// <summary>
		/// Gets or sets a value indicating whether the user wants to see combinations with start tags
		/// </summary>
		public bool ShowCombinations
		{
			get
			{
				// Anything but exactly "True", including a missing setting, reads as false.
				return scrText.Settings.GetSetting(AdvancedViewParameterName, "", true) == "True";

			}
			set
			{
				scrText.Settings.SetSetting(AdvancedViewParameterName, (value ? "True" : "False"));
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to show markers Combinations
		/// </summary>
		public bool MarkerShowCombinations
		{
			get
			{
				return scrText.Settings.GetSetting(MarkersAdvancedViewParameterName, "", true) == "True";

			}
			set
			{
				scrText.Settings.SetSetting(MarkersAdvancedViewParameterName, (value ? "True" : "False"));
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to flag markers which use explicit paragraph end
		/// </summary>
		public bool FlagDeprecatedMarkers
		{
			get
			{
				return scrText.Settings.GetSetting(Setting.MarkerFlagDeprecatedMarkers, "", true) == "True";

			}
			set
			{
				scrText.Settings.SetSetting(Setting.MarkerFlagDeprecatedMarkers, (value ? "True" : "False"));
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user wants to see combinations with end tags
		/// </summary>
		public bool CharacterShowCombinations
		{
			get
			{
				// Default to true if not specified
				return scrText.Settings.GetSetting(CharacterAdvancedViewParameterName, "", true) != "False";
			}
			set
			{
				scrText.Settings.SetSetting(CharacterAdvancedViewParameterName, (value ? "True" : "False"));
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the user wants to see sentence-final words list type
		/// </summary>
		public bool ShowSentenceFinalAdvanced
		{
			get
			{
				return scrText.Settings.GetSetting(SentenceFinalAdvancedViewParameterName, "", true) == "True";
			}
			set
			{
				scrText.Settings.SetSetting(SentenceFinalAdvancedViewParameterName, (value ? "True" : "False"));
			}
		}

		/// <summary>
		/// Save everything
		/// </summary>
		public virtual void Save()
		{
			scrText.Save();
		}

		/// <summary>
		/// Look up the appropriate chapter to send it in the format requested.
		/// </summary>
		public virtual void GetText(int bookNum, int chapterNum, CheckDataFormat neededFormat)
		{
			// Must be stored before GenerateUsfmForSba, which selects additions by this field.
			// ReportFail also uses it later.
			this.bookNum = bookNum;
			var joinedText = scrText.GetJoinedText(bookNum);

			var verseRef = new VerseRef(bookNum, chapterNum, 0, joinedText.Settings.Versification);

			// The study-bible path ignores neededFormat and always fills all three forms.
			if (scrText.Settings.IsStudyBibleAdditions)
			{
				bookUsfm = GenerateUsfmForSba(chapterNum);

				usfmTokens = UsfmToken.Tokenize(joinedText.ScrStylesheet(bookNum), bookUsfm,
					false);

				textTokens = joinedText.Parser.GetTextTokens(verseRef,
					usfmTokens, false, false, true);

				// Only the text tokens are narrowed. UsfmTokens and BookUsfm still hold the whole
				// merged chapter.
				if (SbaContentOnly)
					textTokens = textTokens.Where(t => t.IsStudyBibleContent).ToList();
			}
			else
			{
				// Forms not requested are left as they were, so they may still hold data from an
				// earlier call.
				if ((neededFormat & CheckDataFormat.BookUsfm) != 0)
				{
					bookUsfm = joinedText.Parser.GetBookUsfm(bookNum);
				}

				// Text tokens are built from the USFM tokens, so those are fetched whenever either
				// form is asked for.
				if (((neededFormat & CheckDataFormat.TextTokens) != 0 ||
					(neededFormat & CheckDataFormat.UsfmTokens) != 0))
				{
					// A chapter number of 0 passes false here, the same flag GenerateUsfmForSba
					// uses for the book-level case.
					usfmTokens = joinedText.Parser.GetUsfmTokens(verseRef, (chapterNum > 0), true);
				}

				if ((neededFormat & CheckDataFormat.TextTokens) != 0)
				{
					textTokens = joinedText.Parser.GetTextTokens(verseRef, usfmTokens, false, false, false);
				}
			}
		}

		public virtual List<UsfmToken> UsfmTokens
		{
			get
			{
				return usfmTokens;
			}
		}

		public virtual IEnumerable<ITextToken> TextTokens
		{
			get
			{
				return this.textTokens;
			}
		}

		public string BookUsfm
		{
			get
			{
				return bookUsfm;
			}
		}

		/// <summary>
		/// Get an up to date character categorizer from the ChecksDataSource.
		/// </summary>
		public CharacterCategorizer CharacterCategorizer
		{
			get
			{
				return scrText.SettingsScrText.CharacterCategorizer;
			}
		}

		/// <summary>
		/// Sets any CheckManager parameters (values read/written through the Get and Set Parameters methods) such
		/// that they currently have the required default value.
		/// </summary>
		/// <param name="CMSOptions">CMS option list</param>
		public void SetDefaultParameterValues(List<CMSOption> CMSOptions)
		{
			foreach (var option in CMSOptions)
			{
				// Only empty settings get a default. Options with no default are skipped, and
				// study-bible keys go to this text's own settings, as in SetParameterValue.
				var settings = option.Name.EndsWith(studyBibleParameterSuffix, StringComparison.Ordinal) ?
					ScrText.Settings : ScrText.SettingsScrText.Settings;
				if (!string.IsNullOrEmpty(option.DefaultValue) && settings.GetSetting(option.Name, "", true) == "")
				{
					settings.SetSetting(option.Name, option.DefaultValue);
				}
			}
		}
		/// <summary>
		/// Static and never reset, so only the first failure in the whole process is reported,
		/// whichever instance hits it.
		/// </summary>
		private static bool failureAlreadyReported = false;

		public void ReportFail(string message)
		{
			if (failureAlreadyReported)
				return;
			failureAlreadyReported = true;
			// Uses the book from the last GetText call. Before any call this is 0.
			var usfm = scrText.GetJoinedText(bookNum).Parser.GetBookUsfm(bookNum);
			Trace.Fail(message + "\r\n" + usfm);
		}

		private string GenerateUsfmForSba(int chapterNum)
		{
			UsfmModifier modifier = new UsfmModifier(
				scrText, scrText.StudyBibleOperations.GetSelectedAdditions(
					ca => ca.Attachment.BookNum == bookNum, false))
			{
				ApplyDisconnectedItems = true,
				AddUsfm = true,
				AddSidebar = true,
				AddParagraph = true,
				HideParagraph = true,
				ReplaceParagraph = true,
				ReplaceNote = true,
				HideNote = true,
				MarkAddedReplacedParagraphs = true
			};
			// Each failed attachment is marked handled and only traced, so Apply carries on with
			// the other additions.
			modifier.Failure += (UsfmModify modify, VerseTokens tokens, string errorString, ref bool handled, ref bool success) =>
			{
				handled = true;
				Trace.TraceError("Failed to attach " + modify.Guid);
			};
			var verseRef = new VerseRef(bookNum, chapterNum, 0, scrText.Settings.Versification);
			var verseRangeContext = chapterNum != 0;
			// Additions are applied over the base project's text, not over this merged text.
			var usfm = scrText.Settings.TranslationInfo.BaseScrText.GetText(verseRef, verseRangeContext, true);
			return modifier.Apply(usfm, bookNum, verseRangeContext);
		}
	}
}
