/*
 * Keeps at most one Marble guide window open, tied to the form that last opened it. ToggleGuide
 * either closes the open guide or builds a new one, places it beside the calling form and hooks
 * that form's Activated and Deactivate events so the guide shows and hides along with it. All
 * user-visible text is localized once in the static constructor. The Html property combines that
 * text with highlight and icon samples styled by the themed Css. HandleBeforeNavigate sends
 * "help:" links in the page to the help browser.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using HelpSystem;
using NetLoc;
using quavitra;
using Paratext.Data.Themes;
using Paratext.Base;
using Paratext.Properties;
using PtxUtils.Extensions;
using PtxUtils.Progress;

namespace Paratext.Marble
{
	/// <summary />
	public class MarbleGuideForm : HtmlGuide
	{
		#region static methods
		/// <summary>
		/// Opens the form, if it is closed, or closes it, if it is open.
		/// </summary>
		public static void ToggleGuide(MarbleForm form)
		{
			// If a guide is open, a toggle only closes it. The Closed handler then sets guideForm
			// to null, so the next toggle builds a fresh guide.
			if (guideForm != null)
			{
				guideForm.Close();
				return;
			}

			guideForm = new MarbleGuideForm();
			// Unhooks the handlers from whichever form last opened the guide, so a closed guide no
			// longer responds to that form's activation. Clearing guideForm here lets ToggleGuide
			// and the deferred handlers tell that no guide is open.
			guideForm.Closed += (sender, args) =>
			{
				if (owningForm != null)
				{
					owningForm.Activated -= Form_Activated;
					owningForm.Deactivate -= Form_Deactivate;
				}
				guideForm = null;
			};

			// Position at original form's right (instead of center).
			Point loc = form.GuideLocation;
			// Working area of the screen containing the requested point, so the fit checks below
			// use that monitor's usable bounds.
			Rectangle screen = Screen.GetWorkingArea(loc);
			// Example: with a working area whose bottom is 1040 and a guide 465 pixels high, any
			// loc.Y above 575 would run off the bottom, so the guide is centred instead.
			if (loc.Y + guideForm.Height > screen.Bottom)
			{
				// Too close to the bottom of the screen. Center this form
				guideForm.StartPosition = FormStartPosition.CenterScreen;
				guideForm.Show(form);
			}
			else
			{
				// Move to the left if appropriate
				guideForm.StartPosition = FormStartPosition.Manual;
				if (loc.X + guideForm.Width > screen.Right)
				{
					// Shifts left by exactly the overflow. Example: loc.X 1700, width 725,
					// screen.Right 1920 gives an overflow of 505, so loc.X becomes 1195 and the
					// right edge lands on the screen edge.
					loc.X -= (loc.X + guideForm.Width) - screen.Right;
				}
				guideForm.Location = loc;
				guideForm.Show(form);
			}
			// The form is recorded so the Closed handler can unhook it later. Removing the
			// handlers before adding them keeps each attached only once when the same form toggles
			// the guide repeatedly.
			owningForm = form;
			form.Activated -= Form_Activated;
			form.Deactivate -= Form_Deactivate;
			form.Activated += Form_Activated;
			form.Deactivate += Form_Deactivate;
		}

		#endregion

		#region static fields
		/// <summary>
		/// Shared by every caller: the single guide instance and the form whose activation events
		/// drive its visibility.
		/// </summary>
		private static Form owningForm = null;
		private static HtmlGuide guideForm = null;
		private static readonly string formTitleStr;
		private static readonly string overviewStr;
		private static readonly string blueWordTitleStr;
		private static readonly string grayWordTitleStr;
		private static readonly string orangeWordTitleStr;
		private static readonly string aboutBlueHighlightStr;
		private static readonly string aboutBiblicalTermsStr;
		private static readonly string aboutGrayHighlightStr;
		private static readonly string aboutOrangeHighlightStr;
		private static readonly string chooseMaterialStr;
		private static readonly string tabsStr;
		private static readonly string definitionsStr;
		private static readonly string encyclopediaStr;
		private static readonly string mediaCenterStr;
		private static readonly string mapsStr;
		private static readonly string updateFrequentlyStr;
		private static readonly string howToOpenGuideStr;
		private static readonly string thisHelpStr;
		private static readonly string moreHelpStr;
		#endregion

		#region static constructor
		/// <summary>
		/// Each string is read once into a readonly field. The {0} and {1} placeholders in some
		/// strings are filled in by the Html property with styled spans or links.
		/// </summary>
		static MarbleGuideForm()
		{
			formTitleStr = Localizer.Str("MarbleGuideForm_1", "Getting started in enhanced resources");
			overviewStr = Localizer.Str("MarbleGuideForm_2", "An enhanced resource is a resource text in which " +
 "many words and phrases have been linked, word-by-word, to the original Hebrew and Greek texts." +
 "These words and phrases have research material linked to them.");
			chooseMaterialStr = Localizer.Str("MarbleGuideForm_3", "Click one or more colored buttons at the top of " +
"the enhanced resource to select which words to highlight in the text. Point to or click highlighted " +
				"words to get more information about them.");

			aboutBlueHighlightStr = Localizer.Str("MarbleGuideForm_4",
				"<b>Research Terms:</b> A word highlighted in {0} indicates that it can be researched. It may or may not also be " +
				"in the Biblical terms list associated with your project.");
			blueWordTitleStr = Localizer.Str("MarbleGuideForm_5", "blue");

			aboutBiblicalTermsStr = Localizer.Str("MarbleGuideForm_6",
				"<b>Biblical Terms:</b> To research Biblical Terms in your project, first open your project and then choose it from the drop-down at the top of the Scripture pane. This enables the Found and Problem buttons. Open a Biblical Terms Renderings window to track and edit renderings.");

			aboutGrayHighlightStr = Localizer.Str("MarbleGuideForm_7",
				"A word highlighted in {0} indicates that a valid rendering for this term has been found in this verse, in your project.");
			grayWordTitleStr = Localizer.Str("MarbleGuideForm_8", "gray");

			aboutOrangeHighlightStr = Localizer.Str("MarbleGuideForm_9",
				"A word highlighted in {0} needs your attention because an approved rendering for this term  " +
				"is “missing” in this verse (though Paratext may have found a guessed rendering). For details, see {1}.");
			orangeWordTitleStr = Localizer.Str("MarbleGuideForm_10", "orange");
			thisHelpStr = Localizer.Str("MarbleGuideForm_11", "this help topic");

			tabsStr = Localizer.Str("MarbleGuideForm_12",
			"<b>Tabs:</b> Tabs with black icons in the Research pane contain information about words in the current scope:");
			definitionsStr = Localizer.Str("MarbleGuideForm_13", "Dictionary");
			encyclopediaStr = Localizer.Str("MarbleGuideForm_14", "Encyclopedia");
			mediaCenterStr = Localizer.Str("MarbleGuideForm_15", "Media");
			mapsStr = Localizer.Str("MarbleGuideForm_16", "Maps");

			updateFrequentlyStr = Localizer.Str("MarbleGuideForm_17",
				"Enhanced resources may be updated frequently. Be sure to keep your resources up to date.");

			howToOpenGuideStr = Localizer.Str("MarbleGuideForm_18",
				"You can open this guide at any time using the {0} icon at the top right.");
			moreHelpStr = Localizer.Str("MarbleGuideForm_19", "More help...");
		}
		#endregion

		#region event handlers
		/// <summary>
		/// The check is deferred so that focus has moved by the time it runs. If the user clicked
		/// into the guide itself, which deactivates the owner, the guide stays visible. guideForm
		/// is checked again because the guide may have closed in between.
		/// </summary>
		private static void Form_Deactivate(object sender, EventArgs e)
		{
			if (guideForm != null)
			{
				ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					// Hide this GuideForm when its parent form is deactivated
					// unless the focus is on this GuideForm
					if (guideForm != null && !guideForm.ContainsFocus)
					{
						guideForm.Visible = false;
					}
				});
			}
		}

		/// <summary>
		/// Inside the deferred action, null and IsDisposed are checked again because the guide may
		/// close before the action runs.
		/// </summary>
		private static void Form_Activated(object sender, EventArgs e)
		{
			if (guideForm != null)
			{
				ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					// Show this guideForm when the parent form is activated
					if (guideForm != null && !guideForm.IsDisposed)
					{
						guideForm.Visible = true;
					}
				});
			}
		}
		#endregion

		#region private methods
		/// <summary>
		/// Constructor
		/// </summary>
		private MarbleGuideForm() : base(true)
		{
		}
		#endregion

		#region overrides of HtmlGuide
		/// <summary>Title</summary>
		protected override string FormTitleString { get { return formTitleStr; } }

		/// <summary>Size</summary>
		protected override Size WindowSize { get { return new Size(725, 465); } }

		/// <summary>Show Guide</summary>
		protected override bool ShowGuide
		{
			// Stored in the application settings; SaveSettings writes them out.
			get { return Settings.Default.ShowMarbleGuide; }
			set { Settings.Default.ShowMarbleGuide = value; }
		}

		/// <summary>
		/// CSS for this dialog
		/// </summary>
		protected override string Css
		{
			get
			{
				// ReplaceTokens swaps the (color:...) and (image:...) tokens for current theme
				// values. The researchableWord, foundrendering and needsrendering classes colour
				// the sample words in Html, so they match the highlight colours they describe.
				return Theme.Current.ReplaceTokens(@"
body, .label {
    font-size: 0.75rem; /* 12pt */
    font-family: 'Arial';
    line-height: 140%;
}

table
{
    width: 100%;
}

td
{
     width: 25%;
}

p {
     margin-top: 6px;
     margin-bottom: 2px;
}

a
{
    color: (color:text_link);
}

a:hover
{
    color: (color:text_link_mouseover);
}

.infoicon
{
    background-image: url(""(image:info)"");
}

.definitions
{
    background-image: url(""(image:dictionary)"");
}

.encyclopedia
{
    background-image: url(""(image:books)"");
}

.mediaCenter
{
    background-image: url(""(image:image)"");
}

.maps
{
    background-image: url(""(image:map_pin)"");
}

.infoicon,
.biblicalTerms,
.allBiblicalTerms,
.expectedBiblicalTerms,
.needsRenderingIcon
{
    padding-left: 12px;
    padding-right: 12px;
    padding-top: 4px;
    padding-bottom: 4px;
    background-position: center center;
    background-repeat: no-repeat;
}

.definitions,
.encyclopedia,
.mediaCenter,
.maps
{
    display: block;
    margin-left: auto;
    margin-right: auto;
    background-position: center center;
    background-repeat: no-repeat;
}

.label
{
    text-align: center;
}

.researchableWord
{
    background-color: (color:background_bluer);
}

.foundrendering
{
    background-color: (color:background_gray);
}

.needsrendering
{
    background-color: (color:background_orange);
}
", true); }
		}

		protected override string Html
		{
			get
			{
				var sb = new StringBuilder();

				sb.Append("<div class='scrollable'>");

				sb.Append("<p>" + overviewStr + "</p>");

				sb.Append("<p>" + chooseMaterialStr + "</p>");

				sb.Append("<p>");
				// {0} becomes the word "blue" wrapped in a span styled like a researchable word,
				// so the reader sees the actual highlight.
				sb.AppendFormat(aboutBlueHighlightStr,
					"<span class='researchableWord'>" + blueWordTitleStr + "</span>");
				sb.Append("</p>");

				sb.Append("<p>" + aboutBiblicalTermsStr + "</p>");

				sb.Append("<p>");
				sb.AppendFormat(aboutGrayHighlightStr,
					"<span class='foundrendering'>" + grayWordTitleStr + "</span>");
				sb.Append("</p><p>");
				// {0} is the orange-styled word and {1} a help: link; clicking that link goes
				// through HandleBeforeNavigate.
				sb.AppendFormat(aboutOrangeHighlightStr,
					"<span class='needsrendering'>" + orangeWordTitleStr + "</span>",
					"<a href='help:055de6ffc352'>" + thisHelpStr + "</a>");

				sb.Append("<p>" + tabsStr + "</p>");
				// A four-column table with cells of 25% each. The first row holds icon spans drawn
				// through CSS background images, with a non-breaking space so each span has
				// content. The second row holds the matching localized labels.
				sb.Append("<table><tr><td><span class='definitions'>&#160;</span></td>");
				sb.Append("<td><span class='encyclopedia'>&#160;</span></td>");
				sb.Append("<td><span class='mediaCenter'>&#160;</span></td>");
				sb.Append("<td><span class='maps'>&#160;</span></td></tr><tr>");
				sb.AppendFormat("<td class='label'>{0}</td>", definitionsStr);
				sb.AppendFormat("<td class='label'>{0}</td>", encyclopediaStr);
				sb.AppendFormat("<td class='label'>{0}</td>", mediaCenterStr);
				sb.AppendFormat("<td class='label'>{0}</td></tr></table>", mapsStr);

				sb.Append("<p>" + updateFrequentlyStr + "</p>");

				sb.Append("<p>");
				// {0} becomes a span showing the info icon, the icon the user clicks to reopen
				// this guide.
				sb.AppendFormat(howToOpenGuideStr, "<span class='infoicon'>&#160;</span>");
				sb.Append("</p>");

				sb.Append("<p><a href='help:f32ba325a6df'>" + moreHelpStr + "</a></p>");

				sb.Append("</div>");

				return sb.ToString();
			}
		}

		protected override void HandleBeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			// A target like "help:topic" splits into exactly two parts, and the second is passed
			// on as the help topic id. A target with any other scheme, or with more than one
			// colon, is not handled here.
			string[] parts = e.Target.Split(':');
			if (parts[0] == "help" && parts.Length == 2)
			{
				HelpSystemAccess.ShowHelpBrowserWindow(this, parts[1]);
			}
		}

		protected override void SaveSettings()
		{
			// Persists the settings, including the ShowMarbleGuide value set through ShowGuide.
			Settings.Default.SafeSave();
		}
		#endregion
	}
}
