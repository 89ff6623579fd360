using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using NetLoc;
using Newtonsoft.Json.Linq;
using Paratext.Data.RegistryServerAccess;
using PtxUtils;

namespace Paratext.Data
{
	/// <summary>
	/// One kind of use of the program and how often it happened: in all, and since the counts
	/// were last sent to the usage server.
	/// </summary>
	public class UsageDataItem
	{
		public string Application { get; set; }
		public string ItemType { get; set; }
		public string ItemName { get; set; }
		public string ItemUIName { get; set; }
		public string ItemAction { get; set; }
		public int Count { get; set; }
		public int CurrentCount { get; set; }
	}

	/// <summary>
	/// Counts which features, menus and help items are used (kept in the usage data file) and
	/// sends the new counts to the usage server when asked.
	/// </summary>
	public class UsageTracker : IUsageTrackingCallbackHandler
	{
		private readonly object lockObj = new object();
		private readonly string application;
		private readonly Localizer localizer;
		private readonly string dataPath;
		private readonly bool saveEachUse;
		private readonly List<UsageDataItem> items = new List<UsageDataItem>();

		/// <summary>
		/// Keeps the counts of the application (name and version) in dataPath; with saveEachUse
		/// every use is saved at once (for tools that may be closed any time), else on upload.
		/// The help manager's help items come in through UsageTrackingCallbacks.
		/// </summary>
		public UsageTracker(string application, Localizer localizer, object helpManager, string dataPath, bool saveEachUse = false)
		{
			this.application = application;
			this.localizer = localizer;
			this.dataPath = dataPath;
			this.saveEachUse = saveEachUse;
			Load();
			UsageTrackingCallbacks.Initialize(this);
		}

		public static UsageTracker Default { get; set; }

		public static void TrackUsage(string itemType, string itemName, string itemAction, string uiName = null)
		{
			Default?.TrackFeatureUse(itemType, itemName, itemAction, uiName);
		}

		public void TrackFeatureUse(string itemType, string itemName, string itemAction, string uiName)
		{
			lock (lockObj)
			{
				UsageDataItem item = items.FirstOrDefault(i => i.ItemType == itemType && i.ItemName == itemName && i.ItemAction == itemAction);
				if (item == null)
				{
					item = new UsageDataItem { Application = application, ItemType = itemType, ItemName = itemName, ItemAction = itemAction };
					items.Add(item);
				}
				if (uiName != null)
					item.ItemUIName = uiName;
				item.Count++;
				item.CurrentCount++;
				if (saveEachUse)
					Save();
			}
		}

		public void TrackMenuShortCutUsage(ToolStripMenuItem menuItem)
		{
			TrackFeatureUse("Menu", menuItem.Name, "Shortcut", menuItem.Text);
		}

		public void TrackContextMenu(object owner, object menu)
		{
			TrackFeatureUse("ContextMenu", owner?.GetType().Name ?? "", "Open", null);
		}

		public void TrackBeforeNavigate(object sender, string targetLink)
		{
			TrackFeatureUse("HelpLink", targetLink, "Navigate", null);
		}

		public void TrackButtonClick(object button)
		{
			var control = button as Control;
			TrackFeatureUse("Button", control?.Name ?? button?.GetType().Name ?? "", "Click", control?.Text);
		}

		public void TrackHelpItemSearch(string searchText, HelpSearchResult searchResult)
		{
			TrackFeatureUse("HelpSearch", searchText, searchResult.ToString(), null);
		}

		public void TrackHelpMenuSearch(string searchText)
		{
			TrackFeatureUse("HelpMenuSearch", searchText, "Search", null);
		}

		/// <summary>The counts whose type or name contain the pattern (all for an empty pattern)</summary>
		public Task<List<UsageDataItem>> GetUsageDataAsync(string pattern, bool currentCountsOnly, bool helpItemsOnly,
			CancellationToken cancellationToken)
		{
			return Task.Run(() =>
			{
				lock (lockObj)
				{
					return items.Where(i => Matches(i, pattern) &&
							(!currentCountsOnly || i.CurrentCount > 0) &&
							(!helpItemsOnly || i.ItemType.StartsWith("Help", StringComparison.Ordinal)))
						.Select(i => new UsageDataItem
						{
							Application = i.Application, ItemType = i.ItemType, ItemName = i.ItemName,
							ItemUIName = i.ItemUIName, ItemAction = i.ItemAction, Count = i.Count, CurrentCount = i.CurrentCount
						}).ToList();
				}
			}, cancellationToken);
		}

		/// <summary>Sets the counts since the last upload of the matching items to 0</summary>
		public void ClearCurrentCounts(string pattern)
		{
			lock (lockObj)
			{
				foreach (UsageDataItem item in items.Where(i => Matches(i, pattern)))
					item.CurrentCount = 0;
				Save();
			}
		}

		/// <summary>
		/// Sends the counts since the last upload to the usage server (only with unrestricted
		/// internet use); once sent they start again from 0.
		/// </summary>
		public void UploadData()
		{
			if (InternetAccess.Status != InternetUse.Unrestricted)
				return;
			lock (lockObj)
			{
				var sent = items.Where(i => i.CurrentCount > 0).ToList();
				if (sent.Count == 0)
					return;
				var report = new JObject(
					new JProperty("application", application),
					new JProperty("language", localizer?.LanguageId),
					new JProperty("items", new JArray(sent.Select(i => new JObject(
						new JProperty("type", i.ItemType), new JProperty("name", i.ItemName),
						new JProperty("action", i.ItemAction), new JProperty("count", i.CurrentCount))))));
				try
				{
					new RESTClient(InternetAccess.UsageServer, ApplicationProduct.DefaultVersion)
						.PostJsonFormData(new RESTClient.CgiCallOptions(), "data", report.ToString());
				}
				catch (Exception e)
				{
					Trace.TraceWarning("Usage data not sent: " + e.Message);
					return;
				}
				foreach (UsageDataItem item in sent)
					item.CurrentCount = 0;
				Save();
			}
		}

		private static bool Matches(UsageDataItem item, string pattern)
		{
			return string.IsNullOrEmpty(pattern) ||
				item.ItemType.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0 ||
				(item.ItemName ?? "").IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		private void Load()
		{
			try
			{
				if (!File.Exists(dataPath))
					return;
				foreach (XElement element in XElement.Load(dataPath).Elements("Item"))
				{
					items.Add(new UsageDataItem
					{
						Application = (string)element.Attribute("Application") ?? application,
						ItemType = (string)element.Attribute("Type") ?? "",
						ItemName = (string)element.Attribute("Name") ?? "",
						ItemUIName = (string)element.Attribute("UIName"),
						ItemAction = (string)element.Attribute("Action") ?? "",
						Count = (int?)element.Attribute("Count") ?? 0,
						CurrentCount = (int?)element.Attribute("CurrentCount") ?? 0
					});
				}
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Usage data not read: " + e.Message);
			}
		}

		private void Save()
		{
			try
			{
				new XElement("UsageData", items.Select(i => new XElement("Item",
					new XAttribute("Application", i.Application ?? ""),
					new XAttribute("Type", i.ItemType ?? ""),
					new XAttribute("Name", i.ItemName ?? ""),
					i.ItemUIName == null ? null : new XAttribute("UIName", i.ItemUIName),
					new XAttribute("Action", i.ItemAction ?? ""),
					new XAttribute("Count", i.Count),
					new XAttribute("CurrentCount", i.CurrentCount)))).Save(dataPath);
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Usage data not saved: " + e.Message);
			}
		}
	}
}
