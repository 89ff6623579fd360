/*
 * Models a Scripture Burrito metadata.json as plain classes that Json.NET writes and reads with
 * camelCase names, null values left out, and converters for versions and language codes.
 * SBMetadata is the root: a new one carries defaults for format, meta and type, and the project
 * constructor fills in identification, confidentiality, language and flavor from the project's
 * settings. Fixed vocabularies are EnumType classes whose EnumWrapper fields hold the JSON
 * strings. Serialize and DeserializeBurrito share one settings object, so the names written are
 * the names read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using PtxUtils;

namespace Paratext.ScriptureBurrito.Metadata
{
	/// <summary>
	/// The metadata.json of a Scripture Burrito: what the burrito is, whose it is, and the
	/// ingredients (files) it holds, keyed by their path in the burrito.
	/// </summary>
	public sealed class SBMetadata
	{
		/// <summary>
		/// With NullValueHandling.Ignore, unset properties such as Agencies or a null Revision are
		/// left out of the file rather than written as null.
		/// </summary>
		private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
			NullValueHandling = NullValueHandling.Ignore,
			Formatting = Formatting.Indented,
			Converters = { new Newtonsoft.Json.Converters.VersionConverter(), new LanguageCodeConverter() }
		};

		public string Format { get; set; } = "scripture burrito";
		public Meta Meta { get; set; } = new Meta();
		public Dictionary<string, IdAuthority> IdAuthorities { get; set; } = new Dictionary<string, IdAuthority>();
		public Identification Identification { get; set; } = new Identification();
		public bool Confidential { get; set; }
		public Language[] Languages { get; set; }
		public SBType Type { get; set; } = new SBType();
		public Copyright Copyright { get; set; }
		public Agency[] Agencies { get; set; }
		public TargetArea[] TargetAreas { get; set; }
		public Relationship[] Relationships { get; set; }
		public Dictionary<string, Name> LocalizedNames { get; set; } = new Dictionary<string, Name>();
		public Dictionary<string, Ingredient> Ingredients { get; set; } = new Dictionary<string, Ingredient>();

		public SBMetadata() { }

		/// <summary>Metadata of a project: its id, names, language, USFM version and project type</summary>
		public SBMetadata(ScrText scrText)
		{
			// A project with no language ID is tagged "und".
			var code = new LanguageCode(scrText.Settings.LanguageID?.Id ?? "und");
			// The "ptx" entry maps the project's GUID to a revision with no revision number and
			// the current UTC time in round-trip ("o") form.
			Identification.Primary["ptx"] = new ProjectId(scrText.Guid.ToString(), null, DateTime.UtcNow.ToString("o"));
			Identification.Name = new LocalizedText(code, scrText.FullName);
			Identification.Abbreviation = new LocalizedText(code, scrText.Name);
			// Every visibility other than Public counts as confidential.
			Confidential = scrText.Settings.Visibility != ProjectVisibility.Public;
			Languages = new[] { new Language { Tag = code, Name = new LocalizedText(code, scrText.Settings.LanguageName) } };
			// The nested type and flavor objects already exist from their initializers, so setting
			// values on this flavor changes this metadata.
			var flavor = Type.FlavorType.Flavor;
			// Only the Usfm3 setting selects Version3; every other setting falls back to Version2.
			flavor.UsfmVersion = new Version(scrText.Settings.UsfmVersion == UsfmVersionOption.Usfm3 ? UsfmVersionType.Version3.ToString() : UsfmVersionType.Version2.ToString());
			// TransliterationWithEncoder is mapped explicitly. Any other type lowercases the first
			// letter of its internal value, so an internal value of "Daughter" would become
			// "daughter".
			flavor.ProjectType = new EnumWrapper<ProjectBaseType>(
				scrText.Settings.TranslationInfo.Type == ProjectType.TransliterationWithEncoder ? "transliterationEncoder"
				: char.ToLowerInvariant(scrText.Settings.TranslationInfo.Type.InternalValue[0]) + scrText.Settings.TranslationInfo.Type.InternalValue.Substring(1));
		}

		/// <summary>Writes the metadata as JSON to the project-relative path</summary>
		public void Serialize(ScrText scrText, string relPath)
		{
			// The path is taken relative to the project folder, and an existing file there is
			// overwritten.
			File.WriteAllText(Path.Combine(scrText.Directory, relPath), JsonConvert.SerializeObject(this, settings));
		}

		/// <summary>Reads metadata JSON; throws when it is not valid</summary>
		public static SBMetadata DeserializeBurrito(TextReader reader)
		{
			// The whole reader is read into memory. Properties missing from the JSON keep their
			// initializer defaults, so a file without "format" still yields "scripture burrito".
			return JsonConvert.DeserializeObject<SBMetadata>(reader.ReadToEnd(), settings);
		}
	}

	public sealed class BurritoVersion : EnumType
	{
		public static readonly EnumWrapper<BurritoVersion> Release10 = new EnumWrapper<BurritoVersion>("1.0.0");
	}

	public sealed class Meta
	{
		public EnumWrapper<BurritoVersion> Version { get; set; } = BurritoVersion.Release10;
		public string Category { get; set; } = "source";
		public string DefaultLocale { get; set; } = "en";
		/// <summary>
		/// This is set when the object is constructed. A file that has dateCreated replaces it, but
		/// without one the value is the time of reading.
		/// </summary>
		public string DateCreated { get; set; } = DateTime.UtcNow.ToString("o");
	}

	/// <summary>An authority that gives out the ids of Identification (e.g. "ptx")</summary>
	public sealed class IdAuthority
	{
		public string Id { get; set; }
		public LocalizedText Name { get; set; }

		public IdAuthority() { }

		public IdAuthority(string id, string name)
		{
			Id = id;
			// The authority's name is always tagged as English.
			Name = new LocalizedText(LanguageCode.English, name);
		}
	}

	/// <summary>One revision of a project in an id authority</summary>
	public sealed class ProjectRevision
	{
		public string Revision { get; set; }
		public string Timestamp { get; set; }
	}

	/// <summary>A project's id in an id authority, mapped to its revision</summary>
	public sealed class ProjectId : Dictionary<string, ProjectRevision>
	{
		public ProjectId() { }

		public ProjectId(string id, string revision, string timestamp)
		{
			Add(id, new ProjectRevision { Revision = revision, Timestamp = timestamp });
		}
	}

	public sealed class Identification
	{
		public Dictionary<string, ProjectId> Primary { get; set; } = new Dictionary<string, ProjectId>();
		public Dictionary<string, ProjectId[]> Upstream { get; set; }
		public LocalizedText Name { get; set; }
		public LocalizedText Abbreviation { get; set; }

		/// <summary>The primary ids and the latest upstream id of each authority</summary>
		public Dictionary<string, ProjectId> GetIds()
		{
			// Working on a copy leaves Primary unchanged. An authority that appears in both keeps
			// its primary id.
			var ids = new Dictionary<string, ProjectId>(Primary);
			// A null Upstream counts as empty. Each authority contributes its first entry, and
			// empty arrays are skipped. Example: Primary {ptx}, Upstream {ptx: [a], x: [b, c]}
			// gives {ptx from Primary, x: b}.
			foreach (var kvp in Upstream ?? new Dictionary<string, ProjectId[]>())
				if (!ids.ContainsKey(kvp.Key) && kvp.Value.Length > 0)
					ids[kvp.Key] = kvp.Value[0];
			return ids;
		}
	}

	public sealed class ScriptDirectionType : EnumType
	{
		public static readonly EnumWrapper<ScriptDirectionType> LTR = new EnumWrapper<ScriptDirectionType>("ltr");
		public static readonly EnumWrapper<ScriptDirectionType> RTL = new EnumWrapper<ScriptDirectionType>("rtl");
	}

	public sealed class Language
	{
		public LanguageCode Tag { get; set; }
		public LocalizedText Name { get; set; }
		public EnumWrapper<ScriptDirectionType> ScriptDirection { get; set; }
	}

	public sealed class FlavorType : EnumType
	{
		public static readonly EnumWrapper<FlavorType> Scripture = new EnumWrapper<FlavorType>("scripture");
	}

	public sealed class SBType
	{
		/// <summary>
		/// Together with ScriptureFlavorType's own defaults, a new SBMetadata always has
		/// type.flavorType.flavor ready to fill in.
		/// </summary>
		public ScriptureFlavorType FlavorType { get; set; } = new ScriptureFlavorType();
	}

	public sealed class ScriptureFlavorType
	{
		public EnumWrapper<FlavorType> Name { get; set; } = FlavorType.Scripture;
		public ScriptureFlavor Flavor { get; set; } = new ScriptureFlavor();
	}

	public sealed class ProjectBaseType : EnumType
	{
		public static readonly EnumWrapper<ProjectBaseType> Standard = new EnumWrapper<ProjectBaseType>("standard");
		public static readonly EnumWrapper<ProjectBaseType> Auxiliary = new EnumWrapper<ProjectBaseType>("auxiliary");
		public static readonly EnumWrapper<ProjectBaseType> BackTranslation = new EnumWrapper<ProjectBaseType>("backTranslation");
		public static readonly EnumWrapper<ProjectBaseType> Daughter = new EnumWrapper<ProjectBaseType>("daughter");
		public static readonly EnumWrapper<ProjectBaseType> StudyBible = new EnumWrapper<ProjectBaseType>("studyBible");
		public static readonly EnumWrapper<ProjectBaseType> StudyBibleAdditions = new EnumWrapper<ProjectBaseType>("studyBibleAdditions");
		public static readonly EnumWrapper<ProjectBaseType> TransliterationManual = new EnumWrapper<ProjectBaseType>("transliterationManual");
		public static readonly EnumWrapper<ProjectBaseType> TransliterationEncoder = new EnumWrapper<ProjectBaseType>("transliterationEncoder");
	}

	public sealed class TranslationType : EnumType
	{
		public static readonly EnumWrapper<TranslationType> New = new EnumWrapper<TranslationType>("new");
		public static readonly EnumWrapper<TranslationType> First = new EnumWrapper<TranslationType>("firstTranslation");
		public static readonly EnumWrapper<TranslationType> Revision = new EnumWrapper<TranslationType>("revision");
		public static readonly EnumWrapper<TranslationType> StudyOrHelp = new EnumWrapper<TranslationType>("studyOrHelpMaterial");
	}

	public sealed class AudienceType : EnumType
	{
		public static readonly EnumWrapper<AudienceType> Children = new EnumWrapper<AudienceType>("children");
		public static readonly EnumWrapper<AudienceType> Basic = new EnumWrapper<AudienceType>("basic");
		public static readonly EnumWrapper<AudienceType> Common = new EnumWrapper<AudienceType>("common");
		public static readonly EnumWrapper<AudienceType> CommonLiterary = new EnumWrapper<AudienceType>("commonLiterary");
		public static readonly EnumWrapper<AudienceType> Literary = new EnumWrapper<AudienceType>("literary");
		public static readonly EnumWrapper<AudienceType> Liturgical = new EnumWrapper<AudienceType>("liturgical");
	}

	public sealed class ScriptureFlavor
	{
		public string Name { get; set; } = "textTranslation";
		public Version UsfmVersion { get; set; }
		public EnumWrapper<TranslationType> TranslationType { get; set; }
		public EnumWrapper<AudienceType> Audience { get; set; }
		public EnumWrapper<ProjectBaseType> ProjectType { get; set; }
	}

	/// <summary>Book names of one book in a locale (localizedNames "book-xxx" entries)</summary>
	public sealed class Name
	{
		public LocalizedText Short { get; set; }
		public LocalizedText Abbr { get; set; }
		public LocalizedText Long { get; set; }

		public Name() { }

		/// <summary>
		/// Only the short name is always set. A null abbreviation or long name stays null and is
		/// left out when written.
		/// </summary>
		public Name(LanguageCode locale, string shortName, string abbr, string longName)
		{
			Short = new LocalizedText(locale, shortName);
			Abbr = abbr == null ? null : new LocalizedText(locale, abbr);
			Long = longName == null ? null : new LocalizedText(locale, longName);
		}
	}

	public sealed class TargetArea
	{
		public EnumWrapper<CountryCode> Code { get; set; }
		public LocalizedText Name { get; set; }

		public TargetArea() { }

		public TargetArea(EnumWrapper<CountryCode> code, LocalizedText name)
		{
			Code = code;
			Name = name;
		}
	}

	public sealed class ChecksumType : EnumType
	{
		public static readonly EnumWrapper<ChecksumType> MD5 = new EnumWrapper<ChecksumType>("md5");
	}

	public sealed class IngredientRole : EnumType
	{
		public static readonly EnumWrapper<IngredientRole> Localedata = new EnumWrapper<IngredientRole>("x-localedata");
		public static readonly EnumWrapper<IngredientRole> Versification = new EnumWrapper<IngredientRole>("versification");
		public static readonly EnumWrapper<IngredientRole> VersificationOld = new EnumWrapper<IngredientRole>("x-versification");
	}

	/// <summary>One file of the burrito</summary>
	public sealed class Ingredient
	{
		public Dictionary<EnumWrapper<ChecksumType>, string> Checksum { get; set; } = new Dictionary<EnumWrapper<ChecksumType>, string>();
		public string MimeType { get; set; }
		public long Size { get; set; }
		public Scope Scope { get; set; }
		public EnumWrapper<IngredientRole> Role { get; set; }

		/// <summary>Marks the ingredient as holding the whole of one book</summary>
		public void SetBookScope(string bookId)
		{
			// The book id is mapped to an empty array of ranges. Any earlier scope is replaced,
			// not extended.
			Scope = new Scope { { bookId, new string[0] } };
		}
	}
}
