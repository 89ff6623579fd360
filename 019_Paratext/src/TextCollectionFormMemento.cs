/*
 * Holds the saved state of a text collection window as public fields, and reports the window's
 * type and a localized title built from the names of its items.
 */
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Paratext
{
	public class TextCollectionFormMemento : ParatextWindowMemento
	{
		public int CurItem;
		public String ViewName = "Preview";
		public List<TextCollectionItemMemento> Items = new List<TextCollectionItemMemento>();
		public bool MultiShown = true;
		public bool SingleShown = true;
		public bool HighlightTermRenderings = false;
		public double SplitterProportion = 0.5;
		public double SingleFootnoteProportion;
		public override String WindowType
		{
			get
			{
				// The assembly-qualified name carries the assembly name along with the full type
				// name.
				return typeof(TextCollectionForm).AssemblyQualifiedName;
			}
		}

		public override String LocalizedName
		{
			get
			{
				// Joins the item names with slashes, so items "ABC" and "XYZ" give "ABC/XYZ"; an
				// empty Items list gives an empty string.
				string windows = String.Join("/", Items.Select(i => i.ScrTextName));
				return String.Format(NetLoc.Localizer.Str ("TextCollectionForm_2", "Text collection window for {0}"), windows);
			}
		}

		public double Zoom = 1.0;
		public double SingleZoom = 1.0;
		public double SingleFootnoteZoom = 1.0;
		public bool SingleFootnoteShown = true;
		public List<ReferencedProject> MissingProjects;
		public List<ReferencedProject> MissingResources;
	}

	/// <summary>
	/// Records one entry of the collection by its text name and id.
	/// </summary>
	public class TextCollectionItemMemento
	{
		public string ScrTextName;
		public HexId ScrTextId;
	}
}
