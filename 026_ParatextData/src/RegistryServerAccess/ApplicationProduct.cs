using System.Reflection;

namespace Paratext.Data.RegistryServerAccess
{
	/// <summary>
	/// The product and version this program names itself by to the servers.
	/// </summary>
	public static class ApplicationProduct
	{
		private static string defaultVersion;

		/// <summary>Product and version sent to the servers, e.g. "Paratext/9.5.0.1"; set by
		/// RegistryServer.Initialize, else taken from the running program</summary>
		public static string DefaultVersion
		{
			get
			{
				if (defaultVersion == null)
				{
					AssemblyName name = (Assembly.GetEntryAssembly() ?? typeof(ApplicationProduct).Assembly).GetName();
					defaultVersion = name.Name + "/" + name.Version;
				}
				return defaultVersion;
			}
			internal set { defaultVersion = value; }
		}
	}
}
