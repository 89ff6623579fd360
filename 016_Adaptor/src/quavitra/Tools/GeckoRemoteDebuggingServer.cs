using System.Diagnostics;
using System.IO;
using Gecko;

namespace quavitra.Tools
{
	public static class GeckoRemoteDebuggingServer
	{
		/// <summary>
		/// Holds the browser that loads the current start or stop page.
		/// </summary>
		private static GeckoWebBrowser _browser;

		public static bool Debugging { get; private set; }

		public static void Start()
		{
			if (Debugging)
				return;
			// A close page that is still loading also blocks a new start, and in that case
			// Debugging stays false.
			if (_browser != null)
				return;
			Debugging = true;
			GeckoPreferences.User["devtools.debugger.remote-enabled"] = true;
			RegisterChromeDir(Path.Combine(FirefoxHtmlControlCreator.XulRunnerLocation, "chrome"));
			_browser = new GeckoWebBrowser();
			_browser.NavigationError += (s, e) =>
			{
				Trace.TraceInformation("StartDebugServer error: 0x" + e.ErrorCode.ToString("X"));
				DisposeHelper.Dispose(ref _browser);
			};
			_browser.DocumentCompleted += (s, e) =>
			{
				Trace.TraceInformation("StartDebugServer completed");
				DisposeHelper.Dispose(ref _browser);
			};
			_browser.Navigate("chrome://geckofx/content/debugger-server.html");
		}

		public static void Stop()
		{
			Debugging = false;
			GeckoPreferences.User["devtools.debugger.remote-enabled"] = false;
			// Drops any browser still loading before the close page is loaded. Stop does not check
			// Debugging, so it runs even when Start never ran.
			DisposeHelper.Dispose(ref _browser);
			_browser = new GeckoWebBrowser();
			_browser.NavigationError += (s, e) =>
			{
				Trace.TraceInformation("DebugServerClose error: 0x" + e.ErrorCode.ToString("X"));
				DisposeHelper.Dispose(ref _browser);
			};
			_browser.DocumentCompleted += (s, e) =>
			{
				Trace.TraceInformation("DebugServerClose completed");
				DisposeHelper.Dispose(ref _browser);
			};
			_browser.Navigate("chrome://geckofx/content/debugger-server-close.html");
		}

		private static void RegisterChromeDir(string dir)
		{
			var chromeDir = Xpcom.NewNativeLocalFile(dir);
			// Builds the manifest path on a clone so that chromeDir still names the folder passed
			// to AddBootstrappedManifestLocation.
			var manifest = chromeDir.Clone();
			manifest.Append(new nsAString("chrome.manifest"));
			Xpcom.ComponentRegistrar.AutoRegister(manifest);
			Xpcom.ComponentManager.AddBootstrappedManifestLocation(chromeDir);
		}
	}
}
