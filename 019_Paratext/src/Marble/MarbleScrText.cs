using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Paratext.Data;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Marble
{
	/// <summary>
	/// An enhanced (Marble) resource. A Bible keeps the tokens of each book in its "Tokens" folder (one
	/// MarbleBookTokens file per book, named by the book id, e.g. Tokens/GEN.xml); research data (a
	/// dictionary) keeps its lexicon entries in "Lexicon" XML files (Lexicon_Main) in its folder.
	/// </summary>
	public partial class MarbleScrText : ResourceScrText
	{
		private List<Lexicon_Entry> entries;
		private SemanticDomains semanticDomains;

		public MarbleScrText(string projectPath) : base(projectPath)
		{
		}

		/// <summary>The resource's folder</summary>
		public string FullPath => Directory;

		/// <summary>True when the resource has a copyright to show in its window</summary>
		public bool RequiresCopyrightBanner => CopyrightBannerText != "";

		/// <summary>False while the resource's review is not finished (setting ReviewCompleted "F")</summary>
		public bool ReviewCompleted => Settings.GetSetting("ReviewCompleted", "T", true) != "F";

		#region Lexicon
		/// <summary>The entries of the resource's lexicon files (none for a Bible)</summary>
		public List<Lexicon_Entry> Entries
		{
			get
			{
				if (entries == null)
				{
					var loaded = new List<Lexicon_Entry>();
					foreach (string file in System.IO.Directory.GetFiles(Directory, "*.xml"))
					{
						if (XDocument.Load(file).Root?.Name.LocalName == "Lexicon")
							loaded.AddRange(Memento.GetXml<Lexicon_Main>(file));
					}
					entries = loaded;
				}
				return entries;
			}
		}

		/// <summary>The entry of this lemma, null when there is none</summary>
		public Lexicon_Entry GetEntry(string lemma)
		{
			return Entries.FirstOrDefault(e => e.Lemma == lemma);
		}

		/// <summary>The entry holding the meaning with this entry code, null when there is none</summary>
		public Lexicon_Entry GetEntryByCode(string entryCode)
		{
			return Entries.FirstOrDefault(e => e.GetMeaningForCode(entryCode) != null);
		}

		/// <summary>The semantic domains of the dictionary (null when it has none)</summary>
		public SemanticDomains GetSemanticDomains()
		{
			if (semanticDomains == null)
			{
				string path = Path.Combine(Directory, SemanticDomains.FileName);
				if (File.Exists(path))
					semanticDomains = new SemanticDomains(XDocument.Load(path).Root, Entries);
			}
			return semanticDomains;
		}

		/// <summary>The code without what follows its last digit ("002003001a" gives "002003001")</summary>
		public static string RemoveNonDigitsAtEnd(string code)
		{
			int end = code.Length;
			while (end > 0 && !char.IsDigit(code[end - 1]))
				end--;
			return code.Substring(0, end);
		}
		#endregion
	}
}
