/*
 * Carries one interlinearized verse: its text, the USX with interlinear data inserted, approval
 * flags, and all versus actually used lexeme clusters.
 */
using System.Collections.Generic;
using SIL.Scripture;
using System.Xml;

namespace Paratext.Interlinear
{
	public class InterlinearVerse
	{
		public string Usfm;
		public XmlDocument UsxInterlinear;
		public bool EntireVerseApproved;
		public bool NonWordParsesApproved;
		public List<InterlinearLexemeCluster> AllInterlinearLexemeClusters;
		public List<InterlinearLexemeCluster> UsedInterlinearLexemeClusters;
	}
}
