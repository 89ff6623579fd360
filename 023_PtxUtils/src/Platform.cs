using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Microsoft.Win32;

namespace PtxUtils
{
	/// <summary>
	/// Platform encapsulates some information about the current platform and OS,
	/// mostly with an eye to running under Linux (especially under Mono), though
	/// it can be used in the platform-independent case as well.
	/// </summary>
	public static class Platform
	{
		private static bool? _isMono;
		private static bool? _isAndroid;     // Used for caching code, use property
		private static bool? _isIos;         // Used for caching code, use property
		private static string _graphicsCard;
		private static string _realVersionStringCache;
		private static string _osPlatformVersion;
		private static readonly string _GdmSessionEnvVar = Environment.GetEnvironmentVariable("GDMSESSION");
		/// <summary>Identifies the Mono version of the running process.</summary>
		public enum SupportedMonoVersion
		{
			None,
			v2_10_8_1,
			v3_2_8,
			v4_2_1,
			v4_6_2,
		}

		/// <summary>Package name in the current Linux system (or null if not yet determined)</summary>
		[UsedImplicitly]
		public static string PackageName { get; set; }
		/// <summary>Package version in the current Linux system (or null if not yet determined)</summary>
		[UsedImplicitly]
		public static string PackageVersion { get; set; }
		/// <summary>The base directory of the application</summary>
		[UsedImplicitly]
		public static string BaseDirectory { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

		/// <summary>See whether the operating system is Linux (as against Windows).</summary>
		public static bool IsLinux => Environment.OSVersion.Platform == PlatformID.Unix;
		/// <summary>
		/// See whether the operating system is Android.
		/// Since Mono does not appear to support Environment.OSVersion.Platform or
		/// Environment.OSVersion.VersionString on Android (and probably many other flavors of Linux)
		/// discover whether we are running on Android by looking for certain environment variables.
		/// One of these is almost certainly defined on any Android device.
		/// </summary>
		public static bool IsAndroid
		{
			[UsedImplicitly] get
			{
				if (!_isAndroid.HasValue)
				{
					// Any one of these variables is enough; the answer is cached for the life of
					// the process.
					_isAndroid = Environment.GetEnvironmentVariable("ANDROID_DATA") != null
						|| Environment.GetEnvironmentVariable("ANDROID_ROOT") != null
						|| Environment.GetEnvironmentVariable("ANDROID_PROPERTY_WORKSPACE") != null;
				}
				return _isAndroid.Value;
			}
		}
		/// <summary>
		/// See whether the current runtime is iOS, by checking whether the entry assembly
		/// references the Xamarin iOS platform assembly.
		/// </summary>
		public static bool IsIos
		{
			[UsedImplicitly]
			get
			{
				if (_isIos == null)
				{
					// A null entry assembly, as under some hosts, counts as not iOS.
					_isIos = Assembly.GetEntryAssembly()?.GetReferencedAssemblies()?.Any(x => x.Name == "Xamarin.Forms.Platform.iOS") ??
						false;
				}
				return _isIos.Value;
			}
		}

		static Platform()
		{
			// IntPtr is 8 bytes in a 64-bit process and 4 bytes in a 32-bit one, so this gives the
			// process bitness, not the OS bitness.
			ApplicationArchitecture = IntPtr.Size == 8 ? 64 : 32;
		}

		/// <summary>Inverse of IsLinux</summary>
		public static bool IsWindows => !IsLinux;

		/// <summary>See whether the application is being run using Mono.</summary>
		public static bool IsMono
		{
			get
			{
				if (!_isMono.HasValue)
					_isMono = Type.GetType("Mono.Runtime") != null;
				return _isMono.Value;
			}
		}

		/// <summary>See whether the application is being run using Cinnamon.</summary>
		public static bool IsCinnamonDesktop => _GdmSessionEnvVar == "cinnamon";

		/// <summary>If IsMono is true, this method distinguishes among the versions
		/// we have tested. The others will return None.</summary>
		public static SupportedMonoVersion MonoVersion
		{
			get
			{
				// Under .NET the Mono type lookup and reflection are skipped altogether.
				if (IsDotNet)
					return SupportedMonoVersion.None;
				var mono = Type.GetType("Mono.Runtime");
				if (mono == null)
					return SupportedMonoVersion.None;
				var displayName = mono.GetMethod("GetDisplayName",
					BindingFlags.NonPublic | BindingFlags.Static);
				if (displayName == null)
					return SupportedMonoVersion.None;
				var monoVersion = (string)displayName.Invoke(null, null);
				if (string.IsNullOrEmpty(monoVersion))
					return SupportedMonoVersion.None;
				// GetDisplayName can return more than the bare number after a space; only the part
				// before the first space is compared, so "4.6.2 (extra text)" matches v4_6_2. A
				// leading space gives idx 0 and leaves the string whole.
				var idx = monoVersion.IndexOf(" ", StringComparison.Ordinal);
				if (idx > 0)
					monoVersion = monoVersion.Substring(0, idx);
				switch (monoVersion)
				{
					case "4.6.2":  return SupportedMonoVersion.v4_6_2;
					case "4.2.1":  return SupportedMonoVersion.v4_2_1;
					case "3.2.8":  return SupportedMonoVersion.v3_2_8;
					case "2.10.8.1": return SupportedMonoVersion.v2_10_8_1;
				};
				return SupportedMonoVersion.None;
			}
		}

		/// <summary>Inverse of IsMono</summary>
		public static bool IsDotNet => !IsMono;

		/// <summary>Return a terse ID of the platform we are running on
		/// ("-Linux", or empty string when not on Linux).</summary>
		public static string ShortLinuxVersionString
		{
			get
			{
				if (!IsLinux)
					return string.Empty;
				return "-Linux";
			}
		}

		/// <summary>
		/// Return information about the platform we are running on, including the installed
		/// Paratext package and its version.
		/// </summary>
		public static string LongLinuxVersionString
		{
			get
			{
				// Android reports the Unix platform as well, but package lookup does not apply
				// there.
				if (!IsLinux || IsAndroid)
					return string.Empty;

				string packageString = string.Empty;
				// Both are reset on every call, so after a call with no matching package they hold
				// empty strings rather than values left over from before.
				PackageName = string.Empty;
				PackageVersion = string.Empty;
				// Find any install of Paratext packages
				var packages = DebianPackageUtils.FindInstalledPackages("paratext-9.*").ToList();
				if (packages.Any())
				{
					// We just take the first one we find
					var item = packages.First();
					PackageName = item.Key;
					PackageVersion = item.Value;
					// The item is a key/value pair, so its default formatting produces "[name,
					// version]" inside the text.
					packageString = string.Format("package {0}", item);
				}

				// With no package found this still ends in a trailing space, e.g. "-Linux ".
				return ShortLinuxVersionString + " " + packageString;
			}
		}
		/// <summary>
		/// Returns a string that identifies the installed FieldWorks package on Linux; otherwise, an empty string.
		/// </summary>
		// ReSharper disable once UnusedMember.Global
		public static string FieldWorksVersionString
		{
			get
			{
				if (!IsLinux || IsAndroid)
					return string.Empty;

				string packageString = string.Empty;
				var packages = DebianPackageUtils.FindInstalledPackages("fieldworks").ToList();
				if (!packages.Any())
				{
					// Try for the combined package
					packages = DebianPackageUtils.FindInstalledPackages("fieldworks-applications").ToList();
				}
				if (packages.Any())
					packageString = string.Format("package {0}", packages.First());
				return packageString;
			}
		}

		/// <summary>Return the name of the computer we are running on.</summary>
		public static string ComputerName
		{
			get
			{
				if (!IsWindows)
					return Environment.MachineName;
				// On Windows the result is null if COMPUTERNAME is not set.
				return Environment.GetEnvironmentVariable("COMPUTERNAME");
			}
		}

		/// <summary>Indicate the manufacturer of the computer</summary>
		public static string Manufacturer
		{
			get
			{
				if (IsLinux)
				{
					string vendor = string.Empty;
					try
					{
						// The file content is returned as read, including any trailing newline.
						vendor = File.ReadAllText("/sys/class/dmi/id/sys_vendor");
					}
					catch
					{
						// If there are errors, we'll just ignore them and return whatever we have
						// so far. This info is not vital anyway.
					}
					return vendor;
				}
				if (!IsWindows)
					return string.Empty;
				// The query goes through a dynamic wrapper, so missing members surface only at run
				// time as binder exceptions; nothing here catches them.
				dynamic query = ManagementObjectSearcher.Create("Select * from Win32_ComputerSystem");
				dynamic item = ((IEnumerable)query.Get()).OfType<dynamic>().FirstOrDefault();
				if (item == null)
					return string.Empty;
				return item["Manufacturer"] + " : " + item["Model"];
			}
		}

		/// <summary>Return a descriptive string for the OS version we are running on.</summary>
		public static string RealVersionString
		{
			get
			{
				if (_realVersionStringCache != null)
					return _realVersionStringCache;
				if (!IsWindows)
					return _realVersionStringCache = Environment.OSVersion.VersionString;
				// We need something different on Windows
				try
				{
					dynamic query = ManagementObjectSearcher.Create("Select * from Win32_OperatingSystem");
					dynamic queryObj = ((IEnumerable)query.Get()).OfType<dynamic>().First();
					// Caching on success means the management query runs once per process.
					return _realVersionStringCache = "Microsoft Windows NT " + queryObj["Version"];
				}
// ReSharper disable once EmptyGeneralCatchClause
				catch (Exception)
				{
					// ignored
				}
				// The fallback is cached as well, so a failed query is not retried on later calls.
				return _realVersionStringCache = "Unknown Real Version For: " + Environment.OSVersion.VersionString;
			}
		}

		/// <summary>
		/// Returns the version number portion (the last word) of the real OS version string.
		/// </summary>
		public static string OSVersion
		{
			get
			{
				if (_osPlatformVersion != null)
					return _osPlatformVersion;

				// All we really need is the final, version number portion of description.
				var longerVersion = RealVersionString.Trim();
				// Takes the last space-separated word, e.g. "Microsoft Windows NT 10.0.19045"
				// gives "10.0.19045". With no space, or only a leading one, the whole trimmed
				// string is kept.
				int idx = longerVersion.LastIndexOf(" ", StringComparison.Ordinal);
				_osPlatformVersion = (idx > 0) ? longerVersion.Substring(idx + 1) : longerVersion;
				return _osPlatformVersion;
			}
		}

		/// <summary> gets or sets the .NET architecture of the application</summary>
		public static int ApplicationArchitecture { get; private set; }

		/// <summary>.NET architecture to a human-readable string</summary>
		public static string ApplicationArchitectureString => ApplicationArchitecture + "-bit";

		/// <summary>returns the .NET architecture of the host operating system:
		/// 64 if it's 64-bit; 32 if it's 32-bit</summary>
		public static int OSArchitecture
		{
			get
			{
				// Off Windows the OS bitness is taken to equal the process bitness.
				if (!IsWindows)
					return ApplicationArchitecture;
				// This variable is set when a 32-bit process runs on a 64-bit Windows, where
				// PROCESSOR_ARCHITECTURE reports the process's own bitness, so it has to be
				// checked first.
				if (Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432") == "AMD64")
					return 64;
				return Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") == "AMD64" ? 64 : 32;
			}
		}

		/// <summary>.NET architecture to a human-readable string</summary>
		public static string OSArchitectureString => OSArchitecture + "-bit";
		/// <summary>Get a standard human-readable text for what OS we're running under</summary>
		public static string OSPlatformName =>
			RuntimeInformation.IsOSPlatform(OSPlatform.Linux)
				? "Linux"
				: RuntimeInformation.IsOSPlatform(OSPlatform.OSX)
					? "macOS"
					: RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
						? "Windows"
						: "Android";
		
		/// <summary>Return the graphics card description in the machine</summary>
		[UsedImplicitly]
		public static string GetSystemGraphicsCard()
		{
			if (!IsWindows)
				return string.Empty;
			if (_graphicsCard != null)
				return _graphicsCard;
			// Set to empty before the query so that a failed or empty query is cached too and the
			// query is never repeated.
			_graphicsCard = string.Empty;
			ErrorUtils.IgnoreErrors("Graphics card information not critical", () =>
			{
				dynamic query = ManagementObjectSearcher.Create("SELECT * FROM Win32_DisplayConfiguration");
				dynamic item = ((IEnumerable)query.Get()).OfType<dynamic>().FirstOrDefault();
				if (item != null)
					_graphicsCard = ((IEnumerable)item.Properties).Cast<dynamic>().First(p => p.Name == "Description").Value.ToString();
			});
			return _graphicsCard;
		}

		/// <summary>Get the graphics driver currently active in the computer.</summary>
		[UsedImplicitly]
		public static string GetSystemGraphicsDriver()
		{
			if (!IsWindows)
				return string.Empty;

			string graphicsCard = string.Empty;
			ErrorUtils.IgnoreErrors("Graphics driver information is not critical",
				() =>
				{
					dynamic query = ManagementObjectSearcher.Create("select * from Win32_VideoController");
					foreach (dynamic child in query.Get())
					{
						// Only the controller whose Description equals the cached graphics card
						// name counts, so the driver always belongs to the same card
						// GetSystemGraphicsCard reports; no match leaves the empty string.
						if (child["Description"] as string != GetSystemGraphicsCard())
							continue;
						graphicsCard = child["DriverVersion"] as string;
						break;
					}
				});
			// The "as string" cast yields null when DriverVersion is missing or not a string, so
			// null is turned back into an empty string here.
			return graphicsCard ?? "";
		}
	}
}
