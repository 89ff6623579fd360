using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NetLoc;
using Paratext.Data;
using Paratext.SubsystemInterfaces;

namespace HelpSystem.Internal
{
	/// <summary>
	/// These are re-serialized by class XmlWikiConverter after having been manipulated as XML by the XSLT. This prevents
	/// &lt; and &gt; characters from appearing in the C# code in the xslts.
	/// </summary>
	internal sealed class HelpXsltExtensions
	{
		private readonly HelpManagerBase helpManager;

		public HelpXsltExtensions(HelpManagerBase helpManager)
		{
			this.helpManager = helpManager;
		}
		public string FindHelpItemQuestion(string translationLink)
		{
			// Link lookups pass true as the last argument, the same as the snippet expansion in
			// WikiXmlConverter; a missing item yields an empty question so the XSLT output still
			// has text.
			IHelpItem hi = helpManager.FindHelpItemByLink(translationLink, helpManager.Language, true);
			if (hi == null)
				return "";
			return hi.Question;
		}

		public static string Localize(string str)
		{
			return Localizer.Default[GetLocKey(str), null];
		}

		private static LocKey GetLocKey(string str)
		{
			// Deliberately don't use PtxUtils.LocalCode here because this code may not be able to access a directory
			// that contains full LocCode info. Not a problem because XSLT localizations are basically static (only intended for French/English)
			return new LocKey("Xslt.\"" + str + "\"", str);
		}

		public static List<LocKey> FindXsltLocKeys(params string[] xslts)
		{
			var locKeys = new List<LocKey>();
			// The greedy (.*) runs to the last "')" on a line, so two Localize calls on one line
			// become one key.
			var localizeCallRegExp = new Regex(@"extensions:Localize\('(.*)'\)");
			foreach (var xslt in xslts)
				foreach (Match localizeCallMatch in localizeCallRegExp.Matches(xslt))
					locKeys.Add(GetLocKey(localizeCallMatch.Groups[1].Value));
			return locKeys;
		}

		public static string CleanNewLines(string text)
		{
			// Only LF is removed; a CR stays in the text.
			return text.Replace("\n", ""); // make sure there are absolutely no CR's in the input (or output).
		}

	}
}
