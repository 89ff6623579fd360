namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	using System;
	using System.Windows.Forms;
	using Data;
	using Adaptor;
	using FormattedEditor;
	using quavitra;
	using PtxUtils.Progress;
	using StudyBible;
	using static FormattedEditor.HtmlUtilities;

	/// <summary>
	/// Opens the figure properties dialog on a click on a figure, and starts a new figure when
	/// "\fig" is followed by a space.
	/// </summary>
	internal class FigureEditHandler : BasicEditHandler
	{
		private readonly EditHandlerContext context;

		public FigureEditHandler(IHtmlEditorAdaptor htmlEditor, EditHandlerContext context)
			: base(null, htmlEditor)
		{
			this.context = context;
		}

		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			// This handles double clicking on a figure to edit it
			if (e.EventType == "mousedown")
			{
				var element = e.SrcElement;
				if (element == null || element.className == null)
					return 1;

				// In Study Bible Additions only editable addition elements may be changed.
				if (context.ScriptureText.Settings.IsStudyBibleAdditions && !StudyBibleUtilsUI.IsEditableElementStudyBibleAddition(element))
					return 1;

				if (element.className.Contains("annot_reference_link") || element.className.Contains("annot_invalid_reference"))
				{
					// A reference link inside a figure caption is routed to its parent, so that
					// clicking it still reaches the figure.
					if (element.className.Contains("infigure"))
						element = element.parentElement;
				}

				var figureElement = GetFigureElement(element);
				if (figureElement == null || (context.ScriptureText.Settings.IsStudyBibleAdditions && figureElement.parentElement == null))
					return 1;

				var usfm = UsfmSelection.CreateFromPointers(figureElement.GetStartPointer(), figureElement.GetStartPointer(),
					context.PostProcessUsfm);

				// Keep a leading "\fig " with the text before the figure data.
				if (usfm.After.StartsWith(@"\fig ", StringComparison.Ordinal))
				{
					// "\fig " is five characters, so the rest begins at the figure data.
					var backslashFig = usfm.After.Substring(5); // remove "\fig ", keep rest
					var figBackslashFig = usfm.Before + @"\fig ";
					// Make a new UsfmSelection with markers reinjected
					usfm = new UsfmSelection(figBackslashFig, usfm.Selection, backslashFig);
				}

				var beforeTokens = UsfmToken.Tokenize(context.ScrStylesheet, usfm.Before, false);
				var afterTokens = UsfmToken.Tokenize(context.ScrStylesheet, usfm.After, false);

				if (afterTokens.Count == 0)
					return 1;

				// Remove "\fig" from the text and move it to the earlier portion.
				if (afterTokens[0].Marker == "fig")
				{
					beforeTokens.Add(afterTokens[0]);
					afterTokens.RemoveAt(0);
				}

				// Looking for end of "\fig ... \fig*" usfm where ... is replaced by text representing the figure data.
				if (afterTokens[0].Type != UsfmTokenType.Text || string.IsNullOrEmpty(afterTokens[0].Text))
					return 1;

				// Show dialog box
				string figData = afterTokens[0].Text;
				// The dialog opens after this event returns, so the mousedown is not held up by a
				// modal form.
				ProgressUtils.InvokeLaterOnUIThreadAllowingReEntry(() =>
				{
					using (var dialog = new FigurePropertiesForm(context.ScriptureText))
					{
						if (!dialog.LoadData(figData, context.Reference))
							return;

						if (dialog.ShowDialog() == DialogResult.OK)
						{
							figData = dialog.SaveData();

							if (context.ScriptureText.Settings.IsStudyBibleAdditions)
							{
								// In Study Bible Additions only the "\fig ... \fig*" portion belonging to this
								// figure element is replaced within the text of its parent element.

								var newInnerHtml = @"\fig" + "\u00A0" + figData + @"\fig*";
								var parentInnerHtml = figureElement.parentElement.InnerText;
								// Rebuilds the parent text with a non-breaking space after "\fig",
								// matching how the parent's InnerText renders it.
								var oldInnerHtml = @"\fig" + "\u00A0" + figureElement.InnerText + @"\fig*";
								// change InnerText of the element that holds this \fig ... \fig*
								figureElement.parentElement.InnerText = parentInnerHtml.Replace(oldInnerHtml, newInnerHtml);

								// In this mode the context is taken to be the single-pane control,
								// so the change can be written back to the source.
								var innerSelectableHost = (UsfmSinglePaneControl)(object)context;

								innerSelectableHost.ApplySelectionChangesToStudyBibleSource(figureElement);
							}
							else
							{
								afterTokens[0] = new UsfmToken(UsfmTokenType.Text, null, figData);
								var txt = UsfmToken.Join(beforeTokens, false) + UsfmToken.Join(afterTokens, false);
								context.Usfm = txt;
							}
						}
					}
				});

				return 0;
			}

			// This handles typing "\fig " to insert a new figure
			if (e.EventType == "keypress" && e.keyCode == 32)
			{
				var selection = htmlEditor.HtmlDocument2.GetSelection();
				if (!(selection is IHTMLTxtRange)) return 1;

				var range = (IHTMLTxtRange)selection.createRange();

				range.collapse(true);
				// Four characters back covers "\fig" exactly; the space that triggered this is
				// swallowed by returning 0.
				range.moveStart("character", -4);
				if (range.text == @"\fig")
				{
					range.text = "";  // remove "\fig" from the text
					InsertFigure();
					return 0;
				}
			}
			return 1;
		}

		/// <summary>
		/// Returns the figure element for a clicked figure, caption or attribute span, or null.
		/// </summary>
		private static IHTMLElement GetFigureElement(IHTMLElement element)
		{
			if (element.className == null)
				return null;
			if (element.className.Contains("figure") || element.className.Contains("caption"))
				return element;

			// An attribute span holding src=, size= and ref= belongs to a figure's data, so
			// earlier elements are searched for the figure.
			if (element.className == "attribute" && !string.IsNullOrEmpty(element.InnerText) &&
				element.InnerText.Contains("src=") && element.InnerText.Contains("size=") && element.InnerText.Contains("ref="))
			{
				// This must be the attributes part of a figure - we need to find the figure.
				foreach (var preceding in PreviousElements(element.GetStartPointer()))
				{
					var innerHTML = preceding.innerHTML;
					if (innerHTML == null)
						continue;
					// Autoreplace annotations sit between parts of a figure and are skipped.
					if ((preceding.className ?? "").StartsWith("annot_autoreplace", StringComparison.OrdinalIgnoreCase))
						continue;
					// The first earlier element without "src=" ends the search, so only adjacent
					// figure parts are scanned.
					if (!innerHTML.Contains("src="))
						break;
					if (innerHTML.StartsWith("<!--figure-->", StringComparison.Ordinal))
						return preceding;
				}
			}
			return null;
		}

		private void InsertFigure()
		{
			UsfmSelection selection = context.UsfmSelectable.UsfmSelection;
			var figureData = FigurePropertiesForm.CreateFigureData(context.ScriptureText, context.Reference);
			if (figureData != null)
				UsfmSnippetInserter.InsertFigure(context.ScrStylesheet, context.BaseReference, context.UsfmSelectable, selection, figureData);
		}
	}
}
