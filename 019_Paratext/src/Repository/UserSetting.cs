/*
 * Defines the XML shape of saved user settings. A SettingCollection holds UserSetting entries, and
 * each entry is written as a Setting element with a key attribute, a Location element naming the
 * settings store it came from and a Value element holding the store's serialized text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using PtxUtils;

namespace Paratext.Repository
{
	public class SettingCollection
	{
		[XmlElement("Setting")]
		public List<UserSetting> Settings = new List<UserSetting>();
	}

	public class UserSetting
	{
		[XmlAttribute("key")]
		public string Key;

		[XmlElement("Location")]
		public Enum<SettingLocationType> SettingLocation;

		[XmlElement("Value")]
		public string Value;

		/// <summary>
		/// The parameterless constructor lets XmlSerializer create instances while reading the XML.
		/// </summary>
		public UserSetting()
		{
		}

		public UserSetting(string key, Enum<SettingLocationType> settingLocation, string value)
		{
			Key = key;
			SettingLocation = settingLocation;
			Value = value;
		}
	}

	/// <summary>
	/// The private constructor stops outside code from creating this class, so the static values
	/// below are the only locations, and RestoreSettings compares against them.
	/// </summary>
	public sealed class SettingLocationType : EnumType
	{
		private SettingLocationType()
		{ }

		public static readonly Enum<SettingLocationType> Utilities = new Enum<SettingLocationType>("Utilities");
		public static readonly Enum<SettingLocationType> Paratext = new Enum<SettingLocationType>("Paratext");
		public static readonly Enum<SettingLocationType> ParatextBase = new Enum<SettingLocationType>("ParatextBase");
		public static readonly Enum<SettingLocationType> RegexPal = new Enum<SettingLocationType>("RegexPal");
		public static readonly Enum<SettingLocationType> HelpSystem = new Enum<SettingLocationType>("HelpSystem");
	}
}
