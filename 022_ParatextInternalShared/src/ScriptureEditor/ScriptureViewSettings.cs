/*
 * Holds the options for one Scripture view, laid out for XML serialization. Field initializers
 * supply the defaults, so most switches are on unless the XML turns them off, and
 * SecondaryViewSetting describes one extra pane with its category, orientation and collapsed
 * state.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;

namespace Paratext.InternalShared.ScriptureEditor
{
	public class ScriptureViewSettings
	{
		public ViewEditMode EditMode;
		public bool SmartEnter;
		public bool DoMapping = true;
		public bool UseMarkerPopup = true;
		public bool UserSelectable = true;
		public bool AllowsBackslash = true;
		public bool AllowsEnter = true;
		public bool AllowsAnnotations = true;
		public bool AllowsUsfmInsert = true;
		public bool AllowsInsertComments = true;
		public bool AllowsInsertNotes = true;
		public bool StyleDropdownEnabled = true;
		public bool AllowsInsertExtendedNotes;
		public bool AllowsInsertExtendedCrossReferences;
		public bool AllowsInsertTables = true;
		public bool AllowsInsertFigures = true;
		public bool AllowsInsertVerseNumbers = true;
		public bool AutoVerseNumbers;
		/// <summary>
		/// Each secondary view is written as its own repeated SecondaryView element rather than
		/// inside a wrapping array element.
		/// </summary>
		[XmlElement("SecondaryView")]
		public SecondaryViewSetting[] SecondaryViews;
		public bool PreserveWhitespace;
		/// <summary>
		/// GetAllViews sorts views ascending by this value, so views left at zero come before any
		/// with a positive order.
		/// </summary>
		public int DisplayOrder;
	}

	public class SecondaryViewSetting
	{
		[XmlAttribute]
		public SecondaryViewCategories Category;
		/// <summary>
		/// The setting's name is the element's text content, while the other fields are attributes.
		/// </summary>
		[XmlText]
		public string Name;
		[XmlAttribute]
		public Orientations Orientation = Orientations.Horizontal;
		[XmlAttribute]
		public bool Collapsed = true;

		public enum Orientations
		{
			Vertical = 0,
			Horizontal = 1,
		}
	}
}
