/*
 * Hosts a read-only Gecko-based HTML editor adaptor that fills the form, loads the given HTML and
 * lets derived forms treat elements, found by id, as form controls. The constructor wires three
 * editor events: mouse-down events are routed by element kind to virtual click hooks, navigation
 * is cancelled and handed to OnHtmlLinkClicked, and the first "complete" ready state sets
 * IsControlReady and calls OnControlReady. The id-based helpers do nothing, or return empty, null
 * or false, when no element has the id. Code that fills the form belongs in OnControlReady, which
 * runs once the document is complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Gecko;
using Gecko.DOM;
using Adaptor;
using NetLoc;
using PtxUtils.UI.Winforms;

namespace quavitra
{
	public class HtmlForm : Form
	{
		protected readonly HtmlEditorAdaptor _htmlEditor;
		protected internal bool IsControlReady { get; private set; }

		// Pass this to the constructor of a derived class if the derived class wants to supply its own HTML.
		protected HtmlForm()
		{
			Localizer.Ctrl(this);
		}

		public HtmlForm(string html)
		{
			Localizer.Ctrl(this);
			const bool isEditable = false;
			var options = new HtmlEditorAdaptorOptions
			{
				FirefoxOptions = new FirefoxHtmlEditorOptions
				{
					WhiteSpacePreWrap = false,
					CopyPasteImplementation = new HtmlFormCopyPasteImplementation(),
				},
			};
			_htmlEditor = new HtmlEditorAdaptor(options)
			{
				IsDesignMode = isEditable,
				Dock = DockStyle.Fill,
				IsContextMenuEnabled = false,
			};
			_htmlEditor.Dock = DockStyle.Fill;
			Controls.Add(_htmlEditor);
			_htmlEditor.LoadDocument(html);

			_htmlEditor.HtmlEvent += HTMLEditorOnHtmlEvent;
			_htmlEditor.BeforeNavigate += HTMLEditorOnBeforeNavigate;
			_htmlEditor.ReadyStateChanged += HTMLEditorOnReadyStateChanged;
		}

		public static void ShowOpenInBrowserMenu(IHtmlEditorAdaptor editor)
		{
			var menu = new ContextMenuStrip();
			var item = new ToolStripMenuItem();
			item.Text = Localizer.Str("HtmlForm_1", "Open In System Browser");
			// The source is read when the item is clicked, not when the menu is built.
			item.Click += (sender, args) => SystemTools.OpenInSystemBrowser(editor.GetDocumentSource());
			menu.Items.Add(item);
			menu.Show(MousePosition);
		}

		protected IHTMLElement ElementFromId(string id)
		{
			return _htmlEditor.DocumentHTML.GetElementByID(id);
		}

		public void SetHtmlTextBoxValue(string id, string value)
		{
			var element = ElementFromId(id);
			if (element == null)
				return;
			if (element is IHTMLInputElement)
			{
				((IHTMLInputElement)element).value = value;
				return;
			}
		}

		public string GetHtmlTextBoxValue(string id)
		{
			var element = ElementFromId(id);
			if (element == null)
				return string.Empty;
			// A missing element and any element that is not an input, such as a textarea, both
			// give an empty string.
			return element is IHTMLInputElement ? ((IHTMLInputElement)element).value : string.Empty;
		}

		public string GetHtmlComboBoxValue(string id)
		{
			return GeckoGetComboBox(id)?.Value;
		}

		private GeckoSelectElement GeckoGetComboBox(string id)
		{
			var element = ElementFromId(id);
			// An element with this id that does not wrap a Gecko select element makes this cast
			// throw.
			return element == null ? null : (GeckoSelectElement)((HTMLElementAdaptor)element).m_wrappedElement;
		}

		public void AddHtmlComboBoxValue(string id, string value)
		{
			var comboBox = GeckoGetComboBox(id);
			if (comboBox == null)
				return;

			// The value is appended as markup inside a new option, so it becomes both the shown
			// text and the submitted value.
			comboBox.InnerHtml += $"<option>{value}</option>";
		}

		public bool GetHtmlCheckBoxValue(string id)
		{
			var element = ElementFromId(id);
			// Gives false for a missing element or a non-input element.
			return element is IHTMLInputElement && ((IHTMLInputElement)element).@checked;
		}

		protected void EnableHtmlControl(string id)
		{
			var element = ElementFromId(id);
			element?.RemoveAttribute("disabled", 0);
		}

		public void DisableHtmlControl(string id)
		{
			var element = ElementFromId(id);
			element?.SetAttribute("disabled", "disabled", 0);
		}

		protected void SetHtmlElementsInnerText(string id, string text)
		{
			var element = ElementFromId(id);
			if (element == null)
				return;
			element.innerTextLegacy = text;
		}

		public void SetHtmlElementsInnerHtml(string id, string html)
		{
			var element = ElementFromId(id);
			if (element == null)
				return;
			element.innerHTML = html;
		}

		protected void SetHtmlControlVisibleState(string id, bool visible)
		{
			var element = ElementFromId(id);
			// With "hidden", the element keeps its space in the layout.
			element?.style.SetVisibility(visible ? "visible" : "hidden");
		}

		protected void AddGuideToControl(string controlId, string label)
		{
			var element = _htmlEditor.DocumentHTML.GetElementByID(controlId);
			if (element == null)
				return;
			// Appending to outerHTML inserts the guide element as the control's next sibling.
			element.outerHTML += $"<{GuideElementTag}>{label}</{GuideElementTag}>";
		}

		public const string GuideElementTag = "guidestep";
		protected void RemoveGuides()
		{
			// The tag query runs again after each removal and takes the first match, so the loop
			// ends only when no guide element is left.
			Func<GeckoHtmlElement> nextGuide = delegate
			{
				var firefoxHtmlEditor = ((IHtmlEditorAdaptor)_htmlEditor).Control as Gecko.GeckoWebBrowser;
				var document = (GeckoDomDocument)firefoxHtmlEditor.Document;
				return document.GetElementsByTagName(GuideElementTag).FirstOrDefault();
			};
			var guide = nextGuide();
			while (guide != null)
			{
				guide.ParentElement.RemoveChild(guide);
				guide = nextGuide();
			}
		}

		// Gets sequence of ids
		public IEnumerable<string> GetAllElementsWithIds()
		{
			// Matches every element; those with an empty or absent id are skipped, and the
			// sequence is evaluated lazily on enumeration.
			return _htmlEditor.DocumentHTML.GetElementsByTagName("*").Cast<IHTMLElement>()
				.Where(element => !string.IsNullOrEmpty(element.id)).Select(element => element.id);
		}

		public void HighlightElement(string id)
		{
			var element = ElementFromId(id);
			element?.style.SetBackgroundColor("red");
		}

		public void UnHighlightElement(string id)
		{
			var element = ElementFromId(id);
			// An empty value clears the inline background set by HighlightElement.
			element?.style.SetBackgroundColor(string.Empty);
		}

		private void HTMLEditorOnReadyStateChanged(object sender, ReadyStateChangedEventArgs readyStateChangedEventArgs)
		{
			if (readyStateChangedEventArgs.ReadyState != "complete")
				return;
			// Unsubscribing makes OnControlReady run only once, even if the ready state later
			// reaches "complete" again.
			_htmlEditor.ReadyStateChanged -= HTMLEditorOnReadyStateChanged;
			IsControlReady = true;
			OnControlReady();
		}

		private void HTMLEditorOnBeforeNavigate(object o, BeforeNavigateEventArgs beforeNavigateEventArgs)
		{
			// Cancelling keeps the embedded browser on the form's document; the target is given to
			// the hook, which by default opens it in the system browser.
			beforeNavigateEventArgs.Cancel = true;
			OnHtmlLinkClicked(beforeNavigateEventArgs.Target);
		}

		protected virtual void HTMLEditorOnHtmlEvent(object o, HtmlEventArgs htmlEventArgs)
		{
			if (htmlEventArgs.Event.EventType == "mousedown" && htmlEventArgs.Event.SrcElement != null)
			{
				var srcElement = htmlEventArgs.Event.SrcElement;
				// Checks run in order on mouse-down: buttons or button inputs, then checkboxes,
				// then labels, then radio inputs; the first match wins.
				if (srcElement.tagName.ToLowerInvariant() == "button" ||
					srcElement.IsInput() && srcElement.GetAttribute("type", 0).ToString().ToLower() == "button")
				{
					OnHtmlButtonClick(srcElement.id);
				}
				else if (srcElement.IsInput() && srcElement.GetAttribute("type", 0).ToString().ToLowerInvariant() == "checkbox")
				{
					OnHtmlCheckBoxClick(srcElement.id);
				}
				else if (srcElement.tagName.ToLowerInvariant() == "label")
				{
					// A label counts only when its first child node is a checkbox input; the
					// checkbox's id is reported, not the label's.
					var input = (srcElement as IHTMLDOMNode).firstChild as IHTMLElement;
					if (input != null && input.IsInput() &&
						input.GetAttribute("type", 0).ToString().ToLowerInvariant() == "checkbox")
					{
						OnHtmlCheckBoxClick(input.id);
					}
				}
				else if (srcElement.tagName.ToLower() == "input" && srcElement.GetAttribute("type", 0).ToString().ToLower() == "radio")
				{
					OnHtmlRadioButtonClick(srcElement.id);
				}
			}
			else if (htmlEventArgs.Event.EventType == "contextmenu")
			{
				// The editor's own context menu is disabled, so only a Shift+right-click shows the
				// open-in-browser menu.
				if (htmlEventArgs.Event.ShiftKey)
				{
					ShowOpenInBrowserMenu(_htmlEditor);
				}
			}
		}

		protected int OffsetTopAbsolute(IHTMLElement e)
		{
			// Sums offsetTop up the offsetParent chain; an element at 10 inside a parent at 30
			// with no further offsetParent gives 40.
			return e == null ? 0 : e.offsetTop + OffsetTopAbsolute(e.offsetParent);
		}
		protected virtual void OnHtmlButtonClick(string id) {}
		protected virtual void OnHtmlCheckBoxClick(string id) { }
		protected virtual void OnHtmlRadioButtonClick(string id) { }
		protected virtual void OnHtmlLinkClicked(string href) => System.Diagnostics.ProcessExtensions.OpenLinkInSystemBrowser(href);
		// Override in derived classes to set the contents of the form and initialize properties.
		// This is called when the document in the browser is ready for javascript callbacks, etc.
		// Default implementation does nothing.
		protected virtual void OnControlReady() { }
	}
}
