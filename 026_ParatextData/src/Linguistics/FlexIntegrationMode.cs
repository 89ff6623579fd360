using PtxUtils;

namespace Paratext.Data.Linguistics
{
	/// <summary>How the interlinearizer uses the lexicon of an associated lexical project</summary>
	public sealed class FlexIntegrationMode : EnumType
	{
		/// <summary>Only the project's own lexicon</summary>
		public static readonly Enum<FlexIntegrationMode> ParatextOnly = new Enum<FlexIntegrationMode>("ParatextOnly");
		/// <summary>Glosses are read from the associated lexicon</summary>
		public static readonly Enum<FlexIntegrationMode> FlexRead = new Enum<FlexIntegrationMode>("FlexRead");
		/// <summary>Glosses are read from and written to the associated lexicon</summary>
		public static readonly Enum<FlexIntegrationMode> FlexWrite = new Enum<FlexIntegrationMode>("FlexWrite");
	}
}
