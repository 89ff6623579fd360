/*
 * Supplies the revision filter selection for one scripture text, building its define-filter form
 * from the base's first text, all revisions, the given filter list and the current filter state.
 */
using System.Collections.Generic;
using Paratext.Data;
using Paratext.Data.Filters;

namespace Paratext.Repository.Filters
{
	public class RevisionsFilterSelectionAdapter : RevisionsFilterSelectionAdapterBase
	{
		public RevisionsFilterSelectionAdapter(ScrText scrText)
			: base(scrText)
		{ }

		public override IDefineFilterForm GetDefineFilterForm(IEnumerable<CustomFilterManager<CustomCompoundFilter>>
			filterList, CustomCompoundFilter filterState)
		{
			return new RevisionDefineFilterForm(scrTexts[0], allRevisions, filterList, filterState);
		}
	}
}
