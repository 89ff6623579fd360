using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Logos4Lib;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.Base.LogosResources
{
	/// <summary>
	/// Implementation of the <see cref="ILogosAccess"/> interface. It provides
	/// the functionality for working with resources through the Logos API.
	///
	/// The Single Instance property is used to return a singleton.
	/// </summary>
	public class LogosAccess : ILogosAccess
	{
		static ILogosAccess _singleInstance;

		public List<string> Types
		{
			get { return LogosModule.gTypes; }
			set { LogosModule.gTypes = value; }
		}

		public List<string> SelectedTypes
		{
			get { return LogosModule.gSelectedTypes; }
			set { LogosModule.gSelectedTypes = value; }
		}

		public List<string> Resources
		{
			get { return LogosModule.gResources; }
			set { LogosModule.gResources = value; }
		}

		public List<string> SelectedResources
		{
			get { return LogosModule.gSelectedResources; }
			set { LogosModule.gSelectedResources = value; }
		}

		public void SelectResources()
		{
			var dlg = new SelectResources();

			if ((LogosModule.gSelectedTypes != null) && (LogosModule.gSelectedTypes.Count > 0))
			{
				foreach (string type in LogosModule.gSelectedTypes)
				{
					// Each entry must contain '|'. Only the display name before it is shown, and
					// the type id after it is dropped from the dialog.
					int idx = type.IndexOf("|");
					var resource = type.Substring(0, idx);
					dlg.lstSelectedTypes.Items.Add(resource);
				}
				// The first item is preselected only when at least one type was added.
				dlg.lstSelectedTypes.SelectedIndex = 0;
			}

			foreach (string type in LogosModule.gTypes)
			{
				var idx = type.IndexOf("|");
				var resource = type.Substring(0, idx);
				dlg.lstTypes.Items.Add(resource);
			}
			dlg.ShowDialog();
			dlg.Dispose();

		}

		/// <summary>
		/// (Singleton) Return a reference to the one and only instance of this object.
		/// </summary>
		public static ILogosAccess SingleInstance
		{
			get
			{
				if (_singleInstance == null)
					_singleInstance = new LogosAccess();
				return _singleInstance;
			}
		}

		/// <summary>
		/// Prohibit (non-singleton) public construction.
		/// </summary>
		protected internal LogosAccess()
		{
			// Each entry is "display name|Logos type id". SelectResources depends on the '|'
			// separator.
			LogosModule.gTypes = new List<string>
				{
					"Calendar Devotional|lbx.calendar-devotional", "Media Collection|lbx.media", "Timeline|lbx.timelines", "Manual|text.manual",
					"Monograph|text.monograph", "Ancient Manuscript|text.monograph.ancient-manuscript",
					"Bible|text.monograph.bible", "Commentary|text.monograph.commentary", "Bible Commentary|text.monograph.commentary.bible",
					"Bible Concordance|text.monograph.concordance.bible", "Apparatus|text.monograph.critical-apparatus",
					"Bible Apparatus|text.monograph.critical-apparatus.bible", "Cross-Reference Index|text.monograph.cross-references",
					"Bible Cross-Reference Index|text.monograph.cross-references.bible", "Dictionary|text.monograph.dictionary",
					"Encyclopedia|text.monograph.encyclopedia", "Grammar|text.monograph.grammar", "Bible Harmony|text.monograph.harmony.bible",
					"Lectionary|text.monograph.lectionary.bible", "Lexicon|text.monograph.lexicon", "Bible Notes|text.monograph.notes.bible",
					"Thesaurus|text.monograph.thesaurus", "Journal|text.serial.journal", "Magazine|text.serial.magazine",
					"Clause Visualization|text.visualization.bible"
				};

			// All lists are created before LoadData, which appends into them and cannot create
			// them.
			LogosModule.gSelectedTypes = new List<string>();
			LogosModule.gSelectedResources = new List<string>();
			LogosModule.gResources = new List<string>();
			LogosModule.gResourcesHEB = new List<string>();
			LogosModule.gResourcesARM = new List<string>();
			LogosModule.gResourcesGRK = new List<string>();
			LogosModule.gResourcesLXX = new List<string>();
			LogosModule.gResourcesSYR = new List<string>();
			LogosModule.gResourcesOTH = new List<string>();
			LogosModule.gApplication = NetLoc.Localizer.Str("LogosAccess_1", "Logos Access");

			LogosModule.LoadData();
			// If both the Logos 3 and Logos 4 ProgIDs resolve, GetLogosVersion reports 4, so the
			// Libronix.ini import runs only when Logos 3 alone is registered. LoadData must run
			// first because the import checks whether the lists it fills are empty.
			if (this.GetLogosVersion() == 3)
				this.CheckDataVersion3();
		}

		public int GetLogosVersion()
		{
			int version = 0;
			Type objectType;

			// Is Logos 3 installed
			try
			{
				objectType = Type.GetTypeFromProgID("LibronixDLS.LbxApplication");
				if (objectType != null)
					version = 3;
			}
			catch
			{	// ignored
			}

			try
			{
				// Is Logos 4 installed
				objectType = Type.GetTypeFromProgID("LogosBibleSoftware.Application");
				// This check runs after the Logos 3 check and overwrites its result, so 4 wins
				// when both are registered. A ProgID that cannot be resolved gives null or throws,
				// and either way leaves the previous value.
				if (objectType != null)
					version = 4;
			}
			catch
			{	// ignored
			}

			return version;
		}

		/// <summary>
		/// Launch Logos if it is not already running.
		/// </summary>
		public bool LaunchLogos()
		{
			try
			{
				LogosLauncher logosLauncher = new LogosLauncherClass();
				// A null Application means Logos is not running, so only then is a launch
				// requested.
				if (logosLauncher.Application == null)
					logosLauncher.LaunchApplication(string.Empty);
			}
			catch
			{
				// ignored
			}

			return false;
		}

		/// <summary>
		/// Is Logos running.
		/// </summary>
		/// <returns></returns>
		public bool IsLogosRunning()
		{
			bool logosRunning = false;

			// Trying creating a Launcher object
			try
			{
				LogosLauncher logosLauncher = new LogosLauncherClass();
				// Constructing the launcher can throw when the Logos COM server is not registered,
				// and that is treated as not running.
				if (logosLauncher.Application != null)
					logosRunning = true;
			}
			catch	// Failed so logos isn't running
			{
				// ignored
			}

			return logosRunning;
		}

		/// <summary>
		/// Check to see if running version is compatible with the api
		/// </summary>
		/// <returns>True if API version >= 1</returns>
		public bool IsCorrectVersion()
		{
			bool retVal = false;

			// Trying creating a Launcher object
			try
			{
				LogosLauncher logosLauncher = new LogosLauncherClass();
				// ApiVersion is read only after Application proves non-null. Both conditions must
				// hold for a true result.
				if (logosLauncher.Application != null && logosLauncher.Application.ApiVersion >= 1)
					retVal = true;
			}
			catch	// Failed so logos isn't running
			{
				// ignored
			}

			return retVal;
		}

		/// <summary>
		/// Get resource prefixes for source text
		/// </summary>
		/// <param name="tText">Source text</param>
		/// <returns>List of prefixes</returns>
		public List<string> GetResourcesSourceTexts(string tText)
		{
			var retVal = new List<string>();

			if (tText == null)
				return retVal;

			try
			{
				switch (tText.ToUpper())
				{
					case "HEB":
						// This returns the module's own list rather than a copy, so changes the
						// caller makes alter what SaveData writes. A null or unrecognised text
						// gives a new empty list.
						retVal = LogosModule.gResourcesHEB;
						break;
					case "ARM":
						retVal = LogosModule.gResourcesARM;
						break;
					case "GRK":
						retVal = LogosModule.gResourcesGRK;
						break;
					case "LXX":
						retVal = LogosModule.gResourcesLXX;
						break;
					case "SYR":
						retVal = LogosModule.gResourcesSYR;
						break;
					case "OTHER":
						retVal = LogosModule.gResourcesOTH;
						break;
				}
			}
			catch
			{
				// ignored
			}

			return retVal;
		}

		/// <summary>
		/// Set resource prefixes for source text
		/// </summary>
		/// <param name="tText">Source Text</param>
		/// <param name="tList">List of prefixes</param>
		public void SetResourcesSourceTexts(string tText, List<string> tList)
		{
			try
			{
				// A null tText throws here and the exception is swallowed. Unrecognised names are
				// also ignored, so neither case changes any list.
				switch (tText.ToUpper())
				{
					case "HEB":
						LogosModule.gResourcesHEB = tList;
						break;
					case "ARM":
						LogosModule.gResourcesARM = tList;
						break;
					case "GRK":
						LogosModule.gResourcesGRK = tList;
						break;
					case "LXX":
						LogosModule.gResourcesLXX = tList;
						break;
					case "SYR":
						LogosModule.gResourcesSYR = tList;
						break;
					case "OTHER":
						LogosModule.gResourcesOTH = tList;
						break;
				}
			}
			catch
			{
				// ignored
			}
		}

		/// <summary>
		/// Send a VerseRef to Logos for navigation
		/// </summary>
		/// <param name="tRef">Ref Object</param>
		public void SendReference(VerseRef tRef)
		{
			try
			{
				// Is the reference not default and valid
				if ((!tRef.IsDefault) && (tRef.Valid))
				{
					// gets the book name and creates a string with the book and verse in the format Logos expects
					string scriptureRef = CanonX.BookNumberToName(tRef.BookNum);
					// This builds "<book name> <chapter>:<verse>", which Logos's Bible data type
					// then parses. Chapter and verse are the numeric values, so a verse with a
					// segment letter is sent without that letter.
					scriptureRef = scriptureRef + " " + tRef.Chapter + ":" + tRef.Verse;

					// Create the logos launcher object
					var logosLauncher = new LogosLauncherClass();

					// Is Logos open create a navigate request
					if (logosLauncher.Application != null)
					{
						// Create a navigation request and use ParseReference to format the ref string into a Logos-style reference.
						var navRequest = logosLauncher.Application.CreateNavigationRequest();
						// The cast assumes ParseReference returns a reference object. Any failure
						// lands in the outer catch and nothing is navigated.
						ILogosDataTypeReference logosDataTypeRef = (ILogosDataTypeReference)logosLauncher.Application.DataTypes.GetDataType("Bible").ParseReference(scriptureRef);

						// Set the reference and navigate
						navRequest.Reference = (LogosDataTypeReference)logosDataTypeRef;
						logosLauncher.Application.Navigate(navRequest);
					}
				}
			}
			catch
			{
				// ignored
			}
		}

		/// <summary>
		/// Send a string to any installed Logos resource(s)
		/// </summary>
		/// <param name="tResourceIDSet">set of resource id's separated by '|'</param>
		/// <param name="tWord">words or phrase to send as headword to query</param>
		/// <param name="tText">source text of word or phrase</param>
		public void SendHeadWord(string tResourceIDSet, string tWord, string tText)
		{
			// Make sure we have a resource
			if (tResourceIDSet == null)
				return;

			tResourceIDSet = tResourceIDSet.Trim();

			if (string.IsNullOrEmpty(tResourceIDSet))
				return;

			try
			{
				// Resources are separated by '|'
				string[] resourceSpecifiers = tResourceIDSet.Split('|');

				// Create Logos Launcher
				var logosLauncher = new LogosLauncherClass();

				// If Logos is open create
				if (logosLauncher.Application != null)
				{
					// create an empty navigation request
					LogosNavigationRequest navRequest = logosLauncher.Application.CreateNavigationRequest();

					// Iterate throught the resource listings setting the navigation
					// request and navigating for each resource. Each resource will be
					// opened in its own window.
					foreach (string tResourceID in resourceSpecifiers)
					{
						string rId = tResourceID.Trim();
						// A null tWord throws outside the per-resource try, so the outer catch
						// abandons the whole send. A blank word skips every resource.
						tWord = tWord.Trim();

						// Empty IDs left by a leading, trailing or doubled '|' are skipped.
						if ((!string.IsNullOrEmpty(rId)) && (!string.IsNullOrEmpty(tWord)))
						{
							try	// we don't really want not to do the rest
							{
								// Logos browser wants the international language code
								// of the headword: hebrew, greek, syriac or english.
								string logosLang;
								// DC is sent as Greek, and OTHER or any unlisted text is sent as
								// English. A null tText throws inside this try, so only this
								// resource is skipped.
								switch (tText.ToUpper())
								{
									case "HEB":
									case "ARM":
										logosLang = "he";
										break;
									case "GRK":
									case "LXX":
									case "DC":
										logosLang = "el";
										break;
									case "SYR":
										logosLang = "sy";
										break;
									default:
										logosLang = "en";
										break;
								}

								// Set the nav request properties
								navRequest.ResourceId = rId;
								navRequest.HeadwordLanguage = logosLang;
								navRequest.Headword = tWord;

								// Launch the Logos navigation
								logosLauncher.Application.Navigate(navRequest);
							}
							catch	// Skip this resource but continue on
							{
								// ignored
							}
						}
					}
				}
			}
			catch	// Something Major Happened
			{
				// ignored
			}
		}

		/// <summary>
		/// Upgrade a version 3 installation to version 4
		/// </summary>
		public void CheckDataVersion3()
		{
			// Only the HEB, GRK, SYR and OTHER lists are checked, because those are the only ones
			// the ini import fills. Any entry in one of them suppresses the import.
			bool foundResource = false;

			if ((LogosModule.gResourcesHEB != null) && (LogosModule.gResourcesHEB.Count > 0))
				foundResource = true;

			if ((LogosModule.gResourcesGRK != null) && (LogosModule.gResourcesGRK.Count > 0))
				foundResource = true;

			if ((LogosModule.gResourcesSYR != null) && (LogosModule.gResourcesSYR.Count > 0))
				foundResource = true;

			if ((LogosModule.gResourcesOTH != null) && (LogosModule.gResourcesOTH.Count > 0))
				foundResource = true;

			// should only be empty upon the first run
			if (!foundResource)
			{
				// The legacy file is read from the settings directory. Blank lines and lines with
				// unknown tags are ignored.
				string filePath = Path.Combine(ScrTextCollection.SettingsDirectory, "Libronix.ini");
				if (File.Exists(filePath))
				{
					var streamReader = new StreamReader(filePath);
					while (!streamReader.EndOfStream)
					{
						string result = streamReader.ReadLine();
						result = result.Trim();
						if (!string.IsNullOrEmpty(result) && result.Length > 4)
						{
							if (result.IndexOf(@"\heb", StringComparison.Ordinal) == 0)
							{
								// Substring(5) drops the four-character tag plus one separator
								// character, so "\heb X" stores "X". Matching is ordinal and
								// anchored at the start of the trimmed line.
								LogosModule.gResourcesHEB.Add(result.Substring(5));
							}
							else if (result.IndexOf(@"\grk", StringComparison.Ordinal) == 0)
							{
								LogosModule.gResourcesGRK.Add(result.Substring(5));
							}
							else if (result.IndexOf(@"\syr", StringComparison.Ordinal) == 0)
							{
								LogosModule.gResourcesSYR.Add(result.Substring(5));
							}
							else if (result.IndexOf(@"\eng", StringComparison.Ordinal) == 0)
							{
								// The ini's "\eng" entries go to the OTHER list, which
								// SendHeadWord queries in English.
								LogosModule.gResourcesOTH.Add(result.Substring(5));
							}
						}
					}
					streamReader.Close();
				}
			}
		}

		/// <summary>
		/// Save user data
		/// </summary>
		public void SaveDataVersion3()
		{
			// This persists every list through LogosModule.SaveData.
			LogosModule.SaveData();
		}
	}

	internal static class LogosModule
	{
		public static List<string> gTypes;                // List of resource types
		public static List<string> gSelectedTypes;        // List of user defined resource types
		public static List<string> gResources;            // List of current resources
		public static List<string> gSelectedResources;    // List of user defined resources to be used
		public static List<string> gResourcesHEB;        // list of Hebrew dictionaries
		public static List<string> gResourcesARM;        // list of Aramaic dictionaries
		public static List<string> gResourcesGRK;        // list of Greek dictionaries
		public static List<string> gResourcesLXX;        // list of LXX dictionaries
		public static List<string> gResourcesSYR;        // list of Syriac dictionaries
		public static List<string> gResourcesOTH;        // list of Other dictionaries
		public static string gApplication;               // Application Title

		// List of Source Texts
		private static List<string> gSourceTextList;

		/// <summary>
		/// Initialize the Source Texts List
		/// </summary>
		private static void InitalizeSourceTextList()
		{
			// If Already Defined, Return
			if (gSourceTextList != null)
				return;

			// Create a new list to hold the source texts
			gSourceTextList = new List<string>(5);

			// Get All Source Texts
			var scrTexts = ScrTextCollection.ScrTexts(IncludeProjects.OnlySourceTexts).ToArray();

			// Does HEB exist?
			if (scrTexts.Any(x => (x.Name == "HEB") || (x.Name == "HEB/GRK")))
			{
				// A HEB or HEB/GRK text enables both HEB and ARM, because the Aramaic portions
				// live in the Hebrew text.
				SourceTextList.Add("HEB");
				SourceTextList.Add("ARM");
			}

			// Does GRK exist?
			if (scrTexts.Any(x => (x.Name == "GRK")))
				gSourceTextList.Add("GRK");

			// Does LXX exist?
			if (scrTexts.Any(x => (x.Name == "LXX") || (x.Name == "LXX/GRK")))
				gSourceTextList.Add("LXX");

			// Does SYR exist?
			if (scrTexts.Any(x => (x.Name == "SYR")))
				gSourceTextList.Add("SYR");
		}

		/// <summary>
		/// Source Text List Accessor
		/// </summary>
		public static List<string> SourceTextList
		{
			// Initialize the source list if not already and return it
			get
			{ InitalizeSourceTextList();
				return gSourceTextList; }

			// Call this to force a null value at initialization
			set
			{
				// Any non-null value throws. Assigning null clears the cache so that the next read
				// of SourceTextList rebuilds it from the current source texts.
				if (value != null)
					throw new ArgumentNullException("null is the only valid value for this setter.");

				gSourceTextList = null;
			}
		}

		/// <summary>
		/// Load user data
		/// </summary>
		public static void LoadData()
		{
			// Get the saved strings
			string usResourceType = global::LogosResources.My.MySettings.Default.TypeString;
			string usResources = global::LogosResources.My.MySettings.Default.ResourceString;
			string hebResources = global::LogosResources.My.MySettings.Default.HEBResources;
			string armResources = global::LogosResources.My.MySettings.Default.ARMResources;
			string grkResources = global::LogosResources.My.MySettings.Default.GRKResources;
			string lxxResources = global::LogosResources.My.MySettings.Default.LXXResources;
			string syrResources = global::LogosResources.My.MySettings.Default.SYRResources;
			string otherResources = global::LogosResources.My.MySettings.Default.OtherResources;

			// Break up the strings into resources
			AppendTabSeparatedStringValuesToList(usResourceType, gSelectedTypes);
			AppendTabSeparatedStringValuesToList(usResources, gSelectedResources);
			AppendTabSeparatedStringValuesToList(hebResources, gResourcesHEB);
			AppendTabSeparatedStringValuesToList(armResources, gResourcesARM);
			AppendTabSeparatedStringValuesToList(grkResources, gResourcesGRK);
			AppendTabSeparatedStringValuesToList(lxxResources, gResourcesLXX);
			AppendTabSeparatedStringValuesToList(syrResources, gResourcesSYR);
			AppendTabSeparatedStringValuesToList(otherResources, gResourcesOTH);
		}

		/// <summary>
		/// Save user data
		/// </summary>
		public static void SaveData()
		{
			// Temporary variables to hold the converted user strings
			string usResourceTypes = string.Empty;
			string usResources = string.Empty;
			string hebResource = string.Empty;
			string armResource = string.Empty;
			string grkResource = string.Empty;
			string lxxResource = string.Empty;
			string syrResource = string.Empty;
			string otherResource = string.Empty;

			// Bind the resources into a strings
			ListToTabSeparatedString(gSelectedTypes, ref usResourceTypes);
			ListToTabSeparatedString(gSelectedResources, ref usResources);
			ListToTabSeparatedString(gResourcesHEB, ref hebResource);
			ListToTabSeparatedString(gResourcesARM, ref armResource);
			ListToTabSeparatedString(gResourcesGRK, ref grkResource);
			ListToTabSeparatedString(gResourcesGRK, ref grkResource);
			ListToTabSeparatedString(gResourcesLXX, ref lxxResource);
			ListToTabSeparatedString(gResourcesSYR, ref syrResource);
			ListToTabSeparatedString(gResourcesOTH, ref otherResource);

			// Save the users preferences
			global::LogosResources.My.MySettings.Default.TypeString = usResourceTypes;
			global::LogosResources.My.MySettings.Default.ResourceString = usResources;
			global::LogosResources.My.MySettings.Default.HEBResources = hebResource;
			global::LogosResources.My.MySettings.Default.ARMResources = armResource;
			global::LogosResources.My.MySettings.Default.GRKResources = grkResource;
			global::LogosResources.My.MySettings.Default.LXXResources = lxxResource;
			global::LogosResources.My.MySettings.Default.SYRResources = syrResource;
			global::LogosResources.My.MySettings.Default.OtherResources = otherResource;

			global::LogosResources.My.MySettings.Default.SafeSave();
		}

		/// <summary>
		/// Convert a list to tab separated string
		/// </summary>
		/// <param name="collection">List of strings to convert to Tab separated</param>
		/// <param name="result">The results of the conversion</param>
		public static void ListToTabSeparatedString(List<string> collection, ref string result)
		{
			// An empty or null list leaves result unchanged, so the caller's string.Empty is what
			// gets saved. ["a","b","c"] becomes "a\tb\tc".
			if ((collection != null) && (collection.Count > 0))
				result = collection.Aggregate((a, item) => a + "\t" + item);
		}

		/// <summary>
		/// Split a Tab Separated Strings and add each string to a list
		/// </summary>
		/// <param name="str">Tab Separated Strings</param>
		/// <param name="collection">list to add the values to</param>
		public static void AppendTabSeparatedStringValuesToList(string str, List<string> collection)
		{
			if (string.IsNullOrEmpty(str))
				return;

			// This appends without clearing the list, and empty fields are kept. "a\t\tb" adds
			// three entries, the middle one "". The list must already exist; the constructor
			// creates all of them before LoadData.
			collection.AddRange(str.Split('\t'));
		}

	}
}
