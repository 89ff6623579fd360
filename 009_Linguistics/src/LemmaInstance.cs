namespace Linguistics
{
	/// <summary>
	/// An instance of a lemma inside a verse.
	/// </summary>
	public class LemmaInstance : Instance, DerivedInstance
	{
		/// <summary>
		/// The word instance that the lemma came from.
		/// </summary>
		private readonly Instance wordInstance;

		/// <summary>
		/// Initialize a lemma instance with the specified entry, index and length inside a verse.
		/// This constructor is the same as for the base class, except it also associates the lemma
		/// instance with the word instance that the lemma came from.
		/// </summary>
		public LemmaInstance(Entry entry, int index, int length, Instance wordInstance)
			: base(entry, index, length)
		{
			// Checked by reference when stemmed words are fixed up, so this must be the exact word
			// instance in the catalog.
			this.wordInstance = wordInstance;
		}

		/// <summary>
		/// Return the word instance that the lemma came from.
		/// </summary>
		public Instance OriginInstance
		{
			get { return wordInstance; }
		}
	}
}
