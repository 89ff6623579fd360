/*
 * Tracks focus for one HTML editor so that its document is activated only after a page load
 * finishes and only when focus enters it. The constructor hooks the editor's ReadyStateChanged,
 * Enter and Leave events and unhooks them on Disposing. ReadyStateChanged arms activation once
 * "complete" follows "loading", and Enter counts nesting and activates. The static lastActivated
 * is shared across all instances, so a newly activated editor can hide the caret of the previous
 * one on the same form.
 */
using System;
using System.Windows.Forms;
using PtxUtils;
using Adaptor;

namespace quavitra
{
	/// <summary>A class to appropriately manage focus for a [Firefox] HTML editor.</summary>
	public class HtmlEditorFocusFixer
	{
		/// <summary>Use this! Entry point for the focus handling of the given editor.</summary>
		public static void Fix(HtmlEditorAdaptor htmlEditor, Control control)
		{
			if (Platform.IsLinux)
			{
				return;
			}
		}

		private HtmlEditorFocusFixer(HtmlEditorAdaptor htmlEditor, Control control)
		{
			this.htmlEditor = htmlEditor;

			htmlEditor.ReadyStateChanged += htmlEditor_ReadyStateChanged;
			htmlEditor.Enter += htmlEditor_Enter;
			htmlEditor.Leave += htmlEditor_Leave;
			htmlEditor.IsActivationEnabled = false;
			myControl = control;
			EventHandler<EventArgs> disposing = null;
			// The lambda nulls its captured htmlEditor parameter after unhooking, so a second
			// Disposing call returns early.
			disposing = (sender, args) =>
				{
					if (htmlEditor == null)
						return;
					htmlEditor.Disposing -= disposing;
					htmlEditor.ReadyStateChanged -= htmlEditor_ReadyStateChanged;
					htmlEditor.Enter -= htmlEditor_Enter;
					htmlEditor.Leave -= htmlEditor_Leave;
					htmlEditor = null;
				};
			htmlEditor.Disposing += disposing;
		}

		private void FindForm()
		{
			if (myForm != null)
				return;
			Control control = myControl;
			// Climbs the parent chain to the first Form; the result is cached in myForm and never
			// re-read.
			while (control != null && control as Form == null)
				control = control.Parent;
			if (control != null)
				myForm = control as Form;
		}

		private bool FindCaret()
		{
			if (myCaret != null)
				return true;
			// Editors backed by a FirefoxHtmlEditor return false here, so no caret is hidden or
			// shown for them.
			if (htmlEditor.Control as FirefoxHtmlEditor != null)
				return false;
			var doc = htmlEditor.Document;
			var displayServices = (IDisplayServices)doc;
			if (displayServices == null)
				return false;
			displayServices.GetCaret(out myCaret);
			if (myCaret == null)
				return false;

			bool visible;
			myCaret.IsVisible(out visible);
			return visible;
		}

		private void HideCaret()
		{
			if (FindCaret())
			{
				myCaret.Hide();
				needCaretShow = true;
			}
		}

		private void ShowCaretIfNecessary()
		{
			if (needCaretShow)
			{
				if (FindCaret())
					myCaret.Show(false);
				needCaretShow = false;
			}
		}

		private void ActivateIfNecessary()
		{
			// Acts only at a count of 1; an Enter without a matching Leave raises it to 2 and
			// skips activation.
			if (enterLeaveCount == 1)
			{
				FindForm();
				if (needActivateDocument)
				{
					// Hides the caret of another editor on the same form so that only one caret
					// stays visible.
					if (lastActivated != null && lastActivated.myForm == myForm && lastActivated != this)
						lastActivated.HideCaret();
					// A true result keeps the flag set, so activation is tried again on the next
					// first Enter.
					needActivateDocument = htmlEditor.ActivateDocument();
					lastActivated = this;
				}
				else
				{
					lastActivated = null;
				}
				ShowCaretIfNecessary();
			}
		}

		private void htmlEditor_Enter(object sender, EventArgs e)
		{
			++enterLeaveCount;
			ActivateIfNecessary();
		}

		private void htmlEditor_Leave(object sender, EventArgs e)
		{
			--enterLeaveCount;
		}

		private void htmlEditor_ReadyStateChanged(object sender, ReadyStateChangedEventArgs e)
		{
			if (e.ReadyState == "loading")
			{
				if (lastActivated == this)
					lastActivated = null;
				loadingInProgress = true;
				htmlEditor.IsActivationEnabled = false;
				myCaret = null;	// it may have gone away.
			}
			else if (e.ReadyState == "complete" && loadingInProgress)
			{
				loadingInProgress = false;
				htmlEditor.IsActivationEnabled = true;	// Make sure we don't do it again.
				needActivateDocument = true;
				ActivateIfNecessary();
			}
		}

		private readonly Adaptor.IHtmlEditorAdaptor htmlEditor;
		private Form myForm;
		private readonly Control myControl;
		private IHTMLCaret myCaret;
		private bool needActivateDocument;
		private bool needCaretShow;
		private bool loadingInProgress;
		private int enterLeaveCount;

		private static HtmlEditorFocusFixer lastActivated;
	}
}
