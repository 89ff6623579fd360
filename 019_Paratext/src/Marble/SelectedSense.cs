namespace Paratext.Marble
{
	/// <summary>
	/// This class is used when displaying a definition. It keeps track of the sense that
	/// has been selected by keeping track of the entry, homograph index, and sense index.
	/// </summary>
	public class SelectedSense
	{
		private Lexicon_Entry entry;
		private int homographIndex;			// index to the basic form
		private int senseIndex;				// index to the selected lexical meaning

		/// <summary>
		/// Ctor: Simple constructor that just sets the fields to the passed inputs.
		/// </summary>
		public SelectedSense(Lexicon_Entry entry, int homographIndex, int senseIndex)
		{
			this.entry = entry;
			this.homographIndex = homographIndex;
			this.senseIndex = senseIndex;
		}

		/// <summary>
		/// Returns the vernacular lemma for convenience of clients.
		/// </summary>
		public string Lemma
		{
			get
			{
				return entry.Lemma;
			}
		}

		/// <summary>
		/// Returns the entry that this sense comes from.
		/// </summary>
		public Lexicon_Entry Entry
		{
			get
			{
				return entry;
			}
		}

		/// <summary>
		/// Returns the homograph index in the entry list of basic forms that has the desired sense.
		/// </summary>
		public int HomographIndex
		{
			get
			{
				return homographIndex;
			}
		}

		/// <summary>
		/// Returns the sense index in the homograph that identifies the desired sense.
		/// </summary>
		public int SenseIndex
		{
			get
			{
				return senseIndex;
			}
		}

		/// <summary>
		/// Returns the base form for convenience of clients.
		/// </summary>
		public Lexicon_BaseForm BaseForm
		{
			get
			{
				// homographIndex must be a valid index into entry.BaseForms. The constructor
				// accepts any value.
				return entry.BaseForms[homographIndex];
			}
		}

		/// <summary>
		/// Returns the lexical meaning/sense for convenience of clients.
		/// </summary>
		public Lexicon_LexicalMeaning Sense
		{
			get
			{
				// senseIndex must also be valid within that homograph's LEXMeanings.
				return entry.BaseForms[homographIndex].LEXMeanings[senseIndex];
			}
		}

		/// <summary>
		/// Returns a string reference to use to display what entry, homograph, and sense
		/// is being displayed.
		/// </summary>
		public string SenseReference
		{
			get
			{
				return GetReferenceStr(entry, homographIndex, senseIndex);
			}
		}

		/// <summary>
		/// Returns a string reference to use to display what entry, homograph, and sense
		/// is being displayed.
		/// </summary>
		public static string GetReferenceStr(Lexicon_Entry entry, int homographIndex, int senseIndex)
		{
			// With one homograph only the sense number is shown, e.g. sense index 1 of several
			// gives " -2", and a lone sense gives "". Any non-empty result starts with a space.
			if (entry.BaseForms.Count == 1)
			{
				return (entry.BaseForms[0].LEXMeanings.Count == 1 ? "" :
					string.Format(" -{0}", senseIndex + 1));
			}
			// With several homographs the homograph number always appears. Index 1 with a single
			// sense gives " 2", and with sense index 2 gives " 2-3". Numbers are shown one-based.
			return (entry.BaseForms[homographIndex].LEXMeanings.Count == 1 ?
				string.Format(" {0}", homographIndex + 1) :
				string.Format(" {0}-{1}", homographIndex + 1, senseIndex + 1));
		}

		/// <summary>
		/// Returns a string representing the object. Helpful when debugging, mainly.
		/// </summary>
		public override string ToString()
		{
			// Indices are shown zero-based here, unlike the one-based SenseReference.
			return string.Format("{0}:{1}:{2}", entry.Lemma, homographIndex, senseIndex);
		}
	}
}
