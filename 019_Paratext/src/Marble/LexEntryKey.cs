using System;

namespace Paratext.Marble
{
	/// <summary>
	/// Represents the portions of a lexical keyout entry ID that's meaningful on its own.
	/// </summary>
	public class LexEntryKey
	{
		public string Dictionary { get; }
		public string Lemma { get; }
		public string Index { get; }

		/// <summary>
		/// Core constructor that breaks apart entry ID given as a coded string
		/// </summary>
		/// <param name="entryId">string key as defined by the schema as [Dictionary name]:[lex form]:[number]</param>
		public LexEntryKey(string entryId)
		{
			// Exactly two colons are required, so a lemma containing ':' throws. "D:L:1" gives
			// Dictionary "D", Lemma "L", Index "1".
			var split = entryId.Split(':');
			if (split.Length != 3)
				throw new ArgumentException("Entry key must be in form: Dictionary:Lemma:Index", nameof(entryId));
			Dictionary = split[0];
			Lemma = split[1];
			Index = split[2];
		}
	}
}
