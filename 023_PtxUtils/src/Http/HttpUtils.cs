using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace PtxUtils.Http
{
	public static class HttpUtils
	{
		private class CustomNameValueCollection : NameValueCollection
		{
			/// <summary>
			/// Converts a NameValueCollection into a string using '&=', rather than ',='
			/// </summary>
			/// <returns>
			/// a string with the same query string parameters, but using '&' instead of ','
			/// </returns>
			public override string ToString()
			{
				if (Count == 0)
					return string.Empty;

				var sb = new StringBuilder();
				foreach (string key in Keys)
				{
					// Each stored value for a key yields one pair, so repeated keys are kept
					// and a value containing a comma stays whole.
					var values = GetValues(key);
					foreach (string value in values)
					{
						sb.Append(key + "=" + Uri.EscapeDataString(value).Replace("%20", "+") + "&");
					}
				}

				return sb.ToString().TrimEnd('&');
			}
		}

		public static NameValueCollection ParseQueryString(string queryString)
		{
			NameValueCollection query = new CustomNameValueCollection();

			// Empty segments from "&&" or a trailing '&' are dropped; a segment with more than one
			// '=' splits at the first '=' only, so the value keeps any later '='.
			string[] split = queryString.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string s in split)
			{
				string[] keyAndValue = s.Split(new char[] { '=' }, 2);
				if (keyAndValue.Length > 0)
				{
					// The leading '?' is trimmed so "?a=1" gives key "a".
					string key = keyAndValue[0].Trim(new char[] { '?', ' ' });
					string val = keyAndValue.Length > 1 ? keyAndValue[1].Trim() : string.Empty;

					// gotta do this to prevent UnescapeDataString from blowing up
					query.Add(key, Uri.UnescapeDataString(val.Replace("+", "%20")));
				}
			}

			return query;
		}

		public static string HtmlDecode(string test)
		{
			return WebUtility.HtmlDecode(test);
		}
	}
}
