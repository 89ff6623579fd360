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
	public class MarbleScrText : ResourceScrText
	{
		private const string tokensFolder = "Tokens";
		private readonly Dictionary<int, MarbleBookTokens> bookTokens = new Dictionary<int, MarbleBookTokens>();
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

		#region Tokens
		/// <summary>The tokens of a book (no tokens when the resource has none for it)</summary>
		public MarbleBookTokens GetBookTokens(int bookNum)
		{
			lock (bookTokens)
			{
				if (!bookTokens.TryGetValue(bookNum, out MarbleBookTokens tokens))
				{
					string path = Path.Combine(Directory, tokensFolder, Canon.BookNumberToId(bookNum) + ".xml");
					tokens = Memento.GetXml<MarbleBookTokens>(path) ?? new MarbleBookTokens();
					tokens.Tokens = tokens.Tokens ?? new List<MarbleToken>();
					bookTokens[bookNum] = tokens;
				}
				return tokens;
			}
		}

		/// <summary>The tokens of the verse (and of the verses it overlaps), from its verse marker to the next one</summary>
		public List<MarbleToken> GetVerseTokens(VerseRef verseRef)
		{
			var result = new List<MarbleToken>();
			var current = new VerseRef(verseRef.Versification) { BookNum = verseRef.BookNum };
			foreach (MarbleToken token in GetBookTokens(verseRef.BookNum).Tokens)
			{
				if (token.Type == MarbleTokenType.Chapter)
				{
					current.Chapter = token.Value;
					current.Verse = null;
				}
				else if (token.Type == MarbleTokenType.Verse)
					current.Verse = token.Value;
				else if (current.ChapterNum == verseRef.ChapterNum && !string.IsNullOrEmpty(current.Verse) &&
					VerseRef.AreOverlappingVersesRanges(current, verseRef))
				{
					result.Add(token);
				}
			}
			return result;
		}

		/// <summary>
		/// The token of the verse's book that renders the source word at the reference (BBBCCCVVVWWWWW), null when
		/// none does.
		/// </summary>
		public MarbleToken FindToken(VerseRef verseRef, string reference)
		{
			return GetBookTokens(verseRef.BookNum).Tokens.FirstOrDefault(t => t.RendersReference(reference));
		}

		/// <summary>The token that renders the source word at the reference (BBBCCCVVVWWWWW), null when none does.</summary>
		public MarbleToken FindToken(string reference)
		{
			return int.TryParse(reference.Substring(0, 3), out int bookNum) && bookNum > 0
				? GetBookTokens(bookNum).Tokens.FirstOrDefault(t => t.RendersReference(reference))
				: null;
		}

		/// <summary>The source word at the reference (BBBCCCVVVWWWWW), as an installed enhanced Bible renders it; null when none does.</summary>
		public static SourceWord FindSourceWord(string reference)
		{
			MarbleToken token = MarbleDataAccess.Default.AvailableBibles.OfType<MarbleScrText>()
				.Select(b => b.FindToken(reference)).FirstOrDefault(t => t?.SourceText != null);
			return token != null ? new SourceWord(token.SourceText, token.PartOfSpeech) : null;
		}
		#endregion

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
