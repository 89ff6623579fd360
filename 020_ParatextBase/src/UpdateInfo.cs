using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Linq;
using PtxUtils;
using Paratext.Data;
using SIL.IO;

namespace Paratext.Base
{
	[XmlRoot("UpdateInfo")]
	public class UpdateInfo
	{
		public static List<Product> CurrentProducts = new List<Product>();
		public static string AppName = "";
		public static bool LastQuerySuccessful;

		public static void Setup(string appName, string updateUrl, string updateFolder, params Product[] currentProducts)
		{
			AppName = appName;
			UpdateUrl = updateUrl;
			UpdateInfo.updateFolder = updateFolder;
			// The products are copied into a new list, so changes the caller later makes to its
			// array are not seen here.
			CurrentProducts = new List<Product>(currentProducts);
		}

		private static string ___updateUrl = "";
		private static string UpdateUrl
		{
			get
			{
				// Every read of the URL goes through the internet safety check, including the
				// file-name-only lookup in UpdateFileName.
				InternetAccess.VerifySafety();
				return ___updateUrl;
			}
			set
			{
				___updateUrl = value;
			}
		}

		public static string UpdateFileName
		{
			// Everything after the last '/' is the file name. The same split in GetUpdateInfoXml
			// gives the base path with its trailing '/'.
			get { return UpdateUrl.Substring(UpdateUrl.LastIndexOf('/') + 1); }
		}

		public static List<Update> GetUpdates(Priorities minPriority)
		{
			List<Update> availableUpdates = new List<Update>();
			foreach (var product in CurrentProducts)
			{
				// The feed is fetched once per product, and the break keeps at most one update per
				// product: the first matching entry in feed order, not the newest one.
				foreach (var update in GetUpdateInfo().Updates)
				{
					if (update.Priority >= minPriority && DoesUpdateApply(update, product))
					{
						availableUpdates.Add(update);
						break;
					}
				}
			}

			return availableUpdates;
		}

		public static XmlSerializer Serializer = new XmlSerializer(typeof(UpdateInfo));

		private static UpdateInfo updateInfo;
		private static DateTime lastServerAccess;
		private static string updateFolder;

		public static UpdateInfo GetUpdateInfo()
		{
			// The cached feed is reused for an hour after the last successful fetch. A failed
			// fetch never sets lastServerAccess, so every later call retries the server.
			if (updateInfo == null || lastServerAccess.AddHours(1) < DateTime.Now)
			{
				try
				{
					string xml = GetUpdateInfoXml();
					if (xml == null)
					{
						// An empty download or a failed download yields an empty update list
						// rather than null, so callers can always enumerate Updates.
						updateInfo = new UpdateInfo { Updates = new List<Update>() };
						LastQuerySuccessful = false;
						return updateInfo;
					}

					// An "as" cast yields null when the root is not UpdateInfo, and Updates is
					// null if the feed has no Update elements. GetUpdates then throws, and the
					// exception is not caught there.
					updateInfo = Serializer.Deserialize(new StringReader(xml)) as UpdateInfo;
					lastServerAccess = DateTime.Now;
					LastQuerySuccessful = true;
				}
				catch (Exception ex)
				{
					ErrorUtils.LogException(ex, "Attempt to get update information failed");
					updateInfo = new UpdateInfo { Updates = new List<Update>() };
					LastQuerySuccessful = false;
				}
			}

			return updateInfo;
		}

		public static bool DoesUpdateApply(Update update, Product product)
		{
			if (update.Product != product.Name)
				return false;

			// if there's a restriction on what version it applies to, check that
			if (!String.IsNullOrEmpty(update.AppliesToMax))
			{
				// since the max version is found explicitly in the update, this is safe
				if (CompareVersions(product.Version, update.AppliesToMax) > 0)
					return false;
			}
			else
			{
				// only allow the implicit version rule if max is not set, because the filename
				// will not necessarily contain sufficiently detailed version info
				Match match = Regex.Match(update.UpdateFile[0].FileName, @"(\d+\.\d+\.\d+\.\d+)");
				if (!match.Success || CompareVersions(product.Version, match.Value) >= 0)
					return false;
			}

			if (!String.IsNullOrEmpty(update.AppliesToMin))
			{
				if (CompareVersions(product.Version, update.AppliesToMin) < 0)
					return false;
			}

			return true;
		}

		private static string GetUpdateInfoXml()
		{
			InternetAccess.VerifySafety();
			// First, download the updateinfo.xml
			try
			{
				string remotePath = UpdateUrl.Substring(0, UpdateUrl.LastIndexOf('/') + 1);
				string fileName = UpdateFileName;
				RESTClient client = new RESTClient(remotePath, Paratext.Data.RegistryServerAccess.ApplicationProduct.DefaultVersion);
				client.RetryOnFaillure = false;
				byte[] retVal = client.GetStreaming(fileName);
				if (retVal == null || retVal.Length == 0)
					return null;

				// Update the file on disk with info from the server.
				string localPath = Path.Combine(updateFolder, fileName);
				// The download is written to disk and then read back, so the local copy always
				// mirrors the last non-empty server response. An empty or null response leaves the
				// old file untouched.
				FileStream fs = File.Create(localPath);
				fs.Write(retVal, 0, retVal.Length);
				fs.Close();

				// First, fetch the xml from the file we just wrote.
				string xml = RobustFile.ReadAllText(localPath);

				return xml;
			}
			catch (Exception ex)
			{
				ErrorUtils.LogException(ex, "Attempt to get update information failed");
				return null;
			}
		}

		/// <summary>
		/// The numeric order matters: GetUpdates keeps updates whose priority is at or above the
		/// minimum.
		/// </summary>
		public enum Priorities
		{
			Optional = 0,
			Normal = 1,
			Important = 2,
			Critical = 3,
			Blocker = 4,
		}

		[XmlRoot("Update")]
		public class Update
		{
			[XmlElement("Description")]
			public List<Description> Descriptions = new List<Description>();
			[XmlAttribute]
			public Priorities Priority = Priorities.Normal;
			[XmlElement]
			public List<string> Website = new List<string>();
			[XmlElement("UpdateFile")]
			public List<UpdateFile> UpdateFile = new List<UpdateFile>();
			[XmlAttribute]
			public string Product;
			[XmlAttribute]
			public string Version;
			[XmlElement("AppliesToMin")]
			public string AppliesToMin;
			[XmlElement("AppliesToMax")]
			public string AppliesToMax;
		}

		[XmlRoot("Description")]
		public class Description
		{
			[XmlText]
			public string Text;
			[XmlAttribute]
			public string LangId = "en";
		}

		public class UpdateFile
		{
			[XmlAttribute]
			public string FileName;
			[XmlAttribute]
			public string Signature;
			[XmlText]
			public string Url;
		}

		[XmlElement("Update")]
		public List<Update> Updates;

		/// <summary>
		/// Compares product versions, adjusting the given version strings to omit historical redundant '.0' versions, then
		/// compares major/minor/stage/revision numbers # by # (to cope with migration from old-style 3-part versions, to the 
		/// current 4-part ones). Returns -1 if va is lower, 1 if va is higher, and 0 if versions are identical.
		/// </summary>
		/// <param name="va">a version, e.g. "7.1.0.0" or "7.1.0.151"</param>
		/// <param name="vb">a version, e.g. "7.1.0.0" or "7.1.0.151"</param>
		/// <seealso cref="GetVersionDifference"/>
		public static int CompareVersions(string va, string vb)
		{
			va = StringUtils.RemoveTrailingVersionString(va);
			vb = StringUtils.RemoveTrailingVersionString(vb);
			int[] partsA = va.Split('.').Select(int.Parse).ToArray();
			int[] partsB = vb.Split('.').Select(int.Parse).ToArray();
			for (int i = 0; i < Math.Max(partsA.Length, partsB.Length); i++)
			{
				int partA = (i < partsA.Length) ? partsA[i] : 0;
				int partB = (i < partsB.Length) ? partsB[i] : 0;
				int comp = partA.CompareTo(partB);
				if (comp != 0)
					return comp;
			}

			return 0;
		}

		/// <summary>
		/// Gets the segement that is the first point of difference in a comparison between two Paratext product versions. 
		/// </summary>
		/// <param name="va">a version, e.g. "8.0.0.123"</param>
		/// <param name="vb">a version, e.g. "7.2.12.120"</param>
		/// <returns>
		/// 	<see cref="VersionSegment.None"/> none if versions are identical, otherwise the first segment (Major, Minor, Stage,
		/// or Revision) that differs.
		/// </returns>
		/// <seealso cref="CompareVersions"/>
		public static VersionSegment GetVersionDifference(string va, string vb)
		{
			va = StringUtils.RemoveTrailingVersionString(va);
			vb = StringUtils.RemoveTrailingVersionString(vb);
			string[] partsA = va.Split('.').ToArray();
			string[] partsB = vb.Split('.').ToArray();

			for (int i = 0; i < Math.Max(partsA.Length, partsB.Length); i++)
			{
				// Parts are compared as text, so "01" and "1" differ, and a missing part differs
				// from "0". This is unlike CompareVersions.
				string partA = (i < partsA.Length) ? partsA[i] : "";
				string partB = (i < partsB.Length) ? partsB[i] : "";
				if (partA == partB)
					continue;
				switch (i)
				{
					case 0:
						return VersionSegment.Major;
					case 1:
						return VersionSegment.Minor;
					case 2:
						return VersionSegment.Stage;
					case 3:
						return VersionSegment.Revision;
					// Only the first four parts have a segment. A difference found only after the
					// fourth part reports None, the same as identical versions.
					default:
						return VersionSegment.None;
				}
			}

			return VersionSegment.None;
		}

		/// <summary>
		/// Breaks a given version string into two parts: the portion that matches the given base version string, and
		/// the rest.
		/// </summary>
		/// <param name="va">version string to examine</param>
		/// <param name="vb">base version string ('tail' portions of this are ignored for comparison purposes)</param>
		/// <param name="commonPart">all the leading portion of va that matches the corresponding segments of vb</param>
		/// <param name="diffPart">the unmatched remainder of va</param>
		public static void FindVersionDifferenceParts(string va, string vb, out string commonPart, out string diffPart)
		{
			va = StringUtils.RemoveTrailingVersionString(va);
			vb = StringUtils.RemoveTrailingVersionString(vb);
			string[] partsA = va.Split('.').ToArray();
			string[] partsB = vb.Split('.').ToArray();
			commonPart = "";
			diffPart = "";
			// Once a difference is found, every later part of va goes to diffPart, even parts that
			// match again.
			bool haveDiffs = false;
			var partsCount = Math.Max(partsA.Length, partsB.Length);
			for (int i = 0; i < partsCount; i++)
			{
				// When vb is longer, the missing parts of va are empty. They still count as
				// differences and can leave a trailing "." in diffPart.
				string partA = (i < partsA.Length) ? partsA[i] : "";
				string partB = (i < partsB.Length) ? partsB[i] : "";
				if (partA != partB)
					haveDiffs = true;
				var dotSuffix = i < partsCount-1 ? "." : "";   //don't append final '.' to required ints below
				string part = partA + dotSuffix;
				if (haveDiffs)
					diffPart += part;
				else
					commonPart += part;
			}
		}

		public class Product
		{
			public string Name;
			public string Version;

			public Product(string name, string version)
			{
				Name = name;
				Version = version;
			}
		}
	}
}
