/*
 * Base UserControl that hosts an HTML editor adaptor docked to fill it. It loads a page built from
 * the subclass's BaseHtml template. SetupInternal fills in the placeholders for CSS, print CSS,
 * body and script, then loads the page on the UI thread. The ready-state handler waits for
 * "loading" and then "complete" before it calls HandleSetupComplete, marks setup as done and runs
 * any actions that Perform queued. Zoom goes through a handler that can be replaced; the default
 * handler queues itself through Perform so that it applies once the body exists.
 */
namespace Paratext.FormattedEditor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using quavitra;
    using Adaptor;
    using NetLoc;
    using PtxUtils.Progress;
    using PtxUtils.Extensions;

    public abstract class DisplayControlBase : UserControl
    {
        #region Variables
        private readonly HtmlEditorAdaptorWithoutWsPreWrap uiHtmlEditor;
        /// <summary>
        /// The MinimumSize override reads and writes only this field.
        /// </summary>
        private Size minimumSize = new Size (0, 0);
        private string css;
        private bool setupComplete;
        /// <summary>
        /// This flag makes the handler ignore a "complete" state that arrives before this load's
        /// "loading" state.
        /// </summary>
        private bool loadingStarted;
        private double zoom = 1;
        /// <summary>
        /// These actions run in insertion order, once, when the next load completes, and the list
        /// is then cleared.
        /// </summary>
        private readonly List<ThreadStart> postSetupActions = new List<ThreadStart>();
        private ApplyZoomHandler applyZoom = null;
        #endregion

        #region Custom types
        public delegate void ApplyZoomHandler();
        #endregion

        #region Abstract properties and methods
        public abstract string BaseHtml {get;}
        protected abstract void HandleSetupComplete();
        #endregion

        #region Constructor
        protected DisplayControlBase () :
            this (null)
        {}

        protected DisplayControlBase (ApplyZoomHandler handleZoom)
        {
            RightToLeft = RightToLeft.No;
            InitializeComponent();
            this.Ctrl();
            
            uiHtmlEditor = new HtmlEditorAdaptorWithoutWsPreWrap (new FirefoxHtmlEditorOptions { CopyPasteImplementation = new HtmlFormCopyPasteImplementation() });
            uiHtmlEditor.Dock = DockStyle.Fill;
            Controls.Add (uiHtmlEditor);

            // At design time the browser is hidden and the control is painted white instead.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                uiHtmlEditor.Visible = false;
                BackColor = Color.White;
            }

            // A null handler selects DefaultApplyZoom.
            applyZoom = handleZoom ?? DefaultApplyZoom;
        }

        #endregion

        #region Properties
        [Browsable (false), ReadOnly (true)]
        public double Zoom
        {
            get { return zoom; }

            set
            {
                zoom = value;
                // The handler runs on every set. With the default handler, a set that happens
                // before setup completes is queued and applies the value held when it runs.
                applyZoom();
            }
        }

        [Browsable (false), ReadOnly (true)]
        public string Javascript { get; set; }

        public IHtmlEditorAdaptor HtmlEditor => uiHtmlEditor;
        protected bool SetupComplete => setupComplete;
        [DefaultValue (false)]
        public bool IsContextMenuEnabled
        {
            get { return uiHtmlEditor.IsContextMenuEnabled; }
            set { uiHtmlEditor.IsContextMenuEnabled = value; }
        }
        #endregion

        #region Internal properties
        [Browsable (false)]
        public string Css => css;
        #endregion

        #region Methods
        /// <summary>
        /// An action runs immediately only after the current load has completed. Because
        /// SetupInternal clears setupComplete, actions passed in during a reload wait for the new
        /// document.
        /// </summary>
        public void Perform (ThreadStart action)
        {
            if (setupComplete)
            {
                action();
                return;
            }
            postSetupActions.Add (action);
        }

        public string GetHtmlSource ()
        {
            if (!uiHtmlEditor.IsDocumentLoaded)
                return string.Empty;
            var body = uiHtmlEditor.HtmlDocument2.GetBody();
            if (body == null)
                return string.Empty;
            // The page is rebuilt from the template using the CSS from the last setup and the live
            // body HTML. The print CSS, the right-to-left direction and the script placeholder are
            // not filled in here. The method returns an empty string when no document or body
            // exists.
            return BaseHtml.Replace ("{$CSS}", css).Replace ("<!-- body -->", uiHtmlEditor.HtmlDocument2.GetBody().innerHTML);
        }

        public void ChangeCss (string newCss)
        {
            // Item takes its index as a ref object, and index 0 selects the first style sheet. The
            // css field is not updated, so GetHtmlSource keeps emitting the CSS from the last
            // setup.
            object cssIndex = 0;
            var sheet = (IHTMLStyleSheet)uiHtmlEditor.HtmlDocument2.GetStyleSheets().Item (ref cssIndex);
            sheet.SetCssText (newCss);
        }
        #endregion

        #region Internal methods
        private void DefaultApplyZoom()
        {
            Perform (() =>
            {
                // Invariant formatting keeps a zoom of 1.25 as "1.25" rather than "1,25" in
                // cultures that use a decimal comma. The null-conditionals skip the call when
                // there is no document or body.
                uiHtmlEditor.HtmlDocument2?.GetBody()?.style.SetAttribute (
                    "zoom",
                    zoom.ToString (CultureInfo.InvariantCulture), 0);
            });
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Returning true marks F5 as processed, so it goes no further as a dialog key.
            if (keyData == Keys.F5)
                return true;
            return base.ProcessDialogKey(keyData);
        }
        #endregion

        #region Overrides of UserControl

        public override Size MinimumSize
        {
            get { return minimumSize; }
            set { minimumSize = value; }
        }

        #endregion

        #region Methods
        protected void SetupInternal (string newCss, string printCss = null, string initialHtml = null)
        {
            css = newCss;
            // Removing the handler before adding it keeps repeated setups from attaching it twice.
            // The handler also detaches itself after the document completes.
            uiHtmlEditor.ReadyStateChanged -= uiHtmlEditor_ReadyStateChanged;
            uiHtmlEditor.ReadyStateChanged += uiHtmlEditor_ReadyStateChanged;
            var baseHtml = new StringBuilder (BaseHtml);
            // The direction attribute is inserted only when the control itself is right-to-left.
            if (RightToLeft == RightToLeft.Yes)
                baseHtml.Replace ("<html", "<html dir='rtl'");

            baseHtml.Replace ("{$CSS}", newCss);
            // A placeholder whose value is null, or empty for the body and script, stays in the
            // page as it is.
            if (printCss != null)
                baseHtml.Replace ("{$PrintCss}", printCss);
            if (! string.IsNullOrEmpty (initialHtml))
                baseHtml.Replace ("<!-- body -->", initialHtml);
            if (!string.IsNullOrEmpty(Javascript))
                baseHtml.Replace("<!-- {$Script} -->", Javascript);
            // Resetting both flags makes readiness tracking start over for the new document, and
            // Perform queues from this point on.
            setupComplete = false;
            loadingStarted = false;
            // The script is loaded as part of the page and also executed after LoadDocument. Zoom
            // is applied inside the same UI-thread call.
            ProgressUtils.InvokeOnUIThread (() =>
            {
                uiHtmlEditor.LoadDocument (baseHtml.ToString());
                if (!string.IsNullOrEmpty(Javascript))
                    uiHtmlEditor.ExecuteJavascript (Javascript);
                applyZoom();
            });
        }

        private void uiHtmlEditor_ReadyStateChanged (object sender, ReadyStateChangedEventArgs e)
        {
            // "Uninitialized", (externalSetup) "Editable", "Loading", "Interactive", "Complete"
            if (e.ReadyState == "loading")
            {
                loadingStarted = true;
                return;
            }

            // Example: the sequence "loading", "interactive", "complete" finishes setup, but a
            // lone "complete" without a preceding "loading" does nothing.
            if (!loadingStarted || e.ReadyState != "complete")
                return;

            // HandleSetupComplete runs while setupComplete is still false, so any Perform call it
            // makes is queued and then run by the loop below. Actions that call Perform during the
            // loop run immediately instead.
            HandleSetupComplete();
            setupComplete = true;
            foreach (var action in postSetupActions)
                action();
            postSetupActions.Clear();
            // SetupInternal subscribes again on the next setup.
            uiHtmlEditor.ReadyStateChanged -= uiHtmlEditor_ReadyStateChanged;
        }
        #endregion

        #region Overrides of Component

        protected override void Dispose (bool disposing)
        {
            // Clearing the flag makes any later Perform call queue instead of touching the
            // disposed editor.
            if (disposing)
                setupComplete = false;
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion

    }
}
