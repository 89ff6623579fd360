using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Languages;
using Paratext.Data.Terms;
using Paratext.Terms.Internal;
using Paratext.Terms.Internal.UI;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.Terms
{
	/// <summary>
	/// Data Transfer Object for completely representing the form.
	/// Importantly, does not include the resolved project list.
	/// </summary>
	public sealed class BiblicalTermsFormMemento : ParatextWindowMemento
	{
		#region Constructor

		/// <summary>
		/// Zooms start at 1 so a fresh or partly saved state opens at normal size instead of zero.
		/// </summary>
		public BiblicalTermsFormMemento()
		{
			WebBrowserZoom = 1;
			GridZoom = 1;
			RenderingPaneZoom = 1;
		}
		#endregion

		public override string WindowType
		{
			// The assembly-qualified name lets the saved state be matched back to the form type
			// that restores it.
			get { return typeof(BiblicalTermsForm).AssemblyQualifiedName; }
		}

		public override string LocalizedName
		{
			// Fixed name, unlike the renderings memento, which adds the project name.
			get { return NetLoc.Localizer.Str("BiblicalTermsFormMemento_1", "Biblical Terms tool"); }
		}

		#region Member variables
		/// <summary>
		/// The *.bclist or BiblicalTerms.xml file name to use (File open this project version)
		/// </summary>
		public List<string> Projects;

		/// <summary>
		/// Project guids (Save this project version)
		/// </summary>
		public List<HexId> ProjectIds;

		/// <summary>
		/// List of projects or resources that couldn't be found.
		/// </summary>
		public List<ReferencedProject> MissingProjects;
		/// <summary>
		/// Kept apart from MissingProjects so missing resources and missing projects can be
		/// reported separately.
		/// </summary>
		public List<ReferencedProject> MissingResources;

		/// <summary>
		/// widths of the columns
		/// </summary>
		public List<int> ColumnWidths;

		/// <summary>
		/// Dimensions of the form
		/// </summary>
		public Size Size;

		/// <summary>
		/// Position of the splitter
		/// </summary>
		public int SplitterDistance;

		/// <summary>
		/// Position of lower splitter (if notes panel is on the right)
		/// </summary>
		public int LowerSplitterDistance;

		/// <summary>
		/// Indicates whether to show notes
		/// </summary>
		public bool NotesChecked = false;

		/// <summary>
		/// Indicates whether to show percentages
		/// </summary>
		public bool ShowPercentages = false;

		/// <summary>
		/// The current order of the columns
		/// </summary>
		public List<int> ColumnOrder;

		/// <summary>
		/// The level of zoom of the web browser
		/// </summary>
		public double WebBrowserZoom;

		/// <summary>
		/// The level of zoom of the grid
		/// </summary>
		public double GridZoom;

		/// <summary>
		/// The level of zoom of the rendering pane
		/// </summary>
		public double RenderingPaneZoom;

		/// <summary>
		/// Indicates whether or not to transliterate the text in the grid
		/// </summary>
		public bool TransliterateChecked;

		/// <summary>
		/// Indicates whether or not the form should always be on top
		/// </summary>
		public bool AlwaysOnTop = false;

		/// <summary>
		/// Indicates whether to show all occurrences, regardless of category
		/// </summary>
		public bool AlwaysShowAllOccurrences = false;

		/// <summary>
		/// Indicates whether to match search terms using word stem
		/// </summary>
		public bool MatchBasedOnStems = false;

		/// <summary>
		/// Indicates whether to sort the New Testament and Deuterocanonical terms together
		/// </summary>
		public bool SortNTAndDCTogether = false;

		/// <summary>
		/// Indicates what range of Scripture should be read by the form
		/// </summary>
		public CustomLocationFilterBase LocationFilter;

		/// <summary>
		/// Allows for any additional filters to be applied to scripture reading by the form
		/// </summary>
		public CustomCompoundFilter Filter;

		/// <summary>
		/// The language IDs of additional gloss columns to show.
		/// </summary>
		public List<string> AdditionalGlosses;

		#endregion
	}
}
