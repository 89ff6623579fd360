using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using PtxUtils;
using PtxUtils.Progress;
using Paratext.Data;
using Paratext.Data.Interlinear;
using Paratext.Data.Linguistics;
using SIL.Scripture;

namespace Paratext.Interlinear
{
	/// <summary>
	/// Main object type needed to make an interlinear. The method that does the main work is
	/// DoVerse. Supporting objects include:
	/// - LexicalAnalyser, which chops text into lexical chunks and accesses all known lexemes
	/// - InterlinearLexemeClusterCreator, which assembles lexical chunks into structures containing lexemes
	///   and glosses
	/// - InterlinearClumpCreator, which looks for forced phrases, special groupings, and makes an effort to
	///   develop "guessed" words and phrases
	/// - InterlinearPunctCreator, which finds and describes the punctuation in a verse
	/// - VerseDataRescuer, which uses a fuzzy algorithm to try to tolerate spelling corrections.
	/// - InterlinearItemXmlGenerator, which creates the actual XML structures that are inserted into the interlinear text,
	///   in the proper place.
	/// </summary>
	public class InterlinearVerseCreator
	{
		readonly LexicalAnalyser lexicalAnalyser;
		readonly VerseDataRescuer verseDataRescuer;
		readonly InterlinearLexemeClusterCreator interlinearLexemeClusterCreator;
		readonly InterlinearClumpCreator interlinearClumpCreator;
		readonly InterlinearPunctCreator interlinearPunctCreator;
		readonly InterlinearItemXmlGenerator interlinearItemXmlGenerator;

		public InterlinearVerseCreator(
			LexicalAnalyser lexicalAnalyser,
			VerseDataRescuer verseDataRescuer,
			InterlinearLexemeClusterCreator interlinearLexemeClusterCreator,
			InterlinearClumpCreator interlinearClumpCreator,
			InterlinearPunctCreator interlinearPunctCreator,
			InterlinearItemXmlGenerator interlinearItemXmlGenerator)
		{
			this.lexicalAnalyser = lexicalAnalyser;
			this.verseDataRescuer = verseDataRescuer;
			this.interlinearLexemeClusterCreator = interlinearLexemeClusterCreator;
			this.interlinearClumpCreator = interlinearClumpCreator;
			this.interlinearPunctCreator = interlinearPunctCreator;
			this.interlinearItemXmlGenerator = interlinearItemXmlGenerator;
		}

		/// <summary>
		/// This is the method to call to turn a string of verse text into the equivalent with
		/// interlinear data in it.
		/// </summary>
		/// <param name="usfm">The verse text. Since the input is just a verse, this could be an
		/// introduction or other block to be attached to that verse. In the usx structure,
		/// we assume whole verses.</param>
		/// <param name="scrText">Input project info: we don't expect this to be the model, so we
		/// will use stylesheet rules and character lists from this text (or from stylesheet and
		/// XML style rules that it itself is grounded in)
		/// </param>
		/// <param name="scrStylesheet">The stylesheet used to convert the USFM.
		/// </param>
		/// <param name="verseData">The interlinear annotations for the verse. Resolve this for a
		/// section or chapter using VerseDataStorage.GetVerseData(VerseRef)</param>
		public InterlinearVerse DoVerse(string usfm, ScrText scrText,
			ScrStylesheet scrStylesheet, VerseData verseData)
		{
			var usx = UsfmToUsx.ConvertToXmlDocument(scrText, scrStylesheet, usfm, false);
			var startNode = usx.CreateNavigator().SelectSingleNode("//verse | //chapter[@number!='1'] | //book") ??
				usx.CreateNavigator();
			return DoVerse(usx, startNode, verseData);
		}

		/// <summary>
		/// A verse's text runs from its start node until the next verse, a chapter other than 1, or
		/// a book marker.
		/// </summary>
		private static readonly XPathExpression verseStop =
			XPathExpression.Compile("verse | chapter[@number!='1'] | book");

		public void DoSection(XmlDocument usx, VerseRef startVerseRef, VerseDataStorage verseDataStorage)
		{
			VerseRef verseRef = startVerseRef.Clone();
			// One progress tick per start node, counted with the same XPath the loop below
			// selects, so the total matches the increments.
			int ticks = (int)(double)usx.CreateNavigator().Evaluate(
				"count(//book | //chapter[@number!='1'] | //verse)");
			using (var session = Progress.Mgr.StartTask(0, ticks, null))
			{
				foreach (XPathNavigator innerNode in
					usx.CreateNavigator().Select("//book | //chapter[@number!='1'] | //verse"))
				{
					// A book marker resets to chapter 1, verse 0 so that heading material before
					// the first verse gets its own data.
					if (innerNode.Matches("book"))
					{
						verseRef.ChapterNum = 1;
						verseRef.VerseNum = 0;
					}
					// Not an else branch on purpose: the book check above only resets numbers and
					// must still fall through here.
					if (innerNode.Matches("chapter"))
					{
						verseRef.Chapter = innerNode.GetAttribute("number", "");
						verseRef.VerseNum = 0;
					}
					else if (innerNode.Matches("verse"))
					{
						verseRef.Verse = innerNode.GetAttribute("number", "");
					}

					// Every start node is processed, including verse 0 of a chapter or book, which
					// holds intro or heading text.
					VerseData verseData = verseDataStorage.GetVerseData(verseRef);
					DoVerse(usx, innerNode, verseData);
					session.Incr();
				}
			}
		}

		private InterlinearVerse DoVerse(XmlDocument usx, XPathNavigator startNode, VerseData verseData)
		{
			// Take text (probably one verse) and convert it to a bunch of lexeme clusters.
			string text;

			// Only fragments inside text nodes are kept; their offsets index into the combined
			// text returned in text.
			var textFragments = UsxFragmenter.FindFragments(null, startNode, verseStop, out text, true)
				.Where(f => f.FragmentInTextNode).ToList();
			var lexemeClusters = GetLexemeClusters(textFragments);

			// Rescue the stuff that defines the interlinear (punctuation and lexeme morphologies)
			// if changes were only minor corrections.
			verseDataRescuer.Rescue(verseData, lexemeClusters);

			// Make lexical chunks that have lexeme data
			var allInterlinearLexemeClusters = interlinearLexemeClusterCreator.Create(
				text, lexemeClusters, verseData.Clusters);

			// Assemble lexemes into clumps data structures which we interpret to XML and find left
			// over parts of chunks that are unused characters.
			var interlinearClumps = interlinearClumpCreator.Create(text, allInterlinearLexemeClusters);

			// Collects only clusters a clump actually used, so approval ignores candidates that
			// were passed over.
			var usedInterlinearLexemeClusters = new List<InterlinearLexemeCluster>();
			foreach (var clump in interlinearClumps)
			{
				if (clump.Phrase != null)
					usedInterlinearLexemeClusters.Add(clump.Phrase);
				foreach (var word in clump.Words)
				{
					usedInterlinearLexemeClusters.Add(word.Word);
					if (word.Parse != null)
						usedInterlinearLexemeClusters.Add(word.Parse);
				}
			}

			// Analyze remaining unused chunks and determine punctuation data per lexeme cluster (word and phrase)
			var gaps = interlinearPunctCreator.FindGaps(
				textFragments.Select(tf => new StringRange(tf.Offset, tf.Text.Length)).ToArray(),
				interlinearClumps.Select(ilc => ilc.TextRange).ToArray());
			// Gaps are the parts of the text fragments that no clump covers; those become
			// punctuation items.
			var interlinearPuncts = interlinearPunctCreator.Create(text, gaps, verseData.Punctuations);

			// Sorting by start index puts clumps and punctuation in text order, which the splice
			// relies on.
			var orderedInterlinearItems = interlinearClumps.Cast<InterlinearItem>()
				.Concat(interlinearPuncts)
				.OrderBy(item => item.TextRange.Index).ToList();

			SpliceInterlinear(textFragments, orderedInterlinearItems);

			// If the stored hash no longer matches the current text, the verse is never reported
			// approved, whatever the clusters say.
			bool dataMatchesSourceTextOk = verseData.Hash == VerseData.ComputeHash(text);
			// All() is true for an empty list, so a verse with no used clusters counts as approved
			// when the hash matches.
			bool entireVerseApproved = dataMatchesSourceTextOk &&
				usedInterlinearLexemeClusters.All(ilc => ilc.IsApproved);
			// Same as above but word clusters are ignored, so only phrase and parse clusters have
			// to be approved.
			bool nonWordParsesApproved = dataMatchesSourceTextOk &&
				usedInterlinearLexemeClusters.Where(ilc => ilc.Cluster.Type != LexemeClusterType.Word)
				.All(ilc => ilc.IsApproved);

			return new InterlinearVerse
			{
				EntireVerseApproved = entireVerseApproved,
				NonWordParsesApproved = nonWordParsesApproved,
				UsedInterlinearLexemeClusters = usedInterlinearLexemeClusters,
				AllInterlinearLexemeClusters = allInterlinearLexemeClusters,
				Usfm = text,
				UsxInterlinear = usx,
			};
		}

		/// <summary>
		/// Analyser ranges are relative to each fragment; adding the fragment offset moves them
		/// into whole-verse coordinates, e.g. index 3 in a fragment at offset 20 becomes 23.
		/// </summary>
		List<LexemeCluster> GetLexemeClusters(List<IFragment> textFragments)
		{
			var lexemeClusters = new List<LexemeCluster>();
			foreach (var textFragment in textFragments)
			{
				lexemeClusters.AddRange(
					lexicalAnalyser.AnalyseText(textFragment.Text, true)
						.Select(lc => new LexemeCluster(lc.Morphology,
							new StringRange(lc.TextRange.Index + textFragment.Offset, lc.TextRange.Length),
							lc.IsGuess)));
			}
			return lexemeClusters;
		}

		internal void SpliceInterlinear(List<IFragment> textFragments,
			List<InterlinearItem> interlinearItems)
		{
			foreach (var textFragment in textFragments)
			{
				// An item spanning two fragments overlaps both and is written into each.
				var overlappingInterlinearItems = interlinearItems.Where(
					item => item.TextRange.Overlaps(textFragment.TextRange)).ToList();
				var nav = textFragment.Nav;
				foreach (var interlinearItem in overlappingInterlinearItems)
				{
					// Items are inserted before the original text node in ascending order, so each
					// lands after the previous one.
					var writer = nav.InsertBefore();
					interlinearItemXmlGenerator.WriteItemXml(writer, interlinearItem);
					writer.Close();
				}
				// The original text node is removed once its items are written; the items now
				// carry the text.
				nav.DeleteSelf();
			}
		}
	}
}
