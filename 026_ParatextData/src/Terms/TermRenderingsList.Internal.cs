using System.Linq;
using System.Xml.Serialization;

namespace Paratext.Data.Terms
{
	public partial class TermRenderingsList
	{
		/// <summary>The renderings as an array (a copy in, a copy out)</summary>
		[XmlIgnore]
		public TermRendering[] RenderingsInternal
		{
			get { return Renderings.ToArray(); }
			set { Renderings = value.ToList(); }
		}

		/// <summary>True if the list holds a rendering of the same term</summary>
		public bool Contains(TermRendering rendering) => Renderings.Any(r => r.Id == rendering.Id);
	}
}
