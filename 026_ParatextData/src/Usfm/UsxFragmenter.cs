using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.XPath;
using PtxUtils;

namespace Paratext.Data
{
	/// <summary>
	/// A piece of text of a USX tree, with where it stands in the USFM of the text it was found in.
	/// </summary>
	public interface IFragment
	{
		/// <summary>Where the text starts in the USFM</summary>
		int Offset { get; }
		string Text { get; }
		StringRange TextRange { get; }
		/// <summary>The node the text is in</summary>
		XPathNavigator Nav { get; }
		/// <summary>Whether Nav is a text node (else an element)</summary>
		bool FragmentInTextNode { get; }
	}

	/// <summary>
	/// Cuts the USX of a verse (from a node up to the next stop node) into its pieces of text, writing the USFM the
	/// pieces stand in.
	/// </summary>
	public static class UsxFragmenter
	{
		private sealed class Fragment : IFragment
		{
			public Fragment(int offset, string text, XPathNavigator nav, bool inTextNode)
			{
				Offset = offset;
				Text = text;
				Nav = nav;
				FragmentInTextNode = inTextNode;
			}

			public int Offset { get; }
			public string Text { get; }
			public StringRange TextRange => new StringRange(Offset, Text.Length);
			public XPathNavigator Nav { get; }
			public bool FragmentInTextNode { get; }
		}

		public static List<IFragment> FindFragments(ScrStylesheet stylesheet, XPathNavigator node, XPathExpression stop,
			out string usfm, bool replaceInvisibleChars)
		{
			return FindFragments(stylesheet, node, nav => nav.Matches(stop), out usfm, replaceInvisibleChars);
		}

		/// <param name="stylesheet">the style sheet of the text (may be null)</param>
		/// <param name="node">the node to start at (a verse)</param>
		/// <param name="isStop">whether an element after the start ends the text</param>
		/// <param name="usfm">the USFM of the text</param>
		/// <param name="replaceInvisibleChars">unused: the text is taken as it stands</param>
		public static List<IFragment> FindFragments(ScrStylesheet stylesheet, XPathNavigator node, Func<XPathNavigator, bool> isStop,
			out string usfm, bool replaceInvisibleChars)
		{
			var fragments = new List<IFragment>();
			var text = new StringBuilder();
			XPathNavigator nav = node.Clone();
			bool first = true;
			while (true)
			{
				if (nav.NodeType == XPathNodeType.Element)
				{
					if (!first && isStop(nav))
						break;
					text.Append(StartMarker(nav));
					first = false;
					if (nav.MoveToFirstChild())
						continue;
					text.Append(EndMarker(nav));
				}
				else if (nav.NodeType == XPathNodeType.Text || nav.NodeType == XPathNodeType.Whitespace ||
					nav.NodeType == XPathNodeType.SignificantWhitespace)
				{
					fragments.Add(new Fragment(text.Length, nav.Value, nav.Clone(), true));
					text.Append(nav.Value);
				}
				first = false;

				// The next node in document order, closing the elements left on the way
				while (!nav.MoveToNext())
				{
					if (!nav.MoveToParent() || nav.NodeType != XPathNodeType.Element)
					{
						usfm = text.ToString();
						return fragments;
					}
					text.Append(EndMarker(nav));
				}
			}
			usfm = text.ToString();
			return fragments;
		}

		private static string StartMarker(XPathNavigator element)
		{
			string style = element.GetAttribute("style", "");
			switch (element.Name)
			{
				case "book": return "\\id " + element.GetAttribute("code", "") + " ";
				case "chapter": return style.Length == 0 ? "" : "\\c " + element.GetAttribute("number", "") + "\n";
				case "verse": return style.Length == 0 ? "" : "\\v " + element.GetAttribute("number", "") + " ";
				case "para": return "\n\\" + style + " ";
				case "note": return "\\" + style + " " + element.GetAttribute("caller", "") + " ";
				case "ms": return "\\" + style + "\\*";
				case "optbreak": return "//";
				case "annot": return "";
				case "usx": return "";
				default: return style.Length == 0 ? "" : "\\" + style + " ";
			}
		}

		private static string EndMarker(XPathNavigator element)
		{
			string style = element.GetAttribute("style", "");
			switch (element.Name)
			{
				case "char":
				case "note":
				case "figure":
					return "\\" + style + "*";
				default:
					return "";
			}
		}
	}
}
