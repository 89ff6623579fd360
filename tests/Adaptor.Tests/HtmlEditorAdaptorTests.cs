/*
 * Tests that drive an HtmlEditorAdaptor inside a WinForms form and check what it does through the
 * Gecko browser it wraps. Each test starts with Load, which shows the form and pumps messages and
 * idle events until the adaptor reports it is ready. The test then edits text or sets a selection,
 * either through the IE-style text range interfaces or straight on the Gecko DOM. It checks the
 * resulting HTML, selection context, restored selection, navigation event, designer event or
 * shortcut routing. SetUp builds a new form and adaptor for every test, and TearDown disposes the
 * form. The shortcut test swaps in its own window before loading.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Gecko;
using Gecko.DOM;
using NUnit.Framework;
using quavitra;

namespace Adaptor.Tests
{
	[TestFixture]
	public class HtmlEditorAdaptorTests
	{
		private Form _form;
		private HtmlEditorAdaptor _adaptor;

		[SetUp]
		public void SetUp()
		{
			_form = new Form();
			_adaptor = new HtmlEditorAdaptor { Dock = DockStyle.Fill };
			_form.Controls.Add(_adaptor);
		}

		[TearDown]
		public void TearDown()
		{
			// Disposing a form disposes its child controls, so this also disposes the adaptor. Any
			// form a test swaps in must be assigned to _form so it is disposed here.
			_form.Dispose();
		}

		/// <summary>Shows the editor with the page and lets the idle-time checks bring it to "complete".</summary>
		private void Load(string html)
		{
			_adaptor.LoadDocument(html);
			_form.Show();
			// The loop runs at most 100 rounds. Each round dispatches pending messages and then
			// raises Application.Idle, the point where the adaptor's idle-time checks run. A page
			// that is still not ready after that fails the assert below.
			for (int i = 0; i < 100 && !_adaptor.IsReady; i++)
			{
				Application.DoEvents();
				Application.RaiseIdle(EventArgs.Empty);
			}
			Assert.That(_adaptor.IsReady, Is.True, "the document did not finish loading");
		}

		[Test]
		public void TextChangedThroughTheAdaptorIsReadBackInTheDocument()
		{
			Load("<html><head></head><body><p id=\"v1\">In the beginning</p><p id=\"v2\">was the Word</p></body></html>");

			// createTextRange on the body spans the whole body text; moveToElementText then
			// narrows the range to the text of paragraph v2 alone.
			var range = ((IHTMLBodyElement)_adaptor.HtmlDocument2.GetBody()).createTextRange();
			range.moveToElementText(_adaptor.DocumentHTML.GetElementByID("v2"));
			Assert.That(range.text, Is.EqualTo("was the Word"));
			// Assigning text replaces the range's contents in the live document. GetDocument then
			// shows that v2 changed and v1 is untouched.
			range.text = "was the Light";

			var document = _adaptor.GetDocument();
			StringAssert.Contains("<p id=\"v1\">In the beginning</p>", document);
			StringAssert.Contains("<p id=\"v2\">was the Light</p>", document);
		}

		[Test]
		public void TextWithALineBreakIsInsertedWithItsAngleBrackets()
		{
			Load("<html><head></head><body><p id=\"v1\">In the beginning</p></body></html>");

			var range = ((IHTMLBodyElement)_adaptor.HtmlDocument2.GetBody()).createTextRange();
			range.moveToElementText(_adaptor.DocumentHTML.GetElementByID("v1"));
			// Collapsing to the start turns the range into an insertion point, so the assignment
			// goes in before "In the beginning" rather than replacing it.
			range.collapse(true);
			// The angle brackets and ampersand come back escaped as &lt;, &gt; and &amp;, and the
			// CR LF pair becomes a single <br>, as the expected HTML below shows.
			range.text = "a <b> & c\r\nd ";

			StringAssert.Contains("<p id=\"v1\">a &lt;b&gt; &amp; c<br>d In the beginning</p>", _adaptor.GetDocument());
		}

		[Test]
		public void ContextBeforeTheSelectionKeepsARubyInItsPlace()
		{
			Load("<html><head></head><body><p>one <ruby><rb>X</rb><rt>y</rt></ruby> two three</p></body></html>");
			var range = ((IHTMLBodyElement)_adaptor.HtmlDocument2.GetBody()).createTextRange();
			// The offset of "three" is taken from the whole-body text. Moving the range that many
			// characters collapses it to a caret just before "three", and select makes that caret
			// the document's selection.
			range.move("character", range.text.IndexOf("three"));
			range.select();

			var details = ((IHtmlEditorAdaptor)_adaptor).GetSelectionDetails();
			// The expected context is everything before the caret, with the ruby written as "\rb
			// X|y\rb*": the base text, a bar and the annotation. The ruby stays between "one " and
			// " two ".
			Assert.That(details.GetContextBeforeSelection(30, s => s, c => null), Is.EqualTo("one \\rb X|y\\rb* two "));
		}

		[Test]
		public void ContextAroundACaretAfterAParagraphsLastChildStopsAtTheCaret()
		{
			Load("<html><head></head><body><p id=\"v1\">In the <b>beginning</b></p><p>was the Word</p></body></html>");
			// The control is cast to GeckoWebBrowser to reach its DOM selection directly, outside
			// the adaptor's IE-style interfaces.
			var browser = (GeckoWebBrowser)((IHtmlEditorAdaptor)_adaptor).Control;
			// The caret after the paragraph's second and last child.
			browser.Window.Selection.Collapse(browser.Document.GetElementById("v1"), 2);

			var details = ((IHtmlEditorAdaptor)_adaptor).GetSelectionDetails();
			// With the caret at offset 2 of v1, past its <b>, the text before is all of v1 and the
			// text after starts with the next paragraph.
			Assert.That(details.GetContextBeforeSelection(30, s => s, c => null), Is.EqualTo("In the beginning"));
			Assert.That(details.GetContextAfterSelection(30, s => s, c => null), Is.EqualTo("was the Word"));
		}

		[Test]
		public void SelectionMadeBackwardsIsRestoredWithItsDirection()
		{
			Load("<html><head></head><body><p>In the beginning was the Word</p></body></html>");
			var browser = (GeckoWebBrowser)((IHtmlEditorAdaptor)_adaptor).Control;
			// This is the text node of the single paragraph. "In the " is 7 characters and
			// "beginning" ends at 16, which gives the two offsets used below.
			var text = browser.Document.Body.FirstChild.FirstChild;
			// Selected from after "beginning" back to its start, as with Shift+Left.
			browser.Window.Selection.Collapse(text, 16);
			// Collapsing at 16 and then extending to 7 leaves the anchor at 16 and the focus at 7:
			// a backwards selection.
			browser.Window.Selection.Extend(text, 7);

			var recorded = HtmlHighlightUtils.RecordSelection(_adaptor);
			// The selection is moved to offset 0 first, so ApplySelection has to put it back
			// rather than find it already in place.
			browser.Window.Selection.Collapse(text, 0);
			HtmlHighlightUtils.ApplySelection(_adaptor, recorded);

			var selection = browser.Window.Selection;
			Assert.That(selection.ToString(), Is.EqualTo("beginning"));
			// Anchor 16 and focus 7 show the direction was kept. A forward selection of the same
			// text would give 7 and 16.
			Assert.That(new[] { selection.AnchorOffset, selection.FocusOffset }, Is.EqualTo(new[] { 16, 7 }));
		}

		[Test]
		public void ClickOnALinkRaisesBeforeNavigateWithItsAddress()
		{
			Load("<html><head></head><body><p>See <a id=\"link\" href=\"file:///tmp/notes/note1.html\">the note</a>.</p></body></html>");
			string target = null;
			// The handler keeps the target and sets Cancel, the event's means of refusing the
			// navigation, so the page stays loaded.
			_adaptor.BeforeNavigate += (s, e) =>
			{
				target = e.Target;
				e.Cancel = true;
			};

			var browser = (GeckoWebBrowser)((IHtmlEditorAdaptor)_adaptor).Control;
			((GeckoAnchorElement)browser.Document.GetElementById("link")).Click();

			Assert.That(target, Is.EqualTo("file:///tmp/notes/note1.html"));
		}

		/// <summary>A designer that keeps the last event it was shown.</summary>
		private sealed class RecordingDesigner : IHTMLEditDesigner
		{
			/// <summary>
			/// This holds the event object of the most recent PreHandleEvent call; the mouse test
			/// reads it after raising the press.
			/// </summary>
			public IHTMLEventObj Last;

			public int PreHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj)
			{
				Last = pIEventObj;
				// Every method returns HTML_ED_CONTINUE_BROWSE, so the designer only observes and
				// the event still gets its default handling.
				return (int)HTML_ED_RETVAL.HTML_ED_CONTINUE_BROWSE;
			}

			public int PostHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj) => (int)HTML_ED_RETVAL.HTML_ED_CONTINUE_BROWSE;
			public int TranslateAccelerator(int inEvtDispId, IHTMLEventObj pIEventObj) => (int)HTML_ED_RETVAL.HTML_ED_CONTINUE_BROWSE;
			public int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj pIEventObj) => (int)HTML_ED_RETVAL.HTML_ED_CONTINUE_BROWSE;
		}

		[Test]
		public void MouseDownReachesTheDesignerWithItsScreenPoint()
		{
			Load("<html><head></head><body><p id=\"v1\">In the beginning</p></body></html>");
			var designer = new RecordingDesigner();
			_adaptor.SetEditDesigner(designer);
			var browser = (GeckoWebBrowser)((IHtmlEditorAdaptor)_adaptor).Control;

			// The engine raises a press of the left button at screen point (300, 40).
			var press = new DomMouseEventArgs(browser.Document.GetElementById("v1").FirstChild, "mousedown", GeckoMouseButton.Left)
				{ ScreenX = 300, ScreenY = 40, ClientX = 20, ClientY = 10 };
			// OnDomMouseDown is non-public, so it is invoked through reflection to raise the press
			// as the engine would. That lets the adaptor turn the press into an event object for
			// the designer.
			typeof(GeckoWebBrowser).GetMethod("OnDomMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(browser, new object[] { press });

			var received = (global::Adaptor.AdaptorHTMLEventObj)designer.Last;
			Assert.That(received.EventType, Is.EqualTo("mousedown"));
			// The event must report the screen point (300, 40) given to the press, not its client
			// point (20, 10).
			Assert.That(new[] { received.ScreenX, received.ScreenY }, Is.EqualTo(new[] { 300, 40 }));
		}

		/// <summary>A window that takes F3 as a shortcut key, as the program's windows take their menus' keys.</summary>
		private sealed class ShortcutWindow : Form
		{
			/// <summary>
			/// Keeps the last key data offered to the window as a command key.
			/// </summary>
			public Keys Pressed;

			protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
			{
				Pressed = keyData;
				// Returning true claims the key as a handled shortcut, which happens only for F3.
				return keyData == Keys.F3;
			}
		}

		/// <summary>A key pressed in the editor is offered to its window as a shortcut, a function key too.</summary>
		[Test]
		public void ShortcutKeyPressedInTheEditorGoesToItsWindow()
		{
			// The SetUp form is disposed before it is replaced, so that TearDown disposes the
			// ShortcutWindow instead.
			_form.Dispose();
			_form = new ShortcutWindow();
			_adaptor = new HtmlEditorAdaptor { Dock = DockStyle.Fill };
			_form.Controls.Add(_adaptor);
			Load("<html><head></head><body><p>In the beginning</p></body></html>");
			// The Control is cast to FirefoxHtmlEditor so the test can call DoProcessCmdKey
			// directly with made-up key events.
			var editor = (global::Adaptor.FirefoxHtmlEditor)((IHtmlEditorAdaptor)_adaptor).Control;

			// The editor's keydown handler hands each key on in the KeyPress mode; F3 types no character.
			Assert.That(editor.DoProcessCmdKey(new DomKeyEventArgs(null, "keydown", (uint)Keys.F3), GeckoKeyConverterMode.KeyPress), Is.True);
			// A typed character comes with no key code: Ctrl+s is known by its character.
			editor.DoProcessCmdKey(new DomKeyEventArgs(null, "keypress", 0, 's') { CtrlKey = true }, GeckoKeyConverterMode.KeyPress);
			// The keypress carries the character 's' with Ctrl held and no key code, yet the
			// window is offered Keys.Control | Keys.S.
			Assert.That(((ShortcutWindow)_form).Pressed, Is.EqualTo(Keys.Control | Keys.S));
		}
	}
}
