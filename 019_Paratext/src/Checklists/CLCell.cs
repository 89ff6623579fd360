using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SIL.Scripture;

namespace Paratext.Checklists
{
	/// <summary>
	/// One cell of a checklist row: what one text holds at a reference, as paragraphs. A cell with no
	/// ScrTextName stands where a text has nothing at the row's reference.
	/// </summary>
	[XmlInclude(typeof(CLPunctuationCell))]
	[XmlInclude(typeof(CLQuoteCell))]
	public class CLCell
	{
		[XmlIgnore]
		public VerseRef VerseRef;

		/// <summary>The reference as the view shows it and its links use it</summary>
		[XmlAttribute("reference")]
		public string Reference
		{
			get { return VerseRef.IsDefault ? "" : VerseRef.ToString(); }
			set { }
		}

		[XmlAttribute("scrTextName")]
		public string ScrTextName;

		/// <summary>The language id of the text (the view's styles are per language)</summary>
		[XmlAttribute("language")]
		public string Language;

		public List<CLParagraph> Paragraphs = new List<CLParagraph>();

		public CLCellError Error;

		public CLCellMessage Message;

		[XmlIgnore]
		public bool HasError
		{
			get { return hasError || Error != null; }
			set { hasError = value; }
		}
		private bool hasError;

		public CLCell()
		{
		}

		public CLCell(VerseRef vref, string scrTextName, string language)
		{
			VerseRef = vref;
			ScrTextName = scrTextName;
			Language = language;
		}

		/// <summary>Adds the paragraphs of another cell of the same text at the same reference</summary>
		public virtual void MergeWithCell(CLCell cell)
		{
			Paragraphs.AddRange(cell.Paragraphs);
		}

		/// <summary>The number of characters of text in the cell</summary>
		public int CalculateTextLength()
		{
			return Paragraphs.SelectMany(p => p.Items).OfType<CLText>().Sum(t => t.Text.Length);
		}

		public override string ToString()
		{
			return string.Join(" ", Paragraphs.Select(p => p.ToString()));
		}
	}
}
