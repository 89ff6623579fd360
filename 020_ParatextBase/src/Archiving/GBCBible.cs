/*
 * Wraps one JSON record for a Bible entry and derives from it the identity, access flags,
 * field-name lists for server requests, system-id checks and an HTML summary line. Records are
 * built from a parsed object, a JSON string or an empty object. ReCreate round-trips through JSON
 * to get a separate record with an optional new id, while CopyTo makes a second record point at
 * this one's data. The summary walks the instance's summaryFields in order, encodes and formats
 * each non-empty value, and then appends the Paratext name and the DBL/TMS indicators.
 */
using System;
using System.Text;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Archiving;
using Paratext.Data.RegistryServerAccess;
using PtxUtils;

namespace Paratext.Base.Archiving
{
    /// <summary>
    /// The summary is used to present a quick overview of this record.
    /// For a Bible project, some simple fields are grouped together at the front 
    /// and delimited by commas. 
    /// The intent is to hide the complexity behind the summary.
    /// </summary>
    public class GBCBible : ProjectMetadata
    {
        private const string idField = "id";
        /// <summary>
        /// A null summaryFields leaves the default from the field initializer. A non-null array is
        /// copied into a new list, so later edits to the caller's array do not change the summary.
        /// </summary>
        public GBCBible(JObject bible, string[] summaryFields = null) : base(bible)
        {
            if (summaryFields != null)
            {
                this.summaryFields = new List<string>(summaryFields);
            }
        }

        public GBCBible(string jsonBible, string newId = "") : base(JObject.Parse(jsonBible))
        {
            // An empty newId leaves any existing "id" untouched. A non-empty one overwrites it.
            if (!string.IsNullOrEmpty(newId))
            {
                Data[idField] = newId;
            }
        }

        public GBCBible() : base(JObject.Parse("{}"))
        { }

        public GBCBible ReCreate(string newId = "")
        {
            // Serializing and reparsing gives a separate object, so edits to the result do not
            // reach this record. With no newId, the current id carries over.
            string json = JsonConvert.SerializeObject(Data);
            return new GBCBible(json, newId);
        }

        internal void CopyTo(GBCBible anotherBible)
        {
            // The data reference itself is assigned and no clone is made here, so both records
            // then refer to the same object.
            anotherBible.data = this.data;
        }

        public HexId Id
        {
            get { return HexId.FromStr(GetString(idField)); }
        }

        public bool IsNew
        {
            // A record counts as new when HexId.FromStr yields null for the stored id.
            get { return Id == null; }
        }

        public bool UserHasWriteAccess
        {
            get
            {
                // Unsaved records are writable by definition. Saved ones depend on the
                // server-supplied "editable" flag.
                return IsNew || GetBool("editable");
            }
        }

        public string DateCompleted
        {
            get
            {
                string dateCompleted = GetString("identification_dateCompleted");
                // An empty completion date falls back to today's date in yyyy-MM-dd form.
                if (dateCompleted == "")
                    return DateTime.Today.ToString("yyyy-MM-dd");
                return dateCompleted;
            }
        }

        public static IEnumerable<string> PrimaryIdAndAccessFields
        {
            get
            {
                return new List<string>()
                    {
                        idField,
                        "identification_systemId",
                        "editable",
                        "in_dbl",
                        "in_tms",
                        "in_bmt"
                    };
            }
        }

        public static IEnumerable<string> DefaultSummaryFields
        {
            get
            {
                var summaryFields = new List<string>()
                {
                    "language_name",
                    "language_iso",
                    "identification_nameLocal",
                    "country_name",
                    "identification_scope",
                    "identification_dateCompleted",
                    "status",
                    "agencies_etenPartner"
                };

                return summaryFields;
            }
        }

        public static IEnumerable<string> RequiredFieldsForGBCBibleMethods
        {
            get
            {
                // Using a set drops duplicates. For example, "identification_nameLocal" and
                // "agencies_etenPartner" also appear in DefaultSummaryFields but end up listed
                // once.
                var summaryFields = new HashSet<string>()
                {
                    "identification_name",
                    "identification_nameLocal",
                    "identification_abbreviation",
                    "identification_abbreviationLocal",
                    "agencies_etenPartner",
                    "identification_dateCompleted"
                };

                summaryFields.UnionWith(PrimaryIdAndAccessFields);
                summaryFields.UnionWith(DefaultSummaryFields);

                return summaryFields;
            }
        }

        /// <summary>
        /// Does this GBC entry have a SystemId matching one provided for another?
        /// SystemId includes values for dbl, paratext, tms, etc.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool HasMatchingSystemId(GBCBible other)
        {
            string[] systemTypes = new string[] { "dbl", "paratext", "tms" };
            foreach (var systemType in systemTypes)
            {
                string systemId = GetIdentification(systemType, "text");
                // Empty ids are skipped, so two records that both lack a dbl id do not count as
                // matching. The first system type with equal ids returns true.
                if (systemId != "" && systemId == other.GetIdentification(systemType, "text"))
                    return true;
            }
            return false;
        }

        public void RemoveIdentification(string type)
        {
            JArray sysIDs = (JArray)data["identification_systemId"];
            if (sysIDs == null)
                return;

            int i = 0;
            while (i < sysIDs.Count)
            {
                // i advances only when nothing is removed, because RemoveAt shifts the next entry
                // into slot i. For example, with types [dbl, dbl, tms] and type "dbl", both
                // removals happen at index 0, then "tms" is kept.
                if ((string)sysIDs[i]["type"] == type)
                {
                    sysIDs.RemoveAt(i);
                    continue;
                }
                i++;
            }
        }

        public string SummaryHtmlString(ProjectSettings settings)
        {
            return SummaryHtmlString(this, settings, summaryFields);
        }

        public string SummaryHtmlInnerText(ProjectSettings settings)
        {
            string html = SummaryHtmlString(this, settings, summaryFields);
            // Wrapping the fragment in one root element lets it parse as XML. Value then
            // concatenates the text and drops the span tags.
            XElement div = XElement.Parse("<html>" + html + "</html>");
            return div.Value;
        }

        public JArray GetArray(string tag)
        {
            return JsonServices.GetArray(data, tag);
        }

        IEnumerable<string> summaryFields = DefaultSummaryFields;

        static string SummaryHtmlString(GBCBible bible, ProjectSettings settings, IEnumerable<string> summaryFields)
        {
            var summary = new StringBuilder();
            foreach (string fieldId in summaryFields)
            {
                // Values are HTML-encoded before any markup is added. Empty values are skipped
                // entirely, so they leave no separator.
                string field = WebUtility.HtmlEncode(bible.GetString(fieldId));
                if (field.Length == 0)
                    continue;

                switch (fieldId)
                {
                    case "language_iso":
                        field = $"({field})";
                        break;
                    case "identification_nameLocal":
                        field = GetPartBoldedOrNotHtmlString(field, settings.FullName);
                        break;
                }
                // The ISO code gets no comma before it. With language_name "X" and language_iso
                // "abc", the output starts "X (abc)", and later fields follow after ", ".
                if (summary.Length != 0 && fieldId != "language_iso")
                {
                    summary.AppendFormat(", {0}", field);
                }
                else
                {
                    summary.Append(field);
                }
            }

            // include a sync indicator if there is a dblId
            HexId dblId = HexId.FromStr(bible.GetIdentification("dbl", "text"));
            string ptName = bible.GetIdentification("paratext", "name");
            // The Paratext name is bolded only when it equals the project's short name, with both
            // sides compared in encoded form.
            if (!string.IsNullOrEmpty(ptName))
                ptName = GetPartBoldedOrNotHtmlString(WebUtility.HtmlEncode(ptName), WebUtility.HtmlEncode(settings.Name));

            // The DBL indicator appears only for saved records that have a dbl system id. It
            // reports whether that id equals the project's DBLId.
            string dblResult = (dblId != null && !bible.IsNew) ?
                    ((dblId == settings.DBLId) ?
                            "<span style='font-weight: bold;'>dbl: matches</span>" :
                            "<span style='color: orange;'>dbl: mismatch</span>") :
                    "";

            string tmsResult = bible.GetBool("in_tms") ? "tms" : "";

            string res = string.Join(", ", new string[] { dblResult, tmsResult }.Where(str => !string.IsNullOrEmpty(str)));

            // Empty parts are filtered out before joining, so a record with only the TMS flag and
            // no summary yields just "tms".
            return string.Join(", ", new string[] { summary.ToString(), ptName, res }.Where(str => !string.IsNullOrEmpty(str)));
        }

        static string GetPartBoldedOrNotHtmlString(string part, string partMatchPattern)
        {
            // A span is always emitted. Its style is empty unless part equals the pattern exactly.
            return $"<span style='{(part == partMatchPattern ? "font-weight: bold;" : "")}'>{part}</span>";
        }
    }
}
