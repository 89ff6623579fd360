using System;
using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.SubsystemInterfaces;
using Paratext.Terms.Internal;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Terms
{
	/// <summary>
	/// The Biblical Terms window for the rest of the program: opening it and the notice that one opened.
	/// </summary>
	public static partial class BiblicalTermsAccess
	{
		/// <summary>Raised when a Biblical Terms window opens.</summary>
		public static event Action<IBiblicalTermsWindow> ToolWindowOpened;

		static BiblicalTermsAccess()
		{
			BiblicalTermsForm.Opened += form => ToolWindowOpened?.Invoke(form);
		}

		/// <summary>
		/// Shows the Biblical Terms window (the open one, or a new one) on the project, listing the terms
		/// from the first to the last reference given (all when they are not given) with the requested term
		/// selected.
		/// </summary>
		public static IBiblicalTermsWindow CreateToolWindow(string requestedTermId, VerseRef firstVerseRef, VerseRef lastVerseRef,
			VerseRef currentRef, ScrText scrText, Enum<ScrollGroup> scrollGroup, BiblicalTermsInfo termListOverride, bool clearFilters)
		{
			return BiblicalTermsForm.Display(requestedTermId, firstVerseRef, lastVerseRef, currentRef, scrText, scrollGroup,
				termListOverride, clearFilters);
		}

		/// <summary>A new window of the renderings of the terms of the current verse.</summary>
		public static IBiblicalTermsRenderingsWindow CreateRenderingsWindow()
		{
			return new BiblicalTermsRenderingsForm();
		}
	}
}
