/*
 * Holds the editor's settings as nullable values where null means "not given", so option sets can
 * be layered: ApplyOptions copies every value that the other set gives over this one and returns
 * this instance, which allows chained calls.
 */
namespace Adaptor
{
	public class FirefoxHtmlEditorOptions
	{
		/// <summary>
		/// Null counts as on, since the preference setup only skips Graphite rendering when this is
		/// explicitly false.
		/// </summary>
		public bool? Graphite;

		public bool? Debug;

		public bool? SimulatedBeforeNavigate;

		public bool? WhiteSpacePreWrap;

		public bool? EnableFindDialog;

		public bool? EnablePrintDialog;

		public IHtmlEditorCopyPaste CopyPasteImplementation;

		public bool? Unselectable;

		#region Build

		/// <summary>
		/// Example: this has Graphite true and Debug null, the argument has Graphite null and Debug
		/// false; the result keeps Graphite true and takes Debug false.
		/// </summary>
		public FirefoxHtmlEditorOptions ApplyOptions(FirefoxHtmlEditorOptions firefoxOptions)
		{
			if(firefoxOptions.Graphite != null)
				Graphite = firefoxOptions.Graphite;
			if(firefoxOptions.Debug != null)
				Debug = firefoxOptions.Debug;
			if(firefoxOptions.SimulatedBeforeNavigate != null)
				SimulatedBeforeNavigate = firefoxOptions.SimulatedBeforeNavigate;
			if(firefoxOptions.WhiteSpacePreWrap != null)
				WhiteSpacePreWrap = firefoxOptions.WhiteSpacePreWrap;
			if(firefoxOptions.EnableFindDialog != null)
				EnableFindDialog = firefoxOptions.EnableFindDialog;
			if(firefoxOptions.EnablePrintDialog != null)
				EnablePrintDialog = firefoxOptions.EnablePrintDialog;
			if(firefoxOptions.CopyPasteImplementation != null)
				CopyPasteImplementation = firefoxOptions.CopyPasteImplementation;
			if(firefoxOptions.Unselectable != null)
				Unselectable = firefoxOptions.Unselectable;
			return this;
		}

		#endregion
	}
}
