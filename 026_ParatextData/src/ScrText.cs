using System;
using System.IO;
using System.Text;
using Paratext.Data.AutoCorrect;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProjectSettingsAccess;

namespace Paratext.Data
{
	/// <summary>
	/// A project on disk: a folder named after the project holding its settings file ("Settings.xml"), its language
	/// file and one USFM file per book, with other data files beside them.
	/// </summary>
	public partial class ScrText : IComparable<ScrText>
	{
		protected HexId cachedGuid;
		protected readonly CachedValue<ProjectFileManager> cachedFileManager;
		protected readonly CachedValue<ProjectSettings> cachedSettings;
		protected readonly CachedValue<ScrLanguage> cachedLanguageEngine;
		protected readonly CachedValue<AutoCorrectAdapter> cachedAutoCorrect;
		protected readonly ProjectName projectName = new ProjectName();

		private int notificationsSuspended;
		private WriteScope suspendedChanges;

		/// <summary>A new project, not yet on disk (its name and folder are set when it is saved).</summary>
		protected ScrText()
		{
			cachedFileManager = new CachedValue<ProjectFileManager>(() => new ProjectFileManager(this, Directory));
			cachedSettings = new CachedValue<ProjectSettings>(LoadSettings);
			cachedLanguageEngine = new CachedValue<ScrLanguage>(() => new ScrLanguage(this));
			cachedAutoCorrect = new CachedValue<AutoCorrectAdapter>(() => new AutoCorrectAdapter(this));
		}

		/// <summary>
		/// Opens the project in the given folder (the folder name is the project's short name).
		/// Throws when the folder or its settings file is missing or the settings file can't be read.
		/// </summary>
		protected internal ScrText(string projectPath) : this()
		{
			projectName.ShortName = Path.GetFileName(projectPath.TrimEnd(Path.DirectorySeparatorChar, '/'));
			projectName.ProjectPath = projectPath;
			if (!System.IO.Directory.Exists(projectPath))
				throw new DirectoryNotFoundException("Project folder not found: " + projectPath);
			cachedSettings.Set(LoadSettings());
		}

		private ProjectSettings LoadSettings()
		{
			if (Directory != null && System.IO.Directory.Exists(Directory) &&
				!File.Exists(Path.Combine(Directory, ProjectSettings.SettingsFileName)))
				throw new FileNotFoundException("Project settings file not found", Path.Combine(Directory, ProjectSettings.SettingsFileName));
			return new ProjectSettings(this);
		}

		#region Identity
		/// <summary>Short name of the project.</summary>
		public string Name
		{
			get { return projectName.ShortName; }
			set { projectName.ShortName = value; }
		}

		public string FullName
		{
			get { return Settings.FullName; }
		}

		public HexId Guid
		{
			get { return cachedGuid ?? (cachedGuid = Settings.Guid); }
		}

		/// <summary>The project folder.</summary>
		public string Directory
		{
			get { return projectName.ProjectPath; }
		}

		/// <summary>The folder holding the project folder.</summary>
		public string SettingsDirectory
		{
			get { return Directory == null ? ScrTextCollection.SettingsDirectory : Path.GetDirectoryName(Directory); }
		}

		public ProjectSettings Settings
		{
			get { return cachedSettings.Value; }
		}

		/// <summary>The project whose settings hold this one's shared settings (the project itself, or for study bible
		/// additions the project they add to).</summary>
		public ScrText SettingsScrText
		{
			get { return Settings.IsStudyBibleAdditions ? Settings.TranslationInfo.BaseScrText ?? this : this; }
		}

		public ProjectFileManager FileManager
		{
			get { return cachedFileManager.Value; }
		}

		public ScrLanguage Language
		{
			get { return cachedLanguageEngine.Value; }
		}

		public bool RightToLeft
		{
			get { return Language.RightToLeft; }
		}

		public string LanguageName
		{
			get { return Settings.LanguageName; }
		}

		/// <summary>Name of the language as shown to the user (with its code).</summary>
		public string DisplayLanguageName
		{
			get
			{
				string id = Settings.LanguageID?.Id;
				return string.IsNullOrEmpty(id) ? LanguageName : LanguageName + " (" + id + ")";
			}
		}

		/// <summary>Full path of the project's language file.</summary>
		public string LdmlPath
		{
			get { return Path.Combine(Directory, Settings.LdmlFileName); }
		}

		/// <summary>A resource is a project that came installed into the resources folder; it is read-only.</summary>
		public bool IsResourceProject
		{
			get
			{
				string resources = ScrTextCollection.ResourcesDirectory;
				return Directory != null && resources != null &&
					string.Equals(Path.GetDirectoryName(Directory), resources.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
			}
		}

		/// <summary>True when the project is under version control for sending and receiving (has a repository).</summary>
		public bool IsProjectShared
		{
			get { return Directory != null && System.IO.Directory.Exists(Path.Combine(Directory, ".hg")); }
		}

		public bool IsXmlResource
		{
			get { return Settings.TranslationInfo.Type == ProjectType.XmlResource; }
		}

		public bool IsDictionary
		{
			get { return Settings.TranslationInfo.Type == ProjectType.XmlDictionary; }
		}

		/// <summary>A dictionary that belongs to an XML resource (its base project), shown with that resource</summary>
		public bool IsXmlResourceDictionary
		{
			get { return IsDictionary && Settings.TranslationInfo.BaseScrText?.IsXmlResource == true; }
		}

		public bool IsMarbleResource
		{
			get { return Settings.TranslationInfo.Type == ProjectType.MarbleResource; }
		}

		/// <summary>True for a text in an original language (Hebrew, Greek ...).</summary>
		public bool IsSourceLanguageText
		{
			get { return Settings.TranslationInfo.Type == ProjectType.SourceLanguage; }
		}

		/// <summary>True for a text whose contents may not be copied out (an installed resource).</summary>
		public bool IsProtectedText
		{
			get { return IsResourceProject; }
		}

		public bool IsNonProtectedText()
		{
			return !IsProtectedText;
		}

		/// <summary>True for a project that goes with another and is not listed among the texts (notes, study Bible additions).</summary>
		public bool IsSecondaryText
		{
			get { return Settings.TranslationInfo.Type.IsNoteType() || Settings.IsStudyBibleAdditions; }
		}

		/// <summary>Sets the font of the project's language (and, with asDefault, of the project settings).</summary>
		/// <param name="htmlLang">language tag the font is chosen for in HTML (empty: the project's language)</param>
		public void SetFont(bool asDefault, string fontName, float fontSize, string fontFeatures, string htmlLang)
		{
			Language.FontName = fontName;
			Language.FontSize = (int)Math.Round(fontSize);
			Language.FontFeatures = fontFeatures ?? "";
			Language.WritingSystem.DefaultFont.Language = htmlLang ?? "";
			if (asDefault)
			{
				Settings.DefaultFont = fontName;
				Settings.DefaultFontSize = (int)Math.Round(fontSize);
			}
		}

		/// <summary>True when the user may edit the project's text (an editable project, not a resource, not generated).</summary>
		public bool IsEditableText()
		{
			return Settings.Editable && !IsResourceProject && Settings.TranslationInfo.Type != ProjectType.TransliterationWithEncoder &&
				!Settings.TranslationInfo.Type.IsNoteType();
		}

		/// <summary>Tells the user, and gives true, when the project is a resource (which can't be changed).</summary>
		public bool WarnIfResource()
		{
			if (!IsResourceProject)
				return false;
			PtxUtils.Alert.Show(string.Format(NetLoc.Localizer.Str("{0} is a resource and cannot be changed."), Name));
			return true;
		}

		/// <summary>Tells the user, and gives true, when the project's text is generated from its base by transliteration.</summary>
		public bool WarnIfTransliteration()
		{
			if (Settings.TranslationInfo.Type != ProjectType.TransliterationWithEncoder)
				return false;
			PtxUtils.Alert.Show(string.Format(NetLoc.Localizer.Str("{0} is made by transliterating {1}; make changes there."),
				Name, Settings.TranslationInfo.BaseProjectName));
			return true;
		}

		/// <summary>
		/// Makes sure the project's data may use features of the given data version: raises the project's version when
		/// the project can be written (telling the user when it can't), false when it can't be raised.
		/// </summary>
		public bool ProjectSupportsVersion(System.Windows.Forms.IWin32Window owner, int minRequiredVersion)
		{
			if (Settings.MinParatextDataVersion >= minRequiredVersion)
				return true;
			if (minRequiredVersion > ParatextInfo.MaxSupportedParatextDataVersion || !FileManager.IsWritable)
			{
				PtxUtils.Alert.Show(string.Format(NetLoc.Localizer.Str("{0} cannot be changed to use this feature."), Name));
				return false;
			}
			Settings.MinParatextDataVersion = minRequiredVersion;
			Settings.Save();
			return true;
		}

		/// <summary>True when the project folder still holds settings in the form of an older program version (*.ssf).</summary>
		public bool NeedsMigration
		{
			get
			{
				return Directory != null && System.IO.Directory.Exists(Directory) &&
					System.IO.Directory.GetFiles(Directory, "*.ssf").Length > 0;
			}
		}

		/// <summary>The short copyright shown on the project's windows (the full copyright when there is no short one).</summary>
		public string CopyrightBannerText
		{
			get
			{
				string shortCopyright = Settings.GetSetting("ShortCopyright", "", true);
				return shortCopyright != "" ? shortCopyright : Settings.Copyright;
			}
		}

		/// <summary>The project holding this project's notes (when the settings name one).</summary>
		public ScrText NotesScrText
		{
			get { return Settings.NotesTextName == "" ? null : ScrTextCollection.Find(Settings.NotesTextName); }
		}

		/// <summary>The project holding this project's sidebars (when the settings name one).</summary>
		public ScrText SidebarsScrText
		{
			get { return Settings.SidebarsTextName == "" ? null : ScrTextCollection.Find(Settings.SidebarsTextName); }
		}

		/// <summary>True when notes can be added to the project (its folder can be written to); tells the user why
		/// not when showMessage is set.</summary>
		public bool CanAddNotes(bool showMessage = true)
		{
			bool canAdd = !IsResourceProject && FileManager.IsWritable;
			if (!canAdd && showMessage)
				PtxUtils.Alert.Show(string.Format(NetLoc.Localizer.Str("Notes cannot be added to {0}."), Name));
			return canAdd;
		}
		#endregion

		#region Saving, locking and notifications
		/// <summary>Writes the project's settings (creating the project folder for a new project).</summary>
		public virtual void Save()
		{
			if (Directory == null)
				projectName.ProjectPath = Path.Combine(ScrTextCollection.SettingsDirectory, Name);
			System.IO.Directory.CreateDirectory(Directory);
			if (Settings.Name == "")
				Settings.Name = Name;
			if (Settings.Guid == null)
				Settings.Guid = Guid ?? HexId.CreateNew();
			cachedGuid = Settings.Guid;
			cachedFileManager.Reset();
			Settings.Save(false);
		}

		/// <summary>
		/// Forgets what was read from the project's files (settings, language, style sheet, text, users), so that they are read
		/// again; the plan, renderings and spelling statuses are read again at once (their holders keep them), and with
		/// rereadNow the settings file. With notify the change listeners are told the project changed.
		/// </summary>
		public void Reload(bool rereadNow = true, bool notify = true)
		{
			permissions = null;
			progress?.CancelChanges();
			Terms.TermRenderings.Reread(this);
			Checking.Spelling.SpellingStatuses.Reread(this);
			cachedSettings.Reset();
			OnSettingsChanged();
			OnBookTextChanged(0);
			if (rereadNow)
				cachedSettings.Set(LoadSettings());
			if (notify)
				NotifyChange(WriteScope.EntireProject(this));
		}

		internal void OnSettingsChanged()
		{
			cachedGuid = null;
			cachedLanguageEngine.Reset();
			cachedAutoCorrect.Reset();
			ReloadStylesheet();
		}

		/// <summary>
		/// The quotation rules of the project; throws an InvalidQuoteSettingsException when it sets no quotation marks or
		/// a level's marks are incomplete
		/// </summary>
		public QuotationMarkInfo QuotationMarkInfo => new QuotationMarkInfo(Settings, true, true);

		/// <summary>The autocorrect rules of the project (its AutoCorrect.txt), read once until the project is reloaded</summary>
		public AutoCorrectAdapter AutoCorrect => cachedAutoCorrect.Value;

		/// <summary>
		/// Text in the Unicode normalization form of the project
		/// </summary>
		/// <param name="text">the text</param>
		/// <param name="alwaysNormalize">a project that sets no form gets the composed form (so that words compare alike)</param>
		public string Normalize(string text, bool alwaysNormalize = false)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			switch (Settings.NormalizationForm)
			{
				case ProjectNormalization.NFC:
					return text.Normalize(NormalizationForm.FormC);
				case ProjectNormalization.NFD:
					return text.Normalize(NormalizationForm.FormD);
				default:
					return alwaysNormalize ? text.Normalize(NormalizationForm.FormC) : text;
			}
		}

		/// <summary>Obtains a write lock on the text of a book and chapter (0 = all) of this project.</summary>
		public WriteLock ObtainLock(int bookNum = 0, int chapterNum = 0, LockRequestHandler releaseRequested = null, bool showMessage = true)
		{
			return WriteLockManager.Default.ObtainLock(WriteScope.ProjectText(this, bookNum, chapterNum), "", releaseRequested, showMessage);
		}

		/// <summary>
		/// Has pending changes to the project's text saved: whoever holds a write lock on it (an open editor) is asked to
		/// save and release it. False when a holder keeps its lock.
		/// </summary>
		/// <param name="trackHistory">whether the changes saved are to be recorded in the project history</param>
		public bool PersistChanges(bool trackHistory = true)
		{
			WriteLock writeLock = WriteLockManager.Default.ObtainLock(WriteScope.ProjectText(this), Name, null, false, trackHistory);
			if (writeLock == null)
				return false;
			writeLock.Release();
			return true;
		}

		/// <summary>Holds back change notifications made through this project until ResumeNotifications.</summary>
		public void SuspendNotifications()
		{
			notificationsSuspended++;
		}

		/// <summary>Ends a SuspendNotifications; when the last one ends, the changes held back are notified (if notify is set).</summary>
		public void ResumeNotifications(bool notify = true)
		{
			if (notificationsSuspended == 0 || --notificationsSuspended > 0)
				return;
			WriteScope changes = suspendedChanges;
			suspendedChanges = null;
			if (notify && changes != null)
				NotifyChange(changes);
		}

		/// <summary>Tells the change listeners that a scope of this project changed.</summary>
		protected void NotifyChange(WriteScope scope)
		{
			if (notificationsSuspended > 0)
			{
				suspendedChanges = WriteScope.SmallestCommonContainer(suspendedChanges, scope);
				return;
			}
			WriteLock writeLock = WriteLockManager.Default.ObtainLock(scope, Name, null, false);
			writeLock?.ReleaseAndNotify(scope);
		}
		#endregion

		public int CompareTo(ScrText other)
		{
			return other == null ? 1 : string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
