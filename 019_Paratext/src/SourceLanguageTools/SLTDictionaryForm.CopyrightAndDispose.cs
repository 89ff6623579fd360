using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Languages;
using PtxUtils;
using SIL.Windows.Forms.Scripture;
using NetLoc;
using PtxUtils.UI;
using Paratext.PluginInterfaces;
using PtxUtils.Progress;

namespace Paratext.SourceLanguageTools
{
	public partial class SLTDictionaryForm : ParatextWindowWithMenus, IZoomable
	{
		/// <summary>
		/// Builds the whole notice as one string and shows it in an informational alert with a
		/// single OK button.
		/// </summary>
		private void CopyrightInformationToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Entries are separated by a blank line (two CRLFs), and lines within an entry by one
			// CRLF.
			var copyrightText =
				"Analytical Lexicon of the Greek New Testament (ANLEX). Timothy Friberg and Barbara Friberg." +
				StringUtils.Crlf + "(c) 2003, 2008, 2013 by Timothy Friberg and Barbara Friberg. All rights reserved." +

				StringUtils.Crlf + StringUtils.Crlf + "The Abridged Brown-Driver-Briggs Hebrew-English Lexicon of the Old Testament (BDB)." +
				StringUtils.Crlf + "Based on the lexicon of Wilhelm Gesenius. Francis Brown, S.R. Driver, and Charles Briggs." +
				StringUtils.Crlf + "Edited by Richard Whitaker (Princeton Theological Seminary)." +
				StringUtils.Crlf + "This dictionary has been altered to conform better with Paratext structure." +
				StringUtils.Crlf + "Public domain." +

				StringUtils.Crlf + StringUtils.Crlf + "A Concise Greek-English Dictionary of the New Testament. Barclay M. Newman, Jr. Revised edition." +
				StringUtils.Crlf + "(c) 2010, United Bible Societies." +

				StringUtils.Crlf + StringUtils.Crlf + "Animals in the Bible (original title: All Creatures Great and Small: Living Things in the Bible). Edward R. Hope." +
				StringUtils.Crlf + "(c) 2005, United Bible Societies." +

				StringUtils.Crlf + StringUtils.Crlf + "Los animales de la Biblia (original title: ...y Dios los creó: Los animales de la Biblia; translated by Sociedades Biblicas Unidas ). Edward R. Hope. CD-ROM" +
				StringUtils.Crlf + "(c) 2002, Sociedades Bíblicas Unidas." +

				StringUtils.Crlf + StringUtils.Crlf + "Plants and Trees in the Bible (original title: Each According to Its Kind: Plants and Trees in the Bible). Robert Koops." +
				StringUtils.Crlf + "(c) 2012, United Bible Societies." +

				StringUtils.Crlf + StringUtils.Crlf + "Greek-English Lexicon of the New Testament Based on Semantic Domains. J. P. Louw and E. A. Nida." +
				StringUtils.Crlf + "(c) 1988 United Bible Societies." +

				StringUtils.Crlf + StringUtils.Crlf + "A Greek-English Lexicon of the Septuagint (Revised Edition). J. Lust, E. Eynikel, and K. Hauspie." +
				StringUtils.Crlf + "(c) 2003 Deutsche Bibelgesellschaft." +

				StringUtils.Crlf + StringUtils.Crlf + "Human-made Things in the Bible (original title: The Works of Their Hands: Man-made Things in the Bible). Ray Pritz." +
				StringUtils.Crlf + "(c) 2009, United Bible Societies." +

				StringUtils.Crlf + StringUtils.Crlf + "Semantic Dictionary of Biblical Hebrew (SDBH). Reinier de Blois." +
				StringUtils.Crlf + "(c) United Bible Societies." +

				StringUtils.Crlf + StringUtils.Crlf + "Syriac NT Lexicon. George Kiraz." +
				StringUtils.Crlf + "(c) 1996 Beth Mardutho: The Syriac Institute." +

				StringUtils.Crlf + StringUtils.Crlf + "Trilingual Hebrew-English Lexicon of the Old Testament (THLOT)." +
				StringUtils.Crlf + "(c) United Bible Societies." +

				StringUtils.Crlf + StringUtils.Crlf + "Aramaic-German and Aramaic-English Lexicon of the Old Testament." +
				"Hendrik Jan Bosman, Reinoud Oosting, and Ferenc Postma." +
				StringUtils.Crlf + "(c) Deutsche Bibelgesellschaft." +

				StringUtils.Crlf + StringUtils.Crlf + "Hebrew-German and Hebrew-English Lexicon of the Old Testament. Hendrik Jan Bosman, Reinoud Oosting, and Ferenc Postma." +
				StringUtils.Crlf + "(c) Deutsche Bibelgesellschaft.";
			// Only the title goes through Localizer.Str; the notice body is shown exactly as
			// written above.
			var title = Localizer.Str("SLTDictionaryForm_58", "Copyright Information");
			Alert.Show(copyrightText, title, AlertButtons.OK, AlertLevel.Info);
		}

		/// <summary>
		/// Throws on a null argument, because Length is read first. A string of sixty characters or
		/// fewer is returned unchanged.
		/// </summary>
		private static string FormatTitle(string unformattedTitle)
		{
			if (unformattedTitle.Length <= 60)
				return unformattedTitle;

			int substringStartIndex = 0;
			var newTitle = new StringBuilder();
			// Only text beyond the next sixty characters needs another break. The remainder, at
			// most sixty characters, is appended after the loop.
			while (substringStartIndex + 60 < unformattedTitle.Length)
			{
				// Searches backward from the character sixty past the start. A space exactly there
				// still gives a line of sixty characters.
				var endOfLine = unformattedTitle.LastIndexOf(' ', substringStartIndex + 60);
				// A space found before the current start belongs to an earlier line, so this
				// window has no space. For 130 characters without spaces, the lines are 60, 60 and
				// 10 characters long.
				if (endOfLine < substringStartIndex)
				{
					// No space in this run, so the line is broken at sixty characters.
					newTitle.Append(unformattedTitle.Substring(substringStartIndex, 60) + "\n");
					substringStartIndex += 60;
					continue;
				}
				// The break replaces the space, which is skipped by setting the next start one
				// past it. For example, in 70 characters with a space at index 50, the lines are
				// characters 0–49 and 51–69.
				newTitle.Append(unformattedTitle.Substring(substringStartIndex, endOfLine - substringStartIndex) + "\n");
				substringStartIndex = endOfLine + 1;
			}
			newTitle.Append(unformattedTitle.Substring(substringStartIndex));
			return newTitle.ToString();
		}

		/// <summary>
		/// The attribute lets the debugger step over this method.
		/// </summary>
		[DebuggerNonUserCode]
		protected override void Dispose(bool disposing)
		{
			try
			{
				// Managed components are released only on an explicit Dispose, not when called
				// from a finalizer.
				if (disposing && (components != null))
				{
					components.Dispose();
				}
			}
			finally
			{
				// Sits in finally so the base form is still disposed if releasing the components
				// throws.
				base.Dispose(disposing);
			}
		}
	}
}
