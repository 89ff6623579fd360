namespace Paratext.Data.Repository
{
	/// <summary>A Mercurial command that could not reach the server.</summary>
	public class HgConnectionException : HgCommandException
	{
		public HgConnectionException(string message, HgResult result) : base(message, result)
		{
		}
	}
}
