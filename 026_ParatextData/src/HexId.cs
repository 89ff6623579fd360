using System;
using System.Globalization;
using System.Text;

namespace Paratext.Data
{
	/// <summary>
	/// An identifier held as bytes and written as a lower-case hexadecimal string (project ids and the like).
	/// </summary>
	public sealed partial class HexId : IEquatable<HexId>, IComparable<HexId>
	{
		private byte[] bytes;

		private HexId(byte[] bytes)
		{
			this.bytes = bytes;
		}

		/// <summary>The id as a hexadecimal string.</summary>
		public string Id
		{
			get
			{
				var sb = new StringBuilder(bytes.Length * 2);
				foreach (byte b in bytes)
					sb.Append(b.ToString("x2"));
				return sb.ToString();
			}
		}

		/// <summary>A new random id of 20 bytes.</summary>
		public static HexId CreateNew()
		{
			byte[] newBytes = new byte[20];
			Array.Copy(Guid.NewGuid().ToByteArray(), newBytes, 16);
			Array.Copy(Guid.NewGuid().ToByteArray(), 0, newBytes, 16, 4);
			return new HexId(newBytes);
		}

		/// <summary>The id in the shorter form the digital bible library uses: its first 8 bytes.</summary>
		public HexId MakeDBLId()
		{
			byte[] dblBytes = new byte[Math.Min(8, bytes.Length)];
			Array.Copy(bytes, dblBytes, dblBytes.Length);
			return new HexId(dblBytes);
		}

		/// <summary>Parses a hexadecimal string; null or empty gives null. Throws on a string that is not hexadecimal.</summary>
		public static HexId FromStr(string str)
		{
			if (string.IsNullOrEmpty(str))
				return null;
			HexId id = FromStrSafe(str);
			if (id == null)
				throw new ArgumentException("Invalid hexadecimal id: " + str);
			return id;
		}

		/// <summary>Parses a hexadecimal string; gives null for anything that is not one.</summary>
		public static HexId FromStrSafe(string str)
		{
			if (string.IsNullOrEmpty(str))
				return null;
			str = str.Trim();
			if (str.Length % 2 != 0)
				return null;
			byte[] result = new byte[str.Length / 2];
			for (int i = 0; i < result.Length; i++)
			{
				if (!byte.TryParse(str.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result[i]))
					return null;
			}
			return new HexId(result);
		}

		public override string ToString()
		{
			return Id;
		}

		public bool Equals(HexId other)
		{
			if (ReferenceEquals(other, null))
				return false;
			if (other.bytes.Length != bytes.Length)
				return false;
			for (int i = 0; i < bytes.Length; i++)
			{
				if (bytes[i] != other.bytes[i])
					return false;
			}
			return true;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as HexId);
		}

		public override int GetHashCode()
		{
			int hash = 17;
			foreach (byte b in bytes)
				hash = hash * 31 + b;
			return hash;
		}

		public int CompareTo(HexId other)
		{
			return ReferenceEquals(other, null) ? 1 : string.CompareOrdinal(Id, other.Id);
		}

		public static bool operator ==(HexId a, HexId b)
		{
			return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
		}

		public static bool operator !=(HexId a, HexId b)
		{
			return !(a == b);
		}
	}
}
