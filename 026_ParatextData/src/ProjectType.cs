namespace Paratext.Data
{
	/// <summary>
	/// Kind of project (held in the settings as part of the translation information).
	/// </summary>
	public enum ProjectType
	{
		NotSelected,
		Standard,
		BackTranslation,
		Daughter,
		Transliteration,
		TransliterationManual,
		TransliterationWithEncoder,
		Auxiliary,
		StudyBible,
		StudyBibleAdditions,
		ConsultantNotes,
		GlobalConsultantNotes,
		GlobalAnthropologyNotes,
		XmlResource,
		XmlDictionary,
		SourceLanguage,
		MarbleResource,
		Unknown
	}

	/// <summary>
	/// Unicode normalization applied to a project's text.
	/// </summary>
	public enum ProjectNormalization
	{
		Undefined,
		NoConversion,
		NFC,
		NFD
	}
}
