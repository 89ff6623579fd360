/*
 * Shows a USFM text in one or two panes and marks its differences against a second text fetched
 * through getText2. LoadUsfm fetches the second text and builds one converter per pane. Each
 * converter calls back into ConvertUsfmToDiffXmlNew or ConvertUsfmToDiffXmlOld, and both callbacks
 * read the shared cachedDiffTokens. CreateDiffTokens fills that list and rebuilds it only when
 * pane 1's text or the verse-text mode has changed. Display options are kept in fields and pushed
 * into the converters' XSL parameters by SetupXslParams; between BeginUpdate and EndUpdate the
 * setters skip reloading, so one EndUpdate applies them all. A reference change in either pane is
 * copied to the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Paratext.Base.AutoReplace;
using Paratext.Base.ScriptureEditor;
using Paratext.Data;
using Paratext.Data.UsfmDiff;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Base.UsfmDiff
{
	/// <summary>
	/// UsfmEditor version which loads two texts and diffs them
	/// </summary>
	internal class DiffLoadableUsfmEditor : LoadableUsfmEditor, IDisposable
	{
		#region Constructors

		/// <summary>
		/// Pane 1 events are always subscribed, but pane 2's only when it is given, because
		/// usfmPane2 may be null. Dispose must be called to detach these handlers.
		/// </summary>
		public DiffLoadableUsfmEditor(ScrText scrText, ScriptureView view, IGetText getText2,
			UsfmSinglePaneControl usfmPane1, UsfmSinglePaneControl usfmPane2)
		{
			this.getText2 = getText2;
			this.view = view;
			this.scrText = scrText;
			this.usfmPane2 = usfmPane2;
			this.usfmPane1 = usfmPane1;

			usfmPane1.FocusNotify += usfmPane1_FocusNotify;
			usfmPane1.UsfmChanged += UsfmPane1_UsfmChanged;
			usfmPane1.ReferenceChanged += UsfmPane1_ReferenceChanged;

			if (usfmPane2 != null)
			{
				usfmPane2.ReferenceChanged += UsfmPane2_ReferenceChanged;
			}
		}
		#endregion

		#region Private members

		private readonly UsfmSinglePaneControl usfmPane1;
		private readonly UsfmSinglePaneControl usfmPane2;
		private readonly IGetText getText2;
		private readonly ScrText scrText;
		private readonly ScriptureView view;
		/// <summary>
		/// Each converter gets its own list of annotation sources, and both start disabled.
		/// ShowInvisibleCharacters toggles them by index, so index 0 must stay the zero-width
		/// source and index 1 the auto-replace source.
		/// </summary>
		private readonly List<AnnotationSource> converter1Sources = new List<AnnotationSource>
			{ new ZeroWidthCharacterMarkupSource(false), new AutoReplaceAnnotationSource {Enabled = false} };
		private readonly List<AnnotationSource> converter2Sources = new List<AnnotationSource>
			{ new ZeroWidthCharacterMarkupSource(false), new AutoReplaceAnnotationSource {Enabled = false} };
		private DiffViewUsfmXhtmlConverter converter1;
		private DiffViewUsfmXhtmlConverter converter2;

		private string usfm2;
		private bool updateInProgress;
		private ScrStylesheet scrStylesheet;

		/// <summary>
		/// cachedUsfm1 is the pane 1 text that cachedDiffTokens were computed from. LoadUsfm clears
		/// both, so the next conversion recomputes.
		/// </summary>
		private string cachedUsfm1;
		private List<DiffToken> cachedDiffTokens;
		private bool byChapter = true;

		private bool doubleSpaced;
		private bool hideUnchangedPara;
		private bool showOnlyVerseText;
		private bool prevShowOnlyVerseText;
		private bool hideRemovedText;
		private bool firstOlderThenSecond;
		private ThreeWayState showInvisibleCharacters;
		private bool referenceChangeInProgress;
		#endregion

		#region public methods

		public event EventHandler<FocusNotifyEventArgs> FocusNotify = delegate { };

		public bool UserCanEdit
		{
			set { usfmPane1.UserCanEdit = value; }
		}

		public bool LockHeld
		{
			set { usfmPane1.LockHeld = value; }
		}

		public object Usfm
		{
			get { return usfmPane1.Usfm; }
			set { usfmPane1.Usfm = value; }
		}

		public ThreeWayState ShowInvisibleCharacters
		{
			set
			{
				// Option2 enables the zero-width markup and Option1 enables the auto-replace
				// annotation; any other state disables both.
				showInvisibleCharacters = value;
				((ZeroWidthCharacterMarkupSource)converter1Sources[0]).Enabled = showInvisibleCharacters == ThreeWayState.Option2;
				((ZeroWidthCharacterMarkupSource)converter2Sources[0]).Enabled = showInvisibleCharacters == ThreeWayState.Option2;
				((AutoReplaceAnnotationSource)converter1Sources[1]).Enabled = showInvisibleCharacters == ThreeWayState.Option1;
				((AutoReplaceAnnotationSource)converter2Sources[1]).Enabled = showInvisibleCharacters == ThreeWayState.Option1;
				if (converter1 != null && !updateInProgress)
					Reload();
			}
		}

		public void BeginUpdate()
		{
			updateInProgress = true;
		}

		public void EndUpdate(bool reload)
		{
			// Clears the batching flag and then pushes every option into the converters,
			// reformatting the panes only when reload is true.
			updateInProgress = false;
			SetupXslParams(reload);
		}

		public void LoadUsfm(VerseRef baseVerseRef, object usfm)
		{
            VerseRef usfmVerseRef = baseVerseRef;
			// Only the reference passed to getText2 gets a null versification; baseVerseRef is
			// still used for the stylesheet, the converters and the panes.
			usfmVerseRef.Versification = null;

            usfm = usfm.ToString();
			usfm2 = getText2.GetText(usfmVerseRef, byChapter, true);
			cachedUsfm1 = null;
			cachedDiffTokens = null;
			scrStylesheet = scrText.ScrStylesheet(baseVerseRef.BookNum);

			// Pane 1's converter also runs in verse-text-only mode when there is no second pane,
			// even if showOnlyVerseText is false.
			converter1 = new DiffViewUsfmXhtmlConverter(view, scrText, baseVerseRef, converter1Sources, ConvertUsfmToDiffXmlNew, showOnlyVerseText || usfmPane2 == null);
			converter2 = new DiffViewUsfmXhtmlConverter(view, scrText, baseVerseRef, converter2Sources, ConvertUsfmToDiffXmlOld, showOnlyVerseText);
			// Passes false because the parameters only need to be set here; the LoadUsfm calls
			// below do the rendering.
			SetupXslParams(false);

			// Both panes receive the same usfm. Pane 2's view is built from the shared diff
			// tokens, and ConvertUsfmToDiffXmlOld uses its own input only when pane 1 has no text.
			usfmPane1.LoadUsfm(scrText, view, converter1, scrStylesheet, baseVerseRef, usfm);
			if (usfmPane2 != null) // In print mode usfmPane2 is null
				usfmPane2.LoadUsfm(scrText, view, converter2, scrStylesheet, baseVerseRef, usfm);
		}

		public List<DiffToken> CurrentDiffTokens
		{
			get { return cachedDiffTokens; }
		}

		#endregion

		#region Public properties

		[Browsable(false)]
		[ReadOnly(true)]
		public bool ByChapter
		{
			set { byChapter = value; }
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public bool FirstTextOlderThenSecond
		{
			set { firstOlderThenSecond = value; }
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public bool DoubleSpaced
		{
			set
			{
				doubleSpaced = value;
				if (!updateInProgress)
					SetupXslParams(true);
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public bool HideUnchangedPara
		{
			set
			{
				hideUnchangedPara = value;
				if (!updateInProgress)
					SetupXslParams(true);
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public bool ShowOnlyVerseText
		{
			set
			{
				// The previous value is kept so that CreateDiffTokens recomputes when the mode
				// flips, even if pane 1's text is unchanged.
				prevShowOnlyVerseText = showOnlyVerseText;
				showOnlyVerseText = value;
				if (!updateInProgress)
				{
					Reload();
				}
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public bool HideRemovedText
		{
			set
			{
				hideRemovedText = value;
				if (!updateInProgress)
					SetupXslParams(true);
			}
		}

		#endregion

		#region Event Handlers

		private void UsfmPane1_UsfmChanged(object sender, EventArgs e)
		{
			// Runs only when a second text, a second pane and pane 1 text all exist. Tokens are
			// recomputed at once, while pane 2's redraw is deferred through ReformatLater(1000).
			if (usfm2 != null && usfmPane2 != null && usfmPane1.Usfm != null)
			{
				CreateDiffTokens(usfmPane1.Usfm.ToString());
				usfmPane2.ReformatLater(1000);
			}
		}

		private void usfmPane1_FocusNotify(object sender, FocusNotifyEventArgs e)
		{
			FocusNotify(this, e);
		}

		private void UsfmPane1_ReferenceChanged(object sender, EventArgs e)
		{
			if (usfmPane2 == null)
				return;
			NotifyReferenceChanged(usfmPane1, usfmPane2);
		}


		private void UsfmPane2_ReferenceChanged(object sender, EventArgs e)
		{
			NotifyReferenceChanged(usfmPane2, usfmPane1);
		}

		private void NotifyReferenceChanged(UsfmSinglePaneControl srcPane,
			UsfmSinglePaneControl destPane)
		{
			// Setting destPane.Reference raises that pane's ReferenceChanged, which would call
			// back here in the other direction. The flag stops that echo, and finally resets it
			// even if the setter throws.
			if (referenceChangeInProgress)
				return;
			referenceChangeInProgress = true;

			try
			{
				destPane.Reference = srcPane.Reference;
			}
			finally
			{
				referenceChangeInProgress = false;
			}
		}
		#endregion

		#region Private methods

		private void SetupXslParams(bool reformat)
		{
			if (converter1 != null)
			{
				converter1.XslParams["ExtraParaStyle"] = doubleSpaced ? "line-height:2;" : "";
				converter1.XslParams["HideUnchangedPara"] = hideUnchangedPara;
				// With two panes, each pane hides the opposite operation; for example,
				// firstOlderThenSecond true makes pane 1 hide "add" and pane 2 hide "remove". With
				// one pane, hideRemovedText chooses between "remove" and "none".
				if (usfmPane2 != null)
					converter1.XslParams["HideDiffOp"] = firstOlderThenSecond ? "add" : "remove";
				else
					converter1.XslParams["HideDiffOp"] = hideRemovedText ? "remove" : "none";
			}
			if (converter2 != null)
			{
				if (usfmPane2 != null)
				{
					converter2.XslParams["ExtraParaStyle"] = doubleSpaced ? "line-height:2;" : "";
					converter2.XslParams["HideUnchangedPara"] = hideUnchangedPara;
				}
				if (usfmPane2 != null)
					converter2.XslParams["HideDiffOp"] = firstOlderThenSecond ? "remove" : "add";
				else
					converter2.XslParams["HideDiffOp"] = "none";

			}
			if (reformat)
				Reload();
		}

		private void Reload()
		{
			usfmPane1.ReformatNow();
			if (usfmPane2 != null)
				usfmPane2.ReformatNow();
		}

		private XmlDocument ConvertUsfmToDiffXmlNew(string usfm1)
		{
			// Pane 1's callback recomputes tokens from the text being rendered. It passes
			// !firstOlderThenSecond where ConvertUsfmToDiffXmlOld passes firstOlderThenSecond, so
			// the two panes render opposite sides of one token list.
			CreateDiffTokens(usfm1);

			var diffToXml = new DiffToXml(!firstOlderThenSecond, "add", "remove");
			return diffToXml.ConvertToXmlDocument(cachedDiffTokens);
		}

		private XmlDocument ConvertUsfmToDiffXmlOld(string newUsfm2)
		{
			// Computes tokens only if none exist yet, falling back to the rendered text when pane
			// 1 has no USFM.
			if (cachedDiffTokens == null)
            {
                string oldUsfm1 = usfmPane1.Usfm?.ToString() ?? newUsfm2;
                CreateDiffTokens(oldUsfm1);
			}

			var diffToXml = new DiffToXml(firstOlderThenSecond, "add", "remove");
			return diffToXml.ConvertToXmlDocument(cachedDiffTokens);
		}

		private void CreateDiffTokens(string usfm1)
		{
			// The comparison ignores direction markers and extra white space, so edits that change
			// only those reuse the cached tokens.
			Boolean go_with_diff = ! StringUtils.SameIgnoringDirectionMarkersAndExtraWhiteSpace( usfm1, cachedUsfm1 );
			if ( go_with_diff || prevShowOnlyVerseText != showOnlyVerseText )
			{
				string fromUsfm;
				string toUsfm;
				// When firstOlderThenSecond is true, pane 1's text is the "from" side and the
				// second text is the "to" side; otherwise the two are swapped.
				if (firstOlderThenSecond)
				{
					fromUsfm = usfm1;
					toUsfm = usfm2;
				}
				else
				{
					fromUsfm = usfm2;
					toUsfm = usfm1;
				}

				cachedDiffTokens = DiffToken.DiffUsfm(scrStylesheet, scrText, usfmPane1.Reference,
					fromUsfm, toUsfm, showOnlyVerseText, true);
				cachedUsfm1 = usfm1;
			}
			else if (cachedDiffTokens == null)
			{
				// When the text matches the cache but no tokens exist yet, an empty list is stored
				// so that the converters always get a list.
				cachedDiffTokens = new List<DiffToken>();
			}
		}

		public void Dispose()
		{
			usfmPane1.FocusNotify -= usfmPane1_FocusNotify;
			usfmPane1.UsfmChanged -= UsfmPane1_UsfmChanged;
			usfmPane1.ReferenceChanged -= UsfmPane1_ReferenceChanged;

			if (usfmPane2 != null)
				usfmPane2.ReferenceChanged -= UsfmPane2_ReferenceChanged;

		}
		#endregion
	}
}
