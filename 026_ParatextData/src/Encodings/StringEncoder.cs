using System.Text;
using Paratext.Data.ProjectSettingsAccess;

namespace Paratext.Data.Encodings
{
	/// <summary>
	/// The character encoding (code page) a project's book files are written in.
	/// </summary>
	public class StringEncoder
	{
		public const int Utf8CodePage = 65001;

		public StringEncoder(int codePage)
		{
			CodePage = codePage;
		}

		public int CodePage { get; }

		public Encoding Encoding
		{
			get { return CodePage == Utf8CodePage ? new UTF8Encoding(false) : Encoding.GetEncoding(CodePage); }
		}

		/// <summary>Short name of the encoding (as Python and HTML name it, e.g. "utf-8").</summary>
		public string ShortName
		{
			get { return Encoding.WebName; }
		}

		/// <summary>
		/// Encodes the text. When some characters can't be written in this encoding, converted receives the text as it
		/// reads back (with the replacement characters); otherwise it is null.
		/// </summary>
		public byte[] Convert(string text, out string converted)
		{
			byte[] bytes = Encoding.GetBytes(text);
			string back = Encoding.GetString(bytes);
			converted = back == text ? null : back;
			return bytes;
		}

		/// <summary>Makes this the encoding of the project's book files.</summary>
		public void InstallInProject(ScrText scrText)
		{
			scrText.Settings.SetSetting(Setting.Encoding, CodePage.ToString());
		}

		public static bool operator ==(StringEncoder encoder, int codePage)
		{
			return !ReferenceEquals(encoder, null) && encoder.CodePage == codePage;
		}

		public static bool operator !=(StringEncoder encoder, int codePage)
		{
			return !(encoder == codePage);
		}

		public override bool Equals(object obj)
		{
			return obj is StringEncoder other && other.CodePage == CodePage;
		}

		public override int GetHashCode()
		{
			return CodePage;
		}

		public override string ToString()
		{
			return ShortName;
		}
	}

	/// <summary>The encoders of the common encodings.</summary>
	public static class StringEncoders
	{
		public static readonly StringEncoder UTF8 = new StringEncoder(StringEncoder.Utf8CodePage);
	}
}
