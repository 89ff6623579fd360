namespace Paratext.Data
{
	/// <summary>
	/// How this computer may use the internet, as chosen by the user. Callers name each choice in
	/// several ways; the names of one choice share its value.
	/// </summary>
	public enum InternetUse
	{
		/// <summary>Not chosen yet</summary>
		Unknown,
		Ask = Unknown,

		/// <summary>No internet use at all</summary>
		Never,
		Disabled = Never,
		Refused = Never,
		Unavailable = Never,
		NoAccess = Never,
		Offline = Never,
		Unauthorized = Never,
		Unnecessary = Never,

		/// <summary>Only the program's own servers</summary>
		Restricted,
		restricted = Restricted,

		/// <summary>Any internet use</summary>
		Unrestricted,
		Allowed = Unrestricted,
		AllowAccess = Unrestricted,
		AllowedByUser = Unrestricted,
		Enabled = Unrestricted,
		Online = Unrestricted,

		/// <summary>Internet use through the proxy server the user set</summary>
		Manual,
	}
}
