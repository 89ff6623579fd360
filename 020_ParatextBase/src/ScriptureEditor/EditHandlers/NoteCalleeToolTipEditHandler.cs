using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using quavitra;
using Paratext.FormattedEditor;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// Show the tooltip for a note caller.
	/// </summary>
	internal class NoteCalleeToolTipEditHandler : ToolTipEditHandler
	{
		/// <summary>
		/// Static fields: every instance of this handler shares one tooltip and one current
		/// element.
		/// </summary>
		private static ToolTip _toolTip;
		private static IHTMLElement _curElem;

		public NoteCalleeToolTipEditHandler(FormattedEditorControl editor, Font tooltipFont, bool isRightToLeft)
			: base(editor, tooltipFont, isRightToLeft)
		{
		}

		protected override ToolTip ToolTip
		{
			get { return _toolTip; }
			set { _toolTip = value; }
		}

		/// <summary>
		/// Return the current tool tip element
		/// </summary>
		protected override IHTMLElement CurElem
		{
			get { return _curElem; }
			set { _curElem = value; }
		}

		/// <summary>
		/// Determine if we have a tool tip-worthy element.
		/// </summary>
		protected override bool IsMatch(IHTMLElement elem)
		{
			// A null class name cannot match; both class names must be present.
			if (elem.className == null)
				return false;
			return elem.className.Contains("showtooltip") && elem.className.Contains("notecallee");
		}

		/// <summary>
		/// Get the text of the tool tip when the mouse pauses over a note callout.
		/// </summary>
		protected override string GetTipText(IHTMLElement elem)
		{
			// The note element is taken to be two levels above the caller element.
			var footEl = elem.parentElement.parentElement;

			var tipText = UsfmHtmlUtilitiesUI.GetUsfmAfter(
				HtmlUtilities.GetStartPointer(footEl),
				HtmlUtilities.GetEndPointer(footEl),
				context.PostProcessUsfm,
				null);

			// Add end marker as well
			var posStarMarker = tipText.IndexOf(' ');
			// The marker is the text before the first space, e.g. "\f + text" gets "\f*" appended;
			// with no space nothing is added.
			if (posStarMarker > 0)
			{
				tipText += tipText.Substring(0, posStarMarker) + "*";
			}

			// Set as RTL (prepend RLM character)
			if (IsRightToLeft)
				tipText = tipText.Replace(" ", "\u200F ");

			return tipText;
		}
	}
}
