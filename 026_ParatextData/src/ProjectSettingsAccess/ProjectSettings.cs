using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Paratext.Data.ProjectFileAccess;

namespace Paratext.Data.ProjectSettingsAccess
{
	/// <summary>Thrown when a project was written by a newer version of the program than this one reads.</summary>
	public class UnsupportedProjectVersionException : Exception
	{
		public UnsupportedProjectVersionException(string projectName, HexId projectId)
			: base(string.Format("{0} needs a newer version of the program.", projectName))
		{
			ProjectId = projectId;
		}

		public HexId ProjectId { get; }
	}

	/// <summary>
	/// The settings of one project, kept in the file "Settings.xml" in the project folder: a root element
	/// &lt;ScriptureText&gt; holding one element per setting, named by the setting, with its value as text.
	/// </summary>
	public partial class ProjectSettings
	{
		public const string SettingsFileName = "Settings.xml";
		private const string rootElementName = "ScriptureText";

		private readonly Dictionary<string, string> values = new Dictionary<string, string>();
		private readonly ScrText scrText;

		/// <summary>
		/// The settings of a project: read from its settings file when it has one (throws when the file can't be read or
		/// is not valid, or, with throwExceptionOnVersionError, when it needs a newer program), else none set.
		/// </summary>
		public ProjectSettings(ScrText scrText, bool throwExceptionOnVersionError = true)
		{
			this.scrText = scrText;
			string path = scrText.Directory == null ? null : Path.Combine(scrText.Directory, SettingsFileName);
			if (path == null || !File.Exists(path))
				return;
			Load(path);
			if (throwExceptionOnVersionError && MinParatextDataVersion > ParatextInfo.MaxSupportedParatextDataVersion)
				throw new UnsupportedProjectVersionException(scrText.Name, Guid);
		}

		public ScrText ScrText
		{
			get { return scrText; }
		}

		/// <summary>The settings in the settings file of a project not opened as one (e.g. in a backup), read through
		/// its file manager; none set when it has no settings file.</summary>
		public ProjectSettings(ProjectFileManager fileManager, bool throwExceptionOnVersionError)
		{
			if (!fileManager.Exists(SettingsFileName))
				return;
			using (TextReader reader = fileManager.OpenFileForRead(SettingsFileName))
				Load(XDocument.Load(reader), SettingsFileName);
			if (throwExceptionOnVersionError && MinParatextDataVersion > ParatextInfo.MaxSupportedParatextDataVersion)
				throw new UnsupportedProjectVersionException(Name, Guid);
		}

		private void Load(string path)
		{
			Load(XDocument.Load(path), path);
		}

		private void Load(XDocument doc, string path)
		{
			if (doc.Root == null || doc.Root.Name.LocalName != rootElementName)
				throw new InvalidDataException(string.Format("{0} is not a project settings file", path));
			foreach (XElement element in doc.Root.Elements())
				values[element.Name.LocalName] = element.Value;
		}

		#region Reading and writing single settings
		public string GetSetting(string key, string defaultValue = "", bool trim = false)
		{
			string value;
			if (!values.TryGetValue(key, out value))
				return defaultValue;
			return trim && value != null ? value.Trim() : value;
		}

		public string GetSetting(Setting key, string defaultValue = "", bool trim = false)
		{
			return GetSetting(key.ToString(), defaultValue, trim);
		}

		public void SetSetting(string key, string value)
		{
			if (value == null)
				values.Remove(key);
			else
				values[key] = value;
		}

		public void SetSetting(Setting key, string value)
		{
			SetSetting(key.ToString(), value);
		}

		public void RemoveSetting(string key)
		{
			values.Remove(key);
		}

		private bool GetBool(Setting key, bool defaultValue)
		{
			return GetFlag(key.ToString(), defaultValue);
		}

		private void SetBool(Setting key, bool value)
		{
			SetFlag(key.ToString(), value);
		}

		private int GetInt(Setting key, int defaultValue)
		{
			int result;
			return int.TryParse(GetSetting(key, null, true), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		private void SetInt(Setting key, int value)
		{
			SetSetting(key, value.ToString(CultureInfo.InvariantCulture));
		}
		#endregion

		#region Saving
		/// <summary>Writes the settings to the project's settings file.</summary>
		public void Save(bool notifyChange = true)
		{
			SaveToPath(Path.Combine(scrText.Directory, SettingsFileName));
			if (notifyChange)
				scrText.OnSettingsChanged();
		}

		/// <summary>Writes the settings to the given file.</summary>
		public void SaveToPath(string path)
		{
			var root = new XElement(rootElementName);
			foreach (KeyValuePair<string, string> pair in values.OrderBy(p => p.Key, StringComparer.Ordinal))
				root.Add(new XElement(pair.Key, pair.Value));
			string folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder))
				System.IO.Directory.CreateDirectory(folder);
			new XDocument(root).Save(path);
		}

		/// <summary>Copies every setting to other settings (used when a project is made from another).</summary>
		public void CopySettingsTo(ProjectSettings other)
		{
			foreach (KeyValuePair<string, string> pair in values)
				other.values[pair.Key] = pair.Value;
		}

		/// <summary>Copies every setting but those named in exclusions to other settings.</summary>
		public void CopySettingsTo(ProjectSettings other, IEnumerable<string> exclusions)
		{
			var excluded = new HashSet<string>(exclusions);
			foreach (KeyValuePair<string, string> pair in values.Where(p => !excluded.Contains(p.Key)))
				other.values[pair.Key] = pair.Value;
		}
		#endregion

		#region Identity
		public string Name
		{
			get { return GetSetting(Setting.Name, ""); }
			set { SetSetting(Setting.Name, value); }
		}

		/// <summary>The short name with the full name after it ("ABC (A Bible Collection)"), as projects are listed
		/// for choosing; the short name alone when the full name is empty or the same.</summary>
		public string AnnotatedName
		{
			get { return FullName == "" || FullName == Name ? Name : Name + " (" + FullName + ")"; }
		}

		public string FullName
		{
			get { return GetSetting(Setting.FullName, ""); }
			set { SetSetting(Setting.FullName, value); }
		}

		public HexId Guid
		{
			get { return HexId.FromStrSafe(GetSetting(Setting.Guid, "")); }
			set { SetSetting(Setting.Guid, value?.ToString()); }
		}

		/// <summary>Id of the project's entry in the digital bible library.</summary>
		public HexId DBLId
		{
			get { return HexId.FromStrSafe(GetSetting(Setting.DBLId, "")); }
			set { SetSetting(Setting.DBLId, value?.ToString()); }
		}

		public string Copyright
		{
			get { return GetSetting(Setting.Copyright, ""); }
			set { SetSetting(Setting.Copyright, value); }
		}

		/// <summary>The lexical project (of a lexicon plug-in) the project uses in place of its own lexicon</summary>
		public Linguistics.AssociatedLexicalProject AssociatedLexicalProject
		{
			get { return new Linguistics.AssociatedLexicalProject(GetSetting(Setting.AssociatedLexicalProject, "")); }
			set { SetSetting(Setting.AssociatedLexicalProject, value?.ToString() ?? ""); }
		}

		/// <summary>How the interlinearizer uses the associated lexical project</summary>
		public PtxUtils.Enum<Linguistics.FlexIntegrationMode> FlexIntegration
		{
			get
			{
				string value = GetSetting("FlexIntegration", "");
				return value == "" ? Linguistics.FlexIntegrationMode.ParatextOnly : new PtxUtils.Enum<Linguistics.FlexIntegrationMode>(value);
			}
			set { SetSetting("FlexIntegration", value.InternalValue); }
		}

		/// <summary>
		/// The biblical terms list the project uses (the major list when none is set), kept as "type:project:file"
		/// (the project and file only for a list of a project)
		/// </summary>
		public Terms.BiblicalTermsInfo BiblicalTermsListInfo
		{
			get
			{
				string[] parts = GetSetting("BiblicalTermsListSetting", "").Split(new[] { ':' }, 3);
				if (!Enum.TryParse(parts[0], out Terms.BiblicalTermsListType listType))
					return new Terms.BiblicalTermsInfo(Terms.BiblicalTermsListType.Major);
				if (listType != Terms.BiblicalTermsListType.Project)
					return new Terms.BiblicalTermsInfo(listType);
				ScrText listScrText = parts.Length < 3 || parts[1] == "" || parts[1] == scrText.Name ? scrText : ScrTextCollection.Find(parts[1]);
				if (listScrText == null || parts.Length < 3)
					return new Terms.BiblicalTermsInfo(Terms.BiblicalTermsListType.Major);
				return new Terms.BiblicalTermsInfo(parts[2], listScrText, listType);
			}
			set
			{
				SetSetting("BiblicalTermsListSetting", value.ListType != Terms.BiblicalTermsListType.Project ? value.ListType.ToString() :
					value.ListType + ":" + value.ScrTextName + ":" + value.FileName);
			}
		}

		/// <summary>What kind of project this is, and the project it is based on.</summary>
		public TranslationInformation TranslationInfo
		{
			get { return TranslationInformation.Parse(GetSetting(Setting.TranslationInfo, "")); }
			set { SetSetting(Setting.TranslationInfo, value?.ToString()); }
		}

		public bool IsStudyBible
		{
			get { return TranslationInfo.Type == ProjectType.StudyBible; }
		}

		public bool IsStudyBibleAdditions
		{
			get { return TranslationInfo.Type == ProjectType.StudyBibleAdditions; }
		}

		/// <summary>Whether the project's text may be changed (as its settings say; never in a resource)</summary>
		public bool Editable
		{
			get { return GetBool(Setting.Editable, true) && scrText?.IsResourceProject != true; }
			set { SetBool(Setting.Editable, value); }
		}

		/// <summary>
		/// Whether the text (a resource) must be checked against the DBL before use.
		/// </summary>
		public bool RequiresDBLCheck
		{
			get { return GetBool(Setting.RequiresDBLCheck, false); }
			set { SetBool(Setting.RequiresDBLCheck, value); }
		}

		public int MinParatextDataVersion
		{
			get { return GetInt(Setting.MinParatextDataVersion, ParatextInfo.MinSupportedParatextDataVersion); }
			set { SetInt(Setting.MinParatextDataVersion, value); }
		}

		public ProjectNormalization NormalizationForm
		{
			get
			{
				ProjectNormalization result;
				return Enum.TryParse(GetSetting(Setting.NormalizationForm, ""), out result) ? result : ProjectNormalization.NoConversion;
			}
			set { SetSetting(Setting.NormalizationForm, value.ToString()); }
		}

		public bool AllowInvisibleChars
		{
			get { return GetBool(Setting.AllowInvisibleChars, false); }
			set { SetBool(Setting.AllowInvisibleChars, value); }
		}
		#endregion

		public UsfmVersionOption UsfmVersion
		{
			get { return GetSetting("UsfmVersion", "2") == "3" ? UsfmVersionOption.Usfm3 : UsfmVersionOption.Usfm2; }
			set { SetSetting("UsfmVersion", value == UsfmVersionOption.Usfm3 ? "3" : "2"); }
		}

		public ProjectVisibility Visibility
		{
			get
			{
				ProjectVisibility result;
				return Enum.TryParse(GetSetting("Visibility", ""), out result) ? result : ProjectVisibility.Private;
			}
			set { SetSetting("Visibility", value.ToString()); }
		}

		/// <summary>Date the project was last archived (as the archive gave it).</summary>
		public string DateArchived
		{
			get { return GetSetting("DateArchived", ""); }
			set { SetSetting("DateArchived", value); }
		}

		/// <summary>True once the user has reviewed the reference settings.</summary>
		public bool ReferenceSettingsHaveBeenReviewed
		{
			get { return GetFlag("ReferenceSettingsHaveBeenReviewed", false); }
			set { SetFlag("ReferenceSettingsHaveBeenReviewed", value); }
		}

		/// <summary>True when biblical term renderings are matched on word stems.</summary>
		public bool MatchBasedOnStems
		{
			get { return GetFlag("MatchBasedOnStems", false); }
			set { SetFlag("MatchBasedOnStems", value); }
		}

		/// <summary>True when the text is written vertically.</summary>
		public bool Vertical
		{
			get { return GetFlag("Vertical", false); }
			set { SetFlag("Vertical", value); }
		}

		/// <summary>Name of the project holding this project's notes.</summary>
		public string NotesTextName
		{
			get { return GetSetting("NotesTextName", ""); }
			set { SetSetting("NotesTextName", value); }
		}

		/// <summary>Name of the project holding this project's sidebars (study bibles).</summary>
		public string SidebarsTextName
		{
			get { return GetSetting("SidebarsTextName", ""); }
			set { SetSetting("SidebarsTextName", value); }
		}

		/// <summary>Merging notes into the text for printing: whether footnotes are merged.</summary>
		public bool IncludeFootnotes => GetFlag("IncludeFootnotes", true);

		/// <summary>Merging notes into the text for printing: whether cross references are merged.</summary>
		public bool IncludeCrossReferences => GetFlag("IncludeCrossReferences", true);

		/// <summary>Merging notes: a note goes to the text it quotes (otherwise to the start of its verse).</summary>
		public bool PlaceNotesAtQuotedText => GetFlag("PlaceNotesAtQuotedText", true);

		/// <summary>Merging notes: a note goes after (otherwise before) the text it quotes.</summary>
		public bool PlaceNotesAtEndOfQuotedText => GetFlag("PlaceNotesAtEndOfQuotedText", true);

		/// <summary>Merging notes: text ignored in a note's quotation when it is looked for.</summary>
		public string IgnoreInQuotedText => GetSetting("IgnoreInQuotedText", "");

		/// <summary>Merging notes: text ignored in the verse text when a quotation is looked for.</summary>
		public string IgnoreInText => GetSetting("IgnoreInText", "");

		/// <summary>Name of the project of the model text of interlinear glossing.</summary>
		public string InterlinearModelText
		{
			get { return GetSetting("InterlinearModelText", ""); }
			set { SetSetting("InterlinearModelText", value); }
		}

		/// <summary>Name of the project guessed translations are written to.</summary>
		public string GuessTranslationsDestinationText
		{
			get { return GetSetting("GuessTranslationsDestinationText", ""); }
			set { SetSetting("GuessTranslationsDestinationText", value); }
		}

		/// <summary>The encoding of the book files (code page in the settings; UTF-8 when none).</summary>
		public Encodings.StringEncoder Encoder
		{
			get
			{
				int codePage = GetInt(Setting.Encoding, Encodings.StringEncoder.Utf8CodePage);
				return new Encodings.StringEncoder(codePage);
			}
			set { value.InstallInProject(scrText); }
		}

		/// <summary>True when the project's characters were set from the language's defaults.</summary>
		public bool AlreadyAppliedDefaultChars
		{
			get { return GetFlag("AlreadyAppliedDefaultChars", false); }
			set { SetFlag("AlreadyAppliedDefaultChars", value); }
		}

		/// <summary>True once the biblical terms renderings of an older program version were imported.</summary>
		public bool P6TermsImported
		{
			get { return GetFlag("P6TermsImported", false); }
			set { SetFlag("P6TermsImported", value); }
		}

		/// <summary>True when the project's text is given by its base project (edited there).</summary>
		public bool DelegatedText
		{
			get { return GetFlag("DelegatedText", false); }
			set { SetFlag("DelegatedText", value); }
		}

		public bool IsMarbleResource
		{
			get { return TranslationInfo.Type == ProjectType.MarbleResource; }
		}

		/// <summary>True when the enhanced resource is research data (a dictionary) that the enhanced Bibles use</summary>
		public bool MarbleResearchData => GetFlag("MarbleResearchData", false);

		/// <summary>The installed version of a resource (empty when it names none)</summary>
		public string Version => GetSetting("ResourceVersion", "", true);

		/// <summary>Prefixes (space separated) that words of the language may take.</summary>
		public string WordPrefixes
		{
			get { return GetSetting("WordPrefixes", ""); }
			set { SetSetting("WordPrefixes", value); }
		}

		public string WordSuffixes
		{
			get { return GetSetting("WordSuffixes", ""); }
			set { SetSetting("WordSuffixes", value); }
		}

		public List<string> WordPrefixesList
		{
			get { return WordPrefixes.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList(); }
		}

		public List<string> WordSuffixesList
		{
			get { return WordSuffixes.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList(); }
		}

		#region Language and font
		public string LanguageName
		{
			get { return GetSetting(Setting.Language, ""); }
			set { SetSetting(Setting.Language, value); }
		}

		public Languages.LanguageId LanguageID
		{
			get { return Languages.LanguageId.FromEthnologueCode(GetSetting(Setting.LanguageID, "")); }
			set { SetSetting(Setting.LanguageID, value?.Id); }
		}

		public string DefaultFont
		{
			get { return GetSetting(Setting.DefaultFont, "Arial"); }
			set { SetSetting(Setting.DefaultFont, value); }
		}

		public int DefaultFontSize
		{
			get { return GetInt(Setting.DefaultFontSize, 10); }
			set { SetInt(Setting.DefaultFontSize, value); }
		}

		/// <summary>Name of the language (LDML) file in the project folder.</summary>
		public string LdmlFileName
		{
			get
			{
				string name = GetSetting(Setting.LdmlFileName, "");
				return name != "" ? name : (LanguageName != "" ? LanguageName : Name) + ".ldml";
			}
		}

		public string DefaultStylesheetFileName
		{
			get { return GetSetting(Setting.StyleSheet, "usfm.sty"); }
			set { SetSetting(Setting.StyleSheet, value); }
		}
		#endregion

		#region Book files
		/// <summary>Text put before the book part of each book file name.</summary>
		public string FileNamePrePart
		{
			get { return GetSetting(Setting.FileNamePrePart, ""); }
			set { SetSetting(Setting.FileNamePrePart, value); }
		}

		/// <summary>Text put after the book part of each book file name (e.g. "ABC.SFM").</summary>
		public string FileNamePostPart
		{
			get { return GetSetting(Setting.FileNamePostPart, Name + ".SFM"); }
			set { SetSetting(Setting.FileNamePostPart, value); }
		}

		/// <summary>Form of the book part of file names: "41MAT", "MAT" or "41".</summary>
		public string FileNameForm
		{
			get { return GetSetting(Setting.FileNameForm, "41MAT"); }
			set { SetSetting(Setting.FileNameForm, value); }
		}
		#endregion

		#region Scripture references
		public string ChapterVerseSeparator
		{
			get { return FirstOf(Setting.ChapterVerseSeparator, ":"); }
			set { SetSetting(Setting.ChapterVerseSeparator, value); }
		}

		public string VerseRangeSeparator
		{
			get { return FirstOf(Setting.RangeIndicator, "-"); }
		}

		public string VerseSequenceSeparator
		{
			get { return FirstOf(Setting.SequenceIndicator, ","); }
		}

		public string ChapterRangeSeparator
		{
			get { return FirstOf(Setting.ChapterRangeSeparator, "\u2014"); }
		}

		public string BookSequenceSeparator
		{
			get { return FirstOf(Setting.BookSequenceSeparator, "; "); }
		}

		public string BookChapterSeparator
		{
			get { return NoSpaceBetweenBookAndChapter ? "" : " "; }
		}

		public List<string> ChapterVerseSeparatorList
		{
			get { return ListOf(Setting.ChapterVerseSeparator, ":"); }
		}

		public List<string> VerseRangeSeparatorList
		{
			get { return ListOf(Setting.RangeIndicator, "-"); }
		}

		public List<string> VerseSequenceSeparatorList
		{
			get { return ListOf(Setting.SequenceIndicator, ","); }
		}

		public List<string> ChapterRangeSeparatorList
		{
			get { return ListOf(Setting.ChapterRangeSeparator, "\u2014"); }
		}

		/// <summary>The separator between references to chapters of one book (the first of <see cref="ChapterSeparatorList"/>)</summary>
		public string ChapterSequenceSeparator
		{
			get { return FirstOf(Setting.ChapterNumberSeparator, "; "); }
		}

		/// <summary>Which book names the references of cross references (\xt) use</summary>
		public BookNameSource XtSource
		{
			get { return Enum.TryParse(GetSetting("XtSource", ""), out BookNameSource source) ? source : BookNameSource.Abbreviation; }
			set { SetSetting("XtSource", value.ToString()); }
		}

		/// <summary>Which book names the references of parallel passages (\r) use</summary>
		public BookNameSource RSource
		{
			get { return Enum.TryParse(GetSetting("RSource", ""), out BookNameSource source) ? source : BookNameSource.ShortName; }
			set { SetSetting("RSource", value.ToString()); }
		}

		/// <summary>Each segment of a list of references ends with the final punctuation (not only the last)</summary>
		public bool SegmentsMustHaveFinalPunctuation
		{
			get { return GetFlag("SegmentsMustHaveFinalPunctuation", false); }
			set { SetFlag("SegmentsMustHaveFinalPunctuation", value); }
		}

		public List<string> ChapterSeparatorList
		{
			get { return ListOf(Setting.ChapterNumberSeparator, "; "); }
		}

		public List<string> BookSeparatorList
		{
			get { return ListOf(Setting.BookSequenceSeparator, "; "); }
		}

		/// <summary>Every separator that may stand between two references (books and chapters).</summary>
		public List<string> MajorSeparatorList
		{
			get { return BookSeparatorList.Union(ChapterSeparatorList).ToList(); }
		}

		public List<string> ExtraMaterialList
		{
			get { return ListOf(Setting.ReferenceExtraMaterial, ""); }
		}

		public string ReferenceFinalPunctuation
		{
			get { return GetSetting(Setting.ReferenceFinalPunctuation, "."); }
			set { SetSetting(Setting.ReferenceFinalPunctuation, value); }
		}

		public bool NoSpaceBetweenBookAndChapter
		{
			get { return GetBool(Setting.NoSpaceBetweenBookAndChapter, false); }
			set { SetBool(Setting.NoSpaceBetweenBookAndChapter, value); }
		}

		// A setting may hold several alternatives separated by '/'; the first is the one written.
		private string FirstOf(Setting key, string defaultValue)
		{
			List<string> list = ListOf(key, defaultValue);
			return list.Count > 0 ? list[0] : defaultValue;
		}

		private List<string> ListOf(Setting key, string defaultValue)
		{
			string value = GetSetting(key, defaultValue);
			return value.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
		}
		#endregion
	}
}
