using Paratext.Checks;
using Paratext.Data;

namespace Paratext.Checking
{
	public class ContextualChecksDataSource : ChecksDataSource
	{
		/// <param name="context">Database that this function can use to get canon-specific data</param>
		public ContextualChecksDataSource(ScrText scriptureText, object context = null)
			: base(scriptureText)
		{
			// May stay null; the check data source works without project context.
			CurrentContext = context;
		}

		public object CurrentContext { get; set; }
	}
}
