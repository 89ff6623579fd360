using System.Collections.Generic;
using System.Windows.Forms;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Languages;
using Paratext.Data.Terms;
using Paratext.Terms.Internal;
using Paratext.Terms.Internal.UI;

namespace Paratext.Terms
{
	/// <summary>
	/// Data Transfer Object for completely representing the form.
	/// Importantly, does not include the resolved project list.
	/// </summary>
	public sealed class BiblicalTermsRenderingsFormMemento : ParatextWindowMemento
	{
		/// <summary>
		/// Resolves to the renderings form type when saved state is restored.
		/// </summary>
		public override string WindowType
		{
			get { return typeof(BiblicalTermsRenderingsForm).AssemblyQualifiedName; }
		}

		public override string LocalizedName
		{
			// ScrTextName is put into the title, so a null name leaves a blank after "for".
			get { return string.Format(NetLoc.Localizer.Str("BiblicalTermsRenderingsFormMemento_1", "Biblical Terms Renderings for {0}"), ScrTextName); }
		}

		#region Member Variables
		/// <summary>
		/// widths of the columns
		/// </summary>
		public List<int> ColumnWidths;
		/// <summary>
		/// The current order of the columns
		/// </summary>
		public List<int> ColumnOrder;
		/// <summary>
		/// The persisted \bclist file
		/// </summary>
		public string BiblicalTermsListInfo;
		/// <summary>
		/// The sort column
		/// </summary>
		public int SortColumn;
		/// <summary>
		/// Indicates whether the sort is ascending (or not)
		/// </summary>
		public bool SortAscending = true;
		/// <summary>
		/// Indicates whether to show the lemma column
		/// </summary>
		public bool ShowLemmaColumn = true;
		/// <summary>
		/// Indicates whether to show the gloss column
		/// </summary>
		public bool ShowGlossColumn = true;
		/// <summary>
		/// Indicates whether to show the category column
		/// </summary>
		public bool ShowCategoryColumn = true;
		/// <summary>
		/// The language ID for the column over which the user clicked to sort.
		/// </summary>
		public string SortLanguageId;
		/// <summary>
		/// The level of zoom
		/// </summary>
		public double Zoom = 1.0;
		/// <summary>
		/// Indicates whether or not to show the transliterated text
		/// </summary>
		public bool Transliterate;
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
