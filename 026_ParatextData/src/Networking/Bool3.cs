namespace Paratext.Data.Networking
{
	/// <summary>
	/// Yes, no, or not decided yet (e.g. whether this program is the default server while it
	/// negotiates with the others on the network).
	/// </summary>
	public enum Bool3
	{
		FALSE,
		TRUE,
		NEGOTIATING,
	}
}
