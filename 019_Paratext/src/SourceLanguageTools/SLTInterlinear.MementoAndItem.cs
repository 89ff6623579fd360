#region Using

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Serialization;

using NetLoc;
using Paratext.Data;

using PtxUtils;
using PtxUtils.UI;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.EditMenu;
using SIL.Scripture;

#endregion

namespace Paratext.SourceLanguageTools
{
	/// <summary>
	/// Summary description for SourceTextForm.
	/// </summary>
	public partial class SLTInterlinear : ParatextWindowWithMenus, IHandleListSelection, IZoomable
	{
		#region public classes

		/// <summary>
		/// This memento class is used for automatically saving window settings.
		/// The memento classes are serialized to the settings file
		/// and deserialized when SetMemento is called.
		/// </summary>
		public class SourceTextFormMemento : ParatextWindowMemento
		{
			public string SourceTextCanon;
			public string OTText;
			public string NTText;
			public string DCText;
			public HashSet<string> ShowConsultantNotes = new HashSet<string>();
			public HashSet<HexId> ShowConsultantNotesIds = new HashSet<HexId>();
			public bool ShowAlternate;
			public bool IsPopup; // Win 10084 Indicates if this window is a popup window.
			/// <summary>
			/// Split distance between source text and alternate info
			/// </summary>
			public int SplitAlternateDistance;

			/// <summary>
			/// Zoom level of source text contents
			/// </summary>
			public double Zoom;
			public bool ShowGlosses; // Show the first glosses column
			public bool ShowGlosses2; // Show the second glosses column
			public bool ShowForms;
			public bool ShowLemmas;
			public bool ShowTransliterations;

			public override string WindowType { get { return typeof( SLTInterlinear ).AssemblyQualifiedName; } }

			public override string LocalizedName
			{
				get
				{
					return String.Format( Localizer.Str( "SLTInterlinear_16", "Source text window for {0}" ), SourceTextCanon );
				}
			}
		}
		#endregion

		/// <summary>
		/// Represents a column in the source language text.
		/// </summary>
		private class SLTItem
		{
			/// <summary>
			/// Greedy match: removes everything from the first '{' to the last '}', so "ab{x}cd{y}"
			/// becomes "ab", not "abcd".
			/// </summary>
			private static readonly Regex cleanWord = new Regex(@"\{.+\}", RegexOptions.Compiled);

			public readonly string Word;
			public readonly string Gloss;

			public readonly int Index;

			public SLTItem( int index, string word, string gloss )
			{
				Index = index;
				Word = cleanWord.Replace( word, "" );
				Gloss = gloss;
			}
		}
	}

}
