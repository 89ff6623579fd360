/*
 * Turns dictionary field text with bar markers into HTML and handles the dictionary window's
 * navigation: hyperlinks, the filter list, history, view languages and zoom. SDBHConvertField
 * writes lookup links with "database.php?" targets. The BeforeNavigate handlers catch those
 * targets, and "scripture.php?" and "entry.php?" ones, cancel the browser navigation and route
 * them to GoEntryFromHyperlink, GoScriptureFromHyperlink or the entry display methods. Most
 * methods read the current dictionary's DatabaseInfo through
 * modSLT.VDictionary[_fDictionaryIndex]. Back and forward move _fHistoryPosition through fHistory,
 * which AddToHistory keeps in order, and the zoom methods change _fZoom and then call ShowEntry to
 * redraw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using quavitra;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ScriptureEditor;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using SIL.Scripture;

namespace Paratext.SourceLanguageTools
{
	public partial class SLTDictionaryForm : ParatextWindowWithMenus, IZoomable
	{
		/// <summary>
		/// Walks the text one character at a time. While isLookup is set, output pieces collect in
		/// char14Text instead of the result. A closing marker then turns that buffer into an
		/// abbreviation link, a reference span or a lookup link. A run of Hebrew, Syriac or Greek
		/// characters outside a lookup is written as numeric entities inside a span. The span opens
		/// on the run's first character and closes before the next plain character or marker.
		/// </summary>
		public string SDBHConvertField(string tContents, string tScriptureText, int tFontSize)
		{
			bool isAbbreviation = false;
			bool isLookup = false;
			string char14Text = "";
			string char14Text2 = "";
			bool hebrew = false;
			bool syriac = false;
			bool greek = false;
			string lookUpWordTitle = NetLoc.Localizer.Str("SLTDictionaryForm_38", "Click here to look up this word");
			string converted = "";

			// Puts a space after each opening |s, so "|sX|s*" becomes "|s X|s*". The Trim at the
			// |s* case removes that space again. The dot does not match a newline, so a pair split
			// across lines is left unchanged.
			tContents = Regex.Replace(tContents, @"\|s(.*?)\|s\*", @"|s $1|s*");

			// Closing forms are replaced before opening ones. Otherwise the "|b" replacement would
			// turn "|b*" into "<b>*".
			tContents = tContents.Replace(@"|b*", @"</b>");
			tContents = tContents.Replace(@"|i*", @"</i>");
			tContents = tContents.Replace(@"|u*", @"</u>");
			tContents = tContents.Replace(@"|b", @"<b>");
			tContents = tContents.Replace(@"|i", @"<i>");
			tContents = tContents.Replace(@"|u", @"<u>");

			for (int i = 0; i < tContents.Length; i++)
			{
				string one = tContents.Substring(i, 1);

				// A "]" always gets the entity appended. A ")" gets it only when the character
				// just before it was Hebrew or Syriac, because only those set isAbbreviation.
				if (one == "]" || (one == ")" && isAbbreviation))
				{
					// Used to fix closing bracket following |a, |l and |s fields 
					one = one + "&#" + "8207;";
					isAbbreviation = false;
				}
				else if (one[0] >= 0x0590 && one[0] <= 0x05FF)
				{
					// Convert Hebrew chars to entity numbers
					if (!isLookup)
					{
						// D4 pads to at least four digits: 0x05D0 gives "&#1488;" and 0x03B1 gives
						// "&#0945;". Inside a lookup the raw character is kept, so the
						// abbreviation, reference and link code see the original text.
						one = "&#" + String.Format("{0:D4}", (int)one[0]) + ";";
						isAbbreviation = true; // Used for directionality
						if (!hebrew)
						{
							// The flag keeps later characters of the same run from opening a
							// second span.
							hebrew = true;
							one = "<span class=\"hebrew\">" + one;
						}
					}
				}
				else if (one[0] >= 0x0700 && one[0] <= 0x0740)
				{
					// Convert Syriac chars to entity numbers
					if (!isLookup)
					{
						one = "&#" + String.Format("{0:D4}", (int)one[0]) + ";";
						isAbbreviation = true; // Used for directionality
						if (!syriac)
						{
							syriac = true;
							one = "<span class=\"syriac\">" + one;
						}
					}
				}
				else if ((one[0] >= 0x0370 && one[0] <= 0x03FF) || (one[0] >= 0x1f00 && one[0] <= 0x1FFC))
				{
					// Convert Greek and Coptic chars to entity numbers
					if (!isLookup)
					{
						one = "&#" + String.Format("{0:D4}", (int)one[0]) + ";";
						// Greek clears isAbbreviation, so a ")" right after Greek text is left as
						// it is.
						isAbbreviation = false;
						if (!greek)
						{
							greek = true;
							one = "<span class=\"greek\">" + one;
						}
					}
				}

				else if (one == "|")
				{
					// Convert SDBH control characters to HTML
					one = tContents.Substring(i, 3);
					// Three characters are taken first. If the third is not "*", it is a
					// two-character opening marker: "|a*" stays whole, while "|ab" becomes "|a".
					if (one.Substring(one.Length - 1, 1) != "*")
					{
						one = tContents.Substring(i, 2);
					}
					// A marker with no case here, such as "|x", keeps its two characters and goes
					// to the output or buffer like plain text. Only its first character is
					// consumed, so the next pass reads its letter again.
					switch (one)
					{
						case "|a*":
							isLookup = false;
							one = GetAbbreviation(char14Text);
							// Together with the loop's i++, this skips all three characters of the
							// closing marker.
							i += 2;
							break;
						case "|a":
							// Opening markers reset the buffer and emit nothing. The loop
							// increment after i += 1 skips both characters.
							char14Text = "";
							isLookup = true;
							one = "";
							i += 1;
							break;
						case "|s*":
							isLookup = false;
							one = "<span class=\"ref\">" + ConvertCodeToReferencesHTML(tScriptureText, char14Text.Trim(), false, 0, tFontSize) + "</span>";
							i += 2;
							break;
						case "|s":
							char14Text = "";
							isLookup = true;
							one = "";
							i += 1;
							break;
						case "|l*":
							isLookup = false;
							// char14Text2 is filled by reference. Its text before the first colon
							// names the target dictionary.
							char14Text = SearchModule.RemoveBrackets(char14Text, "<", ">", ref char14Text2);
							// The index just past the first colon is used, so "BDB:word" gives the
							// name "BDB:", colon included, and the rest "word". With no colon,
							// IndexOf gives -1, so the name is empty and the whole text is kept.
							int colonCharacter = char14Text2.IndexOf(':') + 1;
							string actualDictionaryName = char14Text2.Substring(0, colonCharacter);
							char14Text2 = char14Text2.Substring(colonCharacter);
							// The search word is fully entity-encoded in the href.
							// GoEntryFromHyperlink later splits the target at the colon kept in
							// the dictionary name.
							char14Text2 = ConvertUnicode2HTML(char14Text2);

							// 1037 is the Hebrew locale id
							if (modSLT.GetLanguageCode(char14Text[0]) == 1037)
								one = "<a class=\"heb\" title=\"" + FormatTitle(lookUpWordTitle) + "\" href=\"database.php?" + actualDictionaryName + char14Text2 + "\">" + char14Text + "</a>";
							else
								one = "<a title=\"" + FormatTitle(lookUpWordTitle) + "\" href=\"database.php?" + actualDictionaryName + char14Text2 + "\">" + char14Text + "</a>";

							i += 2;
							break;
						case "|l":
							char14Text = "";
							char14Text2 = "";
							isLookup = true;
							one = "";
							i += 1;
							break;
					}
					// An open script span is closed in front of the marker's output, so the span
					// never wraps link or reference markup.
					isAbbreviation = false;
					if (hebrew)
					{
						hebrew = false;
						one = "</span>" + one;
					}
					else if (syriac)
					{
						syriac = false;
						one = "</span>" + one;
					}
					else if (greek)
					{
						greek = false;
						one = "</span>" + one;
					}
				}
				else
				{
					isAbbreviation = false;
					// A plain character inside a lookup leaves any open span alone, since script
					// characters in a lookup are buffered raw without spans.
					if (hebrew && isLookup == false)
					{
						hebrew = false;
						one = "</span>" + one;
					}
					else if (syriac && isLookup == false)
					{
						syriac = false;
						one = "</span>" + one;
					}
					else if (greek && isLookup == false)
					{
						greek = false;
						one = "</span>" + one;
					}
				}
				// Closing markers clear isLookup before this point, so their generated HTML goes
				// to the result and not back into the buffer.
				if (isLookup)
				{
					char14Text += one;
				}
				else
				{
					converted += one;
				}

			}

			return converted;
		}

		/// <summary>
		/// Maps the picked filter row to a row in lstDictionary. lstSubentries is indexed in
		/// parallel with lstFilter and supplies the subentry string stored in _fSelectString.
		/// </summary>
		void lstFilter_SelectedIndexChanged(object sender, EventArgs e)
		{
			string selected = ((RtlDisplayableListItem)lstFilter.SelectedItem).Text;
			selected = selected.Trim();
			string act = lstSubentries.Items[lstFilter.SelectedIndex].ToString();

			// With titles shown, only the key before the first space is looked up: "abc title"
			// becomes "abc".
			if (needsTitle)
			{
				// Remove everything to first space
				int pos = selected.IndexOf(' ');
				if (pos > 0)
				{
					selected = selected.Substring(0, pos);
				}
			}

			selected = selected.Trim();
			if (string.IsNullOrEmpty(selected))
			{
				return;
			}

			// Brackets are stripped only when something is left inside: "[x]" becomes "x", but
			// "[]" is kept.
			if (selected.Length >= 3 && StringUtils.IsEnclosedInBrackets(selected))
			{
				selected = selected.Substring(1, selected.Length - 2);
			}

			int count = -1;

			if (modSLT.VDictionary[_fDictionaryIndex].MultipleEntries)
			{
				// The count starts at -1, so the first hit makes it 0. Items whose text equals the
				// selected item's text are counted at or before its index, and that count picks
				// which of several same-key entries to show.
				for (int i = lstFilter.SelectedIndex; i >= 0; i--)
				{
					if (((RtlDisplayableListItem)lstFilter.Items[i]).Text == ((RtlDisplayableListItem)lstFilter.SelectedItem).Text)
					{
						count++;
					}
				}

				List<int> matchingEntryIndexes = dictionary.FindMatchingEntryIndexes(selected).ToList();
				if (matchingEntryIndexes.Count > 0 && count >= 0)
				{
					// If there are more identical rows than matching entries, the choice wraps to
					// the first match. For example, the third duplicate (count 2) with two matches
					// selects matchingEntryIndexes[0].
					if (count >= matchingEntryIndexes.Count)
					{
						count = 0;
					}
					_fSelectString = act;
					fIsHistory = false;
					lstDictionary.SelectedIndex = matchingEntryIndexes[count];
				}
			}
			else
			{
				int index = dictionary.FindMatchingEntryIndex(selected);
				if (index != -1)
				{
					_fSelectString = act;
					fIsHistory = false;
					lstDictionary.SelectedIndex = index;
				}
			}
		}

		/// <summary>
		/// Splits the code on '+', cuts each part to its first two characters and joins the
		/// TagAnalysis results with '+'. For example, "abcd+ef" gives TagAnalysis("ab") + "+" +
		/// TagAnalysis("ef"). If the first result is empty, the next one is added without a leading
		/// '+'.
		/// </summary>
		internal string GetTagAnalysis(string tString)
		{
			if (string.IsNullOrEmpty(tString))
			{
				return "";
			}

			string result = "";
			string[] parts = tString.Split('+');
			for (int i = 0; i < parts.Length; i++)
			{
				if (parts[i].Length > 2)
				{
					parts[i] = parts[i].Substring(0, 2);
				}
				if (string.IsNullOrEmpty(result))
				{
					result = TagAnalysis(parts[i], ", ");
				}
				else
				{
					result = result + "+" + TagAnalysis(parts[i], ", ");
				}
			}
			return result;
		}

		void webNOTES_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{

			// Only "%20" is decoded here. Any other escapes reach GoEntryFromHyperlink, which
			// URL-decodes the search word itself.
			var target = e.Target.Replace("%20", " ");

			if (target.Contains("scripture.php?"))
			{
				GoScriptureFromHyperlink(target);
				// Cancelling keeps the browser control from loading the pseudo-URL. Targets of any
				// other form are left to navigate normally.
				e.Cancel = true;
			}
			else if (target.Contains("database.php?"))
			{
				GoEntryFromHyperlink(target);
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Checks up to 51 slots of dbInfo.Abbreviation, each holding an abbreviation, a space and
		/// its expansion, and stops at the first empty slot. A slot starting with the text plus a
		/// space (ordinal match) yields a hover link. For example, slot "ca. circa" with input
		/// "ca." gives a link titled "circa". With no match the plain text is returned.
		/// </summary>
		private string GetAbbreviation(string tAbbreviation)
		{
			string result = "";
			DatabaseInfo dbInfo = modSLT.VDictionary[_fDictionaryIndex];
			int i;
			for (i = 0; i <= 50; i++)
			{
				if (string.IsNullOrEmpty(dbInfo.Abbreviation[i]))
				{
					result = result + tAbbreviation;
					break;
				}
				if (dbInfo.Abbreviation[i].IndexOf(tAbbreviation + " ", StringComparison.Ordinal) == 0)
				{
					int pos = dbInfo.Abbreviation[i].IndexOf(' ');
					if (pos == -1)
					{
						result = result + tAbbreviation;
						break;
					}
					string act = dbInfo.Abbreviation[i].Substring(pos + 1);
					result = result + "<a class=\"abbreviation\" title=\"" + FormatTitle(act) + "\">" + tAbbreviation + "</a>";
					break;
				}
			}
			// The loop only runs past 50 when all 51 slots were filled and none matched.
			if (i > 50)
			{
				result = result + tAbbreviation;
			}
			return result;
		}

		internal static string ConvertUnicode2HTML(string tString)
		{
			string result = "";
			string temporary;

			for (int i = 0; i < tString.Length; i++)
			{
				temporary = tString.Substring(i, 1);
				// Every character is encoded, ASCII included: "ab" becomes "&#0097;&#0098;".
				result = result + "&#" + String.Format("{0:D4}", (int)temporary[0]) + ";";
			}
			return result;
		}

		void webSKELETON_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{

			var target = e.Target.Replace("%20", " ");
			string[] tStringArray;

			if (target.Contains("entry.php?"))
			{
				int lengthv = target.IndexOf("entry.php", StringComparison.Ordinal);
				// The offset 10 skips "entry.php?". For example, "entry.php?42|abc" leaves
				// "42|abc", which gives entry 42 and subentry string "abc".
				target = target.Substring(lengthv + 10);
				tStringArray = target.Split('|');

				int index;
				if (!int.TryParse(tStringArray[0], out index) || index < 0 ||
					index >= dictionary.EntryCount)
				{
					// A bad or out-of-range index returns without cancelling, so the browser
					// navigation is not stopped.
					return;
				}
				_fShowAllContextual = false;
				_fSelectString = tStringArray[1];
				// The overview is drawn before the subentry for the same index and select string.
				SDBHDoEntryOverview(index, _fSelectString, false);
				SDBHDisplaySubEntry(index, _fSelectString);
				e.Cancel = true;
			}
			else if (target.Contains("database.php?"))
			{
				GoEntryFromHyperlink(target);
				e.Cancel = true;
			}
		}

		private void GoEntryFromHyperlink(string tURL)
		{
			var lengthv = tURL.IndexOf("database.php", StringComparison.Ordinal);
			// The offset 13 skips "database.php?". The rest is split at colons, and only the first
			// two pieces are used: the dictionary name and the search word.
			tURL = tURL.Substring(lengthv + 13);
			var tStringArray = tURL.Split(':');
			if (tStringArray.Length < 2)
			{
				return;
			}
			var dict = tStringArray[0];
			// The word is URL-decoded before direction markers are removed.
			var searchString = StringUtils.RemoveDirectionMarkers(HttpUtility.UrlDecode(tStringArray[1]));

			if (String.IsNullOrEmpty(dict) || String.IsNullOrEmpty(searchString))
			{
				return;
			}
			// If he lookup is against the current dictionary then handle it here
			if (dict.ToLower() == modSLT.VDictionary[_fDictionaryIndex].Name.ToLower())
			{
				FindEntry(searchString, "", modSLT.VDictionary[_fDictionaryIndex].KeyLanguage);
			}
			else
			{
				string database;
				switch (dict)
				{
					// These names are not real dictionaries; each one opens the name returned by
					// GetDictionaryName for the current index.
					case "ANYHEB":
						database = GetDictionaryName(_fDictionaryIndex);
						modSLT.GoDictionary(database, searchString, null, false);
						return;
					case "ANYGRK":
						database = GetDictionaryName(_fDictionaryIndex);
						modSLT.GoDictionary(database, searchString, null, false);
						return;
					case "ANYSYR":
						database = GetDictionaryName(_fDictionaryIndex);
						modSLT.GoDictionary(database, searchString, null, false);
						return;
				}
				int i;
				// The bound is inclusive, so slots 0 through gAvailableDatabaseCount are checked.
				// i ends past the count only when no name matched.
				for (i = 0; i <= modSLT.gAvailableDatabaseCount; i++)
				{
					if (modSLT.gAvailableDatabaseName[i] == dict)
					{
						modSLT.GoDictionary(modSLT.gAvailableDatabaseName[i], searchString, null, false);
						break;
					}
				}
				if (i > modSLT.gAvailableDatabaseCount)
				{
					// build type of database not found, default to current database
					database = GetDictionaryName(_fDictionaryIndex);
					if (!String.IsNullOrEmpty(database))
					{
						modSLT.GoDictionary(database, searchString, null, false);
					}
				}
			}
		}
		/// <summary>
		/// Another hyperlink was clicked, evaluate a scripture reference to navigate to.
		/// Select the reference given in the target and show that chapter, in our case docked with
		/// the dictionary.
		/// </summary>
		/// <param name="tURL">Hyperlink Value</param>
		private void GoScriptureFromHyperlink(string tURL)
		{
			var verseRef = new VerseRef();
			var selection = new ScriptureSelection();
			string tScriptureText = modSLT.VDictionary[_fDictionaryIndex].ScriptureText;
			string tSourceText = "";

			// After "scripture.php?", characters 0-2 hold the book, 3-5 the chapter, 6-8 the verse
			// and 11-12 the start position, each as zero-padded digits. For example, "001002003"
			// plus two characters plus "04" gives book 1, chapter 2, verse 3, start 4.
			int lengthv = tURL.IndexOf("scripture.php?", StringComparison.Ordinal);
			string reference = tURL.Substring(lengthv + 14);

			try
			{
				verseRef.BookNum = Convert.ToInt32(int.Parse(reference.Substring(0, 3)));
				verseRef.ChapterNum = Convert.ToInt32(int.Parse(reference.Substring(3, 3)));
				verseRef.VerseNum = Convert.ToInt32(int.Parse(reference.Substring(6, 3)));
			}
			catch
			{
				Trace.TraceError(@"Invalid dictionary reference: " + reference + @" in " + tScriptureText);
				return;
			}

			int startposition = Convert.ToInt32(int.Parse(reference.Substring(11, 2)));

			// The dictionary's text code picks both the versification and the canon name given to
			// the interlinear window.
			bool isKnownCanon = true;
			switch (tScriptureText)
			{
				case "HEB":
				case "ARM":
				case "GRK":
					verseRef.Versification = ScrVers.Original;
					tSourceText = "HEB/GRK";
					break;

				case "SYR":
					verseRef.Versification = ScrVers.Original;
					tSourceText = "SYR";
					break;

				case "LXX":
					verseRef.Versification = ScrVers.Septuagint;
					tSourceText = "LXX/GRK";
					break;

				case "BIBLE":
				case "BIBLE+DC":
					verseRef.Versification = ScrVers.Original;
					tSourceText = "HEB/GRK";
					break;

				case "LXX+NT":
					verseRef.Versification = ScrVers.Original;
					tSourceText = "LXX/GRK";
					break;
				default:
					isKnownCanon = false;
					break;
			}

			// For other text codes, the first open text window showing a text with that name is
			// moved to the reference. The versification is left as set by the VerseRef
			// constructor.
			if (!isKnownCanon)
			{
				// Not a dictionary with a canon of interlinearable texts,
				// just try to open a text window and do a reference.
				ParatextWindow textWindow = modSLT.ListParatextWindows().Find(delegate(ParatextWindow w)
				{
					return w.ScriptureText != null && w.ScriptureText.Name == tScriptureText;
				});
				if (textWindow != null)
				{
					textWindow.Reference = verseRef;
				}
				return;
			}

			// The selection is filled before the validity check, but it is only used after the
			// check passes.
			selection.VerseRef = verseRef;
			selection.StartPosition = startposition;

			// Bail if verse ref not valid in this versification
			if (!verseRef.Valid)
			{
				return;
			}

			// If holding Ctrl down, always open a new window
			var interlinearWindows = modSLT.ListInterlinearWindows();

			SLTInterlinear interlinear;
			// Ctrl held down, or no interlinear window open, creates a new popup interlinear
			// window. It is based on the HEB text, or OHEB when HEB is not found, and shares this
			// window's scrolling group.
			if ((ControlExtensions.PortableModifierKeys & Keys.Control) != 0 ||
				interlinearWindows.Count == 0)
			{
				ScrText heb = ScrTextCollection.Find("HEB", false, false) ?? ScrTextCollection.Find("OHEB", false, false);

				if (heb == null)
				{
					// The user has no list of Source Language Texts in their system.
					return;
				}

				interlinear = new SLTInterlinear(heb);
				interlinear.ScrollingGroup = this.ScrollingGroup;
				interlinear.SourceTextCanon = tSourceText;
				interlinear.IsPopup = true;
				interlinear.Selection = selection;
				MainForm.Current.Windows.AddWindow(interlinear);
				MainForm.Current.Windows.ShowWindow(interlinear);
			}
			else
			{
				MainForm.Current.Windows.GotoReference(selection.VerseRef, this, true);
				// Reuses the first window whose canon matches or that is a popup. It gets this
				// window's scrolling group and the selection.
				foreach (SLTInterlinear win in interlinearWindows)
				{
					if (win.SourceTextCanon == tSourceText || win.IsPopup)
					{
						win.ScrollingGroup = this.ScrollingGroup;
						win.MakeActive();
						win.Selection = selection;
						return;
					}
				}
				// Just re-use the first one
				interlinear = interlinearWindows.First();
				interlinear.SourceTextCanon = tSourceText;
				interlinear.Selection = selection;
				interlinear.MakeActive();
			}
		}

		private void MenuEditFindAdvanced_Click(object sender, EventArgs e)
		{
			if (dictionary == null)
			{
				return;
			}
			dictionarysearch frmDictionarySearch1 = new dictionarysearch();
			frmDictionarySearch1.DictionaryIndex = _fDictionaryIndex;

			// Domain slot 0 controls the first domain box with its LEX button and label, and slot
			// 1 the second box with CON. Each set is shown only when its marker is defined.
			if (string.IsNullOrEmpty(modSLT.VDictionary[_fDictionaryIndex].DomainMarker[0]))
			{
				frmDictionarySearch1.txtDomain1.Visible = false;
				frmDictionarySearch1.btnLEX.Visible = false;
				frmDictionarySearch1.lblLEX.Visible = false;
			}
			else
			{
				frmDictionarySearch1.txtDomain1.Visible = true;
				frmDictionarySearch1.btnLEX.Visible = true;
				frmDictionarySearch1.lblLEX.Visible = true;
			}

			if (string.IsNullOrEmpty(modSLT.VDictionary[_fDictionaryIndex].DomainMarker[1]))
			{
				frmDictionarySearch1.txtDomain2.Visible = false;
				frmDictionarySearch1.btnCON.Visible = false;
				frmDictionarySearch1.lblCON.Visible = false;
			}
			else
			{
				frmDictionarySearch1.txtDomain2.Visible = true;
				frmDictionarySearch1.btnCON.Visible = true;
				frmDictionarySearch1.lblCON.Visible = true;
			}

			frmDictionarySearch1.cmbLanguage.Items.Add(NetLoc.Localizer.Str("SLTDictionaryForm_39", "Standard"));
			frmDictionarySearch1.cmbLanguage.Items.Add(NetLoc.Localizer.Str("SLTDictionaryForm_40", "Hebrew"));
			frmDictionarySearch1.cmbLanguage.Items.Add(NetLoc.Localizer.Str("SLTDictionaryForm_41", "Greek"));
			frmDictionarySearch1.cmbLanguage.Items.Add(NetLoc.Localizer.Str("SLTDictionaryForm_42", "Syriac"));
			frmDictionarySearch1.cmbLanguage.SelectedIndex = 0;

			frmDictionarySearch1.cmbField.Items.Add(NetLoc.Localizer.Str("SLTDictionaryForm_43", "-- any --"));
			foreach (string item in modSLT.VDictionary[_fDictionaryIndex].FieldLabel)
			{
				if (!string.IsNullOrEmpty(item))
				{
					frmDictionarySearch1.cmbField.Items.Add(item);
				}
			}

			frmDictionarySearch1.cmbField.SelectedIndex = 0;

			if (frmDictionarySearch1.ShowDialog() == DialogResult.OK)
			{
				var domain1 = frmDictionarySearch1.txtDomain1.Text.Trim();
				var domain2 = frmDictionarySearch1.txtDomain2.Text.Trim();
				var tSearchString = frmDictionarySearch1.txtString.Text.Trim();

				// Row 0 is the "-- any --" entry, which searches without a field restriction
				// (null).
				if (frmDictionarySearch1.cmbField.SelectedIndex > 0)
				{
					SearchDictionary(domain1, domain2, tSearchString, (string)frmDictionarySearch1.cmbField.SelectedItem);
				}
				else
				{
					SearchDictionary(domain1, domain2, tSearchString, null);
				}

				frmDictionarySearch1.Dispose();
				// Results are shown by switching to tab 1 and selecting the first filter row.
				if (lstFilter.Items.Count > 0)
				{
					UpdateStatusStrip();
					TabControl1.SelectTab(1);
					lstFilter.SelectedIndex = 0;
					lstFilter.Focus();
				}
				else
				{
					Alert.Show(NetLoc.Localizer.Str("SLTDictionaryForm_44", "No matching entries found!"), NetLoc.Localizer.Str("SLTDictionaryForm_45", "Advanced Search"), AlertButtons.OK, AlertLevel.Info);
				}
				return;
			}


			// The dialog is disposed on the cancel path too. The OK path disposes it above before
			// returning.
			frmDictionarySearch1.Dispose();
		}

		/// <summary>
		/// Gets the selected languages.
		/// </summary>
		/// <returns></returns>
		private string GetSelectedLanguages()
		{
			// Joins the tags of checked language items with '|' and drops the leading separator.
			// For example, checked "en" and "fr" give "en|fr", and nothing checked gives "".
			string selectedLanguages = string.Empty;

			foreach (var languageView in _menuViewLanguageCollection.Where(x => x.Checked))
			{
				selectedLanguages = selectedLanguages + "|" + languageView.Tag;
			}

			if ((!string.IsNullOrEmpty(selectedLanguages)) && (selectedLanguages.Substring(0,1) == "|"))
			{
				selectedLanguages = selectedLanguages.Substring(1);
			}

			return selectedLanguages;
		}

		/// <summary>
		/// Matching is case-sensitive, and an unknown code gives an empty name.
		/// </summary>
		private static string GetFullLanguageNameFromAbbreviation(string tAbbreviation)
		{
			switch (tAbbreviation)
			{
				case "en":
					return NetLoc.Localizer.Str("SLTDictionaryForm_46", "English");

				case "fr":
					return NetLoc.Localizer.Str("SLTDictionaryForm_47", "French");

				case "sp":
					return NetLoc.Localizer.Str("SLTDictionaryForm_48", "Spanish");

				case "pt":
					return NetLoc.Localizer.Str("SLTDictionaryForm_49", "Portuguese");

				case "in":
					return NetLoc.Localizer.Str("SLTDictionaryForm_50", "Indonesian");

				case "ch":
					return NetLoc.Localizer.Str("SLTDictionaryForm_51", "Chinese (Traditional)");

				case "sc":
					return NetLoc.Localizer.Str("SLTDictionaryForm_52", "Chinese (Simplified)");

				case "ru":
					return NetLoc.Localizer.Str("SLTDictionaryForm_53", "Russian");

				case "sw":
					return NetLoc.Localizer.Str("SLTDictionaryForm_54", "Swahili");

				default:
					return "";
			}
		}

		/// <summary>
		/// Slots 0-7 of SupportedLanguage label the first eight language items, and the Tag is
		/// stored lowercase. The items stay visible only when a second language exists. Otherwise
		/// every item and the separator are hidden.
		/// </summary>
		private void SetViewMenu()
		{
			DatabaseInfo dbInfo = modSLT.VDictionary[_fDictionaryIndex];
			if (!string.IsNullOrEmpty(dbInfo.SupportedLanguage[0]))
			{
				// Viewing languages supported, so first reset all options
				foreach (var languageToView in _menuViewLanguageCollection)
				{
					languageToView.Checked = false;
				}

				for (var i = 1; i <= 8; i++)
				{
					var language = _menuViewLanguageCollection[i - 1];

					if (!string.IsNullOrEmpty(dbInfo.SupportedLanguage[i - 1]))
					{
						language.Text = GetFullLanguageNameFromAbbreviation(dbInfo.SupportedLanguage[i - 1]);
						language.Tag = dbInfo.SupportedLanguage[i - 1].ToLower();
						language.Visible = true;
					}
					else
					{
						language.Visible = false;
						language.Tag = "";
					}
				}

				if (!string.IsNullOrEmpty(dbInfo.SupportedLanguage[1])) // dictionary supports more than one language
				{
					string tSettings = GetDictionarySettings(_fDictionaryIndex, "\\viewlanguages");
					if (!string.IsNullOrEmpty(tSettings))
					{
						// Saved settings are matched by substring, so any tag that appears
						// anywhere in the stored "\viewlanguages" value gets checked.
						foreach (var viewLanguage in _menuViewLanguageCollection.Where(t => !string.IsNullOrEmpty((string)t.Tag) && tSettings.Contains((string)t.Tag)))
						{
							viewLanguage.Checked = true;
						}
					}
					else if (!string.IsNullOrEmpty((string)_menuViewLanguageCollection.First().Tag)) // if still nothing selected, use default
					{
						_menuViewLanguageCollection.First().Checked = true;
					}

					MenuViewSeparator.Visible = true;
				}
				else
				{
					foreach (var languageItem in _menuViewLanguageCollection)
					{
						languageItem.Visible = false;
					}
					MenuViewSeparator.Visible = false;
				}
			}
			else
			{
				foreach (var languageItem in _menuViewLanguageCollection)
				{
					languageItem.Visible = false;
				}
				MenuViewSeparator.Visible = false;
			}
		}

		/// <summary>
		/// Sends the references to the first interlinear window whose canon contains the text. If
		/// the verse list already has content, the output dialog chooses how to insert them.
		/// Otherwise a new list is made. When no window qualifies, the user is told to open one.
		/// </summary>
		private void OutputReferences(string tReferences, string tScriptureText)
		{
			if (string.IsNullOrEmpty(tReferences) || string.IsNullOrEmpty(tScriptureText))
			{
				return;
			}

			string csStringText = NetLoc.Localizer.Str("SLTDictionaryForm_55", "Open a Source Language Text window first and select a canon containing the following text: ") + tScriptureText;

			var interlinearWindows = modSLT.ListInterlinearWindows();
			if (interlinearWindows.Count == 0)
			{
				Alert.Show(csStringText, NetLoc.Localizer.Str("SLTDictionaryForm_56", "Display references"));
				return;
			}

			bool found = false;
			foreach (SLTInterlinear ilv in interlinearWindows)
			{
				if (modSLT.IsPartOfCanon(ilv.SourceTextCanon, tScriptureText))
				{
					ilv.MakeActive();

					if (!MainForm.Current.IsVerseListEmpty)
					{
						output frmOutputTool = new output();
						frmOutputTool.RadioButton1.Checked = true;

						if (frmOutputTool.ShowDialog() == DialogResult.OK)
						{
							ListWindowLoadType tInsertType = modSLT.GetLoadType((string)frmOutputTool.Tag);
							modSLT.DoReferences(TextSourceEx.ToPrimarySource(modSLT.VDictionary[_fDictionaryIndex].ScriptureText), tReferences, tInsertType, ilv);
						}
						frmOutputTool.Dispose();
					}
					else
					{
						modSLT.DoReferences(TextSourceEx.ToPrimarySource(modSLT.VDictionary[_fDictionaryIndex].ScriptureText), tReferences, ListWindowLoadType.NewList, ilv);
					}
					found = true;
					break;
				}
			}

			if (!found)
			{
				Alert.Show(csStringText, NetLoc.Localizer.Str("SLTDictionaryForm_57", "Display references"));
			}
			return;
		}

		private void ZoomLarger()
		{
			// Each step scales by 1.07, so two steps give about 1.145 times. ShowEntry redraws the
			// current entry with the same code string so the new size takes effect.
			_fZoom = _fZoom * 1.07;
			ShowEntry(modSLT.VDictionary[_fDictionaryIndex].EntryIndex, _fCurrentCodeString);
		}

		private void ZoomSmaller()
		{
			_fZoom = _fZoom / 1.07;
			ShowEntry(modSLT.VDictionary[_fDictionaryIndex].EntryIndex, _fCurrentCodeString);
		}

		private void ZoomActual()
		{
			_fZoom = 1.00;
			ShowEntry(modSLT.VDictionary[_fDictionaryIndex].EntryIndex, _fCurrentCodeString);
		}

		private void DoFont()
		{
			// Uses the key-language font size times _fZoom: 12pt at zoom 1.07 gives 12.84pt. An
			// unknown key language leaves the list font as it is, but it is still copied to the
			// text box and the filter list.
			DatabaseInfo dbInfo = modSLT.VDictionary[_fDictionaryIndex];

			switch (dbInfo.KeyLanguage.ToLower())
			{
				case "hebrew":
					lstDictionary.Font = new Font(dbInfo.HebrewFont.Name, (float)(dbInfo.HebrewFont.Size * _fZoom));
					break;

				case "greek":
					lstDictionary.Font = new Font(dbInfo.GreekFont.Name, (float)(dbInfo.GreekFont.Size * _fZoom));
					break;

				case "syriac":
					lstDictionary.Font = new Font(dbInfo.SyriacFont.Name, (float)(dbInfo.SyriacFont.Size * _fZoom));
					break;

				case "english":
					lstDictionary.Font = new Font(dbInfo.StandardFont.Name, (float)(dbInfo.StandardFont.Size * _fZoom));
					break;
			}
			txtDictionary.Font = lstDictionary.Font;
			lstFilter.Font = lstDictionary.Font;
		}

		/// <summary>
		/// Each toolbar button clicks its matching menu item, so buttons and menu share one
		/// handler.
		/// </summary>
		private void buttonAlphaFirst_Click(object sender, EventArgs e)
		{
			MenuGotoEntryFirst.PerformClick();
		}

		private void buttonAlphaLast_Click(object sender, EventArgs e)
		{
			MenuGotoEntryLast.PerformClick();
		}

		private void buttonAlphaNext_Click(object sender, EventArgs e)
		{
			MenuGotoEntryNext.PerformClick();
		}

		private void buttonAlphaPrevious_Click(object sender, EventArgs e)
		{
			MenuGotoEntryPrevious.PerformClick();
		}

		private void buttonFilterFirst_Click(object sender, EventArgs e)
		{
			MenuGotoListFirst.PerformClick();
		}

		private void buttonFilterLast_Click(object sender, EventArgs e)
		{
			MenuGotoListLast.PerformClick();
		}

		private void buttonFilterNext_Click(object sender, EventArgs e)
		{
			MenuGotoListNext.PerformClick();
		}

		private void buttonFilterPrevious_Click(object sender, EventArgs e)
		{
			MenuGotoListPrevious.PerformClick();
		}

		private void MenuGotoBack_Click(object sender, EventArgs e)
		{
			if (fHistory == null)
				return;

			if (_fHistoryPosition == -1)
				return;

			// Position 0 is the oldest entry, so going back from it beeps instead.
			if (fHistory.Count - 1 >= _fHistoryPosition && _fHistoryPosition > 0)
			{
				_fHistoryPosition--;

				// A history entry has the form "Database|Keystroke|Key prefix|Item index". Fields
				// 0, 1 and 3 are used, and the key prefix is skipped.
				string[] actArray = fHistory[_fHistoryPosition].Split("|".ToCharArray());
				if (!string.IsNullOrEmpty(actArray[0]))
				{
					// Marks the next display as coming from history before ShowDictionary runs.
					fIsHistory = true;
					ShowDictionary(actArray[0], actArray[1], actArray[3]);
				}
			}
			else
			{
				Console.Beep();
			}
		}

		private void MenuGotoForward_Click(object sender, EventArgs e)
		{
			if (fHistory == null)
				return;

			if (_fHistoryPosition == -1)
				return;

			if (_fHistoryPosition < fHistory.Count - 1)
			{
				_fHistoryPosition++;

				string[] actArray = fHistory[_fHistoryPosition].Split("|".ToCharArray());
				if (!string.IsNullOrEmpty(actArray[0]))
				{
					fIsHistory = true;
					ShowDictionary(actArray[0], actArray[1], actArray[3]);
				}
			}
			else
			{
				Console.Beep();
			}
		}

		/// <summary>
		/// Entries after the current position are dropped before adding, as in a browser. For
		/// example, [A,B,C] at position 0, adding D, gives [A,D] at position 1. A string equal to
		/// the last entry is not added again.
		/// </summary>
		private void AddToHistory(string tHistoryString)
		{
			// The history index consists of three pipe delimited variables plus an index of
			// where in the database we fetched from
			// Database | Keystroke | Key prefix |  Item index "

			// Get rid of old history that follow the current position
			if (fHistory.Count == 0)
			{
				fHistory.Add(tHistoryString);
				_fHistoryPosition = fHistory.Count - 1;
			}
			else
			{
				// Delete all history after current position
				if (_fHistoryPosition < fHistory.Count - 1)
				{
					fHistory.RemoveRange(_fHistoryPosition + 1, fHistory.Count - _fHistoryPosition - 1);
				}

				if (fHistory[fHistory.Count - 1] != tHistoryString)
				{
					fHistory.Add(tHistoryString);
					_fHistoryPosition = fHistory.Count - 1;
				}
			}
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Returning true marks F5 as handled, so the base dialog-key processing never sees it.
			if (keyData == Keys.F5)
			{
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}
	}
}
