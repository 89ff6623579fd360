using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Paratext.Checks.CMS;

namespace Paratext.ToolsMenu
{
	/// <summary>
	/// One custom tool: a Python script in the CMS folder with how it is run and where its
	/// results go.
	/// </summary>
	public class CMSItem
	{
		/// <summary>Name shown for the tool and its results.</summary>
		public string CheckName;
		/// <summary>File name of the script in the CMS folder.</summary>
		public string ScriptFileName;
		public CMSOutputMode OutputMode;
		/// <summary>The script reads a word list from InputFile.</summary>
		public bool WordlistCheck;
		/// <summary>The script writes into the output project.</summary>
		public bool OutputToProject;
		public bool EncodeFilesAsUtf8;
		/// <summary>An empty caption means the parameter is unused.</summary>
		public string Parameter1Caption = "";
		public string Parameter2Caption = "";
		public List<CMSOption> OptionsList = new List<CMSOption>();

		/// <summary>
		/// The tools the folder describes, one a "&lt;name&gt;.cms" file (in the order of their names), each a plain
		/// list of "key=value" lines: a key named as a field above sets it (OutputMode: Display, HTMLViewer or
		/// TextFile; the flags: true or false), any other key is an option the script gets under that name, the value
		/// its default (a project setting of that name overrides it). The script is "&lt;name&gt;.py" and the tool's
		/// name "&lt;name&gt;" unless the file gives others.
		/// </summary>
		public static List<CMSItem> ReadAll(string folder)
		{
			var items = new List<CMSItem>();
			if (!Directory.Exists(folder))
				return items;
			foreach (string file in Directory.GetFiles(folder, "*.cms").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				var item = new CMSItem { CheckName = name, ScriptFileName = name + ".py" };
				foreach (string line in File.ReadAllLines(file).Where(l => l.Contains('=')))
				{
					string key = line.Substring(0, line.IndexOf('=')).Trim(), value = line.Substring(line.IndexOf('=') + 1).Trim();
					FieldInfo field = typeof(CMSItem).GetField(key);
					if (field == null)
						item.OptionsList.Add(new CMSOption(key, key, "", value));
					else
						field.SetValue(item, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value) : Convert.ChangeType(value, field.FieldType));
				}
				items.Add(item);
			}
			return items;
		}
	}
}
