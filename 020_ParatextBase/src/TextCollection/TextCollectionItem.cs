using Paratext.Data;

namespace Paratext.Base.TextCollection
{
	/// <summary>
	/// Class holding TextCollection project and its data
	/// </summary>
	public class TextCollectionItem
	{
		/// <summary>
		/// Text collection project
		/// </summary>
		public ScrText ScrText;
		/// <summary>
		/// Zoom level
		/// </summary>
		public double Zoom;
		/// <summary>
		/// Constructor
		/// </summary>
		public TextCollectionItem(ScrText scrText, double zoom)
		{
			ScrText = scrText;
			Zoom = zoom;
		}
	}
}
