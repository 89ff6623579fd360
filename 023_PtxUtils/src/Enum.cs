using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace PtxUtils
{
	/// <summary>
	/// This creates a custom string enumeration that has a base interface type of EnumType.
	/// It is largely used to serialize XML that doesn't have a set list of string enums.
	/// </summary>
	/// <typeparam name="T">the enum type, which just needs to derive from EnumType</typeparam>
	[Serializable]
	[StableAPI]
	public struct Enum<T> : IComparable<Enum<T>> where T : class, EnumType
	{
		/// <summary>
		/// This is the null value for an Enum, which is the equivalent of a zeroed out structure
		/// </summary>
		[StableAPI]
		public static readonly Enum<T> Null = new Enum<T>(null);

		/// <summary>
		/// The default value set in a zeroed structure
		/// </summary>
		private static string defaultValue;

		/// <summary>
		/// Sets the value used when no value has been set
		/// </summary>
		[StableAPI]
		public static void SetDefault(string value)
		{
			// The default is static per closed type Enum<T>, so each T has its own. Changing it
			// changes the value of every unset instance, Null included, and so their equality and
			// hash codes.
			defaultValue = value;
		}

		/// <summary>
		/// If constructed directly the value is set with a string
		/// </summary>
		[StableAPI]
		public Enum(string value)
		{
			internalValue = value;
		}

		/// <summary>
		/// The string value of the Enum
		/// </summary>
		[XmlText]
		[StableAPI]
		public string InternalValue
		{
			get => internalValue ?? defaultValue;
			set => internalValue = value;
		}

		/// <summary>
		/// A quick way to get a known/valid value.
		/// </summary>
		[StableAPI]
		public static bool IsKnownValue(Enum<T> val)
		{
			// Filled once, from the public static fields of T whose type is Enum<T>. Values are
			// captured at that moment, so a later SetDefault is not reflected for fields left
			// unset.
			if (knownValues == null)
			{
				knownValues = new HashSet<string>();
				var type = typeof(T);
				foreach (var field in type.GetFields().Where(f => f.IsStatic && f.IsPublic))
				{
					object fieldValue = field.GetValue(type);
					if (fieldValue is Enum<T>)
						knownValues.Add(((Enum<T>)fieldValue).InternalValue);
				}
			}
			return knownValues.Contains(val.InternalValue);
		}

		/// <summary>
		/// If this is a custom string based derived enum then there will be static values for it.
		/// This provides a quick hash list of values that are valid for this.
		/// </summary>
		private static HashSet<string> knownValues;

		/// <summary>
		/// The backing field for the InternalValue property
		/// </summary>
		private string internalValue;

		/// <inheritdoc />
		public override int GetHashCode()
		{
			return InternalValue?.GetHashCode() ?? 0;
		}

		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			// An unset value and one explicitly set to the current default compare equal, since
			// both go through InternalValue.
			return obj is Enum<T> && ((Enum<T>)obj).InternalValue == InternalValue;
		}

		/// <inheritdoc />
		public int CompareTo(Enum<T> other)
		{
			// Ordinal comparison; a null value sorts before every string.
			return string.Compare(InternalValue, other.InternalValue, StringComparison.Ordinal);
		}

		/// <inheritdoc />
		public override string ToString()
		{
			return InternalValue;
		}

		/// <summary>
		/// The value as the user sees it: localized under the key "Type.Value", its default the value split into words
		/// </summary>
		public string ToLocalizedString()
		{
			string name = InternalValue ?? "";
			return global::NetLoc.Localizer.Str(new global::NetLoc.LocKey(typeof(T).FullName + "." + name,
				System.Text.RegularExpressions.Regex.Replace(name, "(?<=[a-z0-9])(?=[A-Z])", " ")));
		}

		/// <summary>
		/// Enums are equal if they amount to the same string
		/// </summary>
		[StableAPI]
		public static bool operator ==(Enum<T> se1, Enum<T> se2)
		{
			return se1.InternalValue == se2.InternalValue;
		}

		/// <summary>
		/// Enums are equal if they amount to the same string
		/// </summary>
		[StableAPI]
		public static bool operator !=(Enum<T> se1, Enum<T> se2)
		{
			return !(se1 == se2);
		}
	}
}
