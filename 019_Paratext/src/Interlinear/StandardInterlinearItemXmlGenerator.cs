/*
 * Serializes interlinear items to XML. A clump becomes a clump element holding an optional phrase
 * cluster and its words, separated by gap elements. Punctuation becomes a punct element with
 * before and after text. Every cluster is written with one lexeme element per lexeme, giving its
 * gloss state, sense, display form, lexical form and glosses.
 */
using System;
using System.Xml;
using Paratext.Data.Linguistics;

namespace Paratext.Interlinear
{
    public class StandardInterlinearItemXmlGenerator : InterlinearItemXmlGenerator
    {
        public void WriteItemXml(XmlWriter xw, InterlinearItem item)
        {
            // Only clumps and punctuation are handled; any other InterlinearItem subclass raises
            // ArgumentException.
            if (item is InterlinearClump)
                WriteClumpXml(xw, (InterlinearClump)item);
            else if (item is InterlinearPunct)
                WritePunctXml(xw, (InterlinearPunct)item);
            else
                throw new ArgumentException("Unknown item type");
        }

        void WriteClumpXml(XmlWriter xw, InterlinearClump clump)
        {
            xw.WriteStartElement("clump");
            if (clump.Phrase != null)
            {
                xw.WriteStartElement("phrase");
                WriteInterlinearLexemeClusterXml(xw, clump.Phrase);
                xw.WriteEndElement();
            }
            xw.WriteStartElement("words");
            // A gap goes before every word except the first, so n words give n-1 gaps, read from
            // Gaps[0] to Gaps[n-2].
            for (int w = 0; w < clump.Words.Count; w++)
            {
                if (w > 0)
                {
                    xw.WriteStartElement("gap");
                    // The gap begins where the previous word's cluster range ends and runs to the
                    // next word's start. For example, a word at index 10 with length 4 followed by
                    // one at 16 gives index 14 and length 2.
                    xw.WriteAttributeString("index", clump.Words[w - 1].Word.Cluster.TextRange.End.ToString());
                    xw.WriteAttributeString("length", (clump.Words[w].Word.Cluster.TextRange.Index - clump.Words[w - 1].Word.Cluster.TextRange.End).ToString());
                    xw.WriteString(clump.Gaps[w - 1]);
                    xw.WriteEndElement();
                }
                WriteClumpWordXml(xw, clump.Words[w]);
            }
            // The first end closes words and the second closes clump; the phrase element was
            // already closed above.
            xw.WriteEndElement();
            xw.WriteEndElement();
        }

        void WriteClumpWordXml(XmlWriter xw, InterlinearClumpWord clumpWord)
        {
            xw.WriteStartElement("clumpword");
            xw.WriteAttributeString("text", clumpWord.Text);
            xw.WriteStartElement("word");
            WriteInterlinearLexemeClusterXml(xw, clumpWord.Word);
            xw.WriteEndElement();
            // Parse is optional and is written only when present.
            if (clumpWord.Parse != null)
            {
                xw.WriteStartElement("parse");
                WriteInterlinearLexemeClusterXml(xw, clumpWord.Parse);
                xw.WriteEndElement();
            }
            xw.WriteEndElement();
        }

        void WritePunctXml(XmlWriter xw, InterlinearPunct punct)
        {
            xw.WriteStartElement("punct");
            xw.WriteAttributeString("index", punct.TextRange.Index.ToString());
            xw.WriteAttributeString("length", punct.TextRange.Length.ToString());
            // Literal lowercase strings are used because bool.ToString gives "True" or "False".
            xw.WriteAttributeString("phrasegap", punct.PhraseGap ? "true" : "false");
            xw.WriteElementString("before", punct.BeforeText);
            xw.WriteElementString("after", punct.AfterText);
            xw.WriteEndElement();
        }

        void WriteInterlinearLexemeClusterXml(XmlWriter xw, InterlinearLexemeCluster ilc)
        {
            xw.WriteStartElement("cluster");
            xw.WriteAttributeString("id", ilc.Cluster.Id);
            xw.WriteAttributeString("selected", ilc.Selected ? "true" : "false");
            xw.WriteAttributeString("isGuess", ilc.Cluster.IsGuess ? "true" : "false");
            for (int i = 0; i < ilc.Lexemes.Length; i++)
            {
                var lex = ilc.Lexemes[i];
                xw.WriteStartElement("lexeme");
                xw.WriteAttributeString("id", lex.Lexeme.Id);
                // lexemenum is the lexeme's position in the array, the same position the creator
                // uses to pair lexemes with saved cluster data.
                xw.WriteAttributeString("lexemenum", i.ToString());
                xw.WriteAttributeString("type", lex.Lexeme.Type.ToString());
                xw.WriteAttributeString("glossstate", lex.GlossState.ToString());
                xw.WriteAttributeString("sense", lex.SenseId);
                xw.WriteElementString("display", lex.Lexeme.InterlinearDisplayString());
                xw.WriteElementString("lexicalform", lex.Lexeme.LexicalForm);
                xw.WriteElementString("casedgloss", lex.CasedGlossText);
                xw.WriteElementString("gloss", lex.GlossText);
                xw.WriteEndElement();
            }
            xw.WriteEndElement();
        }
    }
}
