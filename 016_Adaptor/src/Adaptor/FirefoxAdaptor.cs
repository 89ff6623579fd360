using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Gecko;
using Gecko.Interop;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI.Winforms;
using Adaptor.GeckoExtensions;

namespace Adaptor
{
	/// <summary>
	/// Remembers, in one static field, which editor was activated most recently, and forwards
	/// activation and deactivation to that editor's browser focus.
	/// </summary>
	public class ActiveControlTracker
	{
		private readonly FirefoxHtmlEditor _firefoxHtmlEditor;

		public override string ToString()
		{
			return $"ActiveControlTracker: {_firefoxHtmlEditor.FindForm()}";
		}

		internal static ActiveControlTracker _lastActiveInstance;

		public ActiveControlTracker(FirefoxHtmlEditor firefoxHtmlEditor)
		{
			_firefoxHtmlEditor = firefoxHtmlEditor;
		}

		public static ActiveControlTracker LastActiveInstance => _lastActiveInstance;

		/// <summary>
		/// Sets current instance as active one
		/// </summary>
		/// <param name="skipbrowserActivate">Used when we are activating from something low level
		/// like into WMFocus message, where setting focus again resulted into infinite loop of focus messages</param>
		public void Activate(bool skipbrowserActivate = false, bool forceFocus = false)
		{
			// Recorded before any early return, so even a skipped or focusless activation still
			// makes this the last active instance.
			_lastActiveInstance = this;

			if (skipbrowserActivate)
				return;

			var webBrowserFocus = _firefoxHtmlEditor.WebBrowserFocus;
			if (webBrowserFocus == null)
				return;

			if (forceFocus)
			{
				// A forced focus moves focus back onto a focused input or textarea only; other
				// focused elements are left as they are.
				var focusedElement = webBrowserFocus.GetFocusedElementAttribute();
				var element = focusedElement.Wrap(_firefoxHtmlEditor.Window.DomWindow, GeckoElement.CreateDomElementWrapper);

				var focusedTagName = element?.TagName.ToLowerInvariant();
				if (focusedTagName == "input" || focusedTagName == "textarea")
				{
					var focusable = element as GeckoHtmlElement;
					focusable?.Focus();
				}
			}
			_firefoxHtmlEditor.WebBrowserFocus.Activate();
		}

		public void Deactivate()
		{
			_firefoxHtmlEditor.WebBrowserFocus?.Deactivate();
		}

		public bool IsChildOfForm(Form form)
		{
			var ourForm = _firefoxHtmlEditor.FindForm();
			if (ourForm == null)
				return false;

			if (ourForm == form)
				return true;

			// A form hosted inside another form also counts as belonging to the outer one, but
			// only one level up.
			return ourForm.Parent != null && ourForm.Parent.FindForm() == form;
		}
	}


	/// <summary>
	/// This class appears to be very fragile in XULRuner 24. The object needs to be kept around as a global variable, otherwise the garbage collector might dispose it and nothing will work.
	/// </summary>
	public class DOMSubtreeModifiedEventListener : nsIDOMEventListener, IDisposable
	{
		private FirefoxHtmlEditor _browser;
		public DOMSubtreeModifiedEventListener(FirefoxHtmlEditor browser)
		{
			_browser = browser;
		}

		public void HandleEvent(nsIDOMEvent @event)
		{
			_browser.InvokeDomSubtreeModified();
		}

		public void Dispose()
		{
			_browser = null;
		}
	}

	/// <summary>Hands a DOM event of the page on as the editor's HTML event of that type.</summary>
	public class HtmlEventListener : nsIDOMEventListener
	{
		private readonly FirefoxHtmlEditor _browser;
		private readonly string _type;

		public HtmlEventListener(FirefoxHtmlEditor browser, string type)
		{
			_browser = browser;
			_type = type;
		}

		public void HandleEvent(nsIDOMEvent @event)
		{
			_browser.InvokeHtmlEvent(_type);
		}
	}

	/// <summary>
	/// Writes Gecko user preferences once per process; later calls return at once, whatever options
	/// they pass.
	/// </summary>
	internal static class GeckoPreferenceSetter
	{
		/// <remarks>
		/// We can't actually OVERRIDE the spellcheck preference because it's a hard-coded 3 state preference on any HTML element: https://developer.mozilla.org/en-US/docs/Web/API/Document/designMode
		/// So instead what we need to do is set the preference so the default value is "none," for those who want to turn it on by default.
		/// </remarks>
		public static void SetPreferences(FirefoxHtmlEditorOptions adaptorOptions)
		{
			if (_initialized)
				return;
			// Set before any preference is written, so a throw partway through is not retried on a
			// later call.
			_initialized = true;

			// A null Graphite option counts as enabled; only an explicit false skips this.
			if (adaptorOptions.Graphite != false)
			{
				GeckoPreferences.User["gfx.font_rendering.graphite.enabled"] =
					true; // Make Graphite fonts display.
			}

			if (NetLoc.Localizer.RightToLeft)
			{
				// scrollbar is supported to left by default in RTL versions, and since Gecko does not support RTL layouts, the 'side' needs to be set.
				GeckoPreferences.User["layout.scrollbar.side"] = 3; // Scrollbar on left.
			}
			GeckoPreferences.User["dom.max_script_run_time"] = 0; // Scripts should not time out.
			GeckoPreferences.User["dom.max_chrome_script_run_time"] = 0; // Scripts should not time out.
			GeckoPreferences.User["browser.xul.error_pages.enabled"] =
				false; // Report errors instead of loading an HTML error page in XUL.
			GeckoPreferences.User["accessibility.force_disabled"] =
				1;

			GeckoPreferences.User["dom.max_script_run_time"] = 0; // Scripts should not time out.
			GeckoPreferences.User["dom.max_chrome_script_run_time"] = 0; // Scripts should not time out.
			GeckoPreferences.User["browser.xul.error_pages.enabled"] = false; // Report errors instead of loading an HTML error page in XUL.
			GeckoPreferences.User["middlemouse.paste"] = false;

			GeckoPreferences.User["capability.principal.codebase.p0.granted"] = "UniversalXPConnect";
			GeckoPreferences.User["capability.principal.codebase.p0.id"] = "file://";
			GeckoPreferences.User["capability.principal.codebase.p0.subjectName"] = "";
			GeckoPreferences.User["security.fileuri.strict_origin_policy"] = false;
			GeckoPreferences.User["layout.css.devPixelsPerPx"] = "1.0";
			// Hardware acceleration is turned off when the environment variable is set to any
			// non-empty value, or when the card name and driver version match an entry in the list
			// below.
			if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("FIREFOX_DISABLE_HARDWARE_ACCELERATION")) ||
				_blacklistedGraphicsDrivers.Any(x => x[0].Trim() == Platform.GetSystemGraphicsCard()?.Trim() && x[1].Trim() == Platform.GetSystemGraphicsDriver()?.Trim()))
			{
				GeckoPreferences.User["gfx.direct2d.disabled"] = true; // Don't use hardware acceleration.
				GeckoPreferences.User["layers.acceleration.disabled"] =
					true; // Don't use hardware acceleration.
			}
			else
			{
				GeckoPreferences.User["gfx.direct2d.disabled"] = false;
				GeckoPreferences.User["layers.acceleration.disabled"] =
					false;
			}
			GeckoPreferences.User["layout.spellcheckDefault"] = 0; // Don't spellcheck by default.
			// The caret width follows the Windows desktop setting when that registry value exists.
			var val = RegistryU.GetValIfExists(@"HKEY_CURRENT_USER\Control Panel\Desktop\CaretWidth");
			if (val != null)
			{
				GeckoPreferences.User["ui.caretWidth"] = (int)val;
			}
			GeckoPreferences.User["gfx.downloadable_fonts.disable_cache"] = true;
			GeckoPreferences.User["gfx.downloadable_fonts.fallback_delay"] = 15000;
			GeckoPreferences.User["browser.cache.disk.enable"] = false; // Disable cache.
			GeckoPreferences.User["browser.cache.disk.capacity"] = 0; // Disable cache (for real).
			GeckoPreferences.User["places.history.enabled"] = false; // Disable saving of history (to awesomebar database).
			GeckoPreferences.User["intl.tsf.enable"]
				= false;

			var shouldBreakUsingGeckoAlgorithm = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNISCRIBE_COMPLEX_LINE_BREAKING"));
			// The preference is true only when the environment variable is non-empty.
			GeckoPreferences.User["intl.complexLineBreaking.uniscribe"] = shouldBreakUsingGeckoAlgorithm;

			// The override file is read last, so its entries win over every value set above.
			var overrideConfigPath = PtxUtils.PathUtils.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ParatextGeckoPreferencesOverrides.txt");
			if (System.IO.File.Exists(overrideConfigPath))
			{
				var lines = File.ReadAllLines(overrideConfigPath);
				// Each line reads "type name value", separated by single spaces; lines with fewer
				// than three parts or a type longer than one letter are skipped. Consecutive
				// spaces produce empty parts.
				var split = lines.Select(x => x.Split(new char[] { ' ' })).Where(x => x.Count() >= 3 && x[0].Length == 1);
				foreach (var pref in split)
				{
					switch (pref[0])
					{
						case "b":
							if (!bool.TryParse(pref[2], out var parseBool))
								break;
							GeckoPreferences.User[pref[1]] = parseBool;
							break;
						case "i":
							if (!int.TryParse(pref[2], out var parseInt))
								break;
							GeckoPreferences.User[pref[1]] = parseInt;
							break;
						case "s":
							// String values rejoin every part after the name with single spaces,
							// so "s a.b x y" sets a.b to "x y".
							GeckoPreferences.User[pref[1]] = pref.Skip(2).Aggregate("", (a, c) => a + c + " ").TrimEnd();
							break;
					}
				}
			}
		}
		/// <summary>
		/// vendor, version
		/// </summary>
		private static readonly string[][] _blacklistedGraphicsDrivers = {
			new[] {"Intel(R) HD Graphics Family", "8.15.10.2253"}
		};
		private static bool _initialized = false;
	}

	/// <summary>
	/// When composition inserts exactly one listed key (whitespace ignored), the composed edits are
	/// undone and that key is replayed as an ordinary key press.
	/// </summary>
	public class Keyman9KeyPressEmitterDetection
	{
		private char[] _keysToEmit = { '\\' };
		private readonly FirefoxHtmlEditor _firefoxHtmlEditor;
		private readonly Action<DomEventArgs, char> _emitKeyPress;
		private bool _enabled;
		private string _compositionStartState;

		public Keyman9KeyPressEmitterDetection(FirefoxHtmlEditor firefoxHtmlEditor, Action<DomEventArgs, char> emitKeyPress)
		{
			if (emitKeyPress == null)
				throw new ArgumentNullException("emitKeyPress");
			if (firefoxHtmlEditor == null)
				throw new ArgumentNullException("firefoxHtmlEditor");
			_firefoxHtmlEditor = firefoxHtmlEditor;
			_emitKeyPress = emitKeyPress;

			var keyman9Disabled = (Environment.GetEnvironmentVariable("DISABLE_KEYMAN9HELPER") != null);
			var keyman9ForcedToStartOn = Environment.GetEnvironmentVariable("ENABLE_KEYMAN9HELPER") != null;
			// The disable variable takes precedence over the registry check, but because the
			// non-short-circuit "|" binds tighter than "&&", the force variable only matters when
			// disabling is off.
			_enabled = !keyman9Disabled &&
				(RegistryU.KeyExists(@"HKLM\SOFTWARE\Wow6432Node\Tavultesoft\Keyman Engine\9.0") ||
				RegistryU.KeyExists(@"HKLM\SOFTWARE\Tavultesoft\Keyman Engine\9.0")) |
				keyman9ForcedToStartOn;
		}

		public void RecordCompositionStart(DomEventArgs e)
		{
			if (!_enabled)
				return;

			_compositionStartState = GetState(e);
		}

		public void RecordCompositionEnd(DomEventArgs e)
		{
			if (!_enabled)
				return;

			// No start state means no baseline to compare with, so the end of composition is
			// ignored.
			if (_compositionStartState == null)
				return;

			var compositionEndState = GetState(e);
			if (compositionEndState == null)
				return;

			var keyPress = CalculateKeyPress(_compositionStartState, compositionEndState);

			var keyPressList = keyPress.Where(x => !char.IsWhiteSpace(x)).ToArray();

			if (keyPressList.Length == 1 && _keysToEmit.Contains(keyPressList.First()))
			{
				// Deferred to the UI thread so the two undos and the replayed key run after the
				// composition event has finished.
				ProgressUtils.InvokeLaterOnUIThread(() => {
					_firefoxHtmlEditor.Undo(1);
					_firefoxHtmlEditor.Undo(1);
					_emitKeyPress(e, keyPressList[0]);
				});
			}
		}

		/// <summary>
		/// Returns the text that was inserted into initialStr to produce editedStr. Example: "abc"
		/// to "abXc" has prefix 2 and suffix 1, so end = 4 - 1 - 2 = 1 and the result is "X".
		/// </summary>
		internal static string CalculateKeyPress(string initialStr, string editedStr)
		{
			var firstLength = initialStr.Length;
			var secondLength = editedStr.Length;
			var minCommonLength = Math.Min(firstLength, secondLength);

			var commonCharsPrefix = 0;
			int index;
			// figure out how many common characters there are at the beginning of the strings
			for (index = 0; index < minCommonLength; index++)
			{
				if (initialStr[index] != editedStr[index])
					break;
			}
			commonCharsPrefix = index;

			var newStart = commonCharsPrefix;

			var initialSubStr = initialStr;
			var editedSubStr = editedStr;
			// The suffix search stops before the prefix, so one character is never counted in
			// both.
			var subStrLength = minCommonLength; // The length of the substring.
			if (newStart > 0) // is there a common prefix?
			{
				subStrLength -= newStart; // newLength should be how many chars need to match at the end of the string.
				initialSubStr = initialStr.Substring(newStart);
				editedSubStr = editedStr.Substring(newStart);
			}

			// Now find common strings at end of substrings

			var firstChars = initialSubStr.Length;
			var secondChars = editedSubStr.Length;

			var commonCharsSuffix = 0;
			for (index = 0; index < subStrLength; index++)
			{
				if (initialSubStr[firstChars - index - 1] != editedSubStr[secondChars - index - 1])
					break;
			}
			commonCharsSuffix = index;

			// Identical strings produce nothing.
			if (initialStr.Length == editedStr.Length && commonCharsPrefix == minCommonLength && commonCharsSuffix == minCommonLength)
			{
				return string.Empty;
			}

			var end = secondLength - commonCharsSuffix - commonCharsPrefix;

			// A pure deletion leaves end at zero or below, so nothing counts as inserted.
			if (end < 1)
				return string.Empty;

			return editedStr.Substring(commonCharsPrefix, end);
		}

		private string GetState(DomEventArgs e)
		{
			var arg = e.DomEvent as nsIDOMUIEvent;
			if (arg == null)
				return null;
			var selection = _firefoxHtmlEditor.Window?.Selection;
			if (selection == null)
				return null;
			if (selection.RangeCount == 0)
				return null;

			var range = selection.GetSafeRange();
			// The state is the whole text of the range's common ancestor, not just the selected
			// part.
			return range?.CommonAncestorContainer?.TextContent;
		}
	}


	/// <summary>
	/// Snapshot of a selection, used to tell whether the live selection has moved. Once the editor
	/// reports any content change, it never compares equal again.
	/// </summary>
	public class CachedSelection
	{
		private const ushort StartToStart = 0;
		private const ushort EndToEnd = 2;

		private readonly GeckoRange _range;
		private readonly GeckoNode _focusNode;
		private readonly int _focusOffset;
		private readonly GeckoNode _anchorNode;
		private readonly int _anchorOffset;
		private readonly string _anchorContent;
		private bool _contentChangedFlag = false;

		public HTMLSelectionObjectAdaptor HTMLSelectionObject { get; protected set; }
		public GeckoNode AnchorNode => _anchorNode;
		public int AnchorOffset => _anchorOffset;
		public GeckoNode FocusNode => _focusNode;
		public int FocusOffset => _focusOffset;

		public CachedSelection(FirefoxHtmlEditor adaptor, GeckoSelection selection)
		{
			GeckoRange selectionRange = selection.GetSafeRange();
			HTMLSelectionObject = new HTMLSelectionObjectAdaptor(adaptor);
			var focusNode = selection.FocusNode;
			var focusOffset = selection.FocusOffset;

			var anchorNode = selection.AnchorNode;
			var anchorOffset = selection.AnchorOffset;
			var anchorContent = selection.AnchorNode == null ? string.Empty : selection.AnchorNode.TextContent;

			_range = selectionRange;
			_focusNode = focusNode;
			_focusOffset = focusOffset;
			_anchorNode = anchorNode;
			_anchorOffset = anchorOffset;
			_anchorContent = anchorContent;
			adaptor.PriorityContentChanged += AdaptorContentChanged;
		}

		private void AdaptorContentChanged(object sender, EventArgs e)
		{
			var adaptor = (FirefoxHtmlEditor)sender;
			// Unsubscribes on the first change, since the snapshot is stale from then on.
			adaptor.PriorityContentChanged -= AdaptorContentChanged;
			_contentChangedFlag = true;
			HTMLSelectionObject.ClearCachedRange();
		}

		public override int GetHashCode()
		{
			// Because the parts are ANDed, the hash has only bits common to all of them; values
			// that are equal still hash equally.
			return base.GetHashCode() &
				(_range?.GetHashCode() ?? -1) &
				(_focusNode?.GetHashCode() ?? -1) &
				_focusOffset &
				(_anchorNode?.GetHashCode() ?? -1) &
				_anchorOffset &
				(_anchorContent?.GetHashCode() ?? -1);
		}

		public override bool Equals(object obj)
		{
			if (_contentChangedFlag)
				return false;

			if (obj == null)
				return false;
			// Compares only with a live GeckoSelection, never with another CachedSelection.
			if (!(obj is GeckoSelection)) return false;
			return Equals((GeckoSelection)obj);
		}

		public bool Equals(GeckoSelection selection)
		{
			if (_contentChangedFlag)
				return false;
			if (HTMLSelectionObject == null) // make sure we are attached to the firefox object.
				return false;
			GeckoRange range = selection.GetSafeRange();
			// A null snapshot range matches only a null current range.
			if (_range == null && range != _range) // if it is null the user doesn't have our control focused.
				return false;

			if (_focusOffset != selection.FocusOffset)
				return false;

			if (_focusNode != null && !_focusNode.Equals(selection.FocusNode))
				return false;


			if (_anchorOffset != selection.AnchorOffset)
				return false;

			if (_anchorNode != null && !_anchorNode.Equals(selection.AnchorNode))
				return false;

			// Fails only when both the start and the end boundaries differ; a shift at one end
			// alone still matches.
			if (range != null &&
				range.CompareBoundaryPoints(StartToStart, _range) != 0 &&
				range.CompareBoundaryPoints(EndToEnd, _range) != 0)
				return false;

			// Catches typing within the anchor node that leaves the offsets unchanged.
			var currentAnchorContent = selection.AnchorNode?.TextContent;
			if (_anchorContent != currentAnchorContent)
				return false;

			return true;
		}
	}

	/// <summary>
	/// Use this class to create a html element and its unique ID or from its unique ID to a Gecko HTML Element
	/// </summary>
	public class ElementHolder
	{
		private const string UniqueId = "FE2FE03C-77AD-4012-83EA-7AE0E81FCA78";
		private readonly string _oldId;
		private readonly FirefoxHtmlEditor _editor;

		/// <summary>
		/// Tags the element with a fixed id so it can be found again later. Only one element can
		/// hold the tag at a time, and the old id comes back only when GetElement finds it.
		/// </summary>
		public ElementHolder(FirefoxHtmlEditor editor, GeckoHtmlElement node)
		{
			_editor = editor;
			_oldId = node.Id;
			node.Id = UniqueId;
		}

		public GeckoHtmlElement GetElement()
		{
			var element = _editor.Document.GetHtmlElementById(UniqueId);
			if (element == null)
			{
				return null;
			}

			// Finding the element puts back the id it had before.
			element.Id = _oldId;
			return element;
		}
	}

	/// <summary>
	/// Forwards every completed edit to the editor adaptor as a content change and resets the idle
	/// timer. Must be disposed to detach from the editor.
	/// </summary>
	public class FirefoxChangeMonitor : IDisposable, nsIEditorObserver
	{
		private readonly IHtmlEditorAdaptor m_htmlEditor;
		private readonly nsIEditor m_editor;

		public FirefoxChangeMonitor(IHtmlEditorAdaptor adaptor, nsIEditor editor)
		{
			if (editor == null)
				throw new ArgumentNullException("editor");

			m_htmlEditor = adaptor;
			m_editor = editor;
			m_editor.AddEditorObserver(this);
		}

		#region nsIEditorObserver implementation
		public void EditAction()
		{
			UserIdleMonitor.ExternalReset();
			m_htmlEditor.InvokeContentChanged();
		}

		public void BeforeEditAction()
		{
		}

		public void CancelEditAction()
		{
		}
		#endregion

		#region IDisposable Members
		/// ------------------------------------------------------------------------------------
		[DebuggerNonUserCodeAttribute]
		public void Dispose()
		{
			try
			{
				m_editor.RemoveEditorObserver(this);
			}
			catch (COMException e)
			{
				// This error may occur when the observer has already been removed.
				// This seems to happen during shutdown of the firefox C# browser.
				if (e.ErrorCode != -2147467259)
					throw;
			}
		}
		#endregion
	}
}
