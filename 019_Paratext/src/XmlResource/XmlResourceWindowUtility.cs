using System.Collections.Generic;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Paratext.Data;
using Paratext.SourceLanguageTools;
using SIL.Xml;
using System.Text;
using SIL.Scripture;
using PtxUtils;
using PtxUtils.Xml;

namespace Paratext.XmlResource
{
    public static class XmlResourceWindowUtility
    {
        public static string ConvertUsxForXHtml(string usx, ScrText scrText)
        {
            //USX of the form <figure style="thumb" file="picture">caption</figure> is presently in use on some projects.
            //<figure ...> contents are converted to <img src="<figure/file attribute>"> for display
            usx = usx.Replace(" style=\"", " class=\"");
            int start = 0;
            while ((start = usx.IndexOf("<figure ", start, StringComparison.OrdinalIgnoreCase)) != -1)
            {
                // GetElementText takes the whole figure element starting at this offset, which is
                // parsed so its attributes and caption can be edited.
                string elementText = usx.GetElementText("figure", start);
                string originalText = elementText;
                XElement xFigElement = XElement.Parse(elementText);

                XAttribute srcAttribute = xFigElement.Attribute("file");
                // Figures without a file attribute are left in the text exactly as they were
                // found.
                if (srcAttribute != null)
                {
                    //move figure caption, if exists
                    if (!string.IsNullOrWhiteSpace(xFigElement.GetInnerText()))
                    {
                        // The caption moves into a child div with class caption, so <figure
                        // class="thumb" file="a.jpg">Cap</figure> becomes an img element with
                        // class and src attributes that holds a div containing Cap.
                        XElement divCaption = XElement.Parse("<div class=\"caption\">" + xFigElement.GetInnerText() + "</div>");
                        xFigElement.SetValue("");
                        xFigElement.Add(divCaption);
                    }

                    string src = srcAttribute.Value;
                    if (!string.IsNullOrWhiteSpace(src))
                    {
                        string href = srcAttribute.Value;
                        if (!href.StartsWith("file:///", true, System.Globalization.CultureInfo.InvariantCulture))
                        {
                            srcAttribute.Value = "file:///" + scrText.FileManager.MakeSureFigureIsAccessible(href);
                            // An XAttribute's name cannot be changed, so the list is rebuilt: a
                            // copy named src is appended and the file attribute removed, turning
                            // class, file into class, src.
                            List<XAttribute> xAttributes = xFigElement.Attributes().ToList();
                            xAttributes.Add(srcAttribute.RenameAttribute("src"));
                            xAttributes.Remove(srcAttribute);
                            xFigElement.ReplaceAttributes(xAttributes);
                            elementText = xFigElement.RenameElement("img").GetOuterXml();
                        }
                    }

                    // Removing by the original length replaces exactly the text that was parsed,
                    // even when the new markup is longer or shorter.
                    usx = usx.Remove(start, originalText.Length);
                    usx = usx.Insert(start, elementText);
                }
                // Moving one past the match keeps an unchanged figure from being found again at
                // the same offset.
                start++;
            }

            return usx;
        }

        public static string ConvertForXHtml(string xml, ScrText scrText)
        {
            int start = 0;
            // Uses the same search-and-splice loop as for figures, but changes only the src
            // attribute of existing img elements.
            while ((start = xml.IndexOf("<img ", start, StringComparison.OrdinalIgnoreCase)) != -1)
            {
                string elementText = xml.GetElementText("img", start);
                string originalText = elementText;
                XElement xImgElement = XElement.Parse(elementText);

                XAttribute srcAttribute = xImgElement.Attribute("src");
                if (srcAttribute != null)
                {
                    string src = srcAttribute.Value;
                    if (!src.StartsWith("file:///", StringComparison.OrdinalIgnoreCase))
                    {
                        srcAttribute.Value = "file:///" + scrText.FileManager.MakeSureFigureIsAccessible(src);
                        elementText = (xImgElement).GetOuterXml();
                    }
                }

                // The element is written back even when nothing changed, and start++ then moves
                // the search past it.
                xml = xml.Remove(start, originalText.Length);
                xml = xml.Insert(start, elementText);
                start++;
            }

            return xml;
        }

        public static string CleanXml(string xml, bool isUsx)
        {
            // For USX, style attributes become class attributes as in ConvertUsxForXHtml. Then
            // every input is put into Unicode normalization form C.
            if (isUsx)
                xml = xml.Replace(" style=\"", " class=\"");    
            
            return xml.Normalize(NormalizationForm.FormC);
        }

        public static string GetWindowTitle(bool isBCV, bool isDictionary, VerseRef reference, string name)
        {
            // A BCV title is empty for a default reference and "name: reference" otherwise; other
            // titles get a "Dictionary: " prefix or are the bare name.
            return isBCV == true ? (reference.IsDefault ? "" : name + ": " + reference) :
                (isDictionary ? "Dictionary: " + name : name);
        }

        public static string GetStatusStripText(int navSelectedIndex, int navItemCount, int filterSelectedIndex, int filterItemCount)
        {
            string statusStripFormat;
            string statusStripText;
            // Indexes come in zero-based and are shown one-based. Filter details appear only after
            // the first entry, so 2, 10, 0, 3 gives "Entry: 3 of: 10; Filter: 1 of 3", while index
            // 0 gives "Entry: 1 of: 10".
            if (navSelectedIndex > 0)
            {
                statusStripFormat = NetLoc.Localizer.Str("XmlResourceWindowUtility_1", "Entry: {0} of: {1}; Filter: {2} of {3}");
                statusStripText = string.Format(statusStripFormat, navSelectedIndex + 1, navItemCount, filterSelectedIndex + 1, filterItemCount);
            }
            else
            {
                statusStripFormat = NetLoc.Localizer.Str("XmlResourceWindowUtility_2", "Entry: {0} of: {1}");
                statusStripText = string.Format(statusStripFormat, navSelectedIndex + 1, navItemCount);
            }
            return statusStripText;
        }

        public static bool IsUrlExternal(string url)
        {
            if (string.IsNullOrEmpty(url))
                return false;

            const string expression = @"(((https?|ftp):\/\/|www\.)([a-zA-Z0-9\-.-:]{1,})\.[0-9a-zA-Z?;:%~&#~$=\-_\.\/]{2,}(?<!\.))|((libronixdls|logos[0-9]|logosres):([a-zA-Z0-9\-\.\?\,\'\/\\\+&|%\$#_:~;=@]*))";
            Regex regex = new Regex(expression, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            MatchCollection matches = regex.Matches(url);
            return matches.Count > 0;
        }

        public static ScrText GetDictionaryScrText(string scriptureTextName)
        {
            if (string.IsNullOrEmpty(scriptureTextName))
                return null;

            // The switch is case-sensitive: ARM is served by the HEB project, the other three
            // codes by the project of the same name, and anything else gives null.
            switch(scriptureTextName)
            {
                case "HEB":
                case "ARM":
                    return ScrTextCollection.Find("HEB", false, false);

                case "GRK":
                    return ScrTextCollection.Find("GRK", false, false);

                case "LXX":
                    return ScrTextCollection.Find("LXX", false, false);

                case "SYR":
                    return ScrTextCollection.Find("SYR", false, false);

                default:
                    return null;
            }
        }

        public static string GetSimplifiedText(string language, string text)
        {
            // Short codes become the full lower-case names passed to Simplify.SimplifyText, and
            // other names go through lower-cased.
            language = language.ToLower();
            if (language == "heb")
                language = "hebrew";
            else if (language == "grk")
                language = "greek";
            else if (language == "syr")
                language = "syriac";

            var rawText = Simplify.SimplifyText(language, text);
            // A blank result or a lone underscore falls back to the input text unchanged.
            return (string.IsNullOrWhiteSpace(rawText) || rawText == "_") ? text : rawText;
        }

        /// <summary>
        /// Lower-casing first makes the test case-insensitive, and both the three-letter code and
        /// the full name are accepted, as in IsGreek and IsSyriac.
        /// </summary>
        public static bool IsHebrew(string language)
        {
            language = language.ToLower();
            if (language == "heb" || language == "hebrew")
                return true;

            return false;
        }

        public static bool IsGreek(string language)
        {
            language = language.ToLower();
            if (language == "grk" || language == "greek")
                return true;

            return false;
        }

        public static bool IsSyriac(string language)
        {
            language = language.ToLower();
            if (language == "syr" || language == "syriac")
                return true;

            return false;
        }
    }
}
