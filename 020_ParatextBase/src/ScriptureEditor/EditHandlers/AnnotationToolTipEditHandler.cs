using System;
using System.Drawing;
using System.Windows.Forms;
using quavitra;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ScriptureEditor;
using Adaptor;
using System.Collections.Generic;
using System.Linq;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// Show the tooltip for an annotation.
	/// </summary>
	internal class AnnotationToolTipEditHandler : ToolTipEditHandler
	{
		private bool curNoteIsRightToLeft;
		private Font curNoteFont;
		private ToolTip _toolTip;
		private IHTMLElement _curElem;
		/// <summary>
		/// Dictionary from annotation ID to annotation.
		/// </summary>
		public Dictionary<string, Annotation> AnnotationMap;

		public AnnotationToolTipEditHandler(FormattedEditorControl editor, Font tooltipFont, bool isRightToLeft)
			: base(editor, tooltipFont, isRightToLeft)
		{
			curNoteIsRightToLeft = isRightToLeft;
			curNoteFont = tooltipFont;
		}
		/// <summary>
		/// Determines whether we should display the tooltip for this annotation element.
		/// </summary>
		protected override bool IsMatch(IHTMLElement elem)
		{
			var isImg = false;
			if (elem.tagName == @"IMG")
			{
				elem = elem.parentElement;
				if (elem != null && elem.tagName == @"SPAN" && elem.className == @"FB24950") // This is for the flash icons.
					elem = elem.parentElement;
				isImg = true;
			}
			Annotation ann;
			// Image annotations get a tooltip only when nothing is selected; text annotations only
			// when they have no icon.
			return AnnotationMap != null && AnnotationMap.TryGetValue(GetAnnotationId(elem), out ann)
				&& ((isImg && htmlEditor.GetSelectionDetails().SelectionType == @"None") || ann.Icon == null);
		}

		/// <summary>
		/// Get the text of the tool tip when the mouse pauses over a sidebar annotation element.
		/// </summary>
		protected override string GetTipText(IHTMLElement elem)
		{
			if (elem.tagName == @"IMG")
				elem = elem.parentElement;
			// Unlike IsMatch, the wrapper is skipped even when the element is not an image.
			if (elem != null && elem.tagName == @"SPAN" && elem.className == @"FB24950") // This is for the flash icons.
				elem = elem.parentElement;
			Annotation ann;
			if (AnnotationMap == null || !AnnotationMap.TryGetValue(GetAnnotationId(elem), out ann))
				return @"";
			var annFontProvider = ann as AnnotationTooltipFontProvider;
			if (annFontProvider != null)
			{
				try
				{
					// A null provider font falls back to the base font; an invalid font name
					// leaves the previous font and direction unchanged.
					curNoteFont = (Font) annFontProvider.Font ?? base.TooltipFont;
					curNoteIsRightToLeft = annFontProvider.RightToLeft;
				}
				catch (ArgumentException)
				{
					// Lots of bogus font names are out there!
					// Just silently ignore them.
				}
			}
			else
			{
				curNoteFont = base.TooltipFont;
				curNoteIsRightToLeft = base.IsRightToLeft;
			}
			return ann.HoverText;
		}

		private string GetAnnotationId(IHTMLElement elem)
		{
			var node = elem as IHTMLDOMNode;
			// Here the id comes from the last child, while the click handler uses the first
			// comment child.
			var commentNode = node.lastChild;
			if (commentNode == null || commentNode.nodeValue == null)
				return @"";
			return commentNode.nodeValue.ToString();
		}

		/// <summary>
		/// Manage the current tooltip.
		/// </summary>
		protected override ToolTip ToolTip
		{
			get { return _toolTip; }
			set { _toolTip = value; }
		}

		/// <summary>
		/// Return the element for which we currently have a tool tip.
		/// </summary>
		protected override IHTMLElement CurElem
		{
			get { return _curElem; }
			set { _curElem = value; }
		}

		/// <summary>
		/// Use the rightToLeft value depending on the annotation.
		/// </summary>
		protected override bool IsRightToLeft
		{
			// The direction and font are updated by GetTipText, so they apply to the tooltip last
			// fetched.
			get { return curNoteIsRightToLeft; }
		}

		/// <summary>
		/// Use the tooltip font depending on the annotation. There is no RightToLeft version of this
		/// because it is fake. See https://developer.mozilla.org/en/XUL/Attribute/tooltip_dir above Firefox 2.
		/// </summary>
		protected override Font TooltipFont
		{
			get { return curNoteFont; }
		}
	}
}
