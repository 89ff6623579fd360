using System.Linq;

namespace PtxUtils.L10NSharp
{
	/// <summary>Class to encapsulate dealing with localizations in languages other than the default.</summary>
	internal static class LocalizedStringCache
	{
		/// <summary>Returns the part of the id after the last period, "A.B" => "B".</summary>
		public static string GetTerminalIdPart(string id)
		{
			// Split always yields at least one element, so the empty fallback never applies; an id
			// without a period comes back whole, and one ending in a period gives "".
			var parts = id.Split('.');
			return (parts.Length > 0 ? parts.Last() : "");
		}
	}
}
