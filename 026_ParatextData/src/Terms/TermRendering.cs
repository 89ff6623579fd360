using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace Paratext.Data.Terms
{
	/// <summary>
	/// How a project renders one biblical term: its rendering entries (each may end in a note
	/// in parentheses and may use '*' as a wildcard), whether they are a guess, the verses where
	/// a missing rendering is accepted (denials), notes, a glossary entry and the history of
	/// changes.
	/// </summary>
	public partial class TermRendering
	{
		private const string entrySeparator = "||";

		[XmlAttribute]
		public string Id { get; set; }

		[XmlAttribute]
		public bool Guess { get; set; }

		/// <summary>The entries as stored: separated by "||"</summary>
		[XmlElement("Renderings")]
		public string Renderings
		{
			get { return string.Join(entrySeparator, RenderingsEntries); }
			set { RenderingsEntries = (value ?? "").Split(new[] { entrySeparator }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Trim()).ToList(); }
		}

		/// <summary>The entries as stored (see Renderings)</summary>
		[XmlIgnore]
		public string RenderingsInternal => Renderings;

		[XmlIgnore]
		public IEnumerable<string> RenderingsEntries
		{
			get { return entries; }
			set
			{
				entries = value.ToList();
				RenderingMatcherInternal = null;
			}
		}
		private List<string> entries = new List<string>();

		public string Glossary { get; set; } = "";

		[XmlArrayItem("Change")]
		public List<TermRenderingChange> Changes { get; set; } = new List<TermRenderingChange>();

		public string Notes { get; set; } = "";

		/// <summary>Verses (BBBCCCVVV) where the term may stand without a rendering</summary>
		[XmlArrayItem("Denial")]
		public List<int> Denials { get; set; } = new List<int>();

		[XmlIgnore]
		public bool HasRenderingsDefined => entries.Count > 0;

		/// <summary>The matcher made from the entries (by the code that matches text); dropped when they change.</summary>
		[XmlIgnore]
		public IRenderingMatcher RenderingMatcherInternal { get; set; }

		/// <summary>Whether a rendering uses a wildcard pattern</summary>
		public static bool RenderingUsesPatterns(string rendering)
		{
			return rendering.Contains("*");
		}

		/// <summary>
		/// Splits "rendering (note)" into the rendering and its note. Throws ArgumentException
		/// for an entry whose parentheses do not close it.
		/// </summary>
		public static string RemoveNotesFromRenderingEntry(string entry, out string notes)
		{
			notes = "";
			int open = entry.IndexOf('(');
			int close = entry.IndexOf(')');
			if (open < 0 && close < 0)
				return entry.Trim();
			if (open < 0 || close != entry.Length - 1 || entry.IndexOf('(', open + 1) >= 0 || close < open)
				throw new ArgumentException("A rendering may only end in a note in parentheses: " + entry);
			notes = entry.Substring(open + 1, close - open - 1).Trim();
			return entry.Substring(0, open).Trim();
		}

		public TermRendering Clone()
		{
			var clone = (TermRendering)MemberwiseClone();
			clone.entries = new List<string>(entries);
			clone.Changes = new List<TermRenderingChange>(Changes);
			clone.Denials = new List<int>(Denials);
			clone.RenderingMatcherInternal = null;
			return clone;
		}
	}

	/// <summary>What finds a term's renderings in text (made from the rendering by the code that matches text)</summary>
	public interface IRenderingMatcher
	{
	}

	/// <summary>A change of a term's renderings: the entries before and after, who made it and when.</summary>
	public class TermRenderingChange
	{
		public TermRenderingChange()
		{
		}

		public TermRenderingChange(IEnumerable<string> before, IEnumerable<string> after, string description, ScrText scrText)
		{
			Before = string.Join("||", before);
			After = string.Join("||", after);
			Description = description;
			UserName = scrText.User.Name;
			DateTime = DateTimeOffset.Now;
		}

		public string Before { get; set; }
		public string After { get; set; }
		public string Description { get; set; }

		[XmlAttribute]
		public string UserName { get; set; }

		[XmlIgnore]
		public DateTimeOffset DateTime { get; set; }

		[XmlAttribute("Date")]
		public string DateStr
		{
			get { return DateTime.ToString("o", CultureInfo.InvariantCulture); }
			set { DateTime = DateTimeOffset.Parse(value, CultureInfo.InvariantCulture); }
		}
	}
}
