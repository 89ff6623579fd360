namespace Paratext.Base.Plugins
{
	/// <summary>
	/// Checks the token a plug-in gives to use the resources restricted to plug-ins. The tokens are issued and
	/// signed by the registry; no key to check them is here, so no token is accepted (the restriction stays in force).
	/// </summary>
	internal static class ResourceRestrictedAccessUtils
	{
		public static bool ValidateToken(string pluginName, string publisher, string token)
		{
			return false;
		}
	}
}
