using Paratext.Data.RegistryServerAccess;

namespace Paratext.Data.Archiving
{
	/// <summary>Client of the DBL server's API (its address comes from the internet settings).</summary>
	public class DBLRESTClientFactory : IRESTClientFactory
	{
		public RESTClient CreateRESTClient()
		{
			return new RESTClient(InternetAccess.ParatextDBLServer + "api/", ApplicationProduct.DefaultVersion);
		}
	}
}
