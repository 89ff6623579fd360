/*
 * Maps HTML elements around the editor's selection to stylesheet tags. Each element goes through
 * ElementToTag, which yields a tag only when the element carries a marker name. Paragraph,
 * character and note styles come from the selection anchor and its ancestors, innermost first. The
 * neighbouring tags are found by walking backward or forward from the selection. Every sequence is
 * lazy, so the selection is read when it is enumerated, not when the property is fetched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Adaptor;
using quavitra;
using Paratext.Data;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ScriptureEditor;

namespace Paratext.Base.ScriptureEditor
{
	internal class SelectionStyleTagsImpl : SelectionStyleTags
	{
		private readonly IHtmlEditorAdaptor htmlEditor;
		private readonly ScrStylesheet scrStylesheet;

		public SelectionStyleTagsImpl (IHtmlEditorAdaptor htmlEditor, ScrStylesheet scrStylesheet)
		{
			this.htmlEditor = htmlEditor;
			this.scrStylesheet = scrStylesheet;
		}

		/// <summary>
		/// FirstOrDefault takes the innermost note element enclosing the selection, or null when
		/// there is none.
		/// </summary>
		public ScrTag NoteStyle
		{
			get { return GetParentTags ().FirstOrDefault (tag => tag.StyleType == ScrStyleType.Note); }
		}

		public IEnumerable<ScrTag> CharacterStyles
		{
			get { return GetParentTags ().Where (tag => tag.StyleType == ScrStyleType.Character); }
		}

		public IEnumerable<ScrTag> PreviousTags
		{
			get
			{
				IHTMLTxtRange selRange = Paratext.FormattedEditor.HtmlUtilities.GetSelection (htmlEditor.HtmlDocument2);
				if (selRange == null)
					yield break;

				// Compared after each tag, so an edit made while the caller is still enumerating
				// stops the walk; the tag just yielded is still returned.
				ulong oldModification = htmlEditor.ModificaitonCount;
				// The JavaScript context stays open until enumeration ends or the enumerator is
				// disposed.
				using (IDisposable context = htmlEditor.CreateJSContext ())
				{
					// Search backwards to find a paragraph marker. Since a change in the selection will
					// invalidate the GetPreviousParagraph() search, we will return the tags found so far.
					IHTMLElement selElement = Paratext.FormattedEditor.HtmlUtilities.GetPreviousElement (selRange);
					foreach (IHTMLElement elem in Paratext.FormattedEditor.HtmlUtilities.Reverse (selElement))
					{
						ScrTag tag = ElementToTag (elem);
						if (tag != null)
							yield return tag;

						// Stop if the selection has changed because GetPreviousParagraph() will return different data
						if (oldModification != htmlEditor.ModificaitonCount)
							break;
					}
				}
			}
		}

		public IEnumerable<ScrTag> NextTags
		{
			get
			{
				IHTMLTxtRange selRange = HtmlUtilities.GetSelection (htmlEditor.HtmlDocument2);
				if (selRange == null)
					yield break;

				IHTMLElement selElement = HtmlUtilities.GetNextElement (selRange);
				ulong oldModification = htmlEditor.ModificaitonCount;
				// Same stop rule as PreviousTags, but with no JavaScript context held.
				foreach (IHTMLElement elem in HtmlUtilities.Forward (selElement))
				{
					ScrTag tag = ElementToTag (elem);
					if (tag != null)
						yield return tag;

					// Stop if the selection has changed because GetPreviousParagraph() will return different data
					if (oldModification != htmlEditor.ModificaitonCount)
						break;
				}
			}
		}

		public ScrTag ParagraphStyle
		{
			get { return GetParentTags ().FirstOrDefault (tag => tag.StyleType == ScrStyleType.Paragraph); }
		}

		/// <summary>
		/// Nothing is yielded when the selection has no anchor element.
		/// </summary>
		private IEnumerable<ScrTag> GetParentTags ()
		{
			var selDetails = htmlEditor.GetSelectionDetails ();
			IHTMLElement selAnchor = selDetails.GetSelectionAnchorElement ();
			if (selAnchor == null)
				yield break;

			foreach (IHTMLElement elem in HtmlUtilities.Ancestors (selAnchor, true))
			{
				var tag = ElementToTag (elem);
				if (tag != null)
					yield return tag;
			}
		}

		public ScrTag ElementToTag (IHTMLElement elem)
		{
			// A null name means the element is not a marker, and the caller skips it.
			var tagName = UsfmHtmlUtilitiesUI.ElementToTagName (elem);
			if (tagName == null)
				return null;
			return UsfmHtmlUtilities.MarkerToTag (tagName, scrStylesheet);
		}
	}
}
