using Adaptor;
using Gecko;

namespace quavitra
{
	/// <summary>
	/// Makes the Firefox-based editor control behind an HtmlEditorAdaptor, starting the engine on first use.
	/// </summary>
	public static class FirefoxHtmlControlCreator
	{
		/// <summary>Set while a forms designer hosts the controls; the engine is then not set up.</summary>
		public static bool DesignMode { get; set; }

		/// <summary>Folder of the engine's runtime files.</summary>
		public static string XulRunnerLocation { get; set; } = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Firefox");

		/// <summary>The program's data folder, where the engine keeps its profile.</summary>
		public static string ParatextAppDataFolder { get; set; }

		/// <summary>
		/// The editor gets the standard options with the caller's set over them, and takes its properties from
		/// inheritProps when that is given.
		/// </summary>
		internal static IHtmlEditorAdaptor Create(IManuallyInvokedEventForwarder adaptorBackReference,
			HtmlEditorAdaptorOptions options, IHtmlEditorAdaptor inheritProps)
		{
			if (!DesignMode && !Xpcom.IsInitialized)
				Xpcom.Initialize(XulRunnerLocation);
			var firefoxOptions = new FirefoxHtmlEditorOptions
			{
				Debug = false,
				Graphite = true,
				SimulatedBeforeNavigate = true,
				WhiteSpacePreWrap = true,
				EnableFindDialog = false,
				EnablePrintDialog = false
			};
			if (options?.FirefoxOptions != null)
				firefoxOptions.ApplyOptions(options.FirefoxOptions);
			return new FirefoxHtmlEditor(firefoxOptions, inheritProps) { AdaptorBackReference = adaptorBackReference };
		}
	}
}
