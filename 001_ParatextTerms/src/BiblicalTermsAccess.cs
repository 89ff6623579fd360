using System;
using System.Collections.Generic;
using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.SubsystemInterfaces;
using Paratext.Terms.Internal;

namespace Paratext.Terms
{
	/// <summary>
	/// The entry to the Biblical Terms tool for the rest of the program: the shared display settings (zoom
	/// factors) of the terms grids and the notice that they changed.
	/// </summary>
	public static partial class BiblicalTermsAccess
	{
		private static IBiblicalTermsZoomFactors zoomFactors;

		/// <summary>Raised when the display settings (zoom factors) of the terms grids change.</summary>
		public static event Action DisplaySettingsChanged;

		/// <summary>The zoom factors shared by all terms grids (read from the saved settings once).</summary>
		internal static IBiblicalTermsZoomFactors ZoomFactors => zoomFactors ?? (zoomFactors = new ZoomFactors());

		/// <summary>
		/// The window that adds a term to a (project) terms list (isNew) or edits one; gloss and term fill
		/// it in beforehand when given.
		/// </summary>
		public static ITermEditWindow CreateTermEditWindow(bool isNew, string gloss, Term term, BiblicalTerms list)
		{
			return new EditBiblicalTermForm(isNew, gloss, term, list);
		}

		/// <summary>
		/// The window that edits a project's renderings of a term (read only in preview); the caller saves the
		/// renderings after OK.
		/// </summary>
		public static IModalWindow CreateRenderingsEditWindow(TermRenderings renderings, Term term, IEnumerable<string> renderingsEntries,
			TermRendering rendering, BiblicalTerms biblicalTerms, ScrText scrText, TermLocalization localization, bool showGlossaryTab, bool preview)
		{
			return new EditRenderingsForm(renderings, term, renderingsEntries, rendering, biblicalTerms, scrText, localization, showGlossaryTab, preview);
		}

		/// <summary>
		/// The window choosing a terms list among the kinds of lists given (standard, project, the user's own);
		/// it also imports a list file into the project's own list.
		/// </summary>
		public static SelectTermsListForm CreateListSelectionWindow(BiblicalTermsInfo current, ScrText scrText,
			bool showStandardLists, bool showProjectLists, bool showMyList)
		{
			return new SelectTermsListForm(scrText, current, showStandardLists, showProjectLists, showMyList);
		}

		/// <summary>Tells every listener that the display settings changed.</summary>
		internal static void OnDisplaySettingsChanged()
		{
			DisplaySettingsChanged?.Invoke();
		}
	}
}
