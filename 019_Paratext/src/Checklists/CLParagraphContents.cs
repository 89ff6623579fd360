using System.Xml.Serialization;

namespace Paratext.Checklists
{
	/// <summary>
	/// These are used to provide the visible contents of a checklist.
	/// A cell contents consists of multiple lines, each line is composed of an array of CLParagraphContents.
	/// The actual contents are one of: CLVerse, CLEditLink, CLLink, CLText, CLError, or CLParagraphMarker.
	/// </summary>
	[XmlInclude(typeof(CLVerse))]
	[XmlInclude(typeof(CLEditLink))]
	[XmlInclude(typeof(CLLink))]
	[XmlInclude(typeof(CLText))]
	[XmlInclude(typeof(CLError))]
	[XmlInclude(typeof(CLParagraphMarker))]
	public abstract class CLParagraphContents
	{
		/// <summary>
		/// Each subclass must be listed in an XmlInclude above, or XmlSerializer cannot write it.
		/// Subclasses without their own DebugString show their ToString.
		/// </summary>
		public virtual string DebugString => ToString();
	}

	/// <summary>
	/// usfm error message that is supposed to show up as a pink error marker.
	/// </summary>
	public class CLError : CLParagraphContents
	{
		[XmlAttribute("errorText")]
		public string Text;

		public CLError() : base()
		{
		}

		public CLError(string text) : base()
		{
			Text = text;
		}
	}

	/// <summary>
	/// Indicates that the scripture text refence should be purple linked.
	/// Not presently used in verse list.
	/// </summary>
	/// <seealso cref="Paratext.Checklists.CLParagraphContents" />
	public class CLEditLink : CLParagraphContents
	{
		[XmlAttribute("reference")]
		public string Reference;

		public string EditLinkText;

		/// <summary>
		/// Display the Id for Debugging
		/// </summary>
		public override string ToString() => "(Edit: " + Reference + ") ";
	}

	/// <summary>
	/// Indicates that the scripture text reference should be blue linked.
	/// Presently used in the unused references checklist.
	/// </summary>
	/// <seealso cref="Paratext.Checklists.CLParagraphContents" />
	public class CLLink : CLParagraphContents
	{
		[XmlAttribute("reference")]
		public string Reference;

		public string LinkText;

		/// <summary>
		/// Display the Id for Debugging
		/// </summary>
		public override string ToString() => "(Goto: " + Reference + ") ";
	}

	/// <summary>
	/// The actual tokens to display, as derived from the Paratext data.
	/// </summary>
	/// <seealso cref="Paratext.Checklists.CLParagraphContents" />
	public class CLText : CLParagraphContents
	{
		[XmlAttribute("marker")]
		public string Marker = "";

		public string Text = "";

		public CLText()
		{
		}

		public CLText(string text) : this(text, "")
		{
		}

		public CLText(string text, string marker)
		{
			Marker = marker;
			Text = text;
		}

		/// <summary>
		/// For Marker "wj" and Text "Hi" this gives "(\wj Hi)", while ToString gives "(\wj) Hi".
		/// With no marker, both give just the text.
		/// </summary>
		public override string DebugString => ((Marker != "") ? $"(\\{Marker} {Text})" : Text);

		/// <summary>
		/// Display the Marker for Debugging
		/// </summary>
		public override string ToString() => ((Marker != "") ? $"(\\{Marker}) {Text}" : Text);
	}

	/// <summary>
	/// Used to designate when we have a start of a new paragraph.
	/// </summary>
	/// <seealso cref="Paratext.Checklists.CLParagraphContents" />
	public class CLParagraphMarker : CLParagraphContents
	{
		[XmlAttribute("marker")]
		public string Marker = "";

		/// <summary>
		/// Display the Id for Debugging
		/// </summary>
		public override string ToString() => "(\\" + Marker + ") ";
	}

}
