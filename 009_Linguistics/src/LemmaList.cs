namespace Linguistics
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using System.Text;
	using global::Paratext.Data;

	/// <summary>
	/// Reader class for lemma files, based on Strong's Concordance.
	/// </summary>
	public class LemmaList
	{
		#region Member Variables
		/// <summary>
		/// Maps each normalized word form to its normalized lemma; a form listed under two lemmas
		/// keeps the one read last.
		/// </summary>
		private readonly Dictionary<string, string> wordToLemma;
		private const string fileName = "LemmaList.txt";
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="LemmaList"/> class from the given reader.
		/// Each line is a lemma followed by a list of words that belong to it.
		/// </summary>
		public LemmaList(TextReader sr)
		{
			wordToLemma = new Dictionary<string, string>();
			string currentLine;
			while ((currentLine = sr.ReadLine()) != null)
			{
				// Space, comma, period and colon all split, so punctuation between variants yields
				// empty parts, and an empty word maps to the lemma too.
				var parts = currentLine.Split(" ,.:".ToCharArray());
				// first item is a lemma. The rest are its variants.
				for (int i = 1; i < parts.Length; i++)
					wordToLemma[parts[i].Normalize()] = parts[0].Normalize();
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Retrieve an item by word from this list
		/// </summary>
		/// <value>Candidate list entry that matches or <c>null</c> if there isn't one.</value>
		public string this[string word]
		{
			get
			{
				// A missing word leaves result as null, so the indexer returns null rather than
				// throwing. Lookup does not normalize, so callers must pass normalized text.
				wordToLemma.TryGetValue(word, out var result);
				return result;
			}
		}

		/// <summary>
		/// Loads the lemma list.
		/// </summary>
		/// <param name="scrText">The scr text.</param>
		/// <returns>A LemmaList.</returns>
		public static LemmaList LoadLemmaList(ScrText scrText)
		{
			// A LemmaList.txt in the project always wins over the built-in list for the language.
			var lemmaList = Load(scrText);
			if (lemmaList != null)
				return lemmaList;
			if (scrText.Settings.LanguageID.Code == "en")
				return Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("Linguistics.LemmaListEnglish.txt"));
			if (scrText.Settings.LanguageID.Code == "es")
				return Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("Linguistics.LemmaListSpanish.txt"));
			if (scrText.Settings.LanguageID.Code == "fr")
				return Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("Linguistics.LemmaListFrench.txt"));
			if (scrText.Settings.LanguageID.Code == "grc")
				return Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("Linguistics.LemmaListGreek.txt"));
			if (scrText.Settings.LanguageID.Code == "hbo")
				return Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("Linguistics.LemmaListHebrew.txt"));

			// Languages other than the five listed have no built-in list, so callers must handle
			// null.
			return null;
		}

		/// <summary>
		/// Loads the specified SCR text.
		/// </summary>
		/// <param name="scrText">The SCR text.</param>
		/// <returns></returns>
		private static LemmaList Load(ScrText scrText)
		{
			if (!scrText.FileManager.Exists(fileName))
				return null;
			using (TextReader r = scrText.FileManager.OpenFileForRead(fileName, null))
				return new LemmaList(r);
		}

		/// <summary>
		/// Loads the specified stream.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <returns></returns>
		private static LemmaList Load(Stream stream)
		{
			// The resource stream comes straight from GetManifestResourceStream; the reader closes
			// it when done.
			using (var sr = new StreamReader(stream, Encoding.UTF8))
				return new LemmaList(sr);
		}
		#endregion

	}
}
