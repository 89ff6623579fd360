using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using NetLoc;
using Paratext.Data;
using Paratext.SubsystemInterfaces;

namespace Paratext.Base
{
	/// <summary>
	/// Counts what the user uses (start details, forms, menu shortcuts, context menu items) in the program's usage
	/// data file, and uploads that file to the usage server.
	/// </summary>
	public class UsageTracker
	{
		private readonly string application;
		private readonly IHelpManager helpManager;
		private readonly string dataFile;
		private readonly bool includeDate;
		private readonly UsageData data;
		private readonly object lockObj = new object();

		/// <summary>The tracker of the program (null until the program made one)</summary>
		public static UsageTracker Default { get; set; }

		/// <summary>The usage server stands under the same server base setting as the other servers.</summary>
		private static string UsageServer => new Uri(new Uri(InternetAccess.RegistryServer), "usage/").ToString();

		/// <param name="application">program name and version recorded with each use</param>
		/// <param name="localizer">localizer of the program's texts</param>
		/// <param name="helpManager">gives the user the uses are recorded for</param>
		/// <param name="dataFile">file the usage data is kept in</param>
		/// <param name="includeDate">true to count the uses of each day apart</param>
		public UsageTracker(string application, Localizer localizer, IHelpManager helpManager, string dataFile,
			bool includeDate = false)
		{
			this.application = application;
			this.helpManager = helpManager;
			this.dataFile = dataFile;
			this.includeDate = includeDate;
			data = Load(dataFile);
		}

		/// <summary>Counts one use with the program's tracker (nothing when there is none)</summary>
		public static void TrackUsage(string type, string name, string action, string uiName = null)
		{
			Default?.RecordUse(type, name, action, uiName);
		}

		public void RecordUse(string type, string name, string action, string uiName)
		{
			lock (lockObj)
			{
				data.RecordUse(application, helpManager?.User ?? "", type, name, uiName, action, includeDate);
				string key = new UsageDataItem { Application = application, Username = helpManager?.User ?? "",
					ItemType = type, ItemName = name, ItemAction = action, IncludeDate = includeDate }.Key;
				data.ItemMap[key].CurrentCount++;
				Save();
			}
		}

		/// <summary>Counts a menu command run by its shortcut key</summary>
		public void TrackMenuShortCutUsage(ToolStripItem menuItem)
		{
			RecordUse("MenuShortcut", menuItem.Name, "Click", menuItem.Text);
		}

		/// <summary>Counts each click on an item of the context menu of a window</summary>
		public void TrackContextMenu(Control window, ToolStrip menu)
		{
			foreach (ToolStripItem item in menu.Items)
				item.Click += (s, e) => RecordUse("ContextMenu", window.GetType().Name + "." + item.Name, "Click", item.Text);
		}

		/// <summary>
		/// The recorded uses of the applications matching the pattern (% stands for any text), with uses since the
		/// last clearing only (currentCounts) and help uses only (helpItemsOnly) when asked.
		/// </summary>
		public Task<List<UsageDataItem>> GetUsageDataAsync(string pattern, bool currentCounts, bool helpItemsOnly,
			CancellationToken token)
		{
			return Task.Run(() =>
			{
				lock (lockObj)
				{
					return data.Items.Where(i => Matches(i.Application, pattern) && (!currentCounts || i.CurrentCount > 0) &&
						(!helpItemsOnly || i.ItemType == "Help")).ToList();
				}
			}, token);
		}

		/// <summary>Sets the uses since the last clearing to zero for the applications matching the pattern</summary>
		public void ClearCurrentCounts(string pattern)
		{
			lock (lockObj)
			{
				foreach (UsageDataItem item in data.Items.Where(i => Matches(i.Application, pattern)))
					item.CurrentCount = 0;
				Save();
			}
		}

		/// <summary>Sends the usage data file to the usage server</summary>
		public void UploadData()
		{
			try
			{
				string xml;
				lock (lockObj)
				{
					using (var writer = new StringWriter())
					{
						new XmlSerializer(typeof(UsageData)).Serialize(writer, data);
						xml = writer.ToString();
					}
				}
				using (var client = new WebClient())
					client.UploadString(UsageServer, xml);
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Usage data not uploaded: " + e.Message);
			}
		}

		private static bool Matches(string text, string pattern)
		{
			return Regex.IsMatch(text ?? "", "^" + Regex.Escape(pattern).Replace("%", ".*") + "$");
		}

		private static UsageData Load(string file)
		{
			try
			{
				if (File.Exists(file))
				{
					using (var reader = File.OpenText(file))
						return (UsageData)new XmlSerializer(typeof(UsageData)).Deserialize(reader);
				}
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Usage data not read: " + e.Message);
			}
			return new UsageData();
		}

		private void Save()
		{
			try
			{
				using (var writer = File.CreateText(dataFile))
					new XmlSerializer(typeof(UsageData)).Serialize(writer, data);
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Usage data not saved: " + e.Message);
			}
		}
	}
}
