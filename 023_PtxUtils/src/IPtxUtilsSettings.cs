namespace PtxUtils
{
	/// <summary>
	/// The user settings PtxUtils reads through <see cref="DataSettings{T}"/> (programs initialize it at start).
	/// </summary>
	public interface IPtxUtilsSettings
	{
	}
}
