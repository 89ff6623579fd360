using System.Collections.Generic;
using Paratext.Base.ParatextWindows;
using Paratext.Data;

namespace Paratext.ParallelPassages
{
	/// <summary>
	/// What the parallel passages window keeps between sessions: the texts compared (the project's place among
	/// them), the texts of them not found, the source language and approval view choices, the filter and zooms.
	/// </summary>
	public class ParallelPassageToolsMemento : ParatextWindowMemento
	{
		public override string WindowType
		{
			get { return typeof(ParallelPassagesTool).AssemblyQualifiedName; }
		}

		public override string LocalizedName
		{
			get { return NetLoc.Localizer.Str("Parallel Passages"); }
		}

		/// <summary>Position of the project among the texts compared (-1: none)</summary>
		public int ComparativeTextProjectIndex = -1;
		/// <summary>Names of the texts compared (null: none saved), in the same order as ComparativeTextIds</summary>
		public List<string> ComparativeTextNames;
		public List<HexId> ComparativeTextIds;
		public List<ReferencedProject> MissingProjects = new List<ReferencedProject>();
		public List<ReferencedProject> MissingResources = new List<ReferencedProject>();
		public bool ShowSource;
		public bool ShowGloss;
		public double PassageListZoom = 1;
		public double PassageDisplayZoom = 1;
		/// <summary>The ParallelPassageFilter chosen</summary>
		public int FilterIndex;
		public ParallelPassageViewType ViewType = ParallelPassageViewType.RowView;
		/// <summary>Source language texts whose rows are collapsed</summary>
		public List<HexId> CollapsedResources = new List<HexId>();
	}
}
