using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PtxUtils;

namespace NetLoc
{
	/// <summary>
	/// Base of the localizers: looks strings up by key in the current language, falling back to the
	/// default (English) text given with the key. The program installs its localizer as <see cref="Default"/>.
	/// </summary>
	public abstract class Localizer
	{
		/// <summary>The localizer used by <see cref="Str(string,string)"/> and the controls; null until one is installed.</summary>
		public static Localizer Default { get; set; }

		/// <summary>Finds the localization keys of a control type (by constructing it); set by the installed localizer.</summary>
		public static Action<List<LocKey>, Type> FindControlTypeLocKeys;

		/// <summary>True when the current language is written right to left.</summary>
		public static bool RightToLeft => Default?.LocLanguage?.RightToLeft ?? false;

		public abstract string LanguageId { get; set; }

		public abstract LocLanguage LocLanguage { get; }

		public abstract event EventHandler LanguageChanged;

		public abstract event EventHandler<ControlLocalizedEventArgs> ControlLocalized;

		/// <summary>Localized text for the key, or its default value when the language lacks it.</summary>
		public abstract string this[LocKey key, string fallbackKey = null] { get; }

		public abstract void RegisterLocUpdater(LocUpdater locUpdater);

		public abstract void UnregisterLocUpdater(LocUpdater locUpdater);

		public abstract void RegisterAndUpdateLocUpdater(LocUpdater locUpdater);

		public virtual string LanguageIdToFullName(string langId)
		{
			return langId;
		}

		/// <summary>Localized string for the key, or defaultValue when there is no localization.</summary>
		public static string Str(string key, string defaultValue)
		{
			return Str(new LocKey(key, defaultValue));
		}

		/// <summary>Localized string whose key is the English text itself.</summary>
		public static string Str(string text)
		{
			return Str(new LocKey(text, text));
		}

		/// <summary>
		/// Localized string; an empty defaultValue means the key is the English text, and fallbackKey (when not
		/// empty) is looked up when the language lacks key. The comment is for translators only.
		/// </summary>
		public static string Str(string key, string defaultValue, string fallbackKey, string comment)
		{
			var locKey = new LocKey(key, string.IsNullOrEmpty(defaultValue) ? key : defaultValue);
			if (Default == null)
				return locKey.DefaultValue;
			return Default[locKey, string.IsNullOrEmpty(fallbackKey) ? null : fallbackKey];
		}

		public static string Str(LocKey key)
		{
			return Default == null ? key.DefaultValue : Default[key];
		}

		/// <summary>Localizes a control (and its children) with the default localizer.</summary>
		public static void Ctrl(Control ctrl)
		{
			if (Default == null)
				return;
			Default.LocalizeControl(ctrl);
		}

		/// <summary>Applies the current language to a control; the installed localizer does the work.</summary>
		protected virtual void LocalizeControl(Control ctrl)
		{
		}

		/// <summary>Key of an enum value: "Namespace.Type+Nested.Value", default text the value name split into words.</summary>
		public static LocKey EnumToLok(Enum value)
		{
			string name = value.ToString();
			return new LocKey(value.GetType().FullName + "." + name, Regex.Replace(name, "(?<=[a-z0-9])(?=[A-Z])", " "));
		}

		/// <summary>
		/// Item whose language code matches languageId; else one matching its base language ("pt" for "pt-BR");
		/// else the English one; else the first; null (default) when there are none.
		/// </summary>
		public static T GetBestLocalization<T>(IEnumerable<T> items, string languageId, Func<T, string> getLanguageCode)
		{
			var list = items.ToList();
			if (list.Count == 0)
				return default(T);
			string baseLang = languageId?.Split('-', '_')[0];
			foreach (string code in new[] { languageId, baseLang, "en" })
			{
				if (string.IsNullOrEmpty(code))
					continue;
				var match = list.FirstOrDefault(i => string.Equals(getLanguageCode(i), code, StringComparison.OrdinalIgnoreCase));
				if (match != null)
					return match;
				match = list.FirstOrDefault(i => string.Equals(getLanguageCode(i)?.Split('-', '_')[0], code, StringComparison.OrdinalIgnoreCase));
				if (match != null)
					return match;
			}
			return list[0];
		}

		/// <summary>
		/// All localization keys of the loaded assemblies (controls and [Localize] members), with a map of
		/// each key path to its default text.
		/// </summary>
		public static Tuple<List<LocKey>, SerializableDictionary<string, string>> FindAllLocKeys()
		{
			var keys = new List<LocKey>();
			var defaults = new SerializableDictionary<string, string>();
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !a.GlobalAssemblyCache))
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				foreach (var type in types)
					FindAllLocKeysInType(keys, type, defaults);
			}
			return Tuple.Create(keys, defaults);
		}

		/// <summary>
		/// Adds the keys of one type: those of a control type, and those returned by its static
		/// [Localize] methods and properties (of type LocKey or IEnumerable&lt;LocKey&gt;).
		/// </summary>
		public static void FindAllLocKeysInType(List<LocKey> allKeys, Type type, SerializableDictionary<string, string> defaultValues)
		{
			var found = new List<LocKey>();
			FindControlTypeLocKeys?.Invoke(found, type);
			const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (var member in type.GetMembers(flags))
			{
				if (member.GetCustomAttributes(typeof(LocalizeAttribute), false).Length == 0)
					continue;
				object value = null;
				if (member is MethodInfo method && method.GetParameters().Length == 0 && !method.ContainsGenericParameters)
					value = method.Invoke(null, null);
				else if (member is PropertyInfo prop && prop.GetIndexParameters().Length == 0)
					value = prop.GetValue(null, null);
				else if (member is FieldInfo field)
					value = field.GetValue(null);
				if (value is LocKey key)
					found.Add(key);
				else if (value is IEnumerable<LocKey> keys)
					found.AddRange(keys);
			}
			foreach (var key in found)
			{
				allKeys.Add(key);
				defaultValues[key.Path] = key.DefaultValue;
			}
		}
	}
}
