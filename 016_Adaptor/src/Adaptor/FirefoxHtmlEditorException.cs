/*
 * Exception wrapper whose message adds editor context: the body's outer HTML plus the selection
 * start and length in characters, then the inner exception's message. Any failure while gathering
 * that context is swallowed, leaving "Unknown" and -1.
 */
using System;

namespace Adaptor
{
	/// <summary>
	/// Represents errors that occur during execution of Paratext.
	/// </summary>
	[Serializable]
	public class FirefoxHtmlEditorException : Exception
	{
		Exception _inner;
		FirefoxHtmlEditor _editor;

		public FirefoxHtmlEditorException(Exception exception, FirefoxHtmlEditor firefoxHtmlEditor)
		{
			_inner = exception;
			_editor = firefoxHtmlEditor;
		}

		public override string Message
		{
			get
			{
				int start = -1;
				int length = -1;
				string body = "Unknown";
				try
				{
					body = _editor.HtmlDocument2.GetBody().outerHTML;
					var selection = _editor.HtmlDocument2.GetSelection();
					var range = selection.createRange() as quavitra.IHTMLTxtRange;
					// Negating the count moved back toward the document start gives the start
					// offset; length is the end offset minus start.
					start = -range.moveStart("character", int.MinValue);
					length = -range.moveEnd("character", int.MinValue) - start;
				}
				catch { }
				return $"Body = {body} selection start = {start} selection length = {length} For inner Exception {_inner.Message}";
			}
		}
	}
}
