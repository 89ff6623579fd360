using System;

namespace Paratext.Checking.Reference
{
	/// <summary>
	/// This class has settings for the RefScanner, which may have different versions.
	/// </summary>
	public class RefScannerSettings
	{
		/// <summary>Whether to check verse numbers against versification</summary>
		public readonly bool CheckVersification;
		/// <summary>Whether to accept or reject Refs that are only a chapter</summary>
		public readonly bool AllowStandAloneChapter;
		/// <summary>
		/// These are caller-supplied handlers for a successful partial parse and for a failed
		/// parse. Like the other fields, they are fixed once the settings are built.
		/// </summary>
		public readonly SuccessfullPartParse HandleSuccessfullPartParse;
		public readonly FailedParse HandleFailedParse;

		/// <summary>Simple Constructor - Initializes settings.</summary>
		public RefScannerSettings(bool checkVersification, bool allowStandAloneChapter, SuccessfullPartParse handleSuccessfullPartParse,
			FailedParse handleFailedParse)
		{
			// Fields are assigned only here, so a scanner that needs different behaviour needs a
			// new settings instance.
			CheckVersification = checkVersification;
			AllowStandAloneChapter = allowStandAloneChapter;
			HandleSuccessfullPartParse = handleSuccessfullPartParse;
			HandleFailedParse = handleFailedParse;
		}
	}

	/// <summary>
	/// This class has settings for the CrossRefScanner.
	/// </summary>
	public sealed class CrossRefScannerSettings : RefScannerSettings
	{
		/// <summary>
		/// Whether some of the text is a standalone Xt.
		/// </summary>
		public readonly bool IsStandAloneXt;
		/// <summary>
		/// Whether the scanner is processing a footnote.
		/// </summary>
		public readonly bool IsNormalFootnote;
		/// <summary>
		/// Action to handle the contents of an xo, footnote origin, within a footnote.
		/// </summary>
		public readonly Action<string> HandleOrigin;

		/// <summary>The basic cross-ref scanner settings.</summary>
		public CrossRefScannerSettings(bool checkVersification, bool allowStandAloneChapter, bool isStandAloneXt,
			bool isNormalFootnote, SuccessfullPartParse handleSuccessfullPartParse, FailedParse handleFailedParse,
			Action<string> handleOrigin)
			: base(checkVersification, allowStandAloneChapter, handleSuccessfullPartParse, handleFailedParse)
		{
			// The constructor takes four bools in a row. Swapping isStandAloneXt and
			// isNormalFootnote at a call site still compiles, so callers must keep the declared
			// order.
			IsStandAloneXt = isStandAloneXt;
			HandleOrigin = handleOrigin;
			IsNormalFootnote = isNormalFootnote;
		}
	}
}
