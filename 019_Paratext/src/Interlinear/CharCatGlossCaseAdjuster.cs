/*
 * Capitalizes a gloss's first letter when the glossed text starts in uppercase, checking the text
 * and the gloss each with its own language's character rules.
 */
using System;
using Paratext.Data;

namespace Paratext.Interlinear
{
	public class CharCatGlossCaseAdjuster : GlossCaseAdjuster
	{
		readonly CharacterCategorizer prjCharCat;
		readonly CharacterCategorizer mdlCharCat;

		public CharCatGlossCaseAdjuster(CharacterCategorizer prjCharCat, CharacterCategorizer mdlCharCat)
		{
			this.prjCharCat = prjCharCat;
			this.mdlCharCat = mdlCharCat;
		}

		public string Adjust(string gloss, string text)
		{
			if (String.IsNullOrEmpty(text) || String.IsNullOrEmpty(gloss))
				return gloss ?? "";

			// Any uppercase letter already in the gloss leaves it unchanged; for example, text
			// "Word" with gloss "gloss" gives "Gloss", but gloss "aB" stays "aB".
			if (prjCharCat.IsUpper(text[0]) && !mdlCharCat.ContainsUpper(gloss))
				return mdlCharCat.ToUpper(gloss[0]).ToString() + gloss.Substring(1);

			return gloss;
		}
	}
}
