/*
 * Makes sure the Logos COM API can be reached. It first probes by creating a LogosLauncher COM
 * object, and only if that probe throws does it try to register the API. Registration first runs
 * LogosCom.exe with /regserver from the versioned install folder. If the registry values are
 * missing or that run throws, it falls back to running the registered install path with /register.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Logos4Lib;
using Paratext.Data;
using PtxUtils;
using RegistryU = PtxUtils.RegistryU;

namespace Paratext.Base.LogosResources
{
	public static class LogosComHelper
	{
		/// <summary>
		/// Registration is attempted only when the probe fails, and the /register fallback runs
		/// only when the /regserver attempt returns false.
		/// </summary>
		public static void RegisterLogosComApiIfNeeded()
		{
			if (!CheckLogos())
			{
				if (!RegisterLogos6ComApi())
					RegisterLogos5ComApi();
			}
		}

		private static bool CheckLogos()
		{
			try
			{
				// Creating the COM object and reading Application is the probe; an unregistered
				// API surfaces here as an exception.
				LogosLauncher launcher = new LogosLauncherClass();
				var logosApplication = launcher.Application;
				if (logosApplication != null) return true;
			}
			catch (Exception)
			{
				return false;
			}
			// Only an exception counts as failure; a null Application still returns true.
			return true;
		}

		[SuppressMessage("ReSharper", "StringLiteralTypo")]
		private static bool RegisterLogos6ComApi()
		{
			// The three registry locations are tried in order, and the first non-empty value wins.
			string installDirectory = (string)RegistryU.GetValIfExists(@"HKEY_CURRENT_USER\Software\Logos4\InstallDirectory");
			if (string.IsNullOrEmpty(installDirectory))
				installDirectory = (string)RegistryU.GetValIfExists(@"HKEY_CLASSES_ROOT\libronixdls\DefaultIcon");
			if (string.IsNullOrEmpty(installDirectory))
				installDirectory = (string)RegistryU.GetValIfExists(@"HKEY_CURRENT_USER\Software\Classes\libronixdls\DefaultIcon");
			string installedVersion = (string)RegistryU.GetValIfExists(@"HKEY_CURRENT_USER\Software\Logos4\InstalledVersion");

			if (string.IsNullOrEmpty(installDirectory) || String.IsNullOrEmpty(installedVersion))
				return false; // Logos not installed.

			// Logos 6.2 broke the registration of the LogosCom.exe for Logos' COM API.  It can be fixed by running following command.
			string installedLocation = Path.Combine(installDirectory, installedVersion);
			// For an install directory D and version V, the path becomes D\V\LogosCom.exe.
			string logosComExePath = Path.Combine(installedLocation, "LogosCom.exe");
			var exe = new ExeRunner();
			exe.ExecutableName = Path.GetFileName(logosComExePath);
			exe.ExecutableFullPath = logosComExePath;
			try
			{
				exe.Run("/regserver", 0);
			}
			catch
			{
				// Any failure to run the executable returns false so the caller falls back to the
				// older registration.
				return false;
			}

			// These keys are created when registering the server and are removed to keep things clean on the user's system.
			RegistryU.DelKey(@"HKEY_CURRENT_USER\Software\Classes\TypeLib\{81490292-5570-4D02-A2AC-7B828DBD0A8A}\1.0\0\win32");
			RegistryU.DelKey(@"HKEY_CURRENT_USER\Software\Classes\Wow6432Node\CLSID\{319A0316-DF84-4B3C-8117-349B7E98E613}");

			return true;
		}

		private static void RegisterLogos5ComApi()
		{
			string installDirectory = (string)RegistryU.GetValIfExists(@"HKEY_CURRENT_USER\Software\Logos4\InstallDirectory");
			if (string.IsNullOrEmpty(installDirectory))
				installDirectory = (string)RegistryU.GetValIfExists(@"HKEY_CLASSES_ROOT\libronixdls\DefaultIcon");
			if (string.IsNullOrEmpty(installDirectory))
				installDirectory = (string)RegistryU.GetValIfExists(@"HKEY_CURRENT_USER\Software\Classes\libronixdls\DefaultIcon");

			if (!string.IsNullOrEmpty(installDirectory))
			{
				var exe = new ExeRunner();
				// Here the registry value itself is treated as the full executable path, not as a
				// folder.
				exe.ExecutableName = Path.GetFileName(installDirectory);
				exe.ExecutableFullPath = installDirectory;
				// Errors are swallowed, so this method never reports whether registration worked.
				ErrorUtils.IgnoreErrors("Attempt to register Logos can fail.", () => exe.Run("/register", 0));
			}
		}
	}
}
