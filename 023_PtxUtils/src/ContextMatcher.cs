using System;
using System.Diagnostics;
using System.Linq;

namespace PtxUtils
{
	/// <summary>
	/// When an edit has been made in a formatted stack area, this class is used to figure out where that edit should be placed in
	/// the unformatted stack area. More or less, contextBefore and contextAfter represent the surroundings to the context that the
	/// user was editing and may have expanded the selection in the process by deleting or replacing some or all of it. The original
	/// context may have disappeared completely. Certain range properties are checked for within the contexts, but in general this
	/// class takes the contexts that were given to it originally, and ignoring all their formatting tags looks for them in the unformatted
	/// text. The location that has the highest score is selected as the candidate position to insert the new characters into.
	/// </summary>
	public class ContextMatcher
	{
		/// <summary>
		/// Holds the caller's data as given; normalized in place once NormalizeContexts runs, and
		/// always the fallback result.
		/// </summary>
		readonly DataBoundContextMatcher originalData;
		/// <summary>
		/// Only set when QuickMatch ran and SpaceModify changed a context; stays null otherwise, so
		/// ThoroughMatch scores only the original data.
		/// </summary>
		DataBoundContextMatcher spaceModifiedData;
		/// <summary>
		/// Whichever data set produced the chosen positions; ExtractResults reads from it, so it
		/// must be assigned before extraction.
		/// </summary>
		DataBoundContextMatcher resultData;

		const int idealContextLength = 10;

		#region Constructor
		public ContextMatcher(string currentText, string contextBefore, string selection, string contextAfter,
			bool[] okay, bool maintainWordBoundaries, bool adjustForDuplicateSpaces, bool allowAtEndOfEditableText, int positionBefore)
		{
			originalData = new DataBoundContextMatcher(currentText, contextBefore, selection, contextAfter, okay, maintainWordBoundaries,
				adjustForDuplicateSpaces, allowAtEndOfEditableText, positionBefore);
		}
		#endregion // Constructor

		#region Methods

		protected void NormalizeContexts()
		{
			originalData.NormalizeContexts();
			// Default to the original data so ExtractResults works even if no later step picks
			// another.
			resultData = originalData;
		}

		protected void ExtractResults(out int positionBefore, out int positionAfter)
		{
			resultData.ExtractResults(out positionBefore, out positionAfter);
		}

		protected bool QuickMatch()
		{
			// try the quick match method on the original data:
			if (originalData.QuickMatch())
			{
				resultData = originalData;
				return true;
			}

			// then try to space modify it and if it changes, try the quick match method on the space modified data:
			spaceModifiedData = originalData.SpaceModify();
			if (spaceModifiedData != null && spaceModifiedData.QuickMatch())
			{
				resultData = spaceModifiedData;
				return true;
			}
			return false;
		}

		protected bool ThoroughMatch()
		{
			// try the thorough match method on the original data:
			int thoroughMatchOriginal = originalData.ThoroughMatch();
			resultData = originalData;

			// then, if there is space modified data, try the thorough match method on it too:
			if (spaceModifiedData != null)
			{
				int thoroughMatchModified = spaceModifiedData.ThoroughMatch();
				// Ties keep the original data; the modified data wins only with a strictly higher
				// score.
				if (thoroughMatchOriginal < thoroughMatchModified)
				{
					resultData = spaceModifiedData;
					thoroughMatchOriginal = thoroughMatchModified;
				}

			}
			// int.MinValue means neither data set reached the needed score, so the positions are
			// only the first okay place.
			return thoroughMatchOriginal != int.MinValue;
		}

		/// <summary>
		/// Accept the initial data provided in the object construction, and try to match the data up with the current unformatted
		/// text. If it isn't already sufficiently clear where the text needs to be matched, then resort to a more time consuming
		/// match which will see how the context before can possibly match, then the same with the context after, then make a final
		/// determination of the best position to place the data. Return an indicator if a matching position was found.
		/// </summary>
		/// <param name="positionBefore">Position to insert the new characters into</param>
		/// <param name="positionAfter"></param>
		/// <returns>true if a match is found, false otherwise</returns>
		public bool Match(out int positionBefore, out int positionAfter)
		{
			var found = true;
			try
			{
				// Succeeds only when the contexts sit verbatim at the given position, before any
				// normalization or padding shifts indices.
				if (originalData.VeryQuickMatch(out positionBefore, out positionAfter))
					return true;
				// Must precede QuickMatch and ThoroughMatch, which depend on the padded text, okay
				// array and margin it builds.
				NormalizeContexts();

				if (!QuickMatch())
					found = ThoroughMatch();
				ExtractResults(out positionBefore, out positionAfter);
			}
			catch (Exception)
			{
				// Logs the constructor inputs, which the debug fields keep unchanged even after
				// normalization.
				Trace.TraceError("Original Data:  " + originalData.DebugInformation);
				throw;
			}
			return found;
		}

		/// <summary>
		/// Like the Match method above, except it accepts the selection, current text position, current text
		/// and out context values, some of which are revised upon exit in order to set up the data bound for
		/// use in further passes.
		/// </summary>
		/// <param name="currentText"></param>
		/// <param name="contextBeforeRevised"></param>
		/// <param name="selectionRevised"></param>
		/// <param name="contextAfterRevised"></param>
		/// <param name="okay">Used to check positions to be okay, otherwise the contexts will be evaluated to see if the
		/// new text would fit, and the other three positions would be okay instead. For a default, pass true in for all
		/// the positions.</param>
		/// <param name="positionBeforeRevised">This is the only in and out positional parameter and the result if the method is true</param>
		/// <param name="positionAfterRevised">The result if the method is true</param>
		/// <param name="adjustForDuplicateSpaces">Adjust for duplicate spaces</param>
		/// <param name="allowAtEndOfEditableText">Allow matching at end of editable text</param>
		/// <returns>If true, results can be extracted from positionBeforeRevised and positionAfterRevised; if false then
		/// something bad happened along the way. Could at least return the current contexts somewhere.</returns>
		public bool MatchAndRevise(string currentText, ref string contextBeforeRevised, ref string selectionRevised,
			ref string contextAfterRevised, bool[] okay, ref int positionBeforeRevised, out int positionAfterRevised,
			bool adjustForDuplicateSpaces, bool allowAtEndOfEditableText)
		{
			try
			{
				var cm = new DataBoundContextMatcher(currentText, contextBeforeRevised, selectionRevised, contextAfterRevised, okay,
					false, adjustForDuplicateSpaces, allowAtEndOfEditableText, positionBeforeRevised);

				try
				{
					// Returning false here tells the caller the revised contexts were left as
					// passed in.
					if (cm.VeryQuickMatch(out positionBeforeRevised, out positionAfterRevised))
					{
						// No need to adjust the contexts in this case.
						return false;
					}

					cm.NormalizeContexts();
					bool foundMatch = cm.QuickMatch();
					if (foundMatch)
					{
						cm.ExtractResults(out positionBeforeRevised, out positionAfterRevised);
						// Contexts are refreshed from currentText only when they are not already
						// the ideal length of ten characters.
						if (contextBeforeRevised.Length != idealContextLength)
						{
							// Near the start of the text the context before is shorter; for
							// example position 4 gives the first 4 characters.
							contextBeforeRevised = positionBeforeRevised < idealContextLength ?
								currentText.Substring(0, positionBeforeRevised) :
								currentText.Substring(positionBeforeRevised - idealContextLength, idealContextLength);
						}
						if (contextAfterRevised.Length != idealContextLength)
						{
							contextAfterRevised = currentText.Length < positionAfterRevised + idealContextLength ?
								currentText.Substring(positionAfterRevised) :
								currentText.Substring(positionAfterRevised, idealContextLength);
						}
						return true;
					}
					// Falls back to this object's own data rather than cm, so the thorough search
					// uses the constructor inputs, not the revised arguments.
					NormalizeContexts();
					if (!QuickMatch())
					{
						ThoroughMatch();
					}
					ExtractResults(out positionBeforeRevised, out positionAfterRevised);
					contextBeforeRevised = positionBeforeRevised < idealContextLength ?
						currentText.Substring(0, positionBeforeRevised) :
						currentText.Substring(positionBeforeRevised - idealContextLength, idealContextLength);
					// Selection is rebuilt from the matched span, so later passes see exactly what
					// the text now holds.
					selectionRevised = currentText.Substring(positionBeforeRevised, positionAfterRevised - positionBeforeRevised);
					contextAfterRevised = currentText.Length < positionAfterRevised + idealContextLength ?
						currentText.Substring(positionAfterRevised) :
						currentText.Substring(positionAfterRevised, idealContextLength);
					return true;
				}
				catch (Exception exception)
				{
					Trace.TraceError("Original Exception: {0}", exception);
					Trace.TraceError("### {0}", "Revised Data:  " + cm.DebugInformation);
					throw;
				}
			}
			catch (Exception exception)
			{
				Trace.TraceError("Original Exception: {0}", exception);
				Trace.TraceError("### {0}", "Original Data:  " + originalData.DebugInformation);
				throw;
			}
		}
		#endregion
	}
}
