using System;
using System.Collections.Generic;
using Paratext.Data.Filters;
using Paratext.Data.Languages;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Terms;
using Paratext.Data.Terms.Filters;
using SIL.Scripture;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>The Biblical Terms window, for parts that open it and filter its list (plug-ins, Marble, progress checks)</summary>
	public interface IBiblicalTermsWindow : IParatextWindow
	{
		/// <summary>The selected term of the list changed</summary>
		event Action SelectedItemChanged;

		/// <summary>The window finished its first load</summary>
		event Action LoadFinished;

		/// <summary>The window was closed</summary>
		event EventHandler Closed;

		bool InitialLoadFinished { get; }

		IEnumerable<Term> SelectedTerms { get; }

		/// <summary>Lists the terms of the kind given at the locations given</summary>
		void UpdateFilter(TermsFactoryFilterType factoryFilterType, FactoryLocationFilterType factoryLocationFilterType);

		/// <summary>Lists the terms of the kind given in a book portion, a book (chapter 0) or a chapter</summary>
		void UpdateFilter(TermsFactoryFilterType factoryFilterType, VerseRef filteredReference, BookPriority bookPortion);

		/// <summary>Lists the terms whose text of the type given (gloss language, if given) matches</summary>
		void UpdateTextFilter(string searchTerm, TextFilterType textType, LanguageId languageId = null);

		/// <summary>Selects the first of the terms that the list shows</summary>
		void SelectFirstAvailableTerm(IList<string> termIds);
	}
}
