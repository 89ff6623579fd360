/*
 * Fills a chunked text template. The template is cut at =X= markers, and Output appends one chunk
 * with its {name} placeholders replaced by values set beforehand through SetVar or SetVarAsHTML.
 * ToString returns all output appended so far.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

using Paratext.Data.Themes;

namespace Paratext.InternalShared
{
	public class HTMLBuilder
	{
		private readonly string[] templateParts;
		private readonly Dictionary<string, string> variables = new Dictionary<string,string>();
		private StringBuilder result = new StringBuilder();

		public HTMLBuilder(string template)
		{
			// The capturing group keeps each marker in the split result at an odd index, with its
			// chunk's text at the next index.
			templateParts = Regex.Split(template, @"(=\w=\s*)");
		}

		public void Output(string id)
		{
			// Start at 1 since split puts chunk id's at the odd indexes
			for (int i = 1; i < templateParts.Length; i += 2)
			{
				if (templateParts[i].Substring(1, 1) == id)
				{
					id = templateParts[i + 1];
					string[] parts = Regex.Split(id, @"(\{\w+\})");
					for (int j = 1; j < parts.Length; j += 2)
					{
						// Strips the braces, so "{title}" becomes "title".
						string variableName = parts[j].Substring(1,parts[j].Length - 2);
						string variableValue;
						variables.TryGetValue(variableName, out variableValue);
						// A name that was never set, or that was set to null through SetVar, is
						// written as a visible MISSING marker instead.
						if (variableValue == null)
							variableValue = "MISSING " + variableName + "!!!!";

						parts[j] = variableValue;
					}
					result.Append(String.Join("", parts));
					return;
				}
			}
			// Only the first chunk with a matching id is used; if no chunk matches, a MISSING
			// CHUNK marker is appended instead.
			result.Append("MISSING CHUNK =" + id + "=!!!!\n");
		}

		public override string ToString()
		{
			return result.ToString();
		}

		public void SetVar(string variableName, string variableValue)
		{
			variables[variableName] = variableValue;
		}

		public void SetVarAsHTML(string variableName, string value)
		{
			if (value == null)
				variables[variableName] = "";
			else
				variables[variableName] = EscapeSpecialCharacters(value);
		}

		public static string EscapeSpecialCharacters(string value)
		{
			value = value.Replace("&", "&amp;");
			value = value.Replace("<", "&lt;");
			value = value.Replace(">", "&gt;");
			return value;
		}

	}
}
