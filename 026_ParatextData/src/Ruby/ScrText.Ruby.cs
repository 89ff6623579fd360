using Paratext.Data.Ruby;

namespace Paratext.Data
{
	public partial class ScrText
	{
		private RubyGlossing rubyGlossing;

		/// <summary>The ruby glosses of the project.</summary>
		public RubyGlossing RubyGlossing
		{
			get { return rubyGlossing ?? (rubyGlossing = new RubyGlossing(this)); }
		}

		/// <summary>True when the project's style sheet has the ruby marker (\rb).</summary>
		public bool SupportsRubyGlossing
		{
			get { return DefaultStylesheet.HasTag("rb"); }
		}
	}
}
