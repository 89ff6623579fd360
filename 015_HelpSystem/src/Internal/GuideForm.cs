/*
 * Shows a help guide in a tool window docked beside another form, and puts numbered step badges on
 * that form's controls. The constructor hooks the guided form's move, size, visibility, parent and
 * focus events, plus its host form's events if it is embedded, and places the guide with
 * ArrangeForm. On Shown the guide text is turned into HTML and loaded into the editor. The guided
 * form's client rectangle is then recorded, GuideStepControl badges are created from the guidestep
 * elements, and the guided form is moved or shrunk to make room. Later events reposition the guide
 * and badges, and Dispose unhooks everything and restores the guided form's size if it was
 * changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using Paratext.Data;
using Paratext.Data.Feedback;
using Paratext.Data.Themes;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using NetLoc;

namespace HelpSystem.Internal
{
    [WMClass("paratext9", "ParatextGuideWindow")]
    internal class GuideForm : Form, IGuideWindow
    {
        private readonly Form guidedForm;
        private readonly string guidedFormName;
        private readonly HelpManager helpManager;
        /// <summary>
        /// When false, PutGuideAndFormOnScreen never resizes the guided form, though it may still
        /// shift it sideways.
        /// </summary>
        private readonly bool allowResizeGuidedForm;
        private readonly List<GuideStepControl> guideStepControls = new List<GuideStepControl>();
        /// <summary>
        /// Set in GuideForm_Shown and read by AddGuideSteps, so the steps can only be added after
        /// the guide has been loaded.
        /// </summary>
        private string guideXml;
        /// <summary>
        /// Restored in Dispose, but only when guidedFormResizedToFitGuide is set; a form that was
        /// only moved keeps its new position.
        /// </summary>
        private Rectangle originalGuidedFormBounds;
        /// <summary>
        /// Captured in Shown before PutGuideAndFormOnScreen can shrink the form; step badges use it
        /// to mirror positions in right-to-left layouts.
        /// </summary>
        private Rectangle originalClientRect;
        private bool guidedFormResizedToFitGuide;
        /// <summary>
        /// The guided form's top-level host when the guided form is embedded in another form;
        /// tracked so its handlers can be removed later.
        /// </summary>
        private Form topmostForm;
        /// <summary>
        /// Fixed at construction, so a later change of UI direction does not move an open guide to
        /// the other side.
        /// </summary>
        private readonly bool rtl;
        /// <summary>
        /// Idle-action handler from InvokeLaterOnIdle; it is handed back on each size change and
        /// cleared once the action runs.
        /// </summary>
        private EventHandler resizeOnIdleEvent;
        private IContainer components;
        private quavitra.HtmlEditorAdaptorWithoutWsPreWrap uiHtmlEditor;

        private GuideForm()
        {
            InitializeComponent();
            ParatextLocalizer.Ctrl(this);
        }

        /// <summary>
        /// rtl must be assigned before the final ArrangeForm call, because ArrangeForm uses it to
        /// choose which side of the guided form to use.
        /// </summary>
        public GuideForm(Form guidedForm, string guidedFormName, bool allowResizeGuidedForm) : this()
        {
            helpManager = HelpSystemAccess.HelpManagerInternal;
            this.guidedForm = guidedForm;
            this.guidedFormName = guidedFormName;
            this.allowResizeGuidedForm = allowResizeGuidedForm;
            helpManager.RightToLeft = this.RightToLeftLayout;

            guidedForm.LocationChanged += guidedForm_LocationChanged;
            guidedForm.SizeChanged += guidedForm_SizeChanged;
            guidedForm.VisibleChanged += guidedForm_VisibleChanged;
            guidedForm.ParentChanged += GuidedForm_ParentChanged;
            guidedForm.Activated += GuidedForm_Activated;
            guidedForm.Deactivate += GuidedForm_Deactivate;

            // An embedded form's own LocationChanged does not fire when its host window moves, so
            // the host's move and size events are hooked as well.
            if (guidedForm.TopLevelControl is Form t && guidedForm != t)
            {
                topmostForm = t;
                topmostForm.LocationChanged += guidedForm_LocationChanged;
                topmostForm.SizeChanged += guidedForm_SizeChanged;
            }

            rtl = Localizer.RightToLeft;

            ArrangeForm();
        }

        /// <summary>
        /// Queued so the check runs after the deactivation completes; the guide stays visible only
        /// if focus went into the guide itself.
        /// </summary>
        private void GuidedForm_Deactivate(object sender, EventArgs e)
        {
            ProgressUtils.InvokeLaterOnUIThread(() => this.Visible = this.ContainsFocus);
        }

        private void GuidedForm_Activated(object sender, EventArgs e)
        {
            ProgressUtils.InvokeLaterOnUIThread(() => 
            {
                Visible = guidedForm.ContainsFocus;
            });
        }

        /// <summary>
        /// Builds a name-to-control map of the whole guided form and attaches a badge for each
        /// guidestep whose control attribute matches a key. Steps that name no control, or an
        /// unknown one, are skipped. A missing attribute reads as an empty string, and the map
        /// never holds an empty key.
        /// </summary>
        private void AddGuideSteps()
        {
            var controlsByName = new Dictionary<string, Control>();
            GuideStepControl.GetAllControlsByName(controlsByName, guidedForm, "");
            var xpathDoc = new XPathDocument(new StringReader(guideXml));
            XPathNavigator nav = xpathDoc.CreateNavigator();
            foreach (XPathNavigator stepNav in nav.Select("//guidestep"))
            {
                string controlName = stepNav.GetAttribute("control", "");
                string stepLabel = stepNav.GetAttribute("label", "");
                if (controlsByName.ContainsKey(controlName))
                {
                    var gsControl = new GuideStepControl(guidedForm, controlsByName[controlName], stepLabel);
                    guideStepControls.Add(gsControl);
                    gsControl.Attach(originalClientRect);
                }
            }
        }

        private void RemoveGuideSteps()
        {
            foreach (GuideStepControl gsControl in guideStepControls)
                gsControl.Detach();

            guideStepControls.Clear();
        }

        /// <summary>
        /// Showing the guide must not take focus from the guided form; otherwise the Deactivate
        /// handler would immediately hide it.
        /// </summary>
        protected override bool ShowWithoutActivation => true;

        public string GuidedFormName => guidedFormName;

        /// <summary>
        /// Rebinds the host-form subscriptions when the guided form is re-parented. A null parent
        /// returns early and leaves the current subscriptions untouched.
        /// </summary>
        private void GuidedForm_ParentChanged(object sender, EventArgs e)
        {
            // Do stuff in response to guided form's parent changing.
            if (guidedForm.Parent == null)
                return;

            // Keep screen position synched with guided form.
            if (topmostForm != null)
            {
                topmostForm.LocationChanged -= guidedForm_LocationChanged;
                topmostForm.SizeChanged -= guidedForm_SizeChanged;
                topmostForm = null;
            }

            if (guidedForm.TopLevelControl is Form t && t != guidedForm)
            {
                topmostForm = t;
                topmostForm.LocationChanged += guidedForm_LocationChanged;
                topmostForm.SizeChanged += guidedForm_SizeChanged;
                // The guide is owned by the guided form only in the embedded case.
                Owner = guidedForm;
            }

            // Guide should be visible if the guided form or guide form has focus
            // Delay visibility update since it otherwise goes too soon and messes up guide formatting.
            ProgressUtils.InvokeLaterOnUIThread(() =>
            {
                ArrangeForm();
                Visible = guidedForm.ContainsFocus || ContainsFocus;
            });
        }

        /// <summary>
        /// Hiding takes effect at once, while showing is queued so it happens after the guided form
        /// has finished appearing.
        /// </summary>
        private void guidedForm_VisibleChanged(object sender, EventArgs e)
        {
            if (Disposing)
                return;
            
            if (!guidedForm.Visible)
            {
                Visible = false;
                return;
            }
            
            ProgressUtils.InvokeLaterOnUIThread(() => Visible = true);
        }
        
        private void guidedForm_SizeChanged(object sender, EventArgs e)
        {
            // On the Cinnamon desktop, minimizing the guided form closes the guide rather than
            // leaving it on screen.
            if (Platform.IsCinnamonDesktop && (guidedForm.WindowState == FormWindowState.Minimized))
            {
                this.Close();
                return;
            }
            // Repeated size changes pass the pending handler back, and the guide and every badge
            // are laid out again once the UI is idle.
            resizeOnIdleEvent = ProgressUtils.InvokeLaterOnIdle(() =>
            {
                ArrangeForm();
                foreach (GuideStepControl gsControl in guideStepControls)
                    gsControl.UpdatePosition(originalClientRect);
                
                // This is our IdleAction handling eventhandler; we're done with it now.
                resizeOnIdleEvent = null;
            }, resizeOnIdleEvent, 500);
        }

        private void guidedForm_LocationChanged(object sender, EventArgs e)
        {
            ProgressUtils.InvokeLaterOnUIThread(ArrangeForm);
        }

        /// <summary>
        /// Places the guide full-height against the guided form's right edge, or its left edge in
        /// right-to-left mode. For example, with guided bounds (100,50,800,600) and a guide width
        /// of 264, left-to-right gives (900,50,264,600) and right-to-left gives x = 100 - 264 =
        /// -164. ConstrainBounds then picks a position that fits.
        /// </summary>
        private void ArrangeForm()
        {
            if (guidedForm.IsDisposed)
                return;
            var bestBounds = guidedForm.Bounds;
            if (topmostForm != null)
            {
                // Adjust for screen height here since guideForm is going to be placed on a different
                // window than the guidedForm and we don't want extra space at the top regardless of
                // how far down the secondary form is.
                bestBounds = guidedForm.RectangleToScreen(guidedForm.Bounds);
                bestBounds.Y -= guidedForm.Top;
            }
            int x = rtl ? bestBounds.Left - this.Width : bestBounds.Right;
            var newBounds = new Rectangle(x, bestBounds.Y, this.Width, bestBounds.Height);
            this.Bounds = ConstrainBounds(newBounds, bestBounds);
        }

        /// <summary>
        /// Every navigation in the editor is cancelled and handled here according to its target
        /// prefix; unrecognised targets go to the help manager.
        /// </summary>
        private void uiHtmlEditor_BeforeNavigate(object s, quavitra.BeforeNavigateEventArgs e)
        {
            e.Cancel = true;
            if (e.Target.StartsWith("link:", StringComparison.Ordinal))
            {
                // Keeps the second '/'-separated segment after "link:", so "link:foo/bar" opens
                // "bar"; the target must contain at least one '/'.
                string linkUrl = e.Target.Substring(5).Split('/')[1];
                var browserForm = new HelpBrowserForm(linkUrl, "", guidedForm, guidedForm.Name);
                browserForm.Show(guidedForm);
            }
            else if (e.Target.StartsWith("assessment:", StringComparison.Ordinal))
            {
                // Expected form is assessment:kind:id:question, with at least three fields.
                // Because ':' is the separator, colons inside the question are carried as '¦' and
                // restored after ToUnsafeText. For example, "assessment:helpful:42:Why¦how" gives
                // kind "helpful", id "42" and question "Why:how".
                var args = e.Target.Substring(11).Split(new[] {":"}, StringSplitOptions.None).ToArray();
                string rawAssessId = args[1];
                string assessQuestionRaw = args[2];
                string assessQuestion = assessQuestionRaw.ToUnsafeText().Replace('¦', ':');
                switch (args[0])
                {
                    case "feedback":
                        bool? assessment = helpManager.AssessmentManager.GetAssessment(rawAssessId);
                        if (!assessment.HasValue)
                            Trace.TraceInformation("Unexpected null value from AssessmentManager.GetAssessment()!");
                        // Only a stored "true" assessment gives HelpfulFeedback; false or none
                        // gives AlternateLanguageFeedback.
                        FeedbackType feedbackType =
                            assessment.HasValue && assessment.Value ? FeedbackType.HelpfulFeedback : FeedbackType.AlternateLanguageFeedback;
                        helpManager.ShowFeedbackFormCallback?.Invoke(feedbackType, assessQuestion);
                        break;
                    // Any kind other than "helpful" or "unhelpful" still saves, re-renders the
                    // feedback element and tracks usage, with an empty rating.
                    default:
                        string crudeRating = "";
                        switch (args[0])
                        {
                            case "unhelpful":
                                helpManager.AssessmentManager.SetAssessment(rawAssessId, false);
                                crudeRating = "Unhelpful";
                                break;
                            case "helpful":
                                helpManager.AssessmentManager.SetAssessment(rawAssessId, true);
                                crudeRating = "Helpful";
                                break;
                        }
                        helpManager.AssessmentManager.Save();
                        // Reflect this new setting (this cannot be the same as the original setting).
                        var elem = uiHtmlEditor.DocumentHTML.GetElementByID(rawAssessId);
                        // Replaces the rendered feedback block in place so the newly stored rating
                        // shows without reloading the document.
                        elem.outerHTML = helpManager.GetUserFeedbackHtml(rawAssessId, assessQuestionRaw);
                        PtxUtils.UsageTrackingCallbacks.TrackUsage("HelpFeedback", assessQuestion, crudeRating);
                        break;
                }
            }
            else
                helpManager.HandleBrowserNavigate(this, uiHtmlEditor, e);
        }

        /// <summary>
        /// Makes room for the guide on the guided form's screen. For example, with a 1920-wide
        /// working area starting at 0 and a guide width of 264, take a 1800-wide form that allows
        /// resizing. Its width becomes max(100, 1656, MinimumSize.Width) and it moves to the
        /// screen's left edge. If MinimumSize.Width is 1700, the guide shrinks to max(1920 - 1700,
        /// 100) = 220.
        /// </summary>
        private void PutGuideAndFormOnScreen()
        {
            originalGuidedFormBounds = guidedForm.Bounds;
            var guidedFormBounds = new Rectangle(originalGuidedFormBounds.Location, originalGuidedFormBounds.Size);
            var screenBounds = Screen.GetWorkingArea(guidedFormBounds);
            if (guidedFormBounds.Width + this.Width > screenBounds.Width)
            {
                // Not enough screen. Resize guide form to minimum and shrink guided form but put it wherever it will go in the future, if possible.
                // This is not supported on dialogs derived from HtmlDialog, which explicitly disables resize.
                if (allowResizeGuidedForm)
                {
                    bool originalAutoSize = guidedForm.AutoSize;
                    guidedForm.AutoSize = false; // Otherwise setting Width has no effect.
                    // Don't make the parent form smaller than the the guide, if possible.
                    guidedFormBounds.Width = Math.Max(Math.Max(100, screenBounds.Width - this.Width), guidedForm.MinimumSize.Width);
                    if (guidedFormBounds.Width + this.Width > screenBounds.Width)
                        this.Width = Math.Max(screenBounds.Width - guidedFormBounds.Width, 100);
                    guidedFormBounds.X = screenBounds.Left;
                    guidedForm.Bounds = guidedFormBounds;
                    // Set only when the size really changed, so Dispose restores the bounds only
                    // in that case.
                    guidedFormResizedToFitGuide = guidedForm.Size != originalGuidedFormBounds.Size;
                    if (originalAutoSize)
                    {
                        new DialogResizeStopper(guidedForm);
                    }
                }
            }
            else if (guidedFormBounds.Right + this.Width > screenBounds.Right)
            {
                guidedFormBounds.X += screenBounds.Right - this.Width - guidedFormBounds.Right;
                guidedForm.Bounds = guidedFormBounds;
            }
        }

        /// <summary>
        /// Order matters here: guideXml must be set before AddGuideSteps. The client rectangle must
        /// also be recorded before PutGuideAndFormOnScreen can resize the form.
        /// </summary>
        private void GuideForm_Shown(object sender, EventArgs e)
        {
            var guideItem = helpManager.FindGuide(guidedFormName);
            guideXml = helpManager.WikiToAnswerXml(guideItem.Answer, true, false);
            string html = helpManager.HelpXmlToBrowserHtml(guideXml, "", false, true, true);
            string userFeedbackHtml = helpManager.GetUserFeedbackHtml(guideItem.Id, guideItem.Question);
            // Appends the rating block to the guide's HTML just before the closing body tag.
            html = html.Replace("</body>", userFeedbackHtml + "</body>");
            if (rtl)
                html = html.Replace("<head>", "<head><style>body { direction: rtl; }</style>");
            uiHtmlEditor.LoadDocument(html);
            
            originalClientRect = guidedForm.ClientRectangle;
            AddGuideSteps();
            PutGuideAndFormOnScreen();
        }

        /// <summary>
        /// The second argument is the guided form's rectangle as built by ArrangeForm, not a screen
        /// rectangle. Candidates are tried in order: the preferred side, the opposite side of the
        /// form, the first screen in reading direction, the first screen against it, and finally
        /// overlapping the form. Only horizontal fit is checked. For example, in left-to-right mode
        /// on one 0..1920 screen with the form at 1000..1900, the guide at 1900..2164 fails and
        /// 736..1000 fits.
        /// </summary>
        private Rectangle ConstrainBounds(Rectangle bestBounds, Rectangle screenBounds)
        {
            var currentScreen = Screen.FromControl(guidedForm);
            var screen = currentScreen;
            if (!WidthFitsInScreen(screen.WorkingArea, bestBounds))
            {
                bestBounds = new Rectangle(rtl ? screenBounds.Right : screenBounds.Left - this.Width,
                    screenBounds.Y, this.Width, screenBounds.Height);
            }

            if (!WidthFitsInScreen(screen.WorkingArea, bestBounds) && Screen.AllScreens.Length > 1)
            {
                // FirstOrDefault takes the first screen in AllScreens order that lies the right
                // way, not necessarily the adjacent one. The guide is then placed at that screen's
                // near edge.
                var nextScreen = Screen.AllScreens.FirstOrDefault(s => IsBetterScreen(s.WorkingArea, currentScreen.WorkingArea, true));
                if (nextScreen != null)
                {
                    screen = nextScreen;
                    bestBounds = new Rectangle(rtl ? screen.WorkingArea.Right - this.Width : screen.WorkingArea.X,
                        screenBounds.Y, this.Width, screenBounds.Height);
                }
            }

            if (!WidthFitsInScreen(screen.WorkingArea, bestBounds) && Screen.AllScreens.Length > 1)
            {
                var prevScreen = Screen.AllScreens.FirstOrDefault(s => IsBetterScreen(s.WorkingArea, currentScreen.WorkingArea, false));
                if (prevScreen != null)
                {
                    screen = prevScreen;
                    bestBounds = new Rectangle(
                        rtl ? screen.WorkingArea.X : screen.WorkingArea.Right - this.Width,
                        screenBounds.Y, this.Width, screenBounds.Height);
                }
            }

            // Last resort: the guide is aligned with the guided form's left edge and covers part
            // of it.
            if (!WidthFitsInScreen(screen.WorkingArea, bestBounds))
            {
                // Still doesn't fit. Overlap the main window.
                bestBounds = new Rectangle(screenBounds.Left, screenBounds.Y, this.Width, screenBounds.Height);
            }

            return bestBounds;
        }

        /// <summary>
        /// Both edges are inclusive, so a guide ending exactly at the working area's right edge
        /// still fits.
        /// </summary>
        private bool WidthFitsInScreen(Rectangle screen, Rectangle formBounds)
        {
            return screen.Left <= formBounds.Left && screen.Right >= formBounds.Right;
        }

        /// <summary>
        /// In left-to-right mode the natural direction means screens further right; right-to-left
        /// swaps the two directions.
        /// </summary>
        private bool IsBetterScreen(Rectangle screenRect, Rectangle currentScreen, bool naturalDirection)
        {
            if (!rtl && naturalDirection || rtl && !naturalDirection)
                return screenRect.X > currentScreen.X;
            return screenRect.X < currentScreen.X;
        }
        
        /// <summary>
        /// Any exception thrown while the base class handles a window message is caught and dropped
        /// here.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            try
            {
                base.WndProc(ref m);
            }
            catch
            {
                // Ignored.
            }
        }

        /// <summary>
        /// Unhooks the guided form and removes badges only while that form is still alive. The
        /// host-form handlers are removed either way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (guidedForm != null && !guidedForm.IsDisposed)
                {
                    guidedForm.LocationChanged -= guidedForm_LocationChanged;
                    guidedForm.SizeChanged -= guidedForm_SizeChanged;
                    guidedForm.VisibleChanged -= guidedForm_VisibleChanged;
                    guidedForm.ParentChanged -= GuidedForm_ParentChanged;
                    guidedForm.Activated -= GuidedForm_Activated;
                    guidedForm.Deactivate -= GuidedForm_Deactivate;

                    RemoveGuideSteps();
                    if (guidedFormResizedToFitGuide)
                        guidedForm.Bounds = originalGuidedFormBounds;
                }

                if (topmostForm != null)
                {
                    topmostForm.LocationChanged -= guidedForm_LocationChanged;
                    topmostForm.SizeChanged -= guidedForm_SizeChanged;
                    topmostForm = null;
                }

                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The editor is read-only (compose disabled, no activation) and fills the client area. Its
        /// BeforeNavigate event and the form's Shown event drive the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.uiHtmlEditor = new quavitra.HtmlEditorAdaptorWithoutWsPreWrap();
            this.SuspendLayout();
            // 
            // uiHtmlEditor
            // 
            this.uiHtmlEditor.DefaultComposeSettings.BackColor = Color.White;
            this.uiHtmlEditor.DefaultComposeSettings.DefaultFont = new Font("Arial", 10F);
            this.uiHtmlEditor.DefaultComposeSettings.Enabled = false;
            this.uiHtmlEditor.DefaultComposeSettings.ForeColor = Color.Black;
            this.uiHtmlEditor.DefaultPreamble = quavitra.EncodingType.UTF8;
            this.uiHtmlEditor.Dock = DockStyle.Fill;
            this.uiHtmlEditor.DocumentEncoding = quavitra.EncodingType.WindowsCurrent;
            this.uiHtmlEditor.IsActivationEnabled = false;
            this.uiHtmlEditor.Location = new Point(0, 0);
            this.uiHtmlEditor.Margin = new Padding(2);
            this.uiHtmlEditor.Name = "uiHtmlEditor";
            this.uiHtmlEditor.SelectionAlignment = HorizontalAlignment.Left;
            this.uiHtmlEditor.SelectionBackColor = Color.Empty;
            this.uiHtmlEditor.SelectionBullets = false;
            this.uiHtmlEditor.SelectionFont = null;
            this.uiHtmlEditor.SelectionForeColor = Color.Empty;
            this.uiHtmlEditor.SelectionNumbering = false;
            this.uiHtmlEditor.Size = new Size(264, 277);
            this.uiHtmlEditor.TabIndex = 0;
            this.uiHtmlEditor.Text = "#Replace at runtime (do not localize)";
            this.uiHtmlEditor.BeforeNavigate += new quavitra.BeforeNavigateEventHandler(this.uiHtmlEditor_BeforeNavigate);
            // 
            // GuideForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(264, 277);
            this.Controls.Add(this.uiHtmlEditor);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Margin = new Padding(2);
            this.Name = "GuideForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Guide";
            this.Shown += new EventHandler(this.GuideForm_Shown);
            this.ResumeLayout(false);
        }

        #region IGuideWindow implementation

        void IGuideWindow.Close()
        {
            Close();
        }

        #endregion
    }

    /// <summary>
    /// A small bold label showing a step's text, added to a container of the guided form and kept
    /// next to one guided control.
    /// </summary>
    internal class GuideStepControl : UserControl
    {
        private readonly Control guidedControl;
        private readonly Form owningForm;
        private readonly string label;
        /// <summary>
        /// Container the badge is added to; it stays null when Attach finds none, which makes
        /// Detach and UpdatePosition do nothing.
        /// </summary>
        private Control owningControl;
        private Rectangle lastAttachedClientRect;
        private EventHandler updatePositionEventHandler;
        /// <summary>
        /// Set while Location is assigned, so any position event raised by that assignment does not
        /// start another update.
        /// </summary>
        private bool updatePositionInProgress;
        private IContainer components;
        private Label uiLabel;

        public GuideStepControl(Form owningForm, Control guidedControl, string label)
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
            // The theme colour replaces the background set in InitializeComponent.
            uiLabel.BackColor = Color.FromArgb(Theme.Current.GetColorInfo("background_dark_purple").Color.ARGB);
            ParatextLocalizer.Ctrl(this);

            this.owningForm = owningForm;
            this.guidedControl = guidedControl;
            this.label = label;
            uiLabel.Text = label;
        }

        /// <summary>
        /// Walks up from the guided control to the first ancestor that is an auto-scrolling
        /// container, a TabPage or a GroupBox, stopping at the owning form. For example, a button
        /// in a GroupBox on a TabPage gets the GroupBox. If the walk runs out of parents, nothing
        /// is attached.
        /// </summary>
        public void Attach(Rectangle originalClientRect)
        {
            lastAttachedClientRect = originalClientRect;
            owningControl = guidedControl.Parent;
            while (owningControl != owningForm && owningControl != null && !IsGoodParent(owningControl))
                owningControl = owningControl.Parent;

            if (owningControl != null)
            {
                owningControl.Controls.Add(this);
                BringToFront();
                UpdatePosition(originalClientRect);
                // Form is itself a ScrollableControl, so this also applies when the host is the
                // owning form.
                if (owningControl is ScrollableControl scw)
                    scw.ClientSizeChanged += GuideStepControl_ClientSizeChanged;

                guidedControl.Move += guidedControl_Move;
                guidedControl.SizeChanged += guidedControl_Move;
                guidedControl.VisibleChanged += (s, e) => this.Visible = guidedControl.Visible;

                this.Visible = guidedControl.Visible;
            }
        }

        public void Detach()
        {
            if (owningControl == null)
                return;
            owningControl.Controls.Remove(this);
            if (owningControl is ScrollableControl)
                (owningControl as ScrollableControl).ClientSizeChanged -= GuideStepControl_ClientSizeChanged;
            guidedControl.Move -= guidedControl_Move;
        }

        /// <summary>
        /// Places the badge 6 pixels above the guided control: at its right edge, at its left edge
        /// in right-to-left mode, or mirrored for a right-to-left form host. Mirroring example:
        /// client width 500, control Left 100 and total margins 12 give x = 500 - 100 - 12 - 4 =
        /// 384, and radio buttons shift a further 40 left.
        /// </summary>
        public void UpdatePosition(Rectangle originalClientRect)
        {
            if (updatePositionInProgress || owningControl == null)
                return;

            Point pt;

            bool rtl = ((HelpSystemAccess.HelpManager.RightToLeft && !owningForm.RightToLeftLayout) || Localizer.RightToLeft);

            if (owningControl is Form && rtl)
            {
                int w = owningControl.Margin.Left + owningControl.Margin.Right +
                    guidedControl.Margin.Left + guidedControl.Margin.Right;
                pt = new Point(originalClientRect.Width - guidedControl.Left - w - 4,
                    guidedControl.Bounds.Top - 6);
                if (guidedControl is RadioButton)
                    pt.X -= 40;
            }
            else if (rtl)
            {
                pt = new Point(guidedControl.Bounds.Left - uiLabel.Width + 4, guidedControl.Bounds.Top - 6);
            }
            else
            {
                pt = new Point(guidedControl.Bounds.Right - 4, guidedControl.Bounds.Top - 6);
            }
            // The control's location is relative to its direct parent, so the locations of the
            // containers between it and the host are added. For example, (10,10) inside a panel at
            // (50,80) becomes (60,90).
            Point parentsOffset = Point.Empty;
            for (var parent = guidedControl.Parent; parent != owningControl && parent != null; parent = parent.Parent)
                parentsOffset.Offset(parent.Location);
            pt.Offset(parentsOffset);
            var rect = owningControl is Form && rtl
                ? originalClientRect
                : owningControl.DisplayRectangle;
            // Clamps the badge into the rectangle, right and bottom first, so left and top win
            // when the badge is larger. For example, right edge 400, X 390 and width 19 give X
            // 381. The left and top checks set X or Y to the edge.
            if (pt.X + this.Width > rect.Right)
                pt.X -= pt.X + this.Width - rect.Right;
            if (pt.X < rect.Left)
                pt.X = pt.X - (pt.X - rect.Left);
            if (pt.Y + this.Height > rect.Bottom)
                pt.Y -= pt.Y + this.Height - rect.Bottom;
            if (pt.Y < rect.Top)
                pt.Y -= (pt.Y - rect.Top);

            updatePositionInProgress = true;
            this.Location = pt;
            updatePositionInProgress = false;
        }

        /// <summary>
        /// Keys are control names, prefixed with the dotted names of enclosing UserControls. For
        /// example, button "ok" in a panel gives "ok", and "name" inside user control "uc" gives
        /// "uc.name". Unnamed controls get no key but are still searched, and a duplicate key keeps
        /// the control visited last.
        /// </summary>
        public static void GetAllControlsByName(Dictionary<string, Control> controlMap, Control parent, string prefix)
        {
            foreach (Control ctrl in parent.Controls)
            {
                if (ctrl.Name != "")
                    controlMap[prefix + ctrl.Name] = ctrl;
                if (ctrl is UserControl)
                    GetAllControlsByName(controlMap, ctrl, prefix + ctrl.Name + "."); // userControl is another namespace
                else
                    GetAllControlsByName(controlMap, ctrl, prefix); // userControl is part of parent's namespace
            }
        }

        private void guidedControl_Move(object sender, EventArgs e)
        {
            UpdatePositionAsync();
        }

        private void GuideStepControl_ClientSizeChanged(object sender, EventArgs e)
        {
            UpdatePositionAsync();
        }

        /// <summary>
        /// Requests off the UI thread or during an update are dropped. Otherwise the pending
        /// handler is passed back, and one update runs once the UI is idle.
        /// </summary>
        private void UpdatePositionAsync()
        {
            if (updatePositionInProgress)
                return;
            if (!ProgressUtils.OnMainUiThread)
                return;
            updatePositionEventHandler = ProgressUtils.InvokeLaterOnIdle(() =>
            {
                UpdatePosition(lastAttachedClientRect);
                // This is our IdleAction handling eventhandler; we're done with it now.
                updatePositionEventHandler = null;
            }, updatePositionEventHandler, 500);
        }

        /// <summary>
        /// Only these container kinds can host a badge; other containers are skipped on the way up.
        /// </summary>
        private static bool IsGoodParent(Control cntrl)
        {
            if (cntrl is ScrollableControl && (cntrl as ScrollableControl).AutoScroll ||
                cntrl is TabPage ||
                cntrl is GroupBox)
            {
                return true;
            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The control grows and shrinks with its docked label, so the badge's size follows the
        /// step text.
        /// </summary>
        private void InitializeComponent()
        {
            this.uiLabel = new Label();
            this.SuspendLayout();
            // 
            // uiLabel
            // 
            this.uiLabel.AutoSize = true;
            this.uiLabel.BackColor = Color.FromArgb(128, 128, 255);
            this.uiLabel.BorderStyle = BorderStyle.FixedSingle;
            this.uiLabel.Dock = DockStyle.Fill;
            this.uiLabel.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.uiLabel.ForeColor = Color.White;
            this.uiLabel.Location = new Point(0, 0);
            this.uiLabel.Name = "uiLabel";
            this.uiLabel.Size = new Size(19, 20);
            this.uiLabel.TabIndex = 0;
            this.uiLabel.Text = "1";
            // 
            // GuideStepControl
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.uiLabel);
            this.Name = "GuideStepControl";
            this.Size = new Size(19, 20);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
