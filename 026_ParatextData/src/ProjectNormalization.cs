namespace Paratext.Data
{
	/// <summary>
	/// Unicode normalization applied to a project's text. Callers name the forms in several ways; the names of one
	/// form share its value.
	/// </summary>
	public enum ProjectNormalization
	{
		/// <summary>Not set.</summary>
		Undefined,
		Form_Unspecified = Undefined,

		/// <summary>The text is left as it is.</summary>
		NoConversion,
		notSet = NoConversion,

		/// <summary>Composed form.</summary>
		NFC,
		nfc = NFC,
		Form_C = NFC,

		/// <summary>Decomposed form.</summary>
		NFD,
		nfd = NFD,
		Form_D = NFD
	}
}
