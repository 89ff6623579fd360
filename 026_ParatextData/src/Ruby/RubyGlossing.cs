using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Paratext.Data.Ruby
{
	/// <summary>How a base text is glossed.</summary>
	public enum MeaningStatusType
	{
		Normal,
		NeverGloss
	}

	/// <summary>One meaning of a base text: its glosses (one per part of the base text, written "a:b" in the text).</summary>
	public class RubyMeaning
	{
		public RubyMeaning(string text, bool isReadOnly = false)
		{
			Text = text;
			IsReadOnly = isReadOnly;
		}

		public string Text { get; }
		public string[] Glosses => UsfmToken.ParseRubyGlosses(Text, false);
		public bool IsReadOnly { get; }
		/// <summary>How often the meaning is used in the text of the project.</summary>
		public int OccursCount { get; set; }
	}

	/// <summary>A base text and its meanings.</summary>
	public class RubyInfo
	{
		public RubyInfo(string baseText)
		{
			BaseText = baseText;
		}

		public string BaseText { get; }
		public List<RubyMeaning> Meanings { get; } = new List<RubyMeaning>();
		public MeaningStatusType Status { get; set; }
	}

	/// <summary>A meaning with its place among the meanings of its base text.</summary>
	public class OrderedMeaning
	{
		public OrderedMeaning(RubyMeaning meaning, int originalIndex)
		{
			Meaning = meaning;
			OriginalIndex = originalIndex;
		}

		public RubyMeaning Meaning { get; }
		public int OriginalIndex { get; }
		public int OccursCount => Meaning.OccursCount;
	}

	/// <summary>Where in a text a base text starts (Ruby null: a character that has no glosses yet).</summary>
	public class RubyLocation
	{
		public RubyLocation(int offset, RubyInfo ruby)
		{
			Offset = offset;
			Ruby = ruby;
		}

		public int Offset { get; }
		public RubyInfo Ruby { get; }
	}

	/// <summary>
	/// The ruby glosses of a project (file RubyGlosses.xml): for each base text the meanings used with it in the text
	/// (\rb base|gloss\rb*), with how often each is used.
	/// </summary>
	public class RubyGlossing
	{
		public const string FileName = "RubyGlosses.xml";
		private static readonly Regex rubyInText = new Regex(@"\\rb\s+([^|\\]+)\|(?:gloss=""([^""]*)""|([^\\]*))\\rb\*", RegexOptions.Compiled);

		private readonly ScrText scrText;
		private Dictionary<string, RubyInfo> rubies;

		public RubyGlossing(ScrText scrText)
		{
			this.scrText = scrText;
		}

		private Dictionary<string, RubyInfo> Rubies
		{
			get { return rubies ?? (rubies = Load()); }
		}

		/// <summary>True when the project has any base text with a meaning.</summary>
		public static bool HasGlosses(ScrText scrText)
		{
			return scrText.RubyGlossing.Rubies.Values.Any(r => r.Meanings.Count > 0);
		}

		/// <summary>Makes the glosses file from the glosses in the text of the project when there is none.</summary>
		public static void EnsureFileExists(ScrText scrText)
		{
			if (scrText.FileManager.Exists(FileName))
				return;
			RubyGlossing glossing = scrText.RubyGlossing;
			glossing.rubies = new Dictionary<string, RubyInfo>();
			foreach (int bookNum in scrText.Settings.BooksPresentSet.SelectedBookNumbers)
			{
				foreach (Match match in rubyInText.Matches(scrText.GetText(bookNum)))
					glossing.AddOccurrence(match.Groups[1].Value.Trim(), (match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value).Trim());
			}
			glossing.Save();
		}

		private void AddOccurrence(string baseText, string gloss)
		{
			RubyInfo ruby = GetOrAddRuby(baseText);
			RubyMeaning meaning = ruby.Meanings.FirstOrDefault(m => m.Text == gloss);
			if (meaning == null)
				ruby.Meanings.Add(meaning = new RubyMeaning(gloss));
			meaning.OccursCount++;
		}

		private RubyInfo GetOrAddRuby(string baseText)
		{
			RubyInfo ruby;
			if (!Rubies.TryGetValue(baseText, out ruby))
				Rubies[baseText] = ruby = new RubyInfo(baseText);
			return ruby;
		}

		public RubyInfo GetRuby(string baseText)
		{
			RubyInfo ruby;
			return Rubies.TryGetValue(baseText, out ruby) ? ruby : null;
		}

		public int MeaningCount(string baseText)
		{
			return GetRuby(baseText)?.Meanings.Count ?? 0;
		}

		public RubyMeaning GetMeaning(string baseText, int index)
		{
			return GetRuby(baseText).Meanings[index];
		}

		/// <summary>The meanings of the base text, the most used first.</summary>
		public IEnumerable<OrderedMeaning> GetMeaningsByCount(string baseText)
		{
			RubyInfo ruby = GetRuby(baseText);
			if (ruby == null)
				return Enumerable.Empty<OrderedMeaning>();
			return ruby.Meanings.Select((m, i) => new OrderedMeaning(m, i)).OrderByDescending(m => m.OccursCount).ThenBy(m => m.OriginalIndex);
		}

		/// <summary>
		/// A gloss for a base text: its most used meaning, else the glosses of the known base texts it is made of
		/// (joined by ':'); empty when a part is unknown.
		/// </summary>
		public string GuessGloss(string baseText)
		{
			OrderedMeaning best = GetMeaningsByCount(baseText).FirstOrDefault();
			if (best != null)
				return best.Meaning.Text;
			var parts = new List<string>();
			foreach (RubyLocation location in FindRubyLocationsInText(baseText))
			{
				if (location.Ruby == null || location.Ruby.BaseText == baseText)
					return "";
				parts.Add(GetMeaningsByCount(location.Ruby.BaseText).FirstOrDefault()?.Meaning.Text ?? "");
			}
			return parts.Any(p => p == "") ? "" : string.Join(":", parts);
		}

		/// <summary>
		/// The places in the text where a known base text starts (the longest one that fits), and the letters of
		/// ideographic scripts not in one, in the order of the text.
		/// </summary>
		public IEnumerable<RubyLocation> FindRubyLocationsInText(string text)
		{
			List<RubyInfo> known = Rubies.Values.Where(r => r.Status != MeaningStatusType.NeverGloss && r.Meanings.Count > 0)
				.OrderByDescending(r => r.BaseText.Length).ToList();
			for (int i = 0; i < text.Length;)
			{
				RubyInfo ruby = known.FirstOrDefault(r => string.CompareOrdinal(text, i, r.BaseText, 0, r.BaseText.Length) == 0);
				if (ruby != null)
				{
					yield return new RubyLocation(i, ruby);
					i += ruby.BaseText.Length;
					continue;
				}
				if (CharUnicodeInfo.GetUnicodeCategory(text[i]) == UnicodeCategory.OtherLetter)
					yield return new RubyLocation(i, null);
				i++;
			}
		}

		private Dictionary<string, RubyInfo> Load()
		{
			var result = new Dictionary<string, RubyInfo>();
			if (!scrText.FileManager.Exists(FileName))
				return result;
			foreach (XElement element in XElement.Parse(scrText.FileManager.ReadAllText(FileName)).Elements("Ruby"))
			{
				var ruby = new RubyInfo((string)element.Attribute("Base"));
				string status = (string)element.Attribute("Status");
				if (status != null)
					ruby.Status = (MeaningStatusType)Enum.Parse(typeof(MeaningStatusType), status);
				foreach (XElement meaningElement in element.Elements("Meaning"))
				{
					ruby.Meanings.Add(new RubyMeaning((string)meaningElement.Attribute("Text"), (bool?)meaningElement.Attribute("ReadOnly") ?? false)
						{ OccursCount = (int?)meaningElement.Attribute("Count") ?? 0 });
				}
				result[ruby.BaseText] = ruby;
			}
			return result;
		}

		private void Save()
		{
			var root = new XElement("RubyGlosses", Rubies.Values.Select(r => new XElement("Ruby",
				new XAttribute("Base", r.BaseText),
				r.Status == MeaningStatusType.Normal ? null : new XAttribute("Status", r.Status),
				r.Meanings.Select(m => new XElement("Meaning", new XAttribute("Text", m.Text), new XAttribute("Count", m.OccursCount),
					m.IsReadOnly ? new XAttribute("ReadOnly", true) : null)))));
			scrText.FileManager.WriteAllText(FileName, root.ToString());
		}
	}
}
