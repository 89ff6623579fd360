using System.Collections.Generic;
using System.Linq;
using Paratext.Data;

namespace Paratext.Repository
{
	/// <summary>Which projects a Send/Receive lists and selects.</summary>
	public sealed class SRProjectSelectionOptions
	{
		/// <param name="projectIds">the projects named (null: none)</param>
		/// <param name="selectProjects">the named projects start selected</param>
		/// <param name="onlyTheseProjects">only the named projects are listed</param>
		/// <param name="selectAll">every listed project starts selected</param>
		public SRProjectSelectionOptions(IEnumerable<HexId> projectIds, bool selectProjects = false,
			bool onlyTheseProjects = false, bool selectAll = false)
		{
			ProjectIds = projectIds?.ToList() ?? new List<HexId>();
			SelectProjects = selectProjects;
			OnlyTheseProjects = onlyTheseProjects;
			SelectAll = selectAll;
		}

		public List<HexId> ProjectIds { get; }
		public bool SelectProjects { get; }
		public bool OnlyTheseProjects { get; }
		public bool SelectAll { get; }

		/// <summary>Whether the project is listed</summary>
		public bool Lists(ScrText scrText) => !OnlyTheseProjects || ProjectIds.Contains(scrText.Guid);

		/// <summary>Whether the listed project starts selected</summary>
		public bool Selects(ScrText scrText) => Selects(scrText.Guid);

		/// <summary>Whether the listed project (by id) starts selected</summary>
		public bool Selects(HexId id) => SelectAll || (SelectProjects || OnlyTheseProjects) && ProjectIds.Contains(id);
	}
}
