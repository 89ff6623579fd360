using System;
using Adaptor;
using quavitra;
using Paratext.Data;
using Paratext.Data.AutoReplace;
using Paratext.FormattedEditor;
using Paratext.Base.AutoReplace;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Runs auto-replacement when Space is pressed and again after each content change, but not
	/// when the last key was a backspace.
	/// </summary>
	public class AutoReplaceEditHandler : BasicEditHandler
	{
		private bool lastKeyPressWasBackspace;
		private ScrText scrText;

		public AutoReplaceEditHandler(IHtmlEditorAdaptor htmlEditor, Data.ScrText scrText) : base(null, htmlEditor)
		{
			this.scrText = scrText;
		}

		public override void Bind()
		{
			htmlEditor.ContentChanged += HtmlEditor_OnContentChanged;
			base.Bind();
		}

		public override void Unbind()
		{
			htmlEditor.ContentChanged -= HtmlEditor_OnContentChanged;
			base.Unbind();
		}

		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType == "keydown")
			{
				if (e.keyCode == (int)System.Windows.Forms.Keys.Space)
				{
					ApplyReplacements();
				}
			}

			// Returning 1 lets the key continue to the editor, so replacement runs before the
			// space itself is inserted.
			return 1;
		}

		/// <summary>
		/// Called after an event has been forwarded to the view source.
		/// </summary>
		public override int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj e)
		{
			// we are only concerned about keypress and composition events
			if ("startComposition".Equals(e.EventType) || "endComposition".Equals(e.EventType))
				lastKeyPressWasBackspace = (e.keyCode == '\b');
			else if ("keypress".Equals(e.EventType))
				lastKeyPressWasBackspace = (e.keyCode == '\b');

			return 1;
		}

		/// <summary>
		/// This method replaces invalid characters to valid ones specified by AutoReplace dialog.
		/// </summary>
		private void ApplyReplacements()
		{
			// With no project, or when its settings do not allow invisible characters, no
			// replacement is made at all.
			if (scrText == null || !scrText.Settings.AllowInvisibleChars)
				return;

			// The selection is fetched through a delegate so the adapter reads it at the time it
			// needs it.
			Func<IHTMLTxtRange> getHtmlSelection = () => HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);

			AutoReplaceAdapterUI.Replace(AutoReplaceAdapter.Adapter, getHtmlSelection);
		}

		private void HtmlEditor_OnContentChanged(object sender, EventArgs args)
		{
			// Don't do a replacement here if last key pressed was a backspace
			if (!lastKeyPressWasBackspace)
			{
				ApplyReplacements();
			}
		}
	}
}
