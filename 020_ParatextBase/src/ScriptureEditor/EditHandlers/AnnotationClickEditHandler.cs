using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using quavitra;
using Adaptor;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// Edit handler that handles click events on annotation elements created through
	/// the scripture renderer. Fires the Annotation.Click event of the corresponding
	/// annotation element in the AnnotationMap dictionary.
	/// </summary>
	public class AnnotationClickEditHandler : BasicEditHandler
	{
		/// <summary>
		/// Dictionary from annotation IDs to annotation elements that, when clicked, will
		/// have their Click event fired.
		/// </summary>
		public Dictionary<string, Annotation> AnnotationMap;

		/// <summary>
		/// Construct an instance of the edit handler.
		/// </summary>
		public AnnotationClickEditHandler(Control editorControl, IHtmlEditorAdaptor htmlEditor)
			: base(editorControl, htmlEditor)
		{
		}

		/// <summary>
		/// If we have an annotation in the document and it is clicked, call Annotation.Click.
		/// This will scroll to the annotation in the bottom pane.
		/// </summary>
		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			//Is there anything selected?
			var details = htmlEditor.GetSelectionDetails();
			// Any selection turns off annotation clicks, so text spanning an annotation can still
			// be copied.
			if (details.SelectionType != @"None")
			{
				// We are ok to leave if something is selected so the user can copy etc. even if they click on an Annotation.
				return 1;
			}
			if (e.EventType.Equals("mouseup"))
			{
				var isImg = false;
				var element = e.SrcElement;
				// An image click is sent to its annotation span; the "FB24950" span wrapper is
				// skipped.
				if (element != null && element.tagName == @"IMG")
				{
					element = element.parentElement;
					if (element != null && element.tagName == @"SPAN" && element.className == @"FB24950") // This is for the flash icons.
						element = element.parentElement;
					isImg = true;
				}
				Annotation ann;
				// The annotation is found by the id in its first comment child; the event is
				// consumed only when Click returns true.
				if (element != null && element.tagName == @"SPAN" && element.className != null && element.className.StartsWith(@"annot_") && AnnotationMap != null &&
					AnnotationMap.TryGetValue(GetAnnotationId(element), out ann) && ann.Click(e.Button, isImg, htmlEditor.Control, new Coordinates(e.ClientX, e.ClientY)))
				{
					return 0;
				}
			}

			if (e.EventType.Equals("mousemove"))
			{
				var element = e.SrcElement;
				// The hand cursor is shown only over annotation images, not over text annotations.
				if (element != null && element.tagName == @"IMG")
				{
					element = element.parentElement;
					if (element != null && element.tagName == @"SPAN" && element.className == @"FB24950") // This is for the flash icons.
						element = element.parentElement;
					if (element != null && element.tagName == @"SPAN" && element.className != null && element.className.StartsWith(@"annot_"))
					{
						editorControl.Cursor = Cursors.Hand;
					}
				}
			}
			return 1;
		}

		private string GetAnnotationId(IHTMLElement elem)
		{
			var node = (IHTMLDOMNode) elem;
			var commentNode = node.childNodes.Cast<IHTMLDOMNode>().FirstOrDefault(child => child.nodeType == 8);
			// An empty id is returned when there is no comment, so the lookup just misses.
			if (commentNode == null || commentNode.nodeValue == null)
				return @"";
			return commentNode.nodeValue.ToString();
		}
	}
}
