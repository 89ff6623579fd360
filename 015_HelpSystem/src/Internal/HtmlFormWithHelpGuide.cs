/*
 * Builds a WinForms HTML dialog with a help panel added to its page. The constructor fills
 * placeholder tokens in the page with themed CSS, the panel markup and the localized Ok and Cancel
 * labels. When the HTML control is ready, the form writes the help text, and if guides are enabled
 * and one exists for the form's Name, it opens a guide window. The guide's steps are read from
 * that guide's answer, converted to XML, and attached to the controls they name. Closing the guide
 * removes the steps and shows the link again. Button and checkbox clicks are passed on through
 * events, and IHtmlHelpWindow calls are forwarded to the base form.
 */
using System;
using System.Xml.XPath;
using NetLoc;
using quavitra;
using Paratext.Data.Themes;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;

namespace HelpSystem.Internal
{
	class HtmlFormWithHelpGuide : HtmlForm, IHtmlHelpWindow
	{
		private GuideForm guideForm;
		private string helpText;
		/// <summary>
		/// The theme replaces the "(color:...)" tokens. The size token is left for the constructor
		/// to replace, so the fixed help panel sits just above the bottom button block.
		/// </summary>
		private const string _helpcss = "\r\n#helpPanel\r\n{\r\n  position: fixed; \r\n  bottom: ##SIZEOFBLOCKUNDERHELPPANEL##px; left: 0px;\r\n  width: 100%;\r\n  color: (color:text_normal); \r\n  background: (color:background_yellow); \r\n  padding: 2px;  \r\n  font-size: 90%;\r\n  font-family: Arial, Helvetica, sans-serif;\r\n}\r\n\r\n" +
			"#helpText\r\n{\r\n    font-size: 75%;\r\n    min-height: 40px;\r\n    display: inline-block;\r\n    overflow: auto;\r\n    width: 97%; /*fallback not used */\r\n    width: calc(100% - 6px);\r\n    font-family: Arial, Helvetica, sans-serif;\r\n    padding: 2px;\r\n}\r\n\r\n" +
			"/* this rule was copied from HelpBrowser.css */\r\nguidestep\r\n{\r\n\tbackground-color: (color:background_dark_purple);\r\n\tborder: 1px solid (color:line_black);\r\n\tfont-family: Sans-Serif;\r\n\tcolor: (color:text_white);\r\n\tpadding: 0px 3px 0px 3px;\r\n\tfont-size: 9pt;\r\n\tfont-weight:bold;\r\n}\r\n\r\n";
		/// <summary>
		/// The string.Format arguments fill {0} and {1} with the Ok and Cancel button labels; the
		/// Ok label is the localized "Convert".
		/// </summary>
		private const string _helphtml = "\r\n<div id = 'helpPanel'>\r\n<span id='helpText'></span>\r\n<br>\r\n" +
			"<div style='font-size: 90%;'><span style='left: 5px;'><a href='linkMoreHelp'>More help..</a></span><span style='position: absolute; right: 15px;'><a id='linkShowGuide' href='linkShowGuide'>Show Guide</a></span></div>\r\n" +
			"</div>\r\n<div id = 'bottomPanel'>\r\n<div align='right'>\r\n<button id='Ok'>{0}</button>\r\n<button id='Cancel'>{1}</button>\r\n</div>\r\n</div>";


		protected HtmlFormWithHelpGuide()
		{
			ParatextLocalizer.Ctrl(this);
		}

		/// <summary>
		/// The order of the replacements matters: the CSS is inserted before the size token is
		/// replaced, so the token inside _helpcss is filled too. For example, a size of 40 gives
		/// "bottom: 40px".
		/// </summary>
		public HtmlFormWithHelpGuide(string html, int pixelSizeOfBlockUnderHelpPanel)
			: base(html
				.Replace("##HELPCSS##", Theme.Current.ReplaceTokens(HtmlFormWithHelpGuide._helpcss, true))
				.Replace("<!-- ##HELPPANEL## -->", string.Format(_helphtml, Localizer.Str("HtmlFormWithHelpGuide_1", "Convert"), Localizer.Str("HtmlFormWithHelpGuide_2", "Cancel")))
				.Replace("##SIZEOFBLOCKUNDERHELPPANEL##", pixelSizeOfBlockUnderHelpPanel.ToString()))
	{
		    ParatextLocalizer.Ctrl(this);
		}

		public event Action ControlReady;
		public event Action<string> HtmlButtonClick;
		public event Action<string> HtmlCheckBoxClick;

		public string HelpText
		{
			set { this.helpText = value; }
		}

		public void AddGuideSteps()
		{
			var helpManager = (HelpManager) HelpSystemAccess.HelpManagerInternal;
			var hi = helpManager.FindGuide(this.Name);

			string xml = helpManager.WikiToAnswerXml(hi.Answer, true, false);
			var doc = new XPathDocument(new System.IO.StringReader(xml));
			XPathNavigator nav = doc.CreateNavigator();
			// Each guidestep's control and label attributes are passed on; a missing attribute
			// comes back as an empty string.
			foreach (XPathNavigator guideStep in nav.Select("//guidestep"))
			{
				var controlName = guideStep.GetAttribute("control", "");
				var controlLabel = guideStep.GetAttribute("label", "");
				AddGuideToControl(controlName, controlLabel);
			}
		}

		/// <summary>
		/// this causes the height of an html element to be constrained so the bottom isn't above a certain constrained element.
		/// This allows there to be a guide shown "on top" of the controlled element (CSS can't do this as the bottom is constrained relative to the size of the control)
		/// </summary>
		public void ConstrainSizeOfElement(string elementId, string constrainElementId, int margin)
		{
			// Elements can't be measured before the HTML control is ready, so the method does
			// nothing until then.
			if (!IsControlReady)
				return;
			var editor = ElementFromId(elementId);
			var editorTop = OffsetTopAbsolute(editor);
			var buttonPanel = ElementFromId(constrainElementId);
			var buttonPanelTop = OffsetTopAbsolute(buttonPanel);
			// Setting both the min and max height to the same value fixes the height. For example,
			// a panel top of 500, an editor top of 100 and a margin of 10 give 390px.
			editor.style.SetAttribute("min-height", (buttonPanelTop - editorTop - margin).ToString() + "px", 0);
			editor.style.SetAttribute("max-height", (buttonPanelTop - editorTop - margin).ToString() + "px", 0);
		}

		public AlertResult ShowModalWindow(System.ComponentModel.IComponent owner)
		{
			return ShowDialog(owner as System.Windows.Forms.Control).ToAlertResult();
		}

		protected override void OnControlReady()
		{
			// Only a value given to HelpText before this point appears in the panel.
			SetHtmlElementsInnerText("helpText", helpText);
			var helpManager = (HelpManager) HelpSystemAccess.HelpManagerInternal;
			// The link is shown only if guides are enabled and a guide exists for this form's
			// Name; in that case the guide opens at once.
			var showGuide = helpManager.GuidesEnabled && helpManager.FindGuide(Name) != null;
			SetHtmlControlVisibleState("linkShowGuide", showGuide);
			if (showGuide)
				ShowGuide();
			// The base handler runs after the guide is set up, and ControlReady is raised last, so
			// subscribers see the finished page.
			base.OnControlReady();
			ControlReady?.Invoke();
		}

		protected override void OnHtmlButtonClick(string id)
		{
			base.OnHtmlButtonClick(id);
			HtmlButtonClick?.Invoke(id);
		}

		protected override void OnHtmlCheckBoxClick(string id)
		{
			base.OnHtmlCheckBoxClick(id);
			HtmlCheckBoxClick?.Invoke(id);
		}

		protected override void OnHtmlLinkClicked(string href)
		{
			// The two checks are independent, and the base handler runs for every link.
			if (href.Contains("linkMoreHelp"))
			{
				// The browser is opened with the single tag "form:" plus the form's Name.
				var bf = new HelpBrowserForm("", "", this, Name, MoreHelpTagsInternal);
				bf.Show(ParentForm);
			}

			if (href.Contains("linkShowGuide"))
				ShowGuide();

			base.OnHtmlLinkClicked(href);
		}

		/// <summary>
		/// Runs when the guide window closes and shows the link that ShowGuide hid.
		/// </summary>
		private void GuideFormOnFormClosed(object sender, System.Windows.Forms.FormClosedEventArgs formClosedEventArgs)
		{
			RemoveGuideSteps();
			SetHtmlControlVisibleState("linkShowGuide", true);
		}

		string[] MoreHelpTagsInternal => new[] {"form:" + Name};

		private void RemoveGuideSteps()
		{
			RemoveGuides();
		}

		private void ShowGuide()
		{
			// A new guide window is made on each call; hiding the link stops a second one from
			// being opened through it while this one is open.
			guideForm = new GuideForm(this, Name, true);
			guideForm.FormClosed += GuideFormOnFormClosed;
			SetHtmlControlVisibleState("linkShowGuide", false);
			AddGuideSteps();
			guideForm.Show(this);
		}

		#region IHtmlHelpWindow Members

		/// <summary>
		/// This and the following explicit members forward to the matching HtmlForm members.
		/// </summary>
		event EventHandler IHtmlHelpWindow.Resize
		{
			add { Resize += value; }
			remove { Resize -= value; }
		}

		string IHtmlHelpWindow.Name
		{
			set { base.Name = value; }
		}

		void IHtmlHelpWindow.AddHtmlComboBoxValue(string id, string value)
		{
			base.AddHtmlComboBoxValue(id, value);
		}

		void IHtmlHelpWindow.Close()
		{
			base.Close();
		}

		void IHtmlHelpWindow.DisableHtmlControl(string id)
		{
			base.DisableHtmlControl(id);
		}

		bool IHtmlHelpWindow.GetHtmlCheckBoxValue(string id)
		{
			return base.GetHtmlCheckBoxValue(id);
		}

		string IHtmlHelpWindow.GetHtmlComboBoxValue(string id)
		{
			return base.GetHtmlComboBoxValue(id);
		}

		string IHtmlHelpWindow.GetHtmlTextBoxValue(string id)
		{
			return base.GetHtmlTextBoxValue(id);
		}

		void IHtmlHelpWindow.SetHtmlElementsInnerHtml(string id, string html)
		{
			base.SetHtmlElementsInnerHtml(id, html);
		}

		void IHtmlHelpWindow.SetHtmlTextBoxValue(string id, string value)
		{
			base.SetHtmlTextBoxValue(id, value);
		}

		#endregion
	}
}
