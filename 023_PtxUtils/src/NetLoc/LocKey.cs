using System;

namespace NetLoc
{
	/// <summary>
	/// A localization key: the path a string is stored under in a language file, and its default (English) text.
	/// </summary>
	[Serializable]
	public class LocKey
	{
		public LocKey(string path, string defaultValue)
		{
			Path = path;
			DefaultValue = defaultValue ?? "";
		}

		public string Path { get; }

		public string DefaultValue { get; }

		public override bool Equals(object obj)
		{
			return obj is LocKey other && other.Path == Path && other.DefaultValue == DefaultValue;
		}

		public override int GetHashCode()
		{
			return (Path ?? "").GetHashCode() ^ DefaultValue.GetHashCode();
		}

		public override string ToString()
		{
			return Path + "=" + DefaultValue;
		}
	}
}
