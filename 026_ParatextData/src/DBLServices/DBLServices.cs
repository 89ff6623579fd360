/*
 * Converts between XML metadata documents and XPath-keyed values. It builds documents from XPath
 * lists or dictionaries, lists the XPaths a document contains, and orders XPaths against a
 * reference sequence called docSeq. List XPaths are written in a generalized form with "[]" and
 * checked against docSeq. Concrete indexed forms such as "[2]" are used as keys and for sorting.
 * It also pairs the DBLMetadataKey records from a keys CSV with the values those keys select in a
 * document, and filters those pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Xsl;

namespace Paratext.Data.DBLServices
{
    /// <summary>
    /// This class contains imlprovements to 
    /// SIL.DataReporting.DBLServices.
    /// </summary>
    public static class DBLServices
    {
        /// <summary>
        /// CreatesXML with all XPath elements, no values
        /// </summary>
        public static XmlDocument CreateEmptyMetadata(string[] xpathSeq)
        {
            // Every path is passed to XPathToXML.CreateXPath against the same document. This lets
            // later paths share nodes that earlier paths created.
            var doc = new XmlDocument();
            foreach (string xpath in xpathSeq)
            {
                XPathToXML.CreateXPath(doc, xpath);
            }
            return doc;
        }

        /// <summary>
        /// Fills in doc, or a new document, from XPath keys to string values. A node is reused if
        /// SelectSingleNode finds it and is created otherwise. Values must be strings, or the cast
        /// throws.
        /// </summary>
        public static XmlDocument CreateXmlWithValues(
            IDictionary dict, XmlDocument doc = null)
        {
            if (doc == null)
            {
                doc = new XmlDocument();
            }
            foreach (string xpath in dict.Keys.Cast<string>())
            {
                XmlNode node = doc.SelectSingleNode(xpath) 
                    ?? XPathToXML.CreateXPath(doc, xpath);
                if (node != null)
                {
                    var value = (string)dict[xpath];
                    switch (node.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Setting InnerXml parses the value as markup. For example, "<p>x</p>"
                            // becomes a child element, not literal text.
                            node.InnerXml = value;
                            break;
                        case XmlNodeType.Attribute:
                            node.Value = value;
                            break;
                        default:
                            throw new ArgumentException(
                                $"unsupported node type {node.NodeType}");
                    }
                }
            }

            return doc;
        }

        /// <summary>
        /// A sorted dictionary
        /// </summary>
        [Serializable]
        public class DocSeqDictionary : SortedDictionary<string, string>
        {
            /// <summary>
            /// Entries are kept in docSeq order by DocSeqComparer. A key whose generalized form is
            /// not in docSeq throws ArgumentException when it is compared with another key.
            /// </summary>
            public DocSeqDictionary(IList<string> docSeq)
                : base(new DocSeqComparer(docSeq))
            {
            }
        }

        /// <summary>
        /// Compares XPaths by the position of their generalized form in the document
        /// sequence (docSeq); XPaths of the same list element are ordered by their index.
        /// </summary>
        public class DocSeqComparer : IComparer<string>
        {
            public IList<string> docSeq;
            public DocSeqComparer(IList<string> docSeq)
            {
                this.docSeq = docSeq;
            }

            /// <summary>
            /// Generalized XPaths are compared by their position in docSeq. Paths that share a
            /// generalized list form are compared by numeric index. For example, with docSeq
            /// ["/a/b", "/a/c[]/d"], "/a/c[2]/d" sorts before "/a/c[10]/d" because 2 &lt; 10, and
            /// "/a/b" sorts before both. Attribute-filtered paths generalize to themselves and
            /// never reach the index tie-break.
            /// </summary>
            public int Compare(string x, string y)
            {
                if (x == y)
                {
                    return 0;
                }

                string xgen = GeneralizeXPath(x);
                string ygen = GeneralizeXPath(y);
                var ix = docSeq.IndexOf(xgen);
                var iy = docSeq.IndexOf(ygen);
                CheckKeyInDocSeq(ix, xgen);
                CheckKeyInDocSeq(iy, ygen);
                int res = ix.CompareTo(iy);
                if (res == 0 && xgen != x)

                {
                    // do remaining tie-breaking work for arrays specific to indexes
                    int indexFromXPath = ExtractXPathArrayIndex(x);
                    int indexFromYPath = ExtractXPathArrayIndex(y);
                    return indexFromXPath.CompareTo(indexFromYPath);
                }

                return res;
            }

            /// <summary>
            /// Reads the text between the first "[" and "]" as an int. It is only called for paths
            /// that GeneralizeXPath turned into "[]", so that text is numeric.
            /// </summary>
            private static int ExtractXPathArrayIndex(string xgen)
            {
                string elementPath, filter, afterEndBracket;
                SeparateXPathArrayParts(xgen, out elementPath, out filter, out afterEndBracket);
                return int.Parse(filter);
            }

            private static void CheckKeyInDocSeq(int ikey, string key)
            {
                if (ikey == -1)
                {
                    throw new ArgumentException(
                        $"Key({key}) not supported in document");
                }
            }
        }

        /// <summary>
        /// Turns a generalized path into a concrete one. For example, "/a/c[]/d" with 3 becomes
        /// "/a/c[3]/d". The path must have exactly one "[" and the index must be at least 1, since
        /// XPath positions start at 1.
        /// </summary>
        internal static string BuildArrayXPath(string docSeqKey, int elementIndex)
        {
            if (!docSeqKey.Contains("[]"))
            {
                ReportUnsupportedSyntax(docSeqKey, "missing '[]'");
            }

            CheckMultipleBrackets(docSeqKey);

            if (elementIndex < 1)
            {
                throw new ArgumentException(
                    $"elementIndex({elementIndex}) needs to be >= 1");
            }

            return docSeqKey.Replace("[]", $"[{elementIndex}]");
        }

        private static void ReportUnsupportedSyntax(string xpath, string syntax)
        {
            throw new ArgumentException(
                $"xpath({xpath}) has unsupported syntax: {syntax}");
        }

        internal static string GeneralizeXPath(string xpath)
        {
            if (!xpath.Contains("["))
            {
                return xpath;
            }

            CheckMultipleBrackets(xpath);

            string elementPath, filter, afterEndBracket;
            SeparateXPathArrayParts(xpath, out elementPath, out filter, out afterEndBracket);
            if (filter.StartsWith("@") && filter.Contains("="))
            {
                return xpath;
            }

            int index;
            if (int.TryParse(filter, out index))
            {
                return elementPath + "[]" + afterEndBracket;
            }

            ReportUnsupportedSyntax(xpath, filter);
            // ReportUnsupportedSyntax always throws, so this null is never returned.
            return null;
        }

        /// <summary>
        /// Uses XPathToXML.SplitOnce to split at "[" and then at "]". For example, "/a/c[2]/d"
        /// gives elementPath "/a/c", filter "2" and afterEndBracket "/d".
        /// </summary>
        private static void SeparateXPathArrayParts(string xpath,
            out string elementPath, out string filter, out string afterEndBracket)
        {
            string afterStartBracket;
            XPathToXML.SplitOnce(xpath, "[", out elementPath, out afterStartBracket);
            XPathToXML.SplitOnce(afterStartBracket, "]", out filter, out afterEndBracket);
        }

        private static void CheckMultipleBrackets(string xpath)
        {
            // A first "[" that differs from the last one means there is more than one bracket
            // pair.
            if (xpath.IndexOf("[") != xpath.LastIndexOf("["))
            {
                ReportUnsupportedSyntax(xpath, "multiple []");
            }
        }

        /// <summary>
        /// The key must appear in docSeq exactly as given. dataDict.Add throws for a key already
        /// present in Dictionary or SortedDictionary.
        /// </summary>
        static internal void AddSimpleValue(IDictionary<string, string> dataDict,
            IList<string> docSeq,
            string docSeqKey, string dataValue)
        {
            CheckDocKey(docSeq, docSeqKey);
            dataDict.Add(docSeqKey, dataValue);
        }

        private static void CheckDocKey(IList<string> docSeq, string docSeqKey)
        {
            if (!docSeq.Contains(docSeqKey))
            {
                throw new ArgumentException(
                    $"docSeq does not have key {docSeqKey}");
            }
        }

        /// <summary>
        /// The generalized key is checked against docSeq before the index is put in. So "/a/c[]/d"
        /// with index 2 is stored as "/a/c[2]/d".
        /// </summary>
        public static void AddArrayValue(IDictionary<string, string> dataDict,
            string[] docSeq, string docSeqKey,
            int elementIndex, string dataValue)
        {
            CheckDocKey(docSeq, docSeqKey);
            string xpath = BuildArrayXPath(docSeqKey, elementIndex);
            dataDict.Add(xpath, dataValue);
        }

        /// <summary>
        /// Only the root element's OuterXml is transformed, so anything outside the root element,
        /// such as the declaration, is dropped. doc must have a root element.
        /// </summary>
        public static IEnumerable<string> ExtractXPaths(
            XmlDocument doc, bool includeListIndexes = false)
        {
            foreach (var xpath in ExtractXPaths(doc.DocumentElement.OuterXml, includeListIndexes))
            {
                yield return xpath;
            }
        }

        /// <summary>
        /// This is an iterator, so the stylesheet is loaded and the transform runs on the first
        /// MoveNext. Each output line of xml_2_xpath.xsl is returned as one XPath. The stylesheet
        /// is found through the DBLServices type's namespace. XmlResolver is null, so no external
        /// resources are fetched while reading.
        /// </summary>
        public static IEnumerable<string> ExtractXPaths(
            string xmlDoc, bool includeListIndexes = false)
        {
            XslCompiledTransform transform = new XslCompiledTransform();

            transform.Load(XmlReader.Create(
                Assembly.GetExecutingAssembly()
                    .GetManifestResourceStream(typeof(DBLServices), "xml_2_xpath.xsl")));

            var writer = new StringWriter();

            XmlReader r = new XmlTextReader(new StringReader(xmlDoc)) { XmlResolver = null };
            transform.Transform(r, null, writer);
            using (StringReader sr = new StringReader(writer.ToString()))
            {
                Regex rgx = new Regex(@"\[[0-9]+\]", RegexOptions.Compiled);
                string xpath;
                while ((xpath = sr.ReadLine()) != null)
                {
                    if (includeListIndexes)
                    {
                        yield return xpath;
                    }
                    else
                    {
                        // Every numeric index is replaced, so "/a/c[2]/d[1]" becomes "/a/c[]/d[]",
                        // which matches docSeq entries.
                        yield return rgx.Replace(xpath, "[]");
                    }
                }
            }
        }

        /// <summary>
        /// A metadata key plus the text it selected in a document. Because it is a Tuple, equality
        /// compares both parts.
        /// </summary>
        public class DBLMetadataKeyValuePair
            :Tuple<DBLMetadataKeyServices.DBLMetadataKey, string>
        {
            public DBLMetadataKeyValuePair(
                DBLMetadataKeyServices.DBLMetadataKey mdk,
                string xPathValue) : base(mdk, xPathValue)
            {
            }
            public DBLMetadataKeyServices.DBLMetadataKey Mdk => this.Item1;
            public string XPathValue => this.Item2;
        }

        /// <summary>
        /// filters metadata are 'important', according to 
        /// Paratext.Data.DBLServices.DBLMetadataKeyServices.GetDBLMetadataKeys,
        /// which has definitions from DBL. That is, these metadata keys are
        /// important to the creation of a publication. The metadata key points
        /// to an 'XPath' within the published document (usx). 
        /// </summary>
        public static bool FilterMetadataKeys(
            DBLMetadataKeyValuePair mdkValuePair,
            string typeVersion,
            bool isImportant,
            HashSet<string> skipKeys,
            bool skipEmptyValues)
        {
            var mdk = mdkValuePair.Mdk;
            var valuePath = mdkValuePair.XPathValue;

            // All four tests must pass. For example, a key marked important, with typeVersion
            // "2.2", not in skipKeys and with an empty value, passes only when skipEmptyValues is
            // false.
            return (mdk.IsImportant == isImportant)
                       && (mdk.TypeVersion == typeVersion) 
                       && (!skipKeys.Contains(mdk.Key))
                       && (!skipEmptyValues || !string.IsNullOrEmpty(valuePath));
        }

        /// <summary>
        /// Reads the keys CSV, orders the keys by Sort (OrderBy keeps CSV order when Sort values
        /// are equal) and looks up each value in doc. It keeps the pairs that filter accepts.
        /// Nothing runs until the result is enumerated.
        /// </summary>
        public static IEnumerable<DBLMetadataKeyValuePair> GetDBLMetadataKeyValuePairs(
            IMetadataKeysCsvProvider schemaProvider,
            XmlDocument doc, Func<XmlDocument, DBLMetadataKeyValuePair,bool> filter)
        {
            return DBLMetadataKeyServices.GetDBLMetadataKeys(schemaProvider)
                .OrderBy(mdk => mdk.Sort)
                .Select(mdk => new DBLMetadataKeyValuePair(mdk, 
                    GetXpathValue(doc,doc.DocumentElement?.Name, mdk)))
                .Where(mdkValuePair => filter(doc, mdkValuePair));
        }

        /// <summary>
        /// Gets metadata from the xml doc. For example the metadata has an xpath as
        /// /type/identification/description . If the metadatakey has isXhtml, then the
        /// outer element of the matched path is verified.
        /// </summary>
        private static string GetXpathValue(XmlDocument doc, 
            string rootElementName, DBLMetadataKeyServices.DBLMetadataKey mdk)
        {
            // The key's XPath is relative to the root. For a root named "DBLMetadata" and XPath
            // "identification/description", the query is
            // "/DBLMetadata/identification/description".
            XmlNode valueNode = doc.SelectSingleNode("/" + rootElementName + "/" + mdk.XPath);
            // For XHTML keys the parent node is used, so the matched element's own tags appear in
            // the InnerXml that XpathValue returns.
            XmlNode xpathNode = mdk.IsXhtml
                ? valueNode?.ParentNode
                : valueNode;
            return XpathValue(mdk, xpathNode);
        }

        private static string XpathValue(DBLMetadataKeyServices.DBLMetadataKey mdk, XmlNode xpathNode)
        {
            // A missing node gives "" rather than null. Non-XHTML keys give InnerText, which drops
            // all markup.
            return mdk.IsXhtml
                ? xpathNode?.InnerXml ?? "" 
                : xpathNode?.InnerText ?? "";
        }
    }
}
