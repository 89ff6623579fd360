// Plain stand-in for Logos4Lib, the COM type library through which the program talks to a running
// Logos Bible Software. Logos is a Windows program that is not present here, so the launcher
// never finds a running Logos: Application stays null and starting it fails.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Logos4Lib
{
	public interface LogosLauncher
	{
		/// <summary>The running Logos, or null when Logos is not running.</summary>
		LogosApplication Application { get; }

		void LaunchApplication(string arguments);
	}

	public class LogosLauncherClass : LogosLauncher
	{
		public LogosApplication Application => null;

		public void LaunchApplication(string arguments)
		{
			throw new COMException("Logos is not installed on this machine.");
		}
	}

	public interface LogosApplication
	{
		int ApiVersion { get; }

		LogosDataTypes DataTypes { get; }

		LogosLibrary Library { get; }

		LogosNavigationRequest CreateNavigationRequest();

		void Navigate(LogosNavigationRequest request);
	}

	public interface LogosDataTypes
	{
		LogosDataType GetDataType(string name);
	}

	public interface LogosDataType
	{
		LogosDataTypeReference ParseReference(string reference);
	}

	public interface ILogosDataTypeReference
	{
	}

	public interface LogosDataTypeReference : ILogosDataTypeReference
	{
	}

	public interface LogosNavigationRequest
	{
		string ResourceId { get; set; }

		string Headword { get; set; }

		string HeadwordLanguage { get; set; }

		LogosDataTypeReference Reference { get; set; }
	}

	public interface LogosLibrary
	{
		LogosResourceInfoCollection GetResourcesByResourceType(string resourceType);
	}

	public interface LogosResourceInfoCollection : IEnumerable
	{
	}

	public interface LogosResourceInfo
	{
		string Title { get; }

		string ResourceId { get; }
	}
}
