using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Paratext.Base.ScriptureEditor;
using Paratext.Data.Themes;
using Paratext.FormattedEditor;
using Paratext.InternalShared;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;

namespace Paratext
{
	public class SBAFootnotePopupMenu
	{
		private TextForm textForm;
		private Rectangle buttonRect;
		/// <summary>
		/// Pane whose menu element was last filled; reused until its control is gone or the
		/// disabled state changes.
		/// </summary>
		private WeakReference<UsfmSinglePaneControl> footnotePane;
		private bool previouslyDisabled;
		public bool Open;
		public bool Clicked;

		public SBAFootnotePopupMenu(TextForm textForm)
		{
			this.textForm = textForm;
			buttonRect = Rectangle.Empty;
		}

		/// <summary>
		/// An empty rectangle keeps the stored one; the menu goes into the last control of the
		/// second panel when that is a USFM pane, else into the editor's USFM pane.
		/// </summary>
		public void UpdateBounds(Rectangle buttonRectangle, SplitContainer splitContainer, bool disabled = false)
		{
			if (buttonRectangle != Rectangle.Empty)
				buttonRect = buttonRectangle;
			if (splitContainer?.Panel2.Controls[splitContainer.Panel2.Controls.Count - 1] is UsfmSinglePaneControl control)
				DrawMenu(control, disabled);
			else
				DrawMenu(textForm.Editor.UsfmPane, disabled);
		}

		public void DrawMenu(UsfmSinglePaneControl control, bool disabled = false)
		{
			if (Clicked)
				return;
			ShowNotes show = textForm.Editor.ShowNotes;

			// Until a non-empty button rectangle is stored, nothing is drawn.
			if (buttonRect.Location != Point.Empty)
			{
				IHTMLElement footnoteMenu = control.HtmlEditor.DocumentHTML.GetElementByID("footnotemenu");

				if (previouslyDisabled != disabled)
					footnotePane = null;
				previouslyDisabled = disabled;

				var targetControl = footnotePane?.Target();
				// With no live cached pane, the passed control is cached only if it has the menu
				// element; otherwise the cached pane's element is used instead.
				if (targetControl == null || targetControl.IsDisposed)
				{
					if (footnoteMenu == null)
						return;
					footnotePane = new WeakReference<UsfmSinglePaneControl>(control);
				}
				else
				{
					footnoteMenu = targetControl.HtmlEditor.DocumentHTML.GetElementByID("footnotemenu");
				}

				if (footnoteMenu == null)
					return;

				// Each span gets class shown or hidden from its flag, " disabled" when disabled, a
				// Show or Hide title and a link only when enabled; footnotes shown and enabled
				// gives class "shown" and title "Hide footnotes".
				string footnotes = $"<span class=\"{(((show & ShowNotes.Footnotes) != 0) ? "shown" : "hidden")}" +
									$"{(disabled ? " disabled" : string.Empty)}\" " +
									$"style=\"cursor: {(disabled ? "default" : "pointer")} !important;\" " +
									$"title=\"{((show & ShowNotes.Footnotes) == 0 ? Localizer.Str("Show") : Localizer.Str("Hide"))} {Localizer.Str("footnotes")}\" " +
									$"{(disabled ? string.Empty : "href=\"http://somesite.com/link:togglefootnotes:f\"")}>f</span>";

				string extended = $"<span class=\"{(((show & ShowNotes.ExtendedFootnotes) != 0) ? "shown" : "hidden")}" +
									$"{(disabled ? " disabled" : string.Empty)}\" " +
									$"style=\"cursor: {(disabled ? "default" : "pointer")} !important;\" " +
									$"title=\"{((show & ShowNotes.ExtendedFootnotes) == 0 ? Localizer.Str("Show") : Localizer.Str("Hide"))} {Localizer.Str("extended footnotes")}\" " +
									$"{(disabled ? string.Empty : "href=\"http://somesite.com/link:togglefootnotes:ef\"")}>ef</span>";

				string crossReferences = $"<span class=\"{(((show & ShowNotes.CrossReferences) != 0) ? "shown" : "hidden")}" +
										$"{(disabled ? " disabled" : string.Empty)}\" " +
										$"style=\"cursor: {(disabled ? "default" : "pointer")} !important;\" " +
										$"title=\"{((show & ShowNotes.CrossReferences) == 0 ? Localizer.Str("Show") : Localizer.Str("Hide"))} {Localizer.Str("cross references")}\" " +
										$"{(disabled ? string.Empty : "href=\"http://somesite.com/link:togglefootnotes:x\"")}>x</span>";

				string extendedCrossReferences = $"<span class=\"{(((show & ShowNotes.ExtendedCrossReferences) != 0) ? "shown" : "hidden")}" +
												$"{(disabled ? " disabled" : string.Empty)}\" " +
												$"style=\"cursor: {(disabled ? "default" : "pointer")} !important;\" " +
												$"title=\"{((show & ShowNotes.ExtendedCrossReferences) == 0 ? Localizer.Str("Show") : Localizer.Str("Hide"))} {Localizer.Str("extended cross references")}\" " +
												$"{(disabled ? string.Empty : "href=\"http://somesite.com/link:togglefootnotes:ex\"")}>ex</span>";

				footnoteMenu.innerHTML = footnotes + extended + crossReferences + extendedCrossReferences;

				footnoteMenu.style.SetVisibility(Open ? "visible" : "hidden");

				// Converts the button's screen location to client coordinates, then moves up by
				// the button height and left by 163 pixels.
				Point xy = control.HtmlEditor.Control.PointToClient(buttonRect.Location);
				xy.Y = xy.Y - buttonRect.Height;
				xy.X = xy.X - 163;
				footnoteMenu.style.SetLeft(xy.X + "px");
				// With a 20-pixel button the top is -16px when enabled and -6px when disabled.
				int offset = disabled ? 14 : 4;
				footnoteMenu.style.SetTop((offset - buttonRect.Height) + "px");
			}
		}
	}

	public class CopyrightPopup : HtmlForm
	{
		private IContainer components;
		private HtmlLabel htmlLabel1;

		private CopyrightPopup(string html) : base(html)
		{
			InitializeComponent();
		}

			/// <summary>
			/// Fills the "{0}" in the designer title with the project name and blocks until the
			/// popup closes.
			/// </summary>
			public static void Display(IWin32Window owner, Data.ScrText scrText)
		{
			var form = new CopyrightPopup(CreateHtml(scrText.Settings.Copyright));
			form.Text = string.Format(form.Text, scrText.Name);
			form.ShowDialog(owner);
		}

		protected override void OnHtmlButtonClick(string id)
		{
			Close();
		}

		protected override void HTMLEditorOnHtmlEvent(object o, HtmlEventArgs htmlEventArgs)
		{
			if (htmlEventArgs.Event.EventType == "keypress")
			{
				// These keys close the popup and cancel bubbling; other events go to the base
				// handler.
				if (htmlEventArgs.Event.keyCode == (int)Keys.Escape ||
					htmlEventArgs.Event.keyCode == (int)Keys.Enter ||
					htmlEventArgs.Event.keyCode == (int)Keys.Space)
				{
					Close();
					htmlEventArgs.Event.CancelBubble = true;
					return;
				}
			}

			base.HTMLEditorOnHtmlEvent(o, htmlEventArgs);
		}

		// Builds the HTML for the copyright popup.
		private static string CreateHtml(string copyright)
		{
			var html = new StringBuilder();
			html.Append("<html><style>");
			GetCss(html);
			html.Append("</style><body>");
			FormatCopyright(html, copyright);
			FormButtons(html);
			html.Append("</body></html>");
			return html.ToString();
		}

		private static void FormatCopyright(StringBuilder html, string copyright)
		{
			html.Append("<div class=copyright>");
			html.Append(RemoveNotificationAndFormat(copyright));
			html.Append("</div>");
		}

		// Drops the first line or paragraph, since the popup window has its own title,
		// and wraps plain text lines in <p>s.
		private static string RemoveNotificationAndFormat(string copyright)
		{
			if (string.IsNullOrEmpty(copyright))
				return "";
			
			// Plain text is split on '\n' and its first line dropped: "Title\nLine A\nLine B"
			// gives "<p>Line A</p><p>Line B</p>", a single line gives "<p></p>".
			if (copyright[0] != '<')
			{
				var lines = copyright.Split('\n');
				return $"<p>{string.Join("</p><p>", lines.Skip(1))}</p>";
			}

			// Strips a first paragraph only when the text begins with <p> and closes it on the
			// same line; other HTML passes unchanged.
			return Regex.Replace(copyright, "^<p>.*?</p>", "");
		}

		private static void GetCss(StringBuilder html)
		{
			var css = "\r\n\r\n.copyright {\r\n    height: calc(100vh - 55px);\r\n    overflow-y: auto;\r\n}\r\n\r\n" +
				".formButtons {\r\n    float: right;\r\n    padding-top: 10px;\r\n}\r\n\r\n" +
				"button {\r\n    width: 7em;\r\n}\r\n";
			css = Theme.Current.ReplaceTokens(css, true);
			html.Append(css);
		}

		private static void FormButtons(StringBuilder html)
		{
			html.Append("<div class=formButtons>");
			html.AppendFormat("<button id=closeButton type=button>{0}</button>", Localizer.Str("Close"));
			html.Append("</div>");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyrightPopup));
			this.htmlLabel1 = new quavitra.HtmlLabel();
			((System.ComponentModel.ISupportInitialize)(this.htmlLabel1)).BeginInit();
			this.SuspendLayout();
			// 
			// htmlLabel1
			// 
			this.htmlLabel1.AutoEllipsis = false;
			this.htmlLabel1.AutoScroll = true;
			this.htmlLabel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.htmlLabel1.Location = new System.Drawing.Point(3, 3);
			this.htmlLabel1.Name = "htmlLabel1";
			this.htmlLabel1.Size = new System.Drawing.Size(357, 246);
			this.htmlLabel1.TabIndex = 0;
			this.htmlLabel1.Text = "htmlLabel1";
			// 
			// CopyrightPopup
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(363, 281);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(300, 300);
			this.Name = "CopyrightPopup";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Copyright for: {0}";
			((System.ComponentModel.ISupportInitialize)(this.htmlLabel1)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
