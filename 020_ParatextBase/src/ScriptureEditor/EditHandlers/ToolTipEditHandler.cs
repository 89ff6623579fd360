using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Adaptor;
using quavitra;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Users;
using Paratext.FormattedEditor;
using Paratext;
using UnicodeHelper;
using PtxUtils;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	/// ----------------------------------------------------------------------------------------
	/// <summary>
	/// This handler listens for mouse events that hover over certain elements and displays
	/// a tool tip.
	/// </summary>
	/// ----------------------------------------------------------------------------------------
	[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters",
		MessageId = "", Justification = "Grandfathered")]
	public abstract class ToolTipEditHandler : BasicEditHandler
    {
		#region Data members
	    private readonly Font tooltipFont;
	    private readonly bool isRightToLeft;
		/// <summary>
		/// Form events are subscribed at most once per handler instance.
		/// </summary>
		private bool listeningForDeactivation;
		private string toolTipText;
		private Timer toolTipDelayTimer;
		/// <summary>
		/// This is null when the editor is not an EditHandlerContext.
		/// </summary>
		protected readonly EditHandlerContext context;
		#endregion

		#region Properties
		protected abstract ToolTip ToolTip { get; set; }
		protected abstract IHTMLElement CurElem { get; set; }
		#endregion

		#region Abstract methods
		protected abstract bool IsMatch(IHTMLElement elem);
		protected abstract string GetTipText(IHTMLElement elem);
		#endregion

		#region Constructors
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="ToolTipEditHandler"/> class.
		/// </summary>
		/// <param name="editor">The editor control.</param>
		/// <param name="tooltipFont">The tooltip font.</param>
		/// <param name="isRightToLeft">if set to <c>true</c> the tool tip's text direction
		/// is right-to-left.</param>
		/// ------------------------------------------------------------------------------------
        protected ToolTipEditHandler(FormattedEditorControl editor, Font tooltipFont,
			bool isRightToLeft)
            : base(editor, editor.HtmlEditor)
        {
			this.tooltipFont = tooltipFont;
			this.isRightToLeft = isRightToLeft;
			this.context = editor as EditHandlerContext;
            //Resets the toolTip to it's initial state
	        HtmlToolTip.SetHtml(null, null, false, default(Color));
        }
		#endregion

		#region Virtual and protected methods
		/// ------------------------------------------------------------------------------------
		protected virtual bool IsRightToLeft
		{
			get { return this.isRightToLeft; }
		}

		/// ------------------------------------------------------------------------------------
		protected virtual Font TooltipFont
		{
			get { return this.tooltipFont; }
		}
	    #endregion

		#region overridden methods
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Handles each of the Microsoft IE editor events.  If the cursor is moving over a
		/// symbol, then it will display the tool tip.  If a tool tip is showing and the
		/// user moves the mouse away from the symbol or clicks the mouse, then the toll tip
		/// will be hidden.
		/// </summary>
		/// <param name="inEvtDispId">Windows event id for the event</param>
		/// <param name="e">IHTMLEventObj which represents the HTML event that just occurred.</param>
		/// ------------------------------------------------------------------------------------
		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
        {
			if (e.EventType.Equals("mousemove"))
			{
				IHTMLElement elem = (e.SrcElement == null ? null : FindMatchingAncestor(e.SrcElement));
				if (elem != null)
				{
					// Moving within the same element does nothing, so the delay is not restarted.
					if (elem != CurElem)
					{
						if (!this.listeningForDeactivation)
						{
							if (this.editorControl.TopLevelControl is Form)
							{ 
								// Form deactivation doesn't get triggered on OS X when clicking
								// elsewhere in the app
								Form form = (Form)this.editorControl.TopLevelControl;
								form.Deactivate += ToolTipEditHandler_VariousEvents;
								form.MouseMove += ToolTipEditHandler_VariousEvents;
								form.MouseLeave += ToolTipEditHandler_VariousEvents;
								form.Move += ToolTipEditHandler_VariousEvents;
								if (form.IsMdiContainer)
								{
									// Wrapping this in a foreach where we look for instances of MdiClient, because
									// you need the handler attached to the upper-level Form. .Net has multiple controls
									// overlaid on each other, and the MdiClient doesn't always recieve the MouseMove/MouseLeave
									// events. (For example, in the project notes window.)
									foreach (var ctrl in form.Controls.Cast<Control>().Where(c => c is MdiClient))
									{
										var ctrlMdi = ctrl as MdiClient;
										ctrlMdi.MouseMove += ToolTipEditHandler_VariousEvents;
										ctrlMdi.MouseLeave += ToolTipEditHandler_VariousEvents;
									}
								}
							}

							// Set even when the top-level control is not a Form, so subscription
							// is never retried.
							this.listeningForDeactivation = true;
						}

						// make sure we are still in the document
						if (elem.parentElement == null)
							return 1;

						// The text is captured now, when the pointer arrives, not when the delay
						// expires.
						this.toolTipText = GetTipText(elem);
						// make sure we have a non-empty tool tip
						if (string.IsNullOrEmpty(this.toolTipText))
							return 1;

						// CurElem is set only when the tip is non-empty. An element with an empty
						// tip is therefore re-evaluated on every mouse move.
						CurElem = elem;
						StartToolTipDelay();
					}
				}
				else if (CurElem != null)
				{
					HideToolTip();
					CurElem = null;
				}
			}

			// Any click hides a showing tip.
			if (e.EventType.Equals("mousedown") && CurElem != null && ToolTip != null && ToolTip.Active)
			{
				HideToolTip();
				CurElem = null;
			}

			return 1;
        }

		/// ------------------------------------------------------------------------------------
		private void StartToolTipDelay()
		{
			if (this.toolTipDelayTimer == null)
			{
				this.toolTipDelayTimer = new Timer();
				// The Tick handler is attached once, when the timer is created. Every later call
				// only restarts the timer.
				this.toolTipDelayTimer.Tick += delegate
				{
					ErrorUtils.IgnoreErrors("Displaying tool tip is not critical", ShowToolTip);
				};
			}
			else
				this.toolTipDelayTimer.Stop();

			// Each new element restarts the countdown, so the tip appears only after the pointer
			// rests for 500 ms.
			this.toolTipDelayTimer.Interval = 500;
			this.toolTipDelayTimer.Start();
		}

		/// ------------------------------------------------------------------------------------
		private void ShowToolTip()
		{
			// One-shot: the timer is stopped before anything else so it does not tick again.
			this.toolTipDelayTimer.Stop();
			// The pointer may have left the element during the delay.
			if (CurElem == null)
				return;
			var body = (IHTMLBodyElement)this.htmlEditor.HtmlDocument2.GetBody();
			var range = body.createTextRange();
			range.moveToElementText(CurElem);
			range.collapse(true);
			// move one character so that the bounding rectangle is caculated for the start symbol
			range.move("character", 1);
			var metrics = (IHTMLTextRangeMetrics)range;
			// Both points lie at the right edge of the first character of the element.
			var bottomPoint = new Point(metrics.offsetLeft + metrics.boundingWidth,
				metrics.offsetTop + metrics.boundingHeight);
			var topPoint = new Point(metrics.offsetLeft + metrics.boundingWidth, metrics.offsetTop);

			HideToolTip();
			// A new ToolTip is created for every showing, after the old one is hidden.
			ToolTip = CreateToolTip();
			// The Tag records the control so HideToolTip can call Hide on it later.
			ToolTip.Tag = htmlEditor.Control;
			HtmlToolTip.SetHtml(this.toolTipText, TooltipFont, this.IsRightToLeft, ToolTip.BackColor);
			Size toolTipSize = GetToolTipSize();

			// the default tool tip location is one line below the symbol
			Point offset = new Point(bottomPoint.X + 10, bottomPoint.Y + 5);

			// if the tool tip goes off the bottom of the editor control then the position
			// a line above the symbol
			if (htmlEditor.Control.PointToScreen(offset).Y +
				toolTipSize.Height > Screen.FromControl(htmlEditor.Control).WorkingArea.Bottom)
			{
				// Placed above the symbol. For example, topPoint.Y = 200 and a height of 60 give Y
				// = 135.
				offset = new Point(topPoint.X + 10, topPoint.Y - toolTipSize.Height - 5);
			}

			// if the tool tip goes off of the right side of the editor control then align it
			// to the right side of the symbol instead
			if (htmlEditor.Control.PointToScreen(offset).X +
				toolTipSize.Width > Screen.FromControl(htmlEditor.Control).WorkingArea.Right)
			{
				// Placed to the left of the symbol while keeping the chosen Y.
				offset = new Point(topPoint.X - toolTipSize.Width - 5, offset.Y);
			}

			Point htmlEditorScreenLoc = htmlEditor.Control.PointToScreen(Point.Empty);
			Point offsetOnScreen = new Point(htmlEditorScreenLoc.X + offset.X, htmlEditorScreenLoc.Y + offset.Y);

			// Calls the non-public ToolTip.SetTool through reflection to show the tip at an
			// explicit screen point. A null method would throw inside the timer's IgnoreErrors
			// call.
			var method = ToolTip.GetType().GetMethod("SetTool",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			// The tip is owned by the containing form when there is one, otherwise by the editor
			// control.
			var controlToOwn = htmlEditor.Control.FindForm() ?? htmlEditor.Control;
			method.Invoke(ToolTip, new object[] { controlToOwn, this.toolTipText, 2, offsetOnScreen });
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Hides the tool tip.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void HideToolTip()
		{
			if (ToolTip != null)
			{
				var ctrl = (Control)ToolTip.Tag;
				// If the owner control has been disposed, the reference is dropped instead of
				// calling Hide on that control.
				if (ctrl.IsDisposed)
				{
					ToolTip = null;
					return;
				}

				ToolTip.Hide(ctrl);
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Finds the nearest ancestor of the specified element (or the element itself) that
		/// is a match for tool tips.
		/// </summary>
		/// <param name="elem">The element to check.</param>
		/// <returns>The matching element, or <c>null</c> if there is none.</returns>
		/// ------------------------------------------------------------------------------------
		private IHTMLElement FindMatchingAncestor(IHTMLElement elem)
		{
			// Passing true includes elem itself in the ancestor search.
			return (elem == null ? null :
				HtmlUtilities.Ancestors(elem, true).FirstOrDefault(IsMatch));
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Creates the tool tip.
		/// </summary>
		/// <returns>The tool tip.</returns>
		/// ------------------------------------------------------------------------------------
		private ToolTip CreateToolTip()
		{
			ToolTip toolTip = new ToolTip();
			// Owner drawing is required so that Draw paints the HtmlToolTip image instead of plain
			// text.
			toolTip.OwnerDraw = true;
			toolTip.Popup += toolTip_Popup;
			toolTip.Draw += toolTip_Draw;
			return toolTip;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the size of the tool tip.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private Size GetToolTipSize()
		{
			return HtmlToolTip.GetSize();
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Handles the Popup event of the toolTip control.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		void toolTip_Popup(object sender, PopupEventArgs e)
		{
			// Uses the size of the rendered HTML image rather than the measured text size.
			e.ToolTipSize = GetToolTipSize();
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Handles the Draw event of the toolTip control.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		void toolTip_Draw(object sender, DrawToolTipEventArgs e)
		{
			e.DrawBackground();
			Image img = HtmlToolTip.GetImage(HtmlToolTip.GetOffset(), GetToolTipSize());
			if (img != null)
			{
				e.Graphics.DrawImage(img, new Point(0, 1));
				e.DrawBorder();
			}
			else
			{
				// force a redraw when the tool tip screenshot done in the background
				// thread is ready
				ToolTipReadyHandler ready = null;
				// This handler removes itself, so it runs at most once.
				ready = delegate
				{
					HtmlToolTip.ToolTipReady -= ready;
					if (ToolTip != null)
					{
						Color c = ToolTip.BackColor;
						// The two assignments leave the colour unchanged and exist only to make
						// the tip repaint.
						ToolTip.BackColor = Color.Yellow;
						ToolTip.BackColor = c;
					}
				};

				HtmlToolTip.ToolTipReady -= ready;
				HtmlToolTip.ToolTipReady += ready;
			}
		}

		/// ------------------------------------------------------------------------------------
		void ToolTipEditHandler_VariousEvents(object sender, EventArgs e)
		{
			// Once the editor is gone, the subscriptions made in PreHandleEvent are removed from
			// whichever form or MdiClient raised this event.
			if (this.editorControl.IsDisposed)
			{
				// the form is the top control on windows
				Form form = sender as Form;
				if (form != null)
				{
					form.Deactivate -= ToolTipEditHandler_VariousEvents;
					form.MouseMove -= ToolTipEditHandler_VariousEvents;
					form.MouseLeave -= ToolTipEditHandler_VariousEvents;
					form.Move -= ToolTipEditHandler_VariousEvents;
				}
				else if (sender is MdiClient)
				{
					((MdiClient)sender).MouseMove -= ToolTipEditHandler_VariousEvents;
					((MdiClient)sender).MouseLeave -= ToolTipEditHandler_VariousEvents;
				}
				return;
			}

			// Deactivating the form, moving it, or moving the mouse outside the editor hides the
			// tip.
			HideToolTip();
			CurElem = null;
		}
	    #endregion
	}
}
