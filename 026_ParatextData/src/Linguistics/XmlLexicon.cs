/*
 * Keeps one in-memory lexicon per project, loaded from the project's Lexicon.xml on first request
 * and held in a static cache. Lexemes are keyed by an id built from type, form and homograph
 * number, and word analyses list the lexemes a word is made of. Lexemes and analyses have separate
 * locks, and every getter returns a copy. An XmlLexeme holds senses and an XmlSense holds one
 * gloss per language; adding a gloss passes up through the lexeme to the lexicon's
 * LexiconGlossAdded event. Nothing is written until Save, which rebuilds the whole file from
 * memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Paratext.LexicalContracts;

namespace Paratext.Data.Linguistics
{
	/// <summary>
	/// The lexicon a project keeps itself (when no lexicon plug-in is associated): its lexemes
	/// with their senses and glosses, and its word analyses, in the project's Lexicon.xml.
	/// </summary>
	public sealed class XmlLexicon : LexiconV2, WordAnalyses
	{
		public const string FileName = "Lexicon.xml";

		/// <summary>
		/// One instance per ScrText for the life of the process, so every caller shares the same
		/// lexemes and sees unsaved changes. Entries are never removed here.
		/// </summary>
		private static readonly Dictionary<ScrText, XmlLexicon> loaded = new Dictionary<ScrText, XmlLexicon>();

		private readonly ScrText scrText;
		private readonly Dictionary<string, XmlLexeme> lexemes = new Dictionary<string, XmlLexeme>();
		private readonly List<LexemeAnalysis> analyses = new List<LexemeAnalysis>();

		public event EventHandler<LexemeAddedEventArgs> LexemeAdded;
		public event EventHandler<LexiconGlossAddedEventArgs> LexiconGlossAdded;

		private XmlLexicon(ScrText scrText)
		{
			this.scrText = scrText;
			// With no file the lexicon starts empty. Malformed XML makes XDocument.Parse throw,
			// and Get then fails.
			if (scrText.FileManager.Exists(FileName))
				Read(XDocument.Parse(scrText.FileManager.ReadAllText(FileName)).Root);
		}

		public static XmlLexicon Get(ScrText scrText)
		{
			// The lock ensures that two threads asking for the same project get one instance
			// rather than two loaded copies.
			lock (loaded)
			{
				if (!loaded.TryGetValue(scrText, out XmlLexicon lexicon))
					loaded[scrText] = lexicon = new XmlLexicon(scrText);
				return lexicon;
			}
		}

		#region Lexicon
		public IEnumerable<Lexeme> Lexemes
		{
			// Copied under the lock, so callers can enumerate while other threads add or remove
			// lexemes.
			get { lock (lexemes) return lexemes.Values.ToList(); }
		}

		/// <summary>The languages of the glosses present (English when there are none yet)</summary>
		public IEnumerable<string> ValidLanguages
		{
			get
			{
				var languages = Lexemes.SelectMany(l => l.Senses).SelectMany(s => s.Glosses).Select(g => g.Language).Distinct().ToList();
				return languages.Count > 0 ? languages : new List<string> { "en" };
			}
		}

		public Lexeme this[string id]
		{
			get
			{
				lock (lexemes)
				{
					// An unknown id gives null rather than throwing.
					lexemes.TryGetValue(id, out XmlLexeme lexeme);
					return lexeme;
				}
			}
		}

		/// <summary>A new lexeme, the next homograph of its type and form</summary>
		public Lexeme CreateLexeme(LexemeType type, string lexicalForm)
		{
			// Finds the first free homograph number: with Stem:run and Stem:run:2 present, the new
			// lexeme gets number 3. The lexeme is not added; the caller must pass it to AddLexeme.
			int homograph = 1;
			while (this[XmlLexeme.MakeId(type, lexicalForm, homograph)] != null)
				homograph++;
			return new XmlLexeme(this, type, lexicalForm, homograph);
		}

		public void AddLexeme(Lexeme lexeme)
		{
			// A lexeme from another source is copied as a bare XmlLexeme with its type, form and
			// homograph number, but not its senses.
			var xmlLexeme = lexeme as XmlLexeme ?? new XmlLexeme(this, lexeme.Type, lexeme.LexicalForm, lexeme.HomographNumber);
			lock (lexemes)
			{
				if (lexemes.ContainsKey(xmlLexeme.Id))
					throw new ArgumentException("The lexicon already holds " + xmlLexeme.Id);
				lexemes[xmlLexeme.Id] = xmlLexeme;
			}
			// Raised after the lock is released, so handlers run without holding it.
			LexemeAdded?.Invoke(this, new LexemeAddedEventArgs(xmlLexeme));
		}

		public void RemoveLexeme(Lexeme lexeme)
		{
			// Removes only the entry; word analyses that list this lexeme are not touched.
			lock (lexemes)
				lexemes.Remove(lexeme.Id);
		}

		public Lexeme FindOrCreateLexeme(LexemeType type, string lexicalForm)
		{
			// Looks up only homograph 1. If that one was removed, a new number 1 is created even
			// when later homographs remain.
			Lexeme lexeme = FirstHomograph(type, lexicalForm);
			if (lexeme == null)
			{
				lexeme = new XmlLexeme(this, type, lexicalForm, 1);
				AddLexeme(lexeme);
			}
			return lexeme;
		}

		public Lexeme FirstHomograph(LexemeType type, string lexicalForm)
		{
			return this[XmlLexeme.MakeId(type, lexicalForm, 1)];
		}

		/// <summary>Lexemes whose form is the word, and those the word's analyses are made of</summary>
		public IEnumerable<Lexeme> FindMatchingLexemes(string wordForm)
		{
			// Form matches ignore case in the current culture, while GetWordAnalyses matches the
			// word exactly.
			var found = Lexemes.Where(l => string.Equals(l.LexicalForm, wordForm, StringComparison.CurrentCultureIgnoreCase)).ToList();
			// Each lexeme from each analysis is added once, after the form matches. Contains
			// compares through XmlLexeme.Equals, which means by id.
			foreach (Lexeme lexeme in GetWordAnalyses(wordForm).SelectMany(a => a))
				if (!found.Contains(lexeme))
					found.Add(lexeme);
			return found;
		}

		/// <summary>A lexeme of the word's form, else the longest stem the word starts with</summary>
		public Lexeme FindClosestMatchingLexeme(string wordForm)
		{
			// With stems walk and wal, and no matching lexeme or analysis for walking, this
			// returns walk, the longest stem the word starts with. Empty forms are skipped,
			// because every word starts with an empty string.
			return FindMatchingLexemes(wordForm).FirstOrDefault() ??
				Lexemes.Where(l => l.Type == LexemeType.Stem && l.LexicalForm.Length > 0 &&
						wordForm.StartsWith(l.LexicalForm, StringComparison.CurrentCultureIgnoreCase))
					.OrderByDescending(l => l.LexicalForm.Length).FirstOrDefault();
		}

		/// <summary>The project's own lexicon has no program of its own to open a lexeme in.</summary>
		public bool CanOpenInLexicon => false;

		public void OpenInLexicon(Lexeme lexeme)
		{
			throw new NotSupportedException("The project lexicon is edited in the interlinearizer");
		}

		internal void OnGlossAdded(XmlLexeme lexeme, LexiconSense sense, LanguageText gloss)
		{
			// Reached from XmlSense.AddGloss through XmlLexeme.OnGlossAdded. Glosses loaded from
			// the file use SetGloss and raise nothing.
			LexiconGlossAdded?.Invoke(this, new LexiconGlossAddedEventArgs(lexeme, sense, gloss));
		}
		#endregion

		#region WordAnalyses
		public IEnumerable<WordAnalysis> WordAnalyses
		{
			get { lock (analyses) return analyses.ToList(); }
		}

		public IEnumerable<WordAnalysis> GetWordAnalyses(string word)
		{
			lock (analyses)
				return analyses.Where(a => a.Word == word).ToList();
		}

		public WordAnalysis CreateWordAnalysis(string word, IEnumerable<Lexeme> lexemes)
		{
			// Not added; callers pass the result to AddWordAnalysis.
			return new LexemeAnalysis(word, lexemes);
		}

		public void AddWordAnalysis(WordAnalysis analysis)
		{
			// Lexemes not yet in the lexicon are added first, so every lexeme a stored analysis
			// names has an entry.
			foreach (Lexeme lexeme in analysis)
			{
				if (this[lexeme.Id] == null)
					AddLexeme(lexeme);
			}
			// Rebuilt from this lexicon's own instances by id, so the stored analysis refers to
			// XmlLexemes rather than the caller's objects.
			var added = new LexemeAnalysis(analysis.Word, analysis.Select(l => this[l.Id]));
			lock (analyses)
			{
				// Analyses with the same word and the same lexemes in the same order are stored
				// once.
				if (!analyses.Contains(added))
					analyses.Add(added);
			}
		}

		public void RemoveWordAnalysis(WordAnalysis analysis)
		{
			lock (analyses)
				analyses.Remove(new LexemeAnalysis(analysis.Word, analysis));
		}
		#endregion

		#region File
		public void Save()
		{
			// Entries are sorted by id in ordinal order, so their order in the file does not
			// depend on dictionary order. Analyses refer to lexemes only by id.
			var root = new XElement("Lexicon",
				new XElement("Entries", Lexemes.Cast<XmlLexeme>().OrderBy(l => l.Id, StringComparer.Ordinal).Select(l => l.ToXml())),
				new XElement("Analyses", WordAnalyses.Select(a =>
					new XElement("Analysis", new XAttribute("Word", a.Word), a.Select(l => new XElement("Lexeme", l.Id))))));
			// The callback writes the whole document to the path the file manager passes in.
			scrText.FileManager.WriteFileCreatingBackup(FileName, path => new XDocument(root).Save(path));
		}

		private void Read(XElement root)
		{
			// Runs only from the constructor, before the instance is returned or shared, so it
			// takes no lock.
			foreach (XElement entry in root.Elements("Entries").Elements("Entry"))
			{
				var lexeme = XmlLexeme.FromXml(this, entry);
				// Assigned through the indexer, so a repeated id in the file keeps the last entry
				// instead of throwing.
				lexemes[lexeme.Id] = lexeme;
			}
			foreach (XElement analysis in root.Elements("Analyses").Elements("Analysis"))
			{
				// Entries must be read first, because lexeme ids are resolved through the indexer.
				// Ids with no entry are dropped from the analysis.
				analyses.Add(new LexemeAnalysis((string)analysis.Attribute("Word"),
					analysis.Elements("Lexeme").Select(l => this[l.Value]).Where(l => l != null)));
			}
		}
		#endregion
	}

	/// <summary>A lexeme of the project's own lexicon</summary>
	internal sealed class XmlLexeme : Lexeme
	{
		private readonly XmlLexicon lexicon;
		private readonly List<XmlSense> senses = new List<XmlSense>();

		public XmlLexeme(XmlLexicon lexicon, LexemeType type, string lexicalForm, int homographNumber)
		{
			this.lexicon = lexicon;
			Type = type;
			LexicalForm = lexicalForm;
			HomographNumber = homographNumber;
		}

		/// <summary>
		/// Homograph 1 gets no suffix: a Stem with form run gives Stem:run for 1 and Stem:run:2 for
		/// 2.
		/// </summary>
		public static string MakeId(LexemeType type, string lexicalForm, int homographNumber)
		{
			return type + ":" + lexicalForm + (homographNumber > 1 ? ":" + homographNumber : "");
		}

		public string Id => MakeId(Type, LexicalForm, HomographNumber);
		public LexemeType Type { get; }
		public string LexicalForm { get; }
		public int HomographNumber { get; }
		/// <summary>
		/// run for homograph 1 and run2 for homograph 2.
		/// </summary>
		public string DisplayString => HomographNumber > 1 ? LexicalForm + HomographNumber : LexicalForm;
		public string CitationForm => LexicalForm;
		public IEnumerable<LexiconSense> Senses => senses.ToList();
		public IEnumerable<LexicalRelation> LexicalRelations => Enumerable.Empty<LexicalRelation>();
		public IEnumerable<string> AlternateForms => Enumerable.Empty<string>();

		public LexiconSense AddSense()
		{
			// A sense id is the first 8 hex digits of a new GUID.
			var sense = new XmlSense(this, Guid.NewGuid().ToString("N").Substring(0, 8));
			senses.Add(sense);
			return sense;
		}

		public void RemoveSense(LexiconSense sense)
		{
			// Removes every sense with the same id.
			senses.RemoveAll(s => s.Id == sense.Id);
		}

		internal void OnGlossAdded(XmlSense sense, LanguageText gloss)
		{
			lexicon.OnGlossAdded(this, sense, gloss);
		}

		public override bool Equals(object obj)
		{
			// Equal to any Lexeme with the same id, whatever its class. GetHashCode also uses the
			// id, so dictionary and list lookups agree.
			return obj is Lexeme other && other.Id == Id;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public override string ToString()
		{
			return Id;
		}

		public XElement ToXml()
		{
			// The attribute and element names must match the ones FromXml reads.
			return new XElement("Entry", new XAttribute("Type", Type), new XAttribute("Form", LexicalForm),
				new XAttribute("Homograph", HomographNumber),
				senses.Select(s => new XElement("Sense", new XAttribute("Id", s.Id),
					s.Glosses.Select(g => new XElement("Gloss", new XAttribute("Language", g.Language), g.Text)))));
		}

		public static XmlLexeme FromXml(XmlLexicon lexicon, XElement entry)
		{
			// A missing Type or Homograph attribute, or an unknown type name, throws here and so
			// fails loading the whole lexicon.
			var lexeme = new XmlLexeme(lexicon, (LexemeType)Enum.Parse(typeof(LexemeType), (string)entry.Attribute("Type")),
				(string)entry.Attribute("Form"), (int)entry.Attribute("Homograph"));
			foreach (XElement senseElement in entry.Elements("Sense"))
			{
				var sense = new XmlSense(lexeme, (string)senseElement.Attribute("Id"));
				foreach (XElement gloss in senseElement.Elements("Gloss"))
					sense.SetGloss((string)gloss.Attribute("Language"), gloss.Value);
				lexeme.senses.Add(sense);
			}
			return lexeme;
		}
	}

	internal sealed class XmlSense : LexiconSense
	{
		private readonly XmlLexeme lexeme;
		private readonly List<LanguageText> glosses = new List<LanguageText>();

		public XmlSense(XmlLexeme lexeme, string id)
		{
			this.lexeme = lexeme;
			Id = id;
		}

		public string Id { get; }
		public IEnumerable<LanguageText> Glosses => glosses.ToList();
		public IEnumerable<LexiconSemanticDomain> SemanticDomains => Enumerable.Empty<LexiconSemanticDomain>();

		public LanguageText AddGloss(string language, string text)
		{
			// One gloss per language: SetGloss first drops any earlier gloss in that language.
			LanguageText gloss = SetGloss(language, text);
			lexeme.OnGlossAdded(this, gloss);
			return gloss;
		}

		public void RemoveGloss(string language)
		{
			glosses.RemoveAll(g => g.Language == language);
		}

		internal LanguageText SetGloss(string language, string text)
		{
			RemoveGloss(language);
			var gloss = new Gloss(language, text);
			glosses.Add(gloss);
			return gloss;
		}

		private sealed class Gloss : LanguageText
		{
			public Gloss(string language, string text)
			{
				Language = language;
				Text = text;
			}

			public string Language { get; }
			public string Text { get; }
		}
	}

	/// <summary>A word analysis: the word and the lexemes it is made of; equal analyses have the same word and lexemes.</summary>
	internal sealed class LexemeAnalysis : WordAnalysis
	{
		/// <summary>
		/// Order matters, because Equals compares the lexemes in sequence.
		/// </summary>
		private readonly List<Lexeme> lexemes;

		public LexemeAnalysis(string word, IEnumerable<Lexeme> lexemes)
		{
			Word = word;
			this.lexemes = lexemes.ToList();
		}

		public string Word { get; }

		/// <summary>The project's lexicon keeps glosses of lexemes only, none of whole analyses.</summary>
		public LanguageText GetAnalysisGloss(string language)
		{
			return null;
		}

		public IEnumerator<Lexeme> GetEnumerator()
		{
			return lexemes.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override bool Equals(object obj)
		{
			return obj is WordAnalysis other && other.Word == Word && other.SequenceEqual(lexemes);
		}

		public override int GetHashCode()
		{
			// Hashes only the word, which agrees with Equals, since equal analyses always share
			// their word.
			return (Word ?? "").GetHashCode();
		}

		public override string ToString()
		{
			return Word + ": " + string.Join(" ", lexemes.Select(l => l.Id));
		}
	}
}
