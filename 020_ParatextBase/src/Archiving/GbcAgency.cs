using System.Linq;
using Newtonsoft.Json.Linq;
using Paratext.Data.Archiving;
using Paratext.Data.DBLServices;

namespace Paratext.Base.Archiving
{
	using JsonServices = Paratext.Data.Archiving.JsonServices;

	/// <summary>
	/// A wrapper for an agency row returned from the search API.
	/// </summary>
	public class GBCAgency : JsonServices.IGetString, DBLMetadata.IRightsholder
	{
		/// <summary>
		/// Missing fields read as empty strings through GetString, so display code never sees null.
		/// </summary>
		private readonly JObject agency;

		internal GBCAgency(string json)
			: this(JObject.Parse(json))
		{
		}

		/// <summary>
		/// Construct a GbcAgency object from a json file returned by the REST API. Should contain "id"
		/// and "in_dbl" fields.
		/// </summary>
		internal GBCAgency(JObject agency)
		{
			this.agency = agency;
		}

		/// <summary>
		/// The list of agency information fields on which an organization can be identified uniquely.
		/// </summary>
		internal static System.Collections.Generic.IEnumerable<string> PrimaryIdAndAccessFields =>
			new System.Collections.Generic.List<string>
			{
				"id",
				"in_dbl",
			};

		/// <summary>
		/// The list of agency summary fields whose non-empty values are used to describe an organization
		/// in prompts. Note that we convert "in_dbl" to an English string for better screen-reader access.
		/// </summary>
		internal static System.Collections.Generic.IEnumerable<string> SummaryFields
		{
			get
			{
				var summaryFields = new System.Collections.Generic.List<string>
				{
					"name,nameLocal:NameAndOrNameLocal()",
					"abbr",
					"url",
					"in_dbl:DBLOrEmpty()"
				};
				return summaryFields;
			}
		}

		/// <summary>
		/// Returns false for any key that is not virtual, so GetString falls back to the raw JSON
		/// field.
		/// </summary>
		internal bool TryGetVirtualFieldValue(string key, out string value)
		{
			value = null;
			switch (key)
			{
				// These case labels must match the SummaryFields strings exactly, or the virtual
				// key is looked up in the JSON and yields "".
				case "name,nameLocal:NameAndOrNameLocal()":
					value = NameAndOrNameLocal();
					break;
				case "in_dbl:DBLOrEmpty()":
					value = DBLOrEmpty();
					break;
				default:
					break;
			}
			return value != null;
		}

		/// <summary>
		/// Return a string showing "dbl" depending on the DBL flag in the agency.
		/// </summary>
		private string DBLOrEmpty()
		{
			if (!agency.GetBool("in_dbl"))
				return "";
			return "dbl"; // screen readers give a better pronunciation for lower case 'dbl'
		}

		/// <summary>
		/// Return a display string for this organization's name and/or local name.
		/// Cases:
		/// -both fields non-empty, return "name (nameLocal)"
		/// -nameLocal empty, return name.
		/// -name empty, return nameLocal (even if nameLocal is empty, so we return empty string).
		/// </summary>
		private string NameAndOrNameLocal()
		{
			// These are raw field names, so this does not recurse into the virtual field.
			var name = GetString("name");
			var nameLocal = GetString("nameLocal");
			var sb = new System.Text.StringBuilder();
			// For example, name "Alpha" and nameLocal "Alfa" give "Alpha (Alfa)".
			if (name.Length > 0)
				sb.Append(name);
			if (nameLocal.Length > 0)
			{
				if (sb.Length > 0)
					sb.AppendFormat(" ({0})", nameLocal);
				else
					sb.Append(nameLocal);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Get the id
		/// </summary>
		public string Id => agency.GetString("id", "");

		/// <summary>
		/// Get the value of the requested field, defaulting to empty.
		/// Handles virtual fields as well.
		/// </summary>
		public string GetString(string s)
		{
			var virtualValue = default(string);
			if (TryGetVirtualFieldValue(s, out virtualValue))
				return virtualValue;
			return agency.GetString(s, "");
		}

		/// <summary>
		/// Get the display form of this organization for prompts as plain inner text.
		/// </summary>
		internal string SummaryHtmlInnerText()
		{
			var html = SummaryHtmlString();
			// The summary is wrapped in a root element so the encoded text parses as XML and Value
			// decodes the entities again.
			var xe = System.Xml.Linq.XElement.Parse("<html>" + html + "</html>");
			return xe.Value;
		}

		/// <summary>
		/// Get the display form of this organization for prompts as markup.
		/// Fields are separated by ", " if they are nonempty.
		/// If all fields are empty, output is empty.
		/// </summary>
		internal string SummaryHtmlString()
		{
			return SummaryHtmlString(this, SummaryFields);
		}
		
		/// <summary>
		/// Get display html string from agency, using specified fields.
		/// </summary>
		private static string SummaryHtmlString(GBCAgency agency,
			System.Collections.Generic.IEnumerable<string> summaryFields)
		{
			var sb = new System.Text.StringBuilder();
			foreach (var field in summaryFields)
			{
				// Each value is HTML-encoded so the markup can be parsed again in
				// SummaryHtmlInnerText.
				var data = System.Net.WebUtility.HtmlEncode(agency.GetString(field));
				// don't show empty data
				if (data.Length > 0)
				{
					if (sb.Length > 0)
					{
						sb.AppendFormat(", {0}", data);
					}
					else
					{
						sb.Append(data);
					}
				}
			}
			// The single summary string passes through unchanged, or becomes "" if it is empty.
			return string.Join(", ", new[] { sb.ToString() }.Where(str => !string.IsNullOrEmpty(str)));
		}

		/// <summary>
		/// Get the UID of the organization.
		/// </summary>
		public string Uid => Id;

		/// <summary>
		/// Get the full organization name.
		/// </summary>
		public string Name => agency.GetString("name", "");

		/// <summary>
		/// Get the local organization name.
		/// </summary>
		public string NameLocal => agency.GetString("nameLocal", "");

		/// <summary>
		/// Get the organization abbreviation.
		/// </summary>
		public string Abbr => agency.GetString("abbr", "");

		/// <summary>
		/// Get the organization URL.
		/// </summary>
		public string Url => agency.GetString("url", "");
	}
}
