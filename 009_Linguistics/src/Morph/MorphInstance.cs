/*
 * Instance of a morph group entry that keeps the word instance it was made from, returned as
 * OriginInstance.
 */
namespace Linguistics.Morph
{
	public class MorphInstance: Instance, DerivedInstance
	{
		private readonly Instance wordInstance;

		public MorphInstance(Entry entry, int index, int length, Instance wordInstance)
			: base(entry, index, length)
		{
			this.wordInstance = wordInstance;
		}

		public Instance OriginInstance
		{
			get { return wordInstance; }
		}
	}
}
