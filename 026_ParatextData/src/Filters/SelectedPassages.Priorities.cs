using System.Collections.Generic;
using System.Linq;
using Paratext.Data.ProjectProgress;

namespace Paratext.Data.Filters
{
	/// <summary>Passages chosen by translation priority: the books and chapters of the chosen priorities.</summary>
	public partial class SelectedPassages
	{
		public SelectedPassages(List<string> priorityIds, ScrText scrText)
			: this(TranslationPriorities.Get(scrText).AllPriorities.Where(p => priorityIds.Contains(p.Id)).SelectMany(p => p.BookPriorities))
		{
			PriorityIds = priorityIds;
			PriorityList = TranslationPriorities.Get(scrText).AllPriorities.Where(p => priorityIds.Contains(p.Id)).ToList();
		}

		/// <summary>Ids of the chosen translation priorities; null when the passages are chosen by book</summary>
		public List<string> PriorityIds { get; }

		/// <summary>The chosen translation priorities (empty when the passages are chosen by book)</summary>
		public List<TranslationPriority> PriorityList { get; } = new List<TranslationPriority>();
	}
}
