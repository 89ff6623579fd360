using System;
using System.Diagnostics.CodeAnalysis;
using Paratext.FormattedEditor;
using Adaptor;
using quavitra;
using System.Windows.Forms;
using System.Drawing;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Users;
using Paratext;
using Paratext.Data;
using PtxUtils;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	/// ----------------------------------------------------------------------------------------
	/// <summary>
	/// A tool tip edit handler that specializes in showing the tool tip for caller
	/// elements.
	/// </summary>
	/// ----------------------------------------------------------------------------------------
	[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters",
		MessageId = "", Justification = "Grandfathered")]
	internal class CallerToolTipEditHandler : ToolTipEditHandler
	{
		/// <summary>
		/// Shared by every instance; the base class reads and writes it only through the ToolTip
		/// property.
		/// </summary>
		private static ToolTip _toolTip;
		private static IHTMLElement _curElem;

		/// ------------------------------------------------------------------------------------
		public CallerToolTipEditHandler(FormattedEditorControl editor, Font tooltipFont,
			bool isRightToLeft) :
			base(editor, tooltipFont, isRightToLeft)
		{
		}

		/// ------------------------------------------------------------------------------------
		/// <summary />
		/// <remarks>Must be static because the CallerToolTipEditHandler gets destroyed and
		/// recreated as the user navigates to various controls on the combined main window.
		/// But dialogs that contain footnote toolbox tools also use a FormattedEditorControl
		/// and can have a caller tooltip. By making the data static, only one can be
		/// onscreen at a time.</remarks>
		/// ------------------------------------------------------------------------------------
		protected override ToolTip ToolTip
		{
			get { return _toolTip; }
			set { _toolTip = value; }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary />
		/// <remarks>Must be static because the CallerToolTipEditHandler gets destroyed and
		/// recreated as the user navigates to various controls on the combined main window.
		/// But dialogs that contain footnote toolbox tools also use a FormattedEditorControl
		/// and can have a caller tooltip. By making the data static, only one can be
		/// onscreen at a time.</remarks>
		/// ------------------------------------------------------------------------------------
		protected override IHTMLElement CurElem
		{
			get { return _curElem; }
			set { _curElem = value; }
		}

		/// ------------------------------------------------------------------------------------
		protected override bool IsMatch(IHTMLElement elem)
		{
			IHTMLElement callerElem = UsfmHtmlUtilitiesUI.GetCallerElement(elem);
			// A null className is treated as empty so Contains cannot throw. This is a substring
			// test, so any class name containing "showtooltip" enables the tip.
			return (callerElem != null && (callerElem.className ?? "").Contains("showtooltip"));
		}

		/// ------------------------------------------------------------------------------------
		protected override string GetTipText(IHTMLElement elem)
		{
			IHTMLElement callerElem = UsfmHtmlUtilitiesUI.GetCallerElement(elem);
			// The tip text is the markup for the caller element's own range, from its start
			// pointer to its end pointer.
			string usfmAfter = UsfmHtmlUtilitiesUI.GetUsfmAfter(HtmlUtilities.GetStartPointer(callerElem),
				HtmlUtilities.GetEndPointer(callerElem), context.PostProcessUsfm, null);

			if (IsRightToLeft)
				usfmAfter = usfmAfter.Replace(" ", "\u200F ");
			return usfmAfter;
		}
	}
}
