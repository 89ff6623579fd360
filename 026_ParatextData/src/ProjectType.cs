using NetLoc;
using PtxUtils;

namespace Paratext.Data
{
	/// <summary>
	/// Kind of project, held by name in the settings (as part of the translation information).
	/// </summary>
	public sealed class ProjectType : EnumType
	{
		public static readonly Enum<ProjectType> NotSelected = new Enum<ProjectType>("NotSelected");
		public static readonly Enum<ProjectType> Standard = new Enum<ProjectType>("Standard");
		public static readonly Enum<ProjectType> BackTranslation = new Enum<ProjectType>("BackTranslation");
		public static readonly Enum<ProjectType> Daughter = new Enum<ProjectType>("Daughter");
		public static readonly Enum<ProjectType> Transliteration = new Enum<ProjectType>("Transliteration");
		public static readonly Enum<ProjectType> TransliterationManual = new Enum<ProjectType>("TransliterationManual");
		public static readonly Enum<ProjectType> TransliterationWithEncoder = new Enum<ProjectType>("TransliterationWithEncoder");
		public static readonly Enum<ProjectType> Auxiliary = new Enum<ProjectType>("Auxiliary");
		public static readonly Enum<ProjectType> StudyBible = new Enum<ProjectType>("StudyBible");
		public static readonly Enum<ProjectType> StudyBibleAdditions = new Enum<ProjectType>("StudyBibleAdditions");
		public static readonly Enum<ProjectType> ConsultantNotes = new Enum<ProjectType>("ConsultantNotes");
		public static readonly Enum<ProjectType> GlobalConsultantNotes = new Enum<ProjectType>("GlobalConsultantNotes");
		public static readonly Enum<ProjectType> GlobalAnthropologyNotes = new Enum<ProjectType>("GlobalAnthropologyNotes");
		public static readonly Enum<ProjectType> XmlResource = new Enum<ProjectType>("XmlResource");
		public static readonly Enum<ProjectType> XmlDictionary = new Enum<ProjectType>("XmlDictionary");
		public static readonly Enum<ProjectType> SourceLanguage = new Enum<ProjectType>("SourceLanguage");
		public static readonly Enum<ProjectType> MarbleResource = new Enum<ProjectType>("MarbleResource");
	}

	/// <summary>
	/// What the kinds of project imply.
	/// </summary>
	public static class ProjectTypeExtensions
	{
		/// <summary>True for projects holding only notes.</summary>
		public static bool IsNoteType(this Enum<ProjectType> type)
		{
			return type == ProjectType.ConsultantNotes || type.IsGlobalNoteType();
		}

		/// <summary>True for note projects shared by all projects.</summary>
		public static bool IsGlobalNoteType(this Enum<ProjectType> type)
		{
			return type == ProjectType.GlobalConsultantNotes || type == ProjectType.GlobalAnthropologyNotes;
		}

		/// <summary>True for projects holding scripture text.</summary>
		public static bool IsScripture(this Enum<ProjectType> type)
		{
			return !type.IsNoteType() && type != ProjectType.XmlResource && type != ProjectType.XmlDictionary &&
				type != ProjectType.NotSelected;
		}

		/// <summary>True for projects made from another project (and naming it as their base).</summary>
		public static bool IsDerivedType(this Enum<ProjectType> type)
		{
			return type == ProjectType.BackTranslation || type == ProjectType.Daughter || type == ProjectType.Transliteration ||
				type == ProjectType.TransliterationManual || type == ProjectType.TransliterationWithEncoder ||
				type == ProjectType.Auxiliary || type == ProjectType.StudyBibleAdditions || type == ProjectType.ConsultantNotes;
		}

		/// <summary>True for projects derived from one that go under its licence (back translations, transliterations,
		/// study Bible additions).</summary>
		public static bool SharesProjectLicenseWithParent(this Enum<ProjectType> type)
		{
			return type == ProjectType.BackTranslation || type == ProjectType.Transliteration ||
				type == ProjectType.TransliterationManual || type == ProjectType.TransliterationWithEncoder ||
				type == ProjectType.StudyBibleAdditions;
		}

		/// <summary>True for translations, which need a licence of their own (notes and resources need none).</summary>
		public static bool NeedOwnProjectLicense(this Enum<ProjectType> type)
		{
			return type == ProjectType.Standard || type == ProjectType.Daughter || type == ProjectType.StudyBible;
		}

		/// <summary>True for projects that may be registered but need not be (auxiliary projects).</summary>
		public static bool OptionalRegistrationSupported(this Enum<ProjectType> type)
		{
			return type == ProjectType.Auxiliary;
		}

		/// <summary>True for projects whose text can be edited live with others.</summary>
		public static bool IsEligibleForParatextLive(this Enum<ProjectType> type)
		{
			return type.IsScripture() && type != ProjectType.TransliterationWithEncoder && type != ProjectType.StudyBibleAdditions;
		}

		/// <summary>The standard style sheet of new projects of the kind.</summary>
		public static string StandardStyleSheetName(this Enum<ProjectType> type)
		{
			return type == ProjectType.StudyBible || type == ProjectType.StudyBibleAdditions ? "usfm_sb.sty" : "usfm.sty";
		}

		/// <summary>The name of the kind as shown to the user.</summary>
		public static string LocalizedString(this Enum<ProjectType> type)
		{
			return Localizer.Str("ProjectType_" + type.InternalValue, type.InternalValue);
		}
	}
}
