using System;
using Adaptor;
using Paratext.Data;
using Paratext.Base.AutoCorrect;
using Paratext.Data.AutoCorrect;
using Paratext.FormattedEditor;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// Implements AutoCorrect in the formatted editor, using AutoCorrectAdapter from the core.
	///
	/// The AutoCorrectAdapter has a list of precompiled regular expressions corresponding to a
	/// collection of AutoCorrect items.  The user interface allows the user to edit this collection
	/// of items.  Here we do the text replacement associated with them when the
	/// user types a word, space pair.
	/// </summary>
	public class AutoCorrectEditHandler : BasicEditHandler
	{
		private readonly AutoCorrectAdapter autoCorrect;

		/// <summary>
		/// Construct an instance of the edit handler.
		/// </summary>
		public AutoCorrectEditHandler(IHtmlEditorAdaptor htmlEditor, ScrText scrText)
			: base(null, htmlEditor)
		{
			autoCorrect = scrText.AutoCorrect;
		}

		/// <summary>
		/// Bind the content changed event.
		/// </summary>
		public override void Bind()
		{
			htmlEditor.ContentChanged += HtmlEditor_OnContentChanged;
			base.Bind();
		}

		/// <summary>
		/// Unbind the content changed event.
		/// </summary>
		public override void Unbind()
		{
			htmlEditor.ContentChanged -= HtmlEditor_OnContentChanged;
			base.Unbind();
		}

		/// <summary>
		/// If the next key pressed is a space, we should check that for autocorrection.
		/// </summary>
		/// <param name="inEvtDispId">Current Event</param>
		/// <param name="e">Event Parameters Object</param>
		public override int PreHandleEvent(int inEvtDispId, quavitra.IHTMLEventObj e)
		{
			// Key code 32 is space; corrections run before the space is inserted, and again on the
			// content change that follows.
			if (e.EventType != "keydown" || e.keyCode != 32)
				return 1;
			ApplyCorrections();
			return 1;
		}

		// This is used to keep track of HtmlEditor_OnContentChanged events that we can't filter
		// any other way. We do want to do auto corrections after normal keypress events, We don't
		// want to lose track of should-do-autocorrect-on-next-space when we type אb à la SIL-34208.
		private bool lastKeyPressWasBackspace;

		/// <summary>
		/// Used to know whether we are in the middle of a backspace keystroke or not.
		/// </summary>
		public override int PostEditorEventNotify(int inEvtDispId, quavitra.IHTMLEventObj e)
		{
			// During IME composition the key code is read from the composition events, so the flag
			// stays current when typing through an input method.
			if (e.EventType == "startComposition" || e.EventType == "endComposition")
			{
				lastKeyPressWasBackspace = e.keyCode == 8;
				return 1;
			}
			if (e.EventType != "keypress")
				return 1;
			// Only keypress events update the flag; other key events leave it unchanged.
			lastKeyPressWasBackspace = (e.keyCode == 8);
			return 1;
		}

		/// <summary>
		/// Used to determine which words to change, if any, based on the user's AutoCorrect list.
		/// </summary>
		private void ApplyCorrections()
		{
			Func<quavitra.IHTMLTxtRange> getSelection = () => HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);
			AutoCorrectAdapterUI.Correct(autoCorrect, getSelection);
		}

		void HtmlEditor_OnContentChanged(object sender, EventArgs args)
		{
			// Content changes caused by backspace are not corrected, so a deleted correction is
			// not put straight back.
			if (!lastKeyPressWasBackspace)
				ApplyCorrections();
		}
	}
}
