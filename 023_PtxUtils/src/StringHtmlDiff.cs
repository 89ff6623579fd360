/*
 * Builds two XML fragments that mark word-level differences between two strings. Diff splits both
 * strings into tokens, gets change items from DiffEngine, then renders the first text with removed
 * runs in diffremove spans and the second with added runs in diffadd spans. WriteFormattedString
 * writes each token, turning newlines into br elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace PtxUtils
{
	public class StringHtmlDiff
	{
		public void Diff(string a, string b, out string ahtml, out string bhtml)
		{
			// The capturing group keeps whitespace runs as their own tokens, so the tokens join
			// back into the exact input and spacing survives in the output.
			List<string> items_a = new List<string>(Regex.Split(a, @"(\s+)"));
			List<string> items_b = new List<string>(Regex.Split(b, @"(\s+)"));
			List<DiffEngine.Item> changes = DiffEngine.Diff(items_a, items_b);

			StringBuilder resulta = new StringBuilder();

			using (XmlWriter xw = XmlWriter.Create(resulta))
			{
				xw.WriteStartElement("div");

				int pos = 0;
				foreach (DiffEngine.Item item in changes)
				{
					while (pos < item.StartA)
						WriteFormattedString(xw, items_a[pos++]);

					xw.WriteStartElement("span");
					xw.WriteAttributeString("class", "diffremove");
					for (int pos2 = 0; pos2 < item.deletedA; pos2++)
						WriteFormattedString(xw, items_a[item.StartA + pos2]);
					xw.WriteEndElement();

					pos += item.deletedA;
				}
				while (pos < items_a.Count)
				{
					WriteFormattedString(xw, items_a[pos++]);
				}

				xw.WriteEndElement();
			}

			StringBuilder resultb = new StringBuilder();

			using (XmlWriter xw = XmlWriter.Create(resultb))
			{
				xw.WriteStartElement("diff");

				int pos = 0;
				foreach (DiffEngine.Item item in changes)
				{
					// Unchanged runs are copied from a's tokens because they match b's there; pos
					// counts a's indices, so each change advances it by deletedA rather than
					// insertedB.
					while (pos < item.StartA)
					{
						WriteFormattedString(xw, items_a[pos++]);
					}

					xw.WriteStartElement("span");
					xw.WriteAttributeString("class", "diffadd");
					for (int pos2 = 0; pos2 < item.insertedB; pos2++)
						WriteFormattedString(xw, items_b[item.StartB + pos2]);
					xw.WriteEndElement();

					pos += item.deletedA;
				}
				while (pos < items_a.Count)
				{
					WriteFormattedString(xw, items_a[pos++]);
				}
				xw.WriteEndElement();
			}
			ahtml = resulta.ToString();
			bhtml = resultb.ToString();
		}

		private void WriteFormattedString(XmlWriter xw, string str)
		{
			string[] lines = str.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				if (i > 0)
					xw.WriteElementString("br", null);
				xw.WriteString(lines[i]);
			}
		}
	}
}
