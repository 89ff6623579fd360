using System.Collections.Generic;
using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.Data.Filters;
using Paratext.Data.ProjectComments.Filters;
using Paratext.Data;

namespace Paratext.ProjectComments;

/// <summary>
/// All the information needed to reconstruct the comment window
/// </summary>
public class CommentListFormMemento : ParatextWindowMemento
{
	/// <summary>
	/// Multiplier, not a whole percentage: 0.4 means 40%.
	/// </summary>
	public double Zoom = 1; //this is a percentage like 1, or .4 (%40)
	public bool AllowInteractiveAreas = true; // needs init to TRUE for XML reader
	public List<string> ScrTextNames;
	public List<HexId> ScrTextIds;
	public SortType SortType;
	public CustomLocationFilterBase LocationFilter;
	public CustomCompoundFilter Filter;
	public bool ExpandAllThreads;


	public override string WindowType => typeof(CommentListForm).AssemblyQualifiedName;
	/// <summary>
	/// Several projects are joined with "/", e.g. "A/B".
	/// </summary>
	public override string LocalizedName => string.Format(Localizer.Str("CommentListForm_17", @"Notes window for {0}"), string.Join("/", ScrTextNames));
}
