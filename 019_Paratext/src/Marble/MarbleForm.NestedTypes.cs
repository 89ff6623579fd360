using System;
using System.Windows.Forms;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Linguistics;
using Paratext.Data.Terms;
using Paratext.EditMenu;
using Paratext.Marble;
using Paratext.SubsystemInterfaces;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using SIL.Scripture;
using SIL.WritingSystems;
using WeifenLuo.WinFormsUI.Docking;
using quavitra;
using DockState = WeifenLuo.WinFormsUI.Docking.DockState;
using IContainer = System.ComponentModel.IContainer;
using LocKey = NetLoc.LocKey;

namespace Paratext.Marble
{
	public partial class MarbleForm : ParatextWindowWithMenus, IHandleListSelection, IZoomable, IMarbleWindow, IUpdateMenus
	{
		#region Private members

		/// <summary>Matches a Greek or Hebrew character</summary>
		internal const string UnicodeCharRegex = "[\\u0370-\\u03FF\\u0590-\\u05FF\\u1F00-\\u1FFF]";

		#region Filter origin
		/// <summary>
		/// Which textbox a filter string came from. This decides whether verses, dictionary entries
		/// or lexical entries get narrowed.
		/// </summary>
		public enum FilterOrigin
		{
			/// <summary>Textbox above the Scripture Text. Narrows the set of verses shown.</summary>
			ScripturePane,
			/// <summary>Textbox next to the Find (Ctrl-F) dialog, in the dictionary tab. Narrows the set of dictionary entries shown.</summary>
			DictionaryTab,
			/// <summary>Textbox next to the Find (Ctrl-F) dialog, on any tab other than the dictionary tab. Narrows the set of lexical entries shown.</summary>
			OtherTab,
			/// <summary>A sense chosen (rather than a word clicked). Narrows the verses to that sense.</summary>
			FromSense
		}
		#endregion Filter origin

		#region Verse scope
		/// <summary>
		/// How far around the current verse a search reaches, from the single verse up to the whole
		/// chapter.
		/// </summary>
		public enum Scope
		{
			/// <summary>Limit search to just the local verse</summary>
			CurrentVerse,

			/// <summary>Limit search to just the local section</summary>
			CurrentSection,

			/// <summary>Limit search to the local chapter</summary>
			CurrentChapter
		}
		#endregion Verse scope

		#region Sort order
		/// <summary>
		/// Saved in MarbleFormMemento.sortOrder, together with sortForward for the direction.
		/// </summary>
		public enum SortOrders
		{
			/// <summary>Natural order of hebrew or greek word</summary>
			Translit,
			/// <summary>Lemma of hebrew or greek word</summary>
			Lemma,
			/// <summary>Translations used in the stories of the Bible</summary>
			Translations,
			/// <summary>Meanings listed in Lexicon</summary>
			Gloss,
			/// <summary>Highlighted in the Scripture Text </summary>
			Found
		}
		#endregion Sort order

		/// <summary>
		/// A bundle of redraw options for the active tab. The fields are readonly, so they are
		/// fixed once the constructor runs.
		/// </summary>
		private sealed class RedrawActiveTabParameters
		{
			public readonly EventHandler EventHandler;
			public readonly bool FilterChanged;
			public readonly bool DataChanged;
			public readonly bool RedrawHeader;

			public RedrawActiveTabParameters(EventHandler eventHandler, bool filterChanged, bool dataChanged,
				bool redrawHeader)
			{
				EventHandler = eventHandler;
				FilterChanged = filterChanged;
				DataChanged = dataChanged;
				RedrawHeader = redrawHeader;
			}
		}

		#endregion Private members
	}
}
