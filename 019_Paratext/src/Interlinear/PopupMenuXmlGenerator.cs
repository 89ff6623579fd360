/*
 * Builds XML strings for the interlinear gloss and word popup menus from a lexeme cluster. The
 * gloss menu lists one lexeme's defined glosses in the configured gloss language, followed by the
 * guesser's suggestions. The word menu lists the hybrid parses that the lexical analyser finds for
 * the cluster's first lexeme. Each root element carries the cluster id, so a choice made in the
 * menu can be saved against that cluster.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using Paratext.Linguistics;

namespace Paratext.Interlinear
{
	/// <summary>
	/// Generates the XML for the gloss and word popup menus.
	/// It depends on a cluster or lexeme id to be able to save any selected gloss.
	/// </summary>
	class PopupMenuXmlGenerator
	{
		readonly LexicalAnalyser m_lexicalAnalyser;
		readonly LexemeGlossGuesser m_lexemeGlossGuesser;
		readonly string m_glossLanguage;

		public PopupMenuXmlGenerator(LexicalAnalyser lexicalAnalyser, LexemeGlossGuesser lexemeGlossGuesser, string glossLanguage)
		{
			m_lexicalAnalyser = lexicalAnalyser;
			m_lexemeGlossGuesser = lexemeGlossGuesser;
			m_glossLanguage = glossLanguage;
		}

		public string GenerateGlossMenu(InterlinearLexemeCluster ilc, int lexemeNum)
		{
			// lexemeNum must be a valid index into the cluster's lexemes.
			InterlinearLexeme ilex = ilc.Lexemes[lexemeNum];
			StringBuilder menu = new StringBuilder();
			using (var writer = XmlWriter.Create(menu))
			{
				writer.WriteStartElement("glossmenu");
				writer.WriteAttributeString("clusterid", ilc.Cluster.Id);
				writer.WriteAttributeString("lexemenum", lexemeNum.ToString());
				writer.WriteAttributeString("display", ilc.Lexemes[lexemeNum].Lexeme.InterlinearDisplayString());
				writer.WriteAttributeString("gloss", ilex.GlossText);
				var glosses = new List<String>();
				foreach (var sense in ilex.Lexeme.Senses)
				{
					// Only for one language for now, which should be the gloss language
					var gloss = sense.Glosses.FirstOrDefault(s => s.Language == m_glossLanguage);
					// A sense with no gloss in the gloss language adds nothing. Otherwise only its
					// first such gloss is listed, and that gloss's text is remembered so matching
					// guesses can be filtered out.
					if (gloss != null)
					{
						writer.WriteStartElement("gloss");
						writer.WriteAttributeString("senseid", sense.Id);
						writer.WriteString(gloss.Text);
						writer.WriteEndElement();
						glosses.Add(gloss.Text);
					}
				}
				foreach (var guess in m_lexemeGlossGuesser.GuessGlosses(ilex.Lexeme))
				{
					// Only return the gloss if we haven't already added a defined gloss which has the same text
					if (!glosses.Contains(guess.Gloss))
					{
						writer.WriteStartElement("guess");
						writer.WriteString(guess.Gloss);
						writer.WriteEndElement();
					}
				}
				writer.WriteEndElement();
			}
			// The using block disposes the writer before the builder is read, so all written
			// output has been flushed into it.
			return menu.ToString();
		}

		public string GenerateWordMenu(InterlinearLexemeCluster ilc)
		{
			StringBuilder menu = new StringBuilder();
			using (var writer = XmlWriter.Create(menu))
			{
				writer.WriteStartElement("wordmenu");
				writer.WriteAttributeString("clusterid", ilc.Cluster.Id);
				// The word is the lexical form of the first lexeme, so the cluster must have at
				// least one lexeme.
				string tok = ilc.Lexemes[0].Lexeme.LexicalForm;
				writer.WriteAttributeString("word", tok);
				foreach (var lc in m_lexicalAnalyser.AnalyseText(tok, false).Where(lc => lc.Type == LexemeClusterType.Hybrid))
				{
					lc.TextRange = ilc.Cluster.TextRange;
					// A parse counts as confirmed when some stored analysis of the word has
					// exactly the same lexemes in the same order.
					var confirmed = m_lexicalAnalyser.GetWordAnalyses(tok).Any(wa => wa.SequenceEqual(lc.Morphology));
					writer.WriteStartElement("parse");
					writer.WriteAttributeString("id", lc.Id);
					writer.WriteAttributeString("confirmed", confirmed ? "true":"false");
					foreach (var lex in lc.Morphology)
					{
						writer.WriteStartElement("lexeme");
						writer.WriteString(lex.InterlinearDisplayString());
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			return menu.ToString();
		}
	}
}
