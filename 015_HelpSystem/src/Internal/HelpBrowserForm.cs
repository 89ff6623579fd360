/*
 * Shows help topics in a window: the search box drives help-manager searches on a background
 * thread, and the matching items are rendered as HTML in an embedded browser. Static entry points
 * keep one shared window, or one window per owning component for stand-alone help, and they re-run
 * Setup on an existing window rather than opening a second one. Each view (selected link plus
 * search text) is pushed onto a stack so the back button can restore earlier views. Link clicks
 * inside the browser are cancelled and dispatched by their scheme prefix. Search outcomes and
 * feedback are reported to usage tracking, and zoom and window bounds are kept in settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Paratext.SubsystemInterfaces;
using HtmlControl = quavitra.HtmlEditorAdaptorWithoutWsPreWrapAndWithPrintAndFindDialogEnabled;
using HelpSystem.Properties;
using System.IO;
using PtxUtils;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using Paratext.Data;
using Paratext.Data.Feedback;
using PtxUtils.Progress;
using PtxUtils.Extensions;
using quavitra;
using Adaptor;
using Paratext.InternalShared;
using System.Drawing;
using PtxUtils.Extensions.String;
using SettingsExtensions = PtxUtils.Extensions.SettingsExtensions;

namespace HelpSystem.Internal
{
	[WMClass]
	internal class HelpBrowserForm : Form, IHelpBrowserWindow
	{
		#region Member variables

		/// <summary>
		/// Holds one stand-alone window per owning component; the entry is removed when that window
		/// closes, so the next call builds a fresh window.
		/// </summary>
		private static readonly Dictionary<IComponent, HelpBrowserForm> existingForms = new Dictionary<IComponent, HelpBrowserForm>();
		/// <summary>
		/// The single window shared by both ShowHelp overloads; existingForm_FormClosed nulls it so
		/// the next call creates a new one.
		/// </summary>
		private static HelpBrowserForm existingForm;

		private string[] tags;
		private string initialSelectionHelpLink;
		/// <summary>
		/// We ignore programmatic, as well as user, setting of text
		/// </summary>
		private bool ignoreNextTextChange;
		private HelpManager helpManager;
		private Form targetForm;
		private string targetFormName;
		/// <summary>
		/// Set on every user edit of the search box and cleared once that search has been reported
		/// (no hits, or a result used), so each search is tracked at most once.
		/// </summary>
		private bool unrecordedSearch;
		/// <summary>
		/// Stops NoItemsFound from being reported again until a later search finds hits.
		/// </summary>
		private bool noHitsRecorded;
		/// <summary>
		/// Time stamp of the newest search request; a background search carrying an older stamp
		/// drops its HTML, so a slow search cannot overwrite a newer result.
		/// </summary>
		long _ticksLastSearch;
		public event Action WindowClosed;

		private IContainer components;
		private TextBox uiSearch;
		private PictureBox pictureBox1;
		private TableLayoutPanel tableLayoutPanel1;
		private HtmlControl uiBrowser;
		private FlowLayoutPanel flowLayoutPanel1;
		private Button uiBack;
		private System.Windows.Forms.Timer uiSearchTimer;
		private PictureBox ribbonIcon;
		private HtmlEditableTextBox ribbonHtmlText;
		#endregion

		#region HelpBrowserForm creation

		/// <summary>
		/// The first call for an owner creates the window; closing the owner closes it, and closing
		/// it removes the map entry. The owner must be a Form in that case, because it is cast to
		/// hook FormClosing. Later calls only re-run Setup on the existing window.
		/// </summary>
		public static HelpBrowserForm ShowStandAloneHelp(IComponent owningForm, string initialSelectionHelpLink)
		{
			if (owningForm == null)
				throw new ArgumentNullException("owningForm");

			HelpBrowserForm standAloneForm;
			if (existingForms.TryGetValue(owningForm, out standAloneForm))
				standAloneForm.Setup(initialSelectionHelpLink, "", null, null);
			else
			{
				standAloneForm = new HelpBrowserForm(initialSelectionHelpLink, "", null, null);
				existingForms.Add(owningForm, standAloneForm);
				((Form)owningForm).FormClosing += (s, a) => standAloneForm.Close();
				standAloneForm.FormClosed += (s, a) => existingForms.Remove(owningForm);
				standAloneForm.Show(owningForm as Form);
			}
			return standAloneForm;
		}

		public static void ShowHelp(Form owningForm, string initialSelectionHelpLink, string initialSearchString, params string[] tags)
		{
			// A window that already exists is reused: it is re-set up, activated and restored if
			// minimized. Owner is assigned after either branch, so ownership follows the latest
			// caller.
			if (existingForm != null)
			{
				existingForm.Setup(initialSelectionHelpLink, initialSearchString, null, null, tags);
				existingForm.Activate();
				if (existingForm.WindowState == FormWindowState.Minimized)
					existingForm.WindowState = FormWindowState.Normal;
			}
			else
			{
				existingForm = new HelpBrowserForm(initialSelectionHelpLink, initialSearchString, null, null, tags);
				existingForm.FormClosed += existingForm_FormClosed;
				existingForm.Show();
			}

			existingForm.Owner = owningForm;
		}

		public static void ShowHelp(Form owningForm, string tag)
		{
			// If no item carries the tag, the link falls back to "", so Setup searches by the tag
			// alone.
			string initialSelectionHelpLink = HelpSystemAccess.HelpManagerInternal.FindHelpItemByTag(tag)?.TranslationLink ?? "";
			if (existingForm != null)
			{
				existingForm.Setup(initialSelectionHelpLink, "", null, null, tag);
				existingForm.Activate();
				if (existingForm.WindowState == FormWindowState.Minimized)
					existingForm.WindowState = FormWindowState.Normal;
			}
			else
			{
				existingForm = new HelpBrowserForm(initialSelectionHelpLink, "", null, null, tag);
				existingForm.FormClosed += existingForm_FormClosed;
				existingForm.Show(owningForm);
			}

			existingForm.Owner = owningForm;
		}

		static void existingForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			existingForm = null;
		}

		/// <summary>
		/// Back history. Setup pushes one state, so the stack is never empty after construction;
		/// SaveState, uiBack_Click and FormClosing all rely on that when they call Peek.
		/// </summary>
		readonly Stack<BrowserState> pastStates = new Stack<BrowserState>();
		/// <summary>
		/// The longest search text that produced hits since the last reset; it is reported as
		/// abandoned when the user clears the box.
		/// </summary>
		string longestSearch = "";

		private class BrowserState
		{
			public string InitialSelection;
			public string SearchText;

			/// <summary>
			/// Two states are equal only when both parts match; the slash keeps them apart, e.g.
			/// link "abc" with no text gives "abc/", while text "abc" with no link gives "/abc".
			/// </summary>
			public string CompareKey
			{
				get { return InitialSelection + "/" + SearchText; }
			}
		}

		/// <summary>
		/// We have to provide a private default constructor to make screen design tools work
		/// </summary>
		HelpBrowserForm()
		{
			InitializeComponent();
			NetLoc.ParatextLocalizer.Ctrl(this);
			// Lets callers learn when the window has finished closing.
			Closed += (s, a) => WindowClosed?.Invoke();
		}

		public HelpBrowserForm(string initialSelectionHelpLink, string initialSearchString, Form targetForm, string targetFormName, params string[] tags)
			: this()
		{
			DialogRestorer.Register(this);

			uiBrowser.ReadyStateChanged += uiBrowser_ReadyStateChanged;
			uiBrowser.HtmlEvent += uiBrowser_HtmlEvent;

			// The direction warning ribbon appears only for a right-to-left help manager or UI.
			// When the window opens the same link the ribbon's "More help" anchor points to, the
			// ribbon, back button and search controls are hidden instead.
			if (HelpSystemAccess.HelpManager.RightToLeft || NetLoc.Localizer.RightToLeft)
			{
				if (initialSelectionHelpLink.Equals("e42c45735737"))
				{
					// We don't want the RTL ribbon to appear when suggesting a Help Item.
					ribbonIcon.Visible = false;
					ribbonHtmlText.Visible = false;
					// Also hide the back button and search bar
					uiBack.Visible = false;
					uiSearch.Visible = false;
					pictureBox1.Visible = false;
				}
				else
				{
					// Images come from Themes\Default\Images under the application base directory;
					// baseUri lets the ribbon HTML load help_mouseover.png from that same folder.
					string s = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, @"Themes\Default\Images\");

					ribbonIcon.BackgroundImage = Image.FromFile(s + @"warning.png");
					ribbonIcon.BackgroundImageLayout = ImageLayout.Center;
					ribbonIcon.BackColor = Color.FromArgb(255, 159, 197, 248);
					ribbonIcon.Visible = true;

					var baseUri = UriHelper.CreateUri(s).ToString();
					var text = NetLoc.Localizer.Str("HelpBrowserForm_1", "Note: All Help topics are written for a left-to-right user " +
						"interface. Where a topic refers to <strong>left or right</strong>, or the use of the direction arrows on the " +
						"keyboard, <strong>the opposite direction may apply</strong> in a right-to-left user interface. ");
					var moreHelp = NetLoc.Localizer.Str("HelpBrowserForm_2", "More help...");
					var html =
						"<html xmlns:extensions='urn:extensions'>" +
						"<head>" +
						"<meta http-equiv='Content-Type' content='text/html; charset=utf-16'>" +
						"</head>" +
						"<body" +
						" style='background-color: rgba(159,197,248,255);" +
						" font-family:Arial,Helvetica,sans-serif; font-size:10pt;" +
						" padding-top:0px; padding-bottom:0px; overflow:hidden;'" +
						" contenteditable='false'>" +
						"<div>" +
						"<p>" +
						text +
						string.Format(
						"<img id='ribbonHelpIcon' src='{0}help_mouseover.png' style='padding-top:0px; padding-bottom:0px; width:14px; " +
							"height:14px'> <a href='link:{1}'>{2}</a>",
							baseUri, "e42c45735737", moreHelp) +
						"</p>" +
						"</div>" +
						"</body>" +
						"</html>";

					ribbonHtmlText.LoadDocument(html);
					ribbonHtmlText.Visible = true;
				}
			}
			else
			{
				ribbonIcon.Visible = false;
				ribbonHtmlText.Visible = false;
			}

			// Setup runs last, after the ribbon is prepared, and starts the first search.
			Setup(initialSelectionHelpLink, initialSearchString, targetForm, targetFormName, tags);
		}

		private void uiBrowser_HtmlEvent(object o, HtmlEventArgs htmlEventArgs)
		{
			// Shift plus right-click offers to open the current page in the system browser.
			if (htmlEventArgs.Event.EventType == "contextmenu" && htmlEventArgs.Event.ShiftKey)
				ShowOpenInBrowserMenu(uiBrowser);
		}

		/// <summary>
		/// Shows a context menu prompting the user to open the currently loaded link or
		/// HTML content in the system default browser.
		/// </summary>
		public static void ShowOpenInBrowserMenu(IHtmlEditorAdaptor editor)
		{
			var theMenu = new ContextMenuStrip();
			var theItem = new ToolStripMenuItem();
			theItem.Text = NetLoc.Localizer.Str("HelpBrowserForm_3", "Open In System Browser");
			theItem.Click += (sender, args) =>
				{
					SystemTools.OpenInSystemBrowser(editor.GetDocumentSource());
				};
			theMenu.Items.Add(theItem);
			theMenu.Show(Control.MousePosition);
		}


		/// <summary>
		/// Replaces the selection, target and tags. When there is neither a link nor a tag, it
		/// falls back to the item tagged "initial". It then sets the search text, searches, and
		/// pushes the resulting view as a history entry.
		/// </summary>
		void Setup(string initialSelectionHelpLink, string initialSearchString, Form targetForm, string targetFormName, params string[] tags)
		{
			this.initialSelectionHelpLink = initialSelectionHelpLink;
			this.targetForm = targetForm;
			this.targetFormName = targetFormName;
			this.tags = tags;
			helpManager = HelpSystemAccess.HelpManagerInternal;
			helpManager.RightToLeft = RightToLeftLayout;
			if (helpManager.FormIcon != null)
				Icon = helpManager.FormIcon;

			if (initialSelectionHelpLink == "" && tags.Length == 0)
			{
				var initialHelpItem = helpManager.FindHelpItemByTag("initial");
				if (initialHelpItem != null)
					this.initialSelectionHelpLink = initialHelpItem.TranslationLink;
			}

			// The flag is raised only when the text actually changes; setting identical text
			// raises no TextChanged event, so the flag would otherwise stay set and swallow the
			// user's next keystroke.
			ignoreNextTextChange = uiSearch.Text != initialSearchString;
			uiSearch.Text = initialSearchString;
			PerformSearch(false);
			pastStates.Push(GetState());
		}

		private void uiBrowser_ReadyStateChanged(object sender, ReadyStateChangedEventArgs e)
		{
			// Each loaded document gets the saved zoom applied to its body, which is why the zoom
			// methods reload through PerformSearch.
			if (e.ReadyState == "complete")
			{
				uiBrowser.PreloadJavascript(JavascriptUtils.UsfmUtils);
				uiBrowser.HtmlDocument2.GetBody().style.SetAttribute("zoom", HelpSystem.Properties.Settings.Default.Zoom.ToString(CultureInfo.InvariantCulture), 0);
				uiSearch.Focus();
			}
		}

		/// <summary>
		/// Stamps the request time and runs PerformSearchThreaded asynchronously through the
		/// delegate's BeginInvoke, so the UI thread returns at once.
		/// </summary>
		void PerformSearch(bool isUpdateAfterEdit)
		{
			Action<bool, long> searchAction = PerformSearchThreaded;

			_ticksLastSearch = DateTime.Now.Ticks;
			searchAction.BeginInvoke(isUpdateAfterEdit, _ticksLastSearch, null, null);
		}

		private void PerformSearchThreaded(bool isUpdateAfterEdit, long ticks)
		{
			var matches = new List<IHelpItem>();

			// With a selected link and an empty search box, only that linked item is shown.
			// Otherwise, or if the lookup finds nothing, a search runs on the text and tags.
			if (!isUpdateAfterEdit && !String.IsNullOrEmpty(initialSelectionHelpLink) && uiSearch.Text == "")
			{
				var initialMatch = helpManager.FindHelpItemByLink(initialSelectionHelpLink, helpManager.Language);
				if (initialMatch != null)
					matches.Add(initialMatch);
			}

			if (matches.Count == 0)
				matches = helpManager.Search(uiSearch.Text, false, tags).ToList();

			// Colours the box salmon for no hits, light blue for hits, and white when empty. A hit
			// with longer text becomes longestSearch; a miss after a user edit reports
			// NoItemsFound once and resets the pending search.
			ProgressUtils.InvokeOnUIThread(() =>
				{
					if (uiSearch.Text.Length > 0)
					{
						uiSearch.BackColor = matches.Count == 0 ? Color.Salmon : Color.LightBlue;
						if (matches.Count > 0 && longestSearch.Length < uiSearch.Text.Length)
						{
							longestSearch = uiSearch.Text;
							noHitsRecorded = false;
						}
						else if (matches.Count == 0 && unrecordedSearch)
						{
							if (!noHitsRecorded)
							{
								UsageTrackingCallbacks.TrackHelpItemSearch(uiSearch.Text, HelpSearchResult.NoItemsFound);
								noHitsRecorded = true;
							}
							longestSearch = "";
							unrecordedSearch = false;
						}
					}
					else
						uiSearch.BackColor = Color.White;
				});
			// The HTML is built off the UI thread before the staleness check, so work for a
			// superseded search is done but then discarded.
			var xmlText = helpManager.HelpItemsToXml(matches, true, false, helpManager.HelpItemToXmlWriterWithFallback);
			var html = helpManager.HelpXmlToBrowserHtml(xmlText, initialSelectionHelpLink);

			// Only change html if the search text has not changed
			if (ticks != _ticksLastSearch)
				return;

			ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					uiBrowser.LoadDocument(html);
					// Back is enabled when there are several states, or when the only state
					// differs from the view now shown.
					uiBack.Enabled = pastStates.Count > 1 || pastStates.Count > 0 && pastStates.Peek().CompareKey != GetState().CompareKey;
				});
		}

		/// <summary>
		/// Restarts the timer so the search runs 700 ms after the last keystroke. Clearing the box
		/// after a search that had hits reports longestSearch as abandoned.
		/// </summary>
		private void uiSearch_TextChanged(object sender, EventArgs e)
		{
			if (ignoreNextTextChange)
			{
				ignoreNextTextChange = false;
				return;
			}

			uiSearchTimer.Stop();
			uiSearchTimer.Start();
			if (unrecordedSearch && longestSearch.Length > 0 && uiSearch.Text.Length == 0)
			{
				UsageTrackingCallbacks.TrackHelpItemSearch(longestSearch, HelpSearchResult.AbandonedSearch);
				longestSearch = "";
			}
			unrecordedSearch = true;
		}

		private void ribbonHtmlText_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			// The ribbon's link: anchor opens the help window at its fixed link.
			if (e.Target.StartsWith("link:", StringComparison.Ordinal))
				HelpSystemAccess.ShowHelpBrowserWindow(this, "e42c45735737");
		}

		private void uiBrowser_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			// Every navigation is cancelled because this form handles each scheme itself; any
			// target not handled here is passed to helpManager.HandleBrowserNavigate.
			e.Cancel = true;

			if (e.Target.StartsWith("mailto:", StringComparison.Ordinal))
			{
				ErrorUtils.IgnoreErrors("Opening link may fail", () => { return Process.Start(e.Target); });
				return;
			}

			if (e.Target.StartsWith("link:", StringComparison.Ordinal))
			{
				// Takes the segment after the first slash, e.g. "link:abc/def" becomes "abc/def"
				// and then "def". The state is saved before and after, so back returns to the
				// prior view. Clearing the text restarts the timer through TextChanged, so the
				// timer is stopped to keep it from discarding the new selection.
				string url = e.Target.Substring(5).Split('/')[1];
				SaveState();
				initialSelectionHelpLink = url;
				if (uiSearch.Text != "")
				{
					uiSearch.Text = "";
					uiSearchTimer.Stop();
				}
				PerformSearch(false);
				SaveState();
				return;
			}

			if (e.Target.StartsWith("search:", StringComparison.Ordinal))
			{
				// Expects "search:<link>/<escaped text>", e.g. "search:abc/foo%20bar" gives link
				// "abc" and text "foo bar". A view with that item selected is saved first; then
				// setting the text schedules the search through TextChanged and the timer.
				var url = e.Target.Substring(7).Split('/')[0];
				var search = Uri.UnescapeDataString(e.Target.Substring(7).Split('/')[1]);
				initialSelectionHelpLink = helpManager.FindHelpItemByLink(url, helpManager.Language).TranslationLink;
				SaveState();
				initialSelectionHelpLink = "";
				uiSearch.Text = search;
				SaveState();
				return;
			}

			if (e.Target.StartsWith("edit:", StringComparison.Ordinal))
			{
				Alert.Show("Editing help items from this link has not been implemented");
				return;
			}

			if (e.Target.StartsWith("delete:", StringComparison.Ordinal))
			{
				Alert.Show("Deleting help items from this link has not been implemented");
				return;
			}

			if (e.Target.StartsWith("assessment:", StringComparison.Ordinal))
			{
				// Fields split on colons as action, item link and title; the title's colons and
				// quotes were replaced with delimiters so they survive the split, and are restored
				// here.
				string[] actionLinkInfo = e.Target.Substring(11).Split(new[] { ":" }, StringSplitOptions.None).ToArray();
				string helpItemLink = actionLinkInfo[1];
				string helpItemTitle = actionLinkInfo[2];
				// Inverse of the encoding that was used in the original Javascript encoding
				string helpItemTitleSafe = helpItemTitle.ToUnsafeText().Replace(Helpers.LEFT_ARROW_DELIMITER, ':').Replace(Helpers.RIGHT_SINGLE_QUOTE_DELIM, '\'');
				if (actionLinkInfo[0] == "feedback")
				{
					bool? assessment = helpManager.AssessmentManager.GetAssessment(helpItemLink);
					if (assessment == null)
						Trace.TraceInformation("Unexpected null value from AssessmentManager.GetAssessment()!");
					// A null or false stored assessment selects the title-unhelpful feedback type.
					var feedbackType = assessment != null && (bool)assessment ? FeedbackType.HelpFeedbackTopic : FeedbackType.HelpFeedbackTopicTitleUnhelpful;
					helpManager.ShowFeedbackFormCallback?.Invoke(feedbackType, helpItemTitleSafe);
				}
				else
				{
					string trackHits = "";
					if (actionLinkInfo[0] == "unhelpful")
					{
						// Helpful or unhelpful votes are stored and saved, the item's feedback
						// element is re-rendered in place, and the vote is tracked.
						helpManager.AssessmentManager.SetAssessment(helpItemLink, false);
						trackHits = "Unhelpful";
					}
					else if (actionLinkInfo[0] == "helpful")
					{
						helpManager.AssessmentManager.SetAssessment(helpItemLink, true);
						trackHits = "Helpful";
					}
					helpManager.AssessmentManager.Save();
					IHTMLElement slave = uiBrowser.DocumentHTML.GetElementByID(helpItemLink);
					slave.outerHTML = helpManager.GetUserFeedbackHtml(helpItemLink, helpItemTitle);
					UsageTrackingCallbacks.TrackUsage("HelpFeedback", helpItemTitleSafe, trackHits);
				}
				return;
			}
			// If the help manager handled the target, a pending search counts as used, and it is
			// reported once.
			if (helpManager.HandleBrowserNavigate(this, uiBrowser, e))
			{
				if (unrecordedSearch)
				{
					UsageTrackingCallbacks.TrackHelpItemSearch(uiSearch.Text, HelpSearchResult.ResultUsed);
					unrecordedSearch = false;
				}
				return;
			}
		}

		/// <summary>
		/// Snapshot of the current view; a new object each time, so stack entries are never
		/// aliased.
		/// </summary>
		private BrowserState GetState()
		{
			return new BrowserState
					   {
						   InitialSelection = initialSelectionHelpLink,
						   SearchText = uiSearch.Text
					   };
		}

		private void SetState(BrowserState s)
		{
			initialSelectionHelpLink = s.InitialSelection;

			// Suppresses TextChanged so that restoring the text does not start the timer, which
			// would clear the restored link.
			ignoreNextTextChange = uiSearch.Text != s.SearchText;

			uiSearch.Text = s.SearchText;

			PerformSearch(false);
		}

		private void SaveState()
		{
			// Pushes only when the view differs from the top, so repeated saves of one view add a
			// single entry.
			if (pastStates.Peek().CompareKey != GetState().CompareKey)
				pastStates.Push(GetState());
		}

		private void uiBack_Click(object sender, EventArgs e)
		{
			// If the top equals the current view, it is popped so that Peek yields the previous
			// view; e.g. stack [A, B] showing B pops B and shows A. With a single entry, that
			// entry is re-shown.
			if (pastStates.Count > 1 && pastStates.Peek().CompareKey == GetState().CompareKey)
				pastStates.Pop();
			SetState(pastStates.Peek());
		}

		private void uiSearchTimer_Tick(object sender, EventArgs e)
		{
			// A typed search replaces any selected item, and the new text becomes a history entry
			// before it is searched.
			uiSearchTimer.Stop();
			initialSelectionHelpLink = "";
			SaveState();
			PerformSearch(false);
		}

		private void HelpBrowserForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			Settings.Default.HelpBrowserWindowState = WindowState;
			// A search never reported as found, missed or used is reported as abandoned on close.
			string lastSearch = pastStates.Peek().SearchText;
			if (unrecordedSearch && !string.IsNullOrEmpty(lastSearch))
				UsageTrackingCallbacks.TrackHelpItemSearch(lastSearch, HelpSearchResult.AbandonedSearch);
			// When minimized or maximized, RestoreBounds is stored so the normal window size is
			// kept.
			if (WindowState != FormWindowState.Normal)
				Settings.Default.HelpBrowserBounds = RestoreBounds;
			else
				Settings.Default.HelpBrowserBounds = Bounds;
			Settings.Default.SafeSave();
		}

		private void ZoomLarger()
		{
			Settings.Default.Zoom += 0.05;
			Settings.Default.SafeSave();
			PerformSearch(false);
		}

		private void ZoomSmaller()
		{
			// Zoom moves in steps of 0.05 and shrinks only while above 0.3. Reloading through
			// PerformSearch lets ReadyStateChanged apply the new value.
			if (Settings.Default.Zoom > 0.3)
			{
				Settings.Default.Zoom -= 0.05;
				Settings.Default.SafeSave();
				PerformSearch(false);
			}
		}

		private void ZoomActual()
		{
			Settings.Default.Zoom = 1.0;
			Settings.Default.SafeSave();
			PerformSearch(false);
		}

		private void HelpBrowserForm_KeyDown(object sender, KeyEventArgs e)
		{
			FormZoomer.KeyDown(e, ZoomLarger, ZoomSmaller, ZoomActual);
		}

		/// <summary>
		/// Keeps the help manager's direction in step once it exists; helpManager is still null
		/// while the designer code runs.
		/// </summary>
		public override bool RightToLeftLayout
		{
			get { return base.RightToLeftLayout; }
			set
			{
				base.RightToLeftLayout = value;
				if (helpManager != null)
					helpManager.RightToLeft = value;
			}
		}
		#endregion

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpBrowserForm));
			this.uiSearch = new System.Windows.Forms.TextBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.uiBrowser = new quavitra.HtmlEditorAdaptorWithoutWsPreWrapAndWithPrintAndFindDialogEnabled();
			this.uiBack = new System.Windows.Forms.Button();
			this.ribbonIcon = new System.Windows.Forms.PictureBox();
			this.ribbonHtmlText = new quavitra.HtmlEditableTextBox();
			this.uiSearchTimer = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ribbonIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// uiSearch
			// 
			this.uiSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.uiSearch.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uiSearch.Location = new System.Drawing.Point(32, 2);
			this.uiSearch.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
			this.uiSearch.Name = "uiSearch";
			this.uiSearch.Size = new System.Drawing.Size(508, 21);
			this.uiSearch.TabIndex = 0;
			this.uiSearch.TextChanged += new System.EventHandler(this.uiSearch_TextChanged);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(540, 5);
			this.pictureBox1.Margin = new System.Windows.Forms.Padding(0, 2, 2, 2);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(15, 15);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 1;
			this.pictureBox1.TabStop = false;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.uiSearch, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.uiBrowser, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.pictureBox1, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.uiBack, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.ribbonIcon, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.ribbonHtmlText, 1, 1);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(9, 10);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(557, 496);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.flowLayoutPanel1.AutoSize = true;
			this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanel1, 3);
			this.flowLayoutPanel1.Location = new System.Drawing.Point(2, 481);
			this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(553, 13);
			this.flowLayoutPanel1.TabIndex = 3;
			// 
			// uiBrowser
			// 
			this.uiBrowser.AcceptsReturn = true;
			this.uiBrowser.AcceptsTab = false;
			this.uiBrowser.AlwaysCancelDefaultNavigation = false;
			this.uiBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.uiBrowser.BackColor = System.Drawing.Color.White;
			this.uiBrowser.ChangeCookie = ((uint)(0u));
			this.tableLayoutPanel1.SetColumnSpan(this.uiBrowser, 3);
			this.uiBrowser.ContentType = "text/html";
			this.uiBrowser.CurrentElement = null;
			this.uiBrowser.DefaultPreamble = quavitra.EncodingType.UTF8;
			this.uiBrowser.DocumentEncoding = quavitra.EncodingType.Unicode;
			this.uiBrowser.IsActivationEnabled = true;
			this.uiBrowser.IsActiveContentEnabled = true;
			this.uiBrowser.IsAutoCompleteEnabled = false;
			this.uiBrowser.IsContextMenuEnabled = true;
			this.uiBrowser.IsDesignMode = false;
			this.uiBrowser.IsDivOnEnter = false;
			this.uiBrowser.IsScrollBarShown = true;
			this.uiBrowser.Location = new System.Drawing.Point(2, 87);
			this.uiBrowser.Margin = new System.Windows.Forms.Padding(2);
			this.uiBrowser.MultiLineTextWraps = false;
			this.uiBrowser.Name = "uiBrowser";
			this.uiBrowser.NeedsActivation = false;
			this.uiBrowser.OpenLinksInNewWindow = false;
			this.uiBrowser.OptionKeyPath = null;
			this.uiBrowser.PreventScrollWhenVisible = false;
			this.uiBrowser.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.uiBrowser.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
			this.uiBrowser.SelectionBullets = false;
			this.uiBrowser.SelectionFont = null;
			this.uiBrowser.SelectionNumbering = false;
			this.uiBrowser.Size = new System.Drawing.Size(553, 390);
			this.uiBrowser.TabIndex = 3;
			this.uiBrowser.WhiteSpacePreWrap = false;
			this.uiBrowser.Zoom = 1D;
			this.uiBrowser.BeforeNavigate += new quavitra.BeforeNavigateEventHandler(this.uiBrowser_BeforeNavigate);
			// 
			// uiBack
			// 
			this.uiBack.AutoSize = true;
			this.uiBack.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.uiBack.Image = ((System.Drawing.Image)(resources.GetObject("uiBack.Image")));
			this.uiBack.Location = new System.Drawing.Point(2, 2);
			this.uiBack.Margin = new System.Windows.Forms.Padding(2);
			this.uiBack.Name = "uiBack";
			this.uiBack.Size = new System.Drawing.Size(21, 21);
			this.uiBack.TabIndex = 4;
			this.uiBack.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.uiBack.UseVisualStyleBackColor = true;
			this.uiBack.Click += new System.EventHandler(this.uiBack_Click);
			// 
			// ribbonIcon
			// 
			this.ribbonIcon.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.ribbonIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.ribbonIcon.Location = new System.Drawing.Point(0, 25);
			this.ribbonIcon.Margin = new System.Windows.Forms.Padding(0);
			this.ribbonIcon.Name = "ribbonIcon";
			this.ribbonIcon.Size = new System.Drawing.Size(30, 60);
			this.ribbonIcon.TabIndex = 6;
			this.ribbonIcon.TabStop = false;
			// 
			// ribbonHtmlText
			// 
			this.ribbonHtmlText.AcceptsReturn = false;
			this.ribbonHtmlText.AcceptsTab = false;
			this.ribbonHtmlText.AlwaysCancelDefaultNavigation = false;
			this.ribbonHtmlText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.ribbonHtmlText.AutoSize = true;
			this.ribbonHtmlText.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ribbonHtmlText.BackColor = System.Drawing.Color.White;
			this.ribbonHtmlText.ChangeCookie = ((uint)(0u));
			this.ribbonHtmlText.ContentType = "text/html";
			this.ribbonHtmlText.CurrentElement = null;
			this.ribbonHtmlText.DefaultPreamble = quavitra.EncodingType.UTF8;
			this.ribbonHtmlText.DocumentEncoding = quavitra.EncodingType.Unicode;
			this.ribbonHtmlText.IsActivationEnabled = true;
			this.ribbonHtmlText.IsActiveContentEnabled = true;
			this.ribbonHtmlText.IsAutoCompleteEnabled = false;
			this.ribbonHtmlText.IsContextMenuEnabled = false;
			this.ribbonHtmlText.IsDesignMode = false;
			this.ribbonHtmlText.IsDivOnEnter = false;
			this.ribbonHtmlText.IsScrollBarShown = false;
			this.ribbonHtmlText.Location = new System.Drawing.Point(30, 25);
			this.ribbonHtmlText.Margin = new System.Windows.Forms.Padding(0);
			this.ribbonHtmlText.MultiLineTextWraps = false;
			this.ribbonHtmlText.Name = "ribbonHtmlText";
			this.ribbonHtmlText.NeedsActivation = false;
			this.ribbonHtmlText.OpenLinksInNewWindow = false;
			this.ribbonHtmlText.OptionKeyPath = null;
			this.ribbonHtmlText.PreventScrollWhenVisible = false;
			this.ribbonHtmlText.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.ribbonHtmlText.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
			this.ribbonHtmlText.SelectionBullets = false;
			this.ribbonHtmlText.SelectionFont = null;
			this.ribbonHtmlText.SelectionNumbering = false;
			this.ribbonHtmlText.Size = new System.Drawing.Size(510, 60);
			this.ribbonHtmlText.TabIndex = 99;
			this.ribbonHtmlText.TabStop = false;
			this.ribbonHtmlText.WhiteSpacePreWrap = true;
			this.ribbonHtmlText.Zoom = 1D;
			this.ribbonHtmlText.BeforeNavigate += new quavitra.BeforeNavigateEventHandler(this.ribbonHtmlText_BeforeNavigate);
			// 
			// uiSearchTimer
			// 
			this.uiSearchTimer.Interval = 700;
			this.uiSearchTimer.Tick += new System.EventHandler(this.uiSearchTimer_Tick);
			// 
			// HelpBrowserForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(575, 516);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(2);
			this.MinimumSize = new System.Drawing.Size(300, 300);
			this.Name = "HelpBrowserForm";
			this.Text = "Help";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HelpBrowserForm_FormClosing);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HelpBrowserForm_KeyDown);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ribbonIcon)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
