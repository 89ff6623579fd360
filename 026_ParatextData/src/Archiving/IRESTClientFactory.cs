namespace Paratext.Data.Archiving
{
	/// <summary>Makes the client the resource installers talk to their server with.</summary>
	public interface IRESTClientFactory
	{
		RESTClient CreateRESTClient();
	}
}
