using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Win32;

namespace PtxUtils
{
	/// <summary>Reads the installed Debian packages (Linux).</summary>
	internal static class DebianPackageUtils
	{
		/// <summary>Name and version of each installed package matching the pattern (dpkg glob).</summary>
		public static IEnumerable<KeyValuePair<string, string>> FindInstalledPackages(string pattern)
		{
			var result = new List<KeyValuePair<string, string>>();
			try
			{
				var info = new ProcessStartInfo("dpkg-query", "-W -f=${Status}\\t${Package}\\t${Version}\\n \"" + pattern + "\"")
				{
					UseShellExecute = false,
					RedirectStandardOutput = true,
					RedirectStandardError = true,
					CreateNoWindow = true
				};
				using (var process = Process.Start(info))
				{
					string output = process.StandardOutput.ReadToEnd();
					process.WaitForExit();
					foreach (var line in output.Split('\n'))
					{
						var parts = line.Split('\t');
						if (parts.Length == 3 && parts[0].EndsWith(" installed", StringComparison.Ordinal))
							result.Add(new KeyValuePair<string, string>(parts[1], parts[2]));
					}
				}
			}
			catch (System.ComponentModel.Win32Exception)
			{
				// no dpkg on this system
			}
			return result;
		}
	}

	/// <summary>Runs WMI queries through System.Management, loaded only when used (Windows).</summary>
	internal static class ManagementObjectSearcher
	{
		public static object Create(string query)
		{
			var type = Type.GetType("System.Management.ManagementObjectSearcher, System.Management, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", true);
			return Activator.CreateInstance(type, query);
		}
	}

	/// <summary>Conversions of loosely typed values.</summary>
	public static class OtherUtils
	{
		/// <summary>The value as a T, or default(T) when it is null or of another type.</summary>
		public static T As<T>(object value)
		{
			return value is T t ? t : default(T);
		}

		/// <summary>The object still referenced, or null when there is none (or it has been collected).</summary>
		public static T Target<T>(this WeakReference<T> reference) where T : class
		{
			return reference != null && reference.TryGetTarget(out T target) ? target : null;
		}
	}

	/// <summary>Registry access by full key path ("HKEY_CURRENT_USER\Software\...\ValueName").</summary>
	public static class RegistryU
	{
		/// <summary>The value at the path, or null when the key or value does not exist (or there is no registry).</summary>
		public static object GetValIfExists(this string path)
		{
			SplitValuePath(path, out string key, out string name);
			try
			{
				return Registry.GetValue(key, name, null);
			}
			catch (Exception e) when (e is ArgumentException || e is System.IO.IOException || e is UnauthorizedAccessException || e is System.Security.SecurityException)
			{
				return null;
			}
		}

		public static void SetVal(this string path, object value)
		{
			SplitValuePath(path, out string key, out string name);
			Registry.SetValue(key, name, value);
		}

		public static bool KeyExists(string keyPath)
		{
			using (var key = OpenKey(keyPath, out var root, out var subKey))
				return key != null;
		}

		public static void DelKey(string keyPath)
		{
			using (OpenKey(keyPath, out var root, out var subKey))
				root?.DeleteSubKeyTree(subKey, false);
		}

		private static void SplitValuePath(string path, out string key, out string name)
		{
			int pos = path.LastIndexOf('\\');
			key = ExpandRoot(path.Substring(0, pos));
			name = path.Substring(pos + 1);
		}

		private static RegistryKey OpenKey(string keyPath, out RegistryKey root, out string subKey)
		{
			keyPath = ExpandRoot(keyPath);
			int pos = keyPath.IndexOf('\\');
			string rootName = pos < 0 ? keyPath : keyPath.Substring(0, pos);
			subKey = pos < 0 ? "" : keyPath.Substring(pos + 1);
			switch (rootName)
			{
				case "HKEY_CURRENT_USER": root = Registry.CurrentUser; break;
				case "HKEY_LOCAL_MACHINE": root = Registry.LocalMachine; break;
				case "HKEY_CLASSES_ROOT": root = Registry.ClassesRoot; break;
				case "HKEY_USERS": root = Registry.Users; break;
				default: root = null; return null;
			}
			return root.OpenSubKey(subKey);
		}

		private static string ExpandRoot(string path)
		{
			if (path.StartsWith(@"HKLM\", StringComparison.Ordinal))
				return "HKEY_LOCAL_MACHINE" + path.Substring(4);
			if (path.StartsWith(@"HKCU\", StringComparison.Ordinal))
				return "HKEY_CURRENT_USER" + path.Substring(4);
			return path;
		}
	}
}
