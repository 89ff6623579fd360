/*
 * Wraps one metadata XML document and exposes its parts as properties that re-query the XML on
 * each read. The Create factories turn any XML input into a string and parse it. When the
 * type/medium element reads "text", they return a TextDBLMetadata instead. Wrapper classes
 * (ManifestResource, Name, Publication, PublicationContent) hold a live XElement, so their setters
 * edit that tree directly. The extension class turns any element into nested dictionaries and
 * lists, which each wrapper's ToDictionary returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Paratext.Data.Archiving;
using Paratext.Data;
using PtxUtils;
using SIL.Xml;

namespace Paratext.Data.DBLServices
{
   public class DBLMetadata
   {
      public const string versionBestCompatibility = "2.2.1";
      public const string bundleReleaseFolder = "release";
      public const string bundleSourceFolder = "source";
      public const string sourceZipRole = "sourceZip";
      public const string sourceFileRole = "sourceFile";

      public const string typeMediumParatextZipResource = "paratextZipResource";
      public const string typeMediumText = "text";
      public const string typeMediumAudio = "audio";
      public const string typeMediumPrint = "print";

      protected string metadataStr;
      /// <summary>
      /// Two parses of the same XML text: metadata serves the LINQ-to-XML XPath queries and
      /// ToString, while doc serves the key lookups made through GetKeyValue.
      /// </summary>
      protected XDocument metadata;
      protected XmlDocument doc;

      #region Sub-Classes

      public interface IContributor
      {
         string Uid { get; }
         string Name { get; }
         bool Content { get; }
         bool Publication { get; }
         bool Management { get; }
         bool Finance { get; }
         bool Qa { get; }
      }

      private class Contributor: IContributor
      {
         /// <summary>
         /// Each flag is true only when its child element exists and its text, lowercased
         /// invariantly, equals exactly "true". So "TRUE" gives true, but " true" or a missing
         /// element gives false; a missing uid or name stays null.
         /// </summary>
         internal static Contributor Create(XElement contributor)
         {
            return new Contributor
            {
               Uid = contributor.Element("uid")?.Value,
               Name = contributor.Element("name")?.Value,
               Content = contributor.Element("content")?.Value.ToLowerInvariant() == "true",
               Publication = contributor.Element("publication")?.Value.ToLowerInvariant() == "true",
               Management = contributor.Element("management")?.Value.ToLowerInvariant() == "true",
               Finance = contributor.Element("finance")?.Value.ToLowerInvariant() == "true",
               Qa = contributor.Element("qa")?.Value.ToLowerInvariant() == "true",
            };
         }

         public string Uid { get; private set; }
         public string Name { get; private set; }
         public bool Content { get; private set; }
         public bool Publication { get; private set; }
         public bool Management { get; private set; }
         public bool Finance { get; private set; }
         public bool Qa { get; private set; }
      }

      public interface IRightsholder
      {
         string Uid { get; }
         string Name { get; }
         string NameLocal { get; }
         string Abbr { get; }
         string Url { get; }
      }

      #endregion

      public const string dblCompatiblePublicationCanonPrefix = "p";

      #region Factory Methods

      public static DBLMetadata Create(XElement metadata) => Create(metadata.ToString());
      public static DBLMetadata Create(XDocument metadata) => Create(metadata.ToString());
      public static DBLMetadata Create(XmlDocument metadata) => Create(metadata.OuterXml);

      /// <summary>
      /// Parses once to read the medium; for "text" it builds a TextDBLMetadata from the parsed
      /// XDocument, which serializes and parses the XML again. Any other medium, including a
      /// missing one (null), returns the first instance. Malformed XML throws from the parse.
      /// </summary>
      public static DBLMetadata Create(string metadata)
      {
         var result = new DBLMetadata(metadata);
         return (result.TypeMedium == typeMediumText)
            ? new TextDBLMetadata(result.metadata)
            : result;
      }

      #endregion

      #region Private Constructors

      internal DBLMetadata(XmlDocument metadata) : this(metadata.OuterXml)
      { }

      internal DBLMetadata(XDocument metadata) : this(metadata.ToString())
      { }

      /// <summary>
      /// Both XDocument.Parse and XmlDocument.LoadXml throw XmlException on malformed text, so a
      /// constructed instance always has both fields filled from the same input.
      /// </summary>
      internal DBLMetadata(string metadata)
      {
         this.metadata = XDocument.Parse(metadata);

         doc = new XmlDocument();
         doc.LoadXml(metadata);
      }

      #endregion

      #region Helper Methods

      /// <summary>
      /// Returns the XPathValue of the pair found for the key in doc, or null when the lookup
      /// returns null.
      /// </summary>
      public string GetKeyValue(string metadataKey)
      {
         return DBLMetadataKeyServices.GetKeyValuePair(doc, metadataKey)?.XPathValue;
      }

      #endregion

      #region Public Methods

      public override string ToString() => metadata.ToString();

      #endregion

      #region Public Properties
      /// <summary>
      /// Parsed on every read; int.Parse throws when the revision value is null or not an integer.
      /// </summary>
      public HexId Id => HexId.FromStr(GetKeyValue("id"));
      public int Revision => int.Parse(GetKeyValue("revision"));

      // Identification
      public string IdentificationName => GetKeyValue("nameCommon");
      public string IdentificationSystemIdPtreg => GetKeyValue("idPtreg");

      // Type
      public string Version => GetKeyValue("typeVersion");
      /// <summary>
      /// Read directly from the XDocument rather than through a key lookup, so it is null when the
      /// element is absent; Create relies on this to choose the subclass.
      /// </summary>
      public string TypeMedium => metadata.XPathSelectElement("/DBLMetadata/type/medium")?.Value;

      // Language
      public string LanguageName => GetKeyValue("languageName");
      public string LanguageIso => GetKeyValue("languageCode");

      // Status
      public string ArchiveStatusComment => GetKeyValue("comments");
      public string ArchivedDate => GetKeyValue("dateUpdated");

      // Manifest Resources
      public IEnumerable<IManifestResource> ManifestResources =>
         metadata.XPathSelectElements("/DBLMetadata/manifest//resource").Select(r => (IManifestResource)new ManifestResource(r));

      // Names
      public IDictionary<string, Name> Names =>
         metadata.XPathSelectElements("/DBLMetadata/names/name").Select(n => new Name(n)).ToDictionary(n => n.Id);

      // Agencies
      public IEnumerable<IRightsholder> AgenciesRightsHolders => metadata.XPathSelectElements("/DBLMetadata/agencies/rightsHolder").Select(CreateDBLOrg);

      /// <summary>
      /// Maps each child element of a rightsHolder to a field; absent children leave that field
      /// null.
      /// </summary>
      private static DBLOrg CreateDBLOrg(XElement rh)
      {
         return new DBLOrg
         {
            Uid = rh.Element("uid")?.Value,
            Abbr = rh.Element("abbr")?.Value,
            Name = rh.Element("name")?.Value,
            NameLocal = rh.Element("nameLocal")?.Value,
            Url = rh.Element("url")?.Value,
         };
      }

      /// <summary>
      /// The query is lazy, so contributors are read from the document each time the sequence is
      /// enumerated.
      /// </summary>
      public IEnumerable<IContributor> AgenciesContributors => metadata.XPathSelectElements("/DBLMetadata/agencies/contributor").Select(Contributor.Create);

      // Publications
      public IEnumerable<IPublication> Publications =>
         metadata.XPathSelectElements("/DBLMetadata/publications/publication").Select(r => (IPublication)new Publication(r));

      // Raw Data
      public IDictionary<string, object> DeserializeData() => DBLMetadataXElementExtensions.DeserializeData(metadata.Root, null);


      #endregion

   }

   #region Extensions

   public static class DBLMetadataXElementExtensions
   {
      #region Public

      public static IDictionary<string, Object> DeserializeData(XElement data, Func<string, string> deserializeString)
         => DeserializeData(data.ToDictionary(), deserializeString);

      /// <summary>
      /// Rebuilds the element tree recursively, copying attributes and non-element nodes; LINQ to
      /// XML clones nodes that already have a parent, so the result is detached from the source.
      /// </summary>
      public static XElement NormalizedClone(this XElement element)
      {
         return new XElement(
            element.Name,
            element.Attributes(),
            element.Nodes().Select(n => (n is XElement) ? NormalizedClone((XElement)n) : n));
      }

      /// <summary>
      /// Round-trips through text: element to string, through XDocument.Parse, then LoadXml; a null
      /// element gives null.
      /// </summary>
      public static XmlDocument XElementToXmlDocument(this XElement element)
      {
         if (element == null)
            return null;
         var doc = new XmlDocument();
         doc.LoadXml(XDocument.Parse(element.ToString()).ToString());
         return doc;
      }

      /// <summary>
      /// A null document gives null; otherwise the document's markup text is parsed into a new
      /// element.
      /// </summary>
      public static XElement XmlDocumentToXElement(this XmlDocument doc)
      {
         if (doc == null)
            return null;
         return XElement.Parse(doc.InnerXml);
      }

      #endregion

      #region Private

      // This is here because Dictionary<string, dynamic>() will produce faulty results. Null != null in that case.
      private static IDictionary<string, object> _emptyDictObj;
      /// <summary>
      /// Built once on first use; an attribute-less, childless element yields only the keys _name,
      /// _xml and _attribs, so this count is 3 and GetNewValue uses it as its threshold.
      /// </summary>
      private static IDictionary<string, object> EmptyDictObj
      {
         get
         {
            if (_emptyDictObj != null)
               return _emptyDictObj;
            _emptyDictObj = new XElement("empty").ToDictionary();
            return _emptyDictObj;
         }
      }

      // Creates an "object model" for "free" from any XML
      private static IDictionary<string, Object> ToDictionary(this XElement element)
      {
         // Fixed keys come first; each attribute then adds "@name" plus an entry in _attribs.
         // Children add _items and one key per child name. For <a x="1"><b/><b/><c/></a>:
         // "@x"="1", "b" = list of both b elements, "c" = the c element, _items = all three in
         // order.
         var result = new Dictionary<string, Object>
         {
            ["_name"] = element.Name.ToString(),
            ["_xml"] = StringUtils.GetNonEmptyString(new[] { element.GetInnerXml(), element.GetInnerText() })
         };
         var attribs = new List<IDictionary<string, string>>();
         foreach (var attrib in element.Attributes())
         {
            result[$"@{attrib.Name}"] = attrib.Value;
            attribs.Add(new Dictionary<string, string>
            {
               {"name", attrib.Name.ToString() },
               {"value", attrib.Value }
            });
         }
         result["_attribs"] = attribs;

         // An element with no child elements stops here, so it has only the fixed keys and its
         // attribute keys.
         if (!element.Elements().Any())
            return result;

         foreach (var child in element.Elements())
         {
            // _items collects every child in document order; it is cast to List<XElement>, so that
            // key must hold such a list.
            var items = (List<XElement>)((IDictionary<string, object>)result).Get("_items", new List<XElement>(), true);
            items.Add(child);

            var key = child.Name.ToString();
            // The first child with a name is stored as a single XElement; a second one turns the
            // value into a list holding both, and later ones are appended.
            var value = ((IReadOnlyDictionary<string, object>)result).Get(key, null);
            if (value == null)
            {
               result[key] = child;
               continue;
            }

            if (!(value is IList<XElement> list))
            {
               list = new List<XElement> { value as XElement };
               result[key] = list;
            }

            list.Add(child);
         }

         return result;
      }

      /// <summary>
      /// XElement values become a nested dictionary or plain text via GetNewValue; lists of
      /// elements, including _items, become lists. Filtered strings go through deserializeString,
      /// and anything else, such as the _attribs list, is copied as is.
      /// </summary>
      private static IDictionary<string, object> DeserializeData(IDictionary<string, Object> data, 
         Func<string, string> deserializeString)
      {
         if (data == null)
            return null;

         var result = new Dictionary<string, Object>();
         foreach (var key in data.Keys.ToArray())
         {
            var value = data[key];
            if (value is XElement)
            {
               var newObj = DeserializeData(value as XElement, deserializeString);
               result[key] = GetNewValue(newObj, value as XElement);
            }
            else if (value is IList<XElement>)
               result[key] = DeserializeData(value as IList<XElement>, deserializeString);
            else if (value is string &&
                     deserializeString != null &&
                     !key.StartsWith("_", StringComparison.Ordinal) &&
                     key != "xhtml"
            )
            {
               result[key] = deserializeString((string)value);
            }
            else
               result[key] = value;
         }
         return result;
      }

      private static object GetNewValue(IDictionary<string, Object> newObj, XElement element)
      {
         return (newObj == null || newObj.Count <= EmptyDictObj.Count) // No element nodes?
            ? element.Value
            : newObj;
      }

      /// <summary>
      /// Maps each element, in order, to its dictionary or to its text when it has no attributes or
      /// children.
      /// </summary>
      public static IList<object> DeserializeData(IList<XElement> list, Func<string, string> deserializeString)
      {
         var result = new List<object>();
         foreach (var element in list)
         {
            var newObj = DeserializeData(element, deserializeString);
            result.Add(GetNewValue(newObj, element));
         }

         return result;
      }
      #endregion
   }

   #endregion

   #region XML

   /// <summary>
   /// Getters read attributes with defaults: "" for the strings and -1 for Size, which throws if
   /// the attribute is not a number. Equality compares only the XOR of the Uri and Checksum hash
   /// codes, so size and mimeType play no part.
   /// </summary>
   public class ManifestResource: IManifestResource, IChecksumSize, IEqualityComparer<ManifestResource>
   {
      private readonly XElement resource;
      public ManifestResource(XElement resource)
      {
         this.resource = resource;
      }

      /// <summary>
      /// Builds a fresh resource element; LINQ to XML throws ArgumentNullException if any of the
      /// string values is null.
      /// </summary>
      public ManifestResource(string uri, long size, string checksum, string mimeType)
         : this(new XElement("resource", new XAttribute("uri", uri), new XAttribute("size", size),
            new XAttribute("checksum", checksum), new XAttribute("mimeType", mimeType)))
      {
      }

      public string Uri => resource.Attribute("uri")?.Value ?? "";
      public long Size => long.Parse(resource.Attribute("size")?.Value ?? "-1");
      public string Checksum => resource.Attribute("checksum")?.Value ?? "";
      public string MimeType => resource.Attribute("mimeType")?.Value ?? "";

      public IDictionary<string, object> ToDictionary()
      {
         return DBLMetadataXElementExtensions.DeserializeData(resource, null);
      }

      public bool Equals(ManifestResource x, ManifestResource y) => 
         x?.GetHashCode() == y?.GetHashCode();

      public override bool Equals(object obj)
      {
         // The cast throws InvalidCastException for objects of other types; a null argument
         // compares a hash against null and gives false.
         return Equals(this, (ManifestResource)obj);
      }

      public override int GetHashCode()
      {
         return GetHashCode(this);
      }

      public int GetHashCode(ManifestResource obj)
      {
         return Uri.GetHashCode() ^ Checksum.GetHashCode();
      }

      public override string ToString() => resource.ToString();
   }

   /// <summary>
   /// Id is the key of DBLMetadata.Names, so names without an id attribute all map to "", and two
   /// such names make the dictionary build throw.
   /// </summary>
   public class Name
   {
      private readonly XElement name;
      public Name(XElement name)
      {
         this.name = name;
      }

      public string Id => name.Attribute("id")?.Value ?? "";
      public string Long => name.Element("long")?.Value ?? "";
      public string Short => name.Element("short")?.Value ?? "";
      public string Abbr => name.Element("abbr")?.Value ?? "";

      public IDictionary<string, object> ToDictionary()
      {
         return DBLMetadataXElementExtensions.DeserializeData(name, null);
      }
   }

   /// <summary>
   /// Setters write through to the wrapped element; assigning null removes the attribute, after
   /// which the getter returns "".
   /// </summary>
   public class PublicationContent: IPublicationContent
   {
      private readonly XElement content;
      public PublicationContent(XElement content)
      {
         this.content = content;
      }

      /// <summary>An empty content element, filled through the setters</summary>
      public PublicationContent() : this(new XElement("content"))
      {
      }

      public string Name => content.Attribute("name")?.Value ?? "";

      public string Src
      {
         get => content.Attribute("src")?.Value ?? "";
         set => content.SetAttributeValue("src", value);
      }

      public string SrcPart
      {
         get => content.Attribute("srcPart")?.Value ?? "";
         set => content.SetAttributeValue("srcPart", value);
      }

      public string Role
      {
         get => content.Attribute("role")?.Value ?? "";
         set => content.SetAttributeValue("role", value);
      }

      /// <summary>The content element</summary>
      public XElement Element => content;

      public IDictionary<string, object> ToDictionary()
      {
         return DBLMetadataXElementExtensions.DeserializeData(content, null);
      }
   }

   /// <summary>
   /// Default is true only for the exact text "true", and the setter always writes lowercase "true"
   /// or "false".
   /// </summary>
   public class Publication: IPublication
   {
      private readonly XElement publication;
      public Publication(XElement publication)
      {
         this.publication = publication;
      }

      /// <summary>The publication element</summary>
      public XElement Element => publication;

      /// <summary>An empty publication element, filled through the setters</summary>
      public Publication() : this(new XElement("publication"))
      {
      }

      public string Id
      {
         get => publication.Attribute("id")?.Value ?? "";
         set => publication.SetAttributeValue("id", value);
      }

      public bool Default
      {
         get => (publication.Attribute("default")?.Value ?? "false") == "true";
         set => publication.SetAttributeValue("default", value ? "true" : "false");
      }

      public string Name => publication.Element("name")?.Value;
      public string NameLocal => publication.Element("nameLocal")?.Value;
      public string Abbreviation => publication.Element("abbreviation")?.Value;
      public string AbbreviationLocal => publication.Element("abbreviationLocal")?.Value;
      public string Description => publication.Element("description")?.Value;
      public string DescriptionLocal => publication.Element("descriptionLocal")?.Value;

      public IEnumerable<string> CanonicalContentBookCodes
      {
         // Each book element must carry a code attribute, since a missing one throws when the
         // sequence is enumerated.
         get => publication.XPathSelectElements("canonicalContent/book").Select(b => b.Attribute("code").Value);
         set
         {
            // Removes the first existing canonicalContent element and appends the new one at the
            // end of the publication, so its position among the siblings can change.
            publication.Element("canonicalContent")?.Remove();
            publication.Add(new XElement("canonicalContent", value.Select(code => new XElement("book", new XAttribute("code", code)))));
         }
      }

      /// <summary>The contents (set: PublicationContent ones) of the publication's structure</summary>
      public IEnumerable<IPublicationContent> StructureContent
      {
         // Finds content elements at any depth under structure and returns them as one flat
         // sequence.
         get => publication.XPathSelectElements("structure//content").Select(c => (IPublicationContent)new PublicationContent(c));
         set
         {
            // Each item is cast to PublicationContent, so other implementations throw. Elements
            // that already have a parent are cloned by Add, so later edits through those objects
            // do not reach the new structure.
            publication.Element("structure")?.Remove();
            publication.Add(new XElement("structure", value.Select(c => ((PublicationContent)c).Element)));
         }
      }

      public IDictionary<string, object> ToDictionary()
      {
         return DBLMetadataXElementExtensions.DeserializeData(publication, null);
      }
   }

   /// <summary>
   /// Returned by DBLMetadata.Create when the medium is "text"; adds queries on the source section
   /// and the system identifier.
   /// </summary>
   public class TextDBLMetadata : DBLMetadata
   {
      #region Constructor

      /// <summary>
      /// The base constructor serializes the XDocument to text and parses it again into both
      /// fields.
      /// </summary>
      internal TextDBLMetadata(XDocument metadata) : base(metadata)
      {
      }

      #endregion

      #region Public Methods

      /// <summary>
      /// A book without a code attribute yields a null entry rather than being skipped.
      /// </summary>
      public IEnumerable<string> GetSourceCanonicalContentBookCodes()
      {
         return metadata.XPathSelectElements("/DBLMetadata/source/canonicalContent/book")
            .Select(e => e.Attribute("code")?.Value);
      }

      /// <summary>
      /// Requires a systemId element with type "paratext" that has a name child; otherwise the
      /// chained calls throw NullReferenceException.
      /// </summary>
      public string GetIdentificationSystemIdParatextName()
      {
         return metadata.XPathSelectElement("/DBLMetadata/identification/systemId[@type='paratext']")
            .Element("name").Value;
      }
      #endregion
   }

   #endregion

}
