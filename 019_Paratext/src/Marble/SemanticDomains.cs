using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Paratext.Marble
{
	/// <summary>
	/// The semantic domains of a dictionary (research data), read from its "SemanticDomains.xml": nested Domain
	/// elements (attributes Id, Prefix, Range) with a Name element per language (attribute LanguageCode).
	/// </summary>
	public class SemanticDomains
	{
		public const string FileName = "SemanticDomains.xml";
		private readonly List<Domain> rootDomains;
		private readonly Dictionary<string, Domain> domainsById = new Dictionary<string, Domain>();
		private readonly HashSet<string> usedDomainIds;

		/// <param name="root">the SemanticDomains element</param>
		/// <param name="entries">the dictionary's entries (whose meanings name the domains)</param>
		public SemanticDomains(XElement root, IEnumerable<Lexicon_Entry> entries)
		{
			usedDomainIds = new HashSet<string>(entries.SelectMany(e => e.BaseForms).SelectMany(b => b.LEXMeanings)
				.SelectMany(m => m.LEXDomains.Concat(m.LEXSubDomains)));
			rootDomains = root.Elements("Domain").Select(d => new Domain(this, null, d)).ToList();
		}

		/// <summary>The top domains</summary>
		public IEnumerable<SemanticDomain> GetRootDomains() => rootDomains;

		/// <summary>The domain with this id, null when there is none</summary>
		public SemanticDomain GetDomain(string domainId) =>
			domainId != null && domainsById.TryGetValue(domainId, out Domain domain) ? domain : null;

		private sealed class Domain : SemanticDomain
		{
			private readonly SemanticDomains domains;
			private readonly Dictionary<string, string> names;
			private readonly List<Domain> subDomains;

			public Domain(SemanticDomains domains, Domain parent, XElement element)
			{
				this.domains = domains;
				Parent = parent;
				DomainId = (string)element.Attribute("Id") ?? "";
				Prefix = (string)element.Attribute("Prefix") ?? "";
				DomainRange = (string)element.Attribute("Range") ?? "";
				names = element.Elements("Name").GroupBy(n => (string)n.Attribute("LanguageCode") ?? "")
					.ToDictionary(g => g.Key, g => g.First().Value);
				domains.domainsById[DomainId] = this;
				subDomains = element.Elements("Domain").Select(d => new Domain(domains, this, d)).ToList();
			}

			public SemanticDomain Parent { get; }
			public bool HasSubDomains => subDomains.Count > 0;
			public bool HasEntries => domains.usedDomainIds.Any(InDomain);
			public string Prefix { get; }
			public string DomainId { get; }
			public string DomainRange { get; }

			/// <summary>True for this domain's id and the ids of its sub-domains</summary>
			public bool InDomain(string domain) => domain != null && domain.StartsWith(DomainId, System.StringComparison.Ordinal);

			/// <summary>The name in the language, else the English one, else any</summary>
			public string GetDisplayName(string languageId) =>
				names.TryGetValue(languageId ?? "", out string name) || names.TryGetValue("en", out name) ? name : names.Values.FirstOrDefault() ?? DomainId;

			public IEnumerable<SemanticDomain> GetSubDomains() => subDomains;
		}
	}
}
