/*
 * Builds the right-click menus of the source-language interlinear view, renders apparatus notes as
 * themed HTML, and moves the display to a verse reference. DisplayMenu unpacks the clicked item's
 * "|"- and "+"-separated fields. It either shows a finished context menu itself or passes a list
 * from GetSubMenuItems to DisplaySubMenu. FormatNote wraps the HTML produced by FormatNote2 in a
 * page whose CSS sizes follow the item font and zoom. GoReference sets the reference and calls
 * CalculateKey to set _fCurrentKey or _fCurrentKeyAlternate. It redisplays the chapter when
 * needed, then rebuilds the selection and highlighting. These methods share fields such as
 * _fCurrentKey, _fCurrentGloss, _fSelectedKeys and the dictionary and Logos fields filled just
 * before they are read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.MegaMenu;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Users;
using Paratext.EditMenu;
using PtxUtils;
using PtxUtils.UI;
using SIL.Scripture;
using quavitra;
using DialogAdapters;
using System.Linq;

namespace Paratext.SourceLanguageTools
{
	public partial class SLTInterlinear : ParatextWindowWithMenus, IHandleListSelection, IZoomable
	{
		/// <summary>
		/// Chooses the menu from tCurrentType, a one-letter kind taken from the clicked key. The
		/// item's Gloss loses its first character and is split on "|" into lemmas, forms and gloss,
		/// with lemmas and forms further split on "+". For example "*A+B|C|D" gives lemmas
		/// {"A","B"}, forms {"C"} and gloss "D".
		/// </summary>
		void DisplayMenu(string tCurrentType)
		{
			ContextMenuStrip lContextMenuStrip;
			lContextMenuStrip = new ContextMenuStrip();

			SLTItem lItem;
			lItem = GetSLTItem(_fCurrentKey);

			string lString;
			// Throws if Gloss is empty, because Substring(1) needs at least one character.
			lString = lItem.Gloss.Substring(1);

			string[] lParts;
			lParts = lString.Split("|".ToCharArray());

			string[] lLemmas;
			lLemmas = lParts[0].Split("+".ToCharArray());

			string[] lForms = null;
			if (lParts.Length >= 2)
			{
				lForms = lParts[1].Split("+".ToCharArray());
			}

			// With fewer than three fields, _fCurrentGloss keeps whatever value it held before
			// this call.
			if (lParts.Length >= 3)
			{
				_fCurrentGloss = lParts[2];
			}

			// When several items are selected, the only entry is one that sends all of them to the
			// search list, and the method returns before any per-item menu is built.
			if (_fSelectedKeys != null && (_fSelectedKeys.Count > 1))
			{
				var lToolStripMenuItem = new ToolStripMenuItem();
				lToolStripMenuItem.RightToLeft = RightToLeft.No;
				lToolStripMenuItem.Font = SearchModule.gStandardFont;
				lToolStripMenuItem.Text = Localizer.Str("SLTInterlinear_38", "Selected Items to Search List");
				lToolStripMenuItem.Click += SendAllItemsToSearchList;
				lContextMenuStrip.Items.Add(lToolStripMenuItem);

				webINT.ContextMenuStrip = lContextMenuStrip;
				lContextMenuStrip.Show(webINT, this._fClickPosition);

				return ;
			}
			else
			{
				// A "T" click is handled exactly like a word click.
				if (tCurrentType == "W" || tCurrentType == "T")
				{
					// T -> W
					tCurrentType = "W";

					// When both lemma and form rows are visible, those rows can be clicked
					// directly, so only the word's own actions are offered. Otherwise one menu
					// carries the word, its lemmas, its forms and its gloss.
					if (MenuViewInterlinearLemmas.Checked && MenuViewInterlinearForms.Checked)
					{
						var lSubMenu = GetSubMenuItems(tCurrentType, lString);

						if (lSubMenu != null && lSubMenu.Count() > 0)
						{
							DisplaySubMenu(lSubMenu);
						}
					}
					else
					{
						var lToolStripMenuItem = new ToolStripMenuItem();
						lToolStripMenuItem.RightToLeft = _fDirection;
						lToolStripMenuItem.Font = _fItemFont;
						lToolStripMenuItem.ForeColor = _fItemColor;
						lToolStripMenuItem.Text = SearchModule.RemoveBrackets(lItem.Word, "{", "}");
						// AddSubMenu receives a type letter and a payload and returns the item it
						// builds, which replaces the local reference.
						lToolStripMenuItem = AddSubMenu("W", lToolStripMenuItem, lString);

						lContextMenuStrip.Items.Add(lToolStripMenuItem);
						lContextMenuStrip.Items.Add("-");

						for (int i = 0; i < lLemmas.Length; i++)
						{
							lToolStripMenuItem = new ToolStripMenuItem();
							lToolStripMenuItem.RightToLeft = _fDirection;
							lToolStripMenuItem.Font = _fLemmaFont;
							lToolStripMenuItem.ForeColor = _fLemmaColor;
							// Angle brackets are stripped only from the displayed text. The raw
							// lemma is still passed as the payload.
							lToolStripMenuItem.Text = SearchModule.RemoveBrackets(lLemmas[i], "<", ">");
							lToolStripMenuItem = AddSubMenu("L", lToolStripMenuItem, lLemmas[i]);

							lContextMenuStrip.Items.Add(lToolStripMenuItem);
						}

						for (int i = 0; lForms != null && i < lForms.Length; i++)
						{
							string lAction;
							lAction = SearchModule.RemoveBrackets(lForms[i], "<", ">");

							string lAnalysis;
							// A form whose TagAnalysis result is empty gets no menu entry.
							// Otherwise the payload is the raw form and its analysis joined by
							// "|".
							lAnalysis = _fSLT.SearchModule.TagAnalysis(_fText, lAction, " ");

							if (!string.IsNullOrEmpty(lAnalysis))
							{
								lToolStripMenuItem = new ToolStripMenuItem();
								lToolStripMenuItem.RightToLeft = RightToLeft.No;
								lToolStripMenuItem.Font = SearchModule.gStandardFont;
								lToolStripMenuItem.ForeColor = _fFormColor;
								lToolStripMenuItem.Text = lAnalysis;
								lToolStripMenuItem = AddSubMenu("F", lToolStripMenuItem, lForms[i] + "|" + lAnalysis);

								lContextMenuStrip.Items.Add(lToolStripMenuItem);
							}
						}

						// The gloss entry appears only when the gloss is non-empty.
						if (_fCurrentGloss != "")
						{
							{
								var lGlossMenuItem = new ToolStripMenuItem();
								lGlossMenuItem.RightToLeft = RightToLeft.No;
								lGlossMenuItem.Font = SearchModule.gStandardFont;
								lGlossMenuItem.ForeColor = this._fGlossColor;
								lGlossMenuItem.Text = this._fCurrentGloss;
								lGlossMenuItem = AddSubMenu("G", lGlossMenuItem, this._fCurrentGloss);

								lContextMenuStrip.Items.Add(lGlossMenuItem);
							}
						}

						webINT.ContextMenuStrip = lContextMenuStrip;
						lContextMenuStrip.Show(webINT, this._fClickPosition);
						return;
					}
				}
				else if (tCurrentType == "L")
				{
					try
					{
						int lIndex;
						// After the type letter, the key holds "index,itemNumber", where
						// itemNumber is 1-based and optional. For example, "L00012,2" gives lIndex
						// 12 and lItemIndex 1, which selects the second "+" lemma of
						// DisplayLTG[12].
						lParts = this._fCurrentKey.Substring(1).Split(",".ToCharArray());
						lIndex = int.Parse(lParts[0]);

						int lItemIndex;
						if (lParts.Length == 1)
						{
							lItemIndex = 0;
						}
						else
						{
							lItemIndex = int.Parse(lParts[1]) - 1;
						}

						lString = this._fSLT.DisplayLTG[lIndex];
						lString = lString.Substring(1);
						lParts = lString.Split("|".ToCharArray());
						string[] lSubItems;
						lSubItems = lParts[0].Split("+".ToCharArray());
						var lSubMenu = GetSubMenuItems(tCurrentType, lSubItems[lItemIndex]);

						if (lSubMenu != null && lSubMenu.Count() > 0)
						{
							DisplaySubMenu(lSubMenu);
						}
					}
					catch (Exception ex)
					{
					}
				}
				else if (tCurrentType == "F")
				{
					try
					{
						int lIndex;
						lParts = _fCurrentKey.Substring(1).Split(new char[] { ',' });
						lIndex = int.Parse(lParts[0]);

						int lItemIndex;
						lItemIndex = lParts.Length == 1 ? 0 : int.Parse(lParts[1]) - 1;

						lString = _fSLT.DisplayLTG[lIndex];
						lString = lString.Substring(1);
						lParts = lString.Split(new char[] { '|' });
						string[] lSubItems;
						// Forms live in the second "|" field of the DisplayLTG entry, whereas
						// lemmas live in the first.
						lSubItems = lParts[1].Split(new char[] { '+' });
						var lSubMenu = GetSubMenuItems(tCurrentType, lSubItems[lItemIndex]);

						if (lSubMenu != null && lSubMenu.Count() > 0)
						{
							DisplaySubMenu(lSubMenu);
						}
					}
					catch (Exception ex)
					{
					}
				}
				else if (tCurrentType == "G")
				{
					// A gloss key has no item part. This parse is outside any try block, so a
					// malformed key throws to the caller.
					int lIndex = int.Parse(_fCurrentKey.Substring(1));
					lString = _fSLT.DisplayLTG[lIndex];
					lString = lString.Substring(1);
					lParts = lString.Split(new char[] { '|' });
					// When the entry has no third field, the gloss is reset to empty here rather
					// than being kept as in the word case.
					_fCurrentGloss = lParts.Length >= 3 ? lParts[2] : "";

					var lSubMenu = GetSubMenuItems(tCurrentType, _fCurrentGloss);

					if (lSubMenu != null && lSubMenu.Count() > 0)
					{
						DisplaySubMenu(lSubMenu);
					}
				}
			}
		}

		/// <summary>
		/// Same as the four-argument overload, with an empty tooltip.
		/// </summary>
		ToolStripMenuItem CreateToolStripMenuItem(string text, object tag,
			System.EventHandler clickAction)
		{
			return CreateToolStripMenuItem(text, tag, clickAction, string.Empty);
		}

		ToolStripMenuItem CreateToolStripMenuItem(string text, object tag,
			System.EventHandler clickAction, string tooltipText)
		{
			// A new Font is built for each item from the main menu's font name and size, so the
			// main menu's style is not carried over.
			var lFont = new Font(this.MenuMain.Font.Name, this.MenuMain.Font.Size);
			var lToolStripMenuItem = new ToolStripMenuItem();
			lToolStripMenuItem.Font = lFont;
			lToolStripMenuItem.RightToLeft = RightToLeft.No;
			lToolStripMenuItem.Text = text;
			lToolStripMenuItem.Tag = tag;
			lToolStripMenuItem.ToolTipText = tooltipText;
			lToolStripMenuItem.Click += clickAction;
			return lToolStripMenuItem;
		}

		/// <summary>
		/// Returns an ordinary menu item whose text is "-", which lets the list stay a
		/// List&lt;ToolStripMenuItem&gt;. How it is drawn depends on the code that displays the
		/// list.
		/// </summary>
		ToolStripMenuItem CreateSeparator()
		{
			var lSep = new ToolStripMenuItem();
			lSep.Text = "-";
			return lSep;
		}

		/// <summary>
		/// Builds the actions for one item kind. Each action's Tag carries the payload that its
		/// click handler reads. An unrecognised type returns an empty list, which callers treat as
		/// nothing to show.
		/// </summary>
		List<ToolStripMenuItem> GetSubMenuItems(string tType, string tString)
		{
			var lSubMenu = new List<ToolStripMenuItem>();

			switch (tType)
			{
				case "W":
					lSubMenu.Add(CreateToolStripMenuItem(
						Localizer.Str("SLTInterlinear_39", "Word to search list"), tString,
						SendWordToSearchList));

					lSubMenu.Add(CreateSeparator());

					lSubMenu.Add(CreateToolStripMenuItem(
						Localizer.Str("SLTInterlinear_40", "Copy"), tString,
						CopyWord));

					// The accent-free copy variants are offered only when the text is Hebrew or
					// Aramaic.
					if (TextSourceEx.IsHebrewOrAramaic(_fText))
					{
						lSubMenu.Add(CreateToolStripMenuItem(
							Localizer.Str("SLTInterlinear_41", "Copy (without accents)"), tString,
							CopyWordWithoutAccents));
					}
					// Verse actions work on the current verse, so their tag is empty instead of
					// the word.
					lSubMenu.Add(CreateToolStripMenuItem(
						Localizer.Str("SLTInterlinear_42", "Copy verse"), string.Empty,
						CopyVerse));

					if (TextSourceEx.IsHebrewOrAramaic(_fText))
					{
						lSubMenu.Add(CreateToolStripMenuItem(
							Localizer.Str("SLTInterlinear_43", "Copy verse (without accents)"), string.Empty,
							CopyVerseWithoutAccents));
					}
					break;
				case "L":
					lSubMenu.Add(CreateToolStripMenuItem(
						Localizer.Str("SLTInterlinear_44", "Lemma to search list"), tString,
						SendLemmaToSearchList));

					lSubMenu.Add(CreateSeparator());

					// Runs before _fCurrentDictionaryCodeString is read on the next lines.
					GetDictionaryCodes(tString);
					bool lActionsCreated = false;
					var lActions = new List<ToolStripMenuItem>();

					string lDictionaryCodes;
					lDictionaryCodes = this._fCurrentDictionaryCodeString;

					// Each character of the code string is a separate dictionary code. A code with
					// no name is skipped, and a named one gets a tag of "name|lemma" for
					// GoDatabase.
					for (int i = 0; i < lDictionaryCodes.Length; i++)
					{
						var lCode = lDictionaryCodes[i];
						Trace.TraceInformation("tCode: " + lCode);

						string lName;
						lName = GetDictionaryNameFromCode(lCode.ToString());
						Trace.TraceInformation("tName: " + lName);

						string lFullName;
						lFullName = GetDictionaryFullNameFromCode(lCode.ToString());
						Trace.TraceInformation("tFullName: " + lFullName);

						if (!string.IsNullOrEmpty(lName))
						{
							lActions.Add(CreateToolStripMenuItem(
									lFullName + " (" + lName + ")", lName + "|" + tString,
									GoDatabase));
							lActionsCreated = true;

						}
					}

					//Add Databases that have the entry in its database.
					string lStrToCheck = (tString.Split(new char[] { '<' })[0]).Normalize(System.Text.NormalizationForm.FormC);
                    if (!string.IsNullOrWhiteSpace(lStrToCheck))
                    {
						for (int i = 0; i < modSLT.gAvailableDatabaseCount; i++)
						{
							List<string> singleDatabaseIndex = modSLT.gAvailableDatabaseProjectIndex[i];
							//The Database should be loaded.
							if (singleDatabaseIndex != null)
							{
								if (singleDatabaseIndex.Any(x => String.Equals(x, lStrToCheck)))
								{
									string lName;
									lName = modSLT.gAvailableDatabaseName[i];
									Trace.TraceInformation("tName: " + lName);
									string lFullName;
									lFullName = modSLT.gAvailableDatabaseFullName[i];
									Trace.TraceInformation("tFullName: " + lFullName);
									lActions.Add(CreateToolStripMenuItem(
										lFullName + " (" + lName + ")", lName + @"|" + tString,
										GoDatabase));
									lActionsCreated = true;
								}
							}
						}
					}

					if (lActions.Any())
					{
						// Lookups from the code string and from the indexes are merged and sorted
						// by display text.
						lSubMenu.AddRange(lActions.OrderBy(l => l.Text));
					}

					if (!string.IsNullOrEmpty(this._fCurrentRealiaLink))
					{
						lSubMenu.Add(CreateToolStripMenuItem(
							Localizer.Str("SLTInterlinear_45", "Human-made Things in the Bible"), string.Empty,
							GoRealia));
						lActionsCreated = true;
					}

					if (!string.IsNullOrEmpty(this._fCurrentFloraLink))
					{
						lSubMenu.Add(CreateToolStripMenuItem(
							Localizer.Str("SLTInterlinear_46", "Plants and Trees in the Bible"), string.Empty,
							GoFlora));
						lActionsCreated = true;
					}

					if (!string.IsNullOrEmpty(this._fCurrentFaunaLink))
					{
						lSubMenu.Add(CreateToolStripMenuItem(
							Localizer.Str("SLTInterlinear_47", "Animals in the Bible"), string.Empty,
							GoFauna));
						lActionsCreated = true;
					}

					// A separator follows only when at least one dictionary or realia, flora or
					// fauna entry was added.
					if (lActionsCreated)
					{
						lSubMenu.Add(CreateSeparator());
					}

					//  ----------------------------------
					//  Bible Reference Software Bible Resources
					//  ----------------------------------

					if (modSLT.gLogosVersion >= 3)
					{
						GetLogosResourceList("L");
						int lDictionaryResourceCount;
						lDictionaryResourceCount = 0;

						if (_fCurrentLogosResourceList != null && _fCurrentLogosResourceList.Count > 0)
						{
							for (int i = 1; i <= this._fCurrentLogosResourceList.Count; i++)
							{
								lDictionaryResourceCount += 1;
								// Each resource string's first "|" field is its display name. The
								// whole string plus "|lemma" becomes the tag.
								var lParts = _fCurrentLogosResourceList[i - 1].Split("|".ToCharArray());

								lSubMenu.Add(CreateToolStripMenuItem(lParts[0] + " (Logos)",
									_fCurrentLogosResourceList[i - 1] + "|" + tString, GoLogosLemma));
							}

							// The "all resources" entry needs version 4 and more than one
							// resource.
							if (modSLT.gLogosVersion == 4)
							{
								if (_fCurrentLogosResourceList != null && _fCurrentLogosResourceList.Count > 1)
								{
									lSubMenu.Add(CreateToolStripMenuItem(
										Localizer.Str("SLTInterlinear_48", "All Logos resources above"), tString,
										GoLogosLemmaAll,
										Localizer.Str("SLTInterlinear_49", "Look up this entry in all Logos resources listed above")));
								}
							}
						}

						// lDictionaryResourceCount ends equal to the list count, so the separator
						// appears exactly when Logos entries were added.
						if (lDictionaryResourceCount > 0)
						{
							lSubMenu.Add(CreateSeparator());
						}
					}

					lSubMenu.Add(CreateToolStripMenuItem(
						Localizer.Str("SLTInterlinear_50", "References in all books"), tString,
						OutputReferencesAll));
					lSubMenu.Add(CreateToolStripMenuItem(
						Localizer.Str("SLTInterlinear_51", "References in current book"), tString,
						OutputReferencesCurrent));

					lSubMenu.Add(CreateSeparator());
					// This parent item has no tag and no click handler, and it only groups one
					// child per project. Each child's tag is the project Guid text plus "|" plus
					// the lemma, so a null Guid yields a tag starting with "|".
					var addToProject = CreateToolStripMenuItem(
						Localizer.Str("SLTInterlinear_52", "Add to project Biblical Terms for"), null, null);
					// Only open editable projects that are not note projects and whose permissions
					// allow editing the terms list are listed.
					foreach (var scr in _fMainWindow.OpenEditableProjects
						.Where(x => !x.Settings.TranslationInfo.Type.IsNoteType()))
					{
						if (scr.Permissions.CanEdit(PermissionType.TermsList))
						{
							addToProject.DropDownItems.Add(
								CreateToolStripMenuItem(scr.Name,
								scr.Guid?.ToString() + "|" + tString, AddBT));
						}
					}
					// The parent is added only if at least one project qualified.
					if (addToProject.DropDownItems.Count > 0)
					{
						lSubMenu.Add(addToProject);
						lSubMenu.Add(CreateSeparator());
					}

					lSubMenu.Add(CreateToolStripMenuItem(Localizer.Str("SLTInterlinear_53", "Copy"), tString, CopyLemma));
					break;
				case "F":
					lSubMenu.Add(CreateToolStripMenuItem(
						Localizer.Str("SLTInterlinear_54", "Form to search list"), tString,
						SendFormToSearchList));

					lSubMenu.Add(CreateSeparator());

					lSubMenu.Add(CreateToolStripMenuItem(Localizer.Str("SLTInterlinear_55", "Copy"), tString, CopyForm));
					break;
				case "G":
					// Unlike the lemma case, gloss resources are fetched without a gLogosVersion
					// check.
					GetLogosResourceList("G");

					int lGlossResourceCount;
					lGlossResourceCount = 0;
					if (_fCurrentLogosResourceList != null && _fCurrentLogosResourceList.Count > 0)
					{
						for (int i = 1; i <= _fCurrentLogosResourceList.Count; i++)
						{
							lGlossResourceCount += 1;
							var lParts = _fCurrentLogosResourceList[i - 1].Split("|".ToCharArray());

							lSubMenu.Add(CreateToolStripMenuItem(lParts[0] + " (Logos)",
								_fCurrentLogosResourceList[i - 1] + "|" + tString, GoLogosGloss));
						}

						if (modSLT.gLogosVersion == 4)
						{
							if (_fCurrentLogosResourceList != null &&
								_fCurrentLogosResourceList.Count > 1)
							{
								lSubMenu.Add(CreateToolStripMenuItem(
									Localizer.Str("SLTInterlinear_56", "All Logos resources above"), tString,
									GoLogosGlossAll,
									Localizer.Str("SLTInterlinear_57", "Look up this entry in all Logos resources listed above")));
							}
						}
					}

					if (lGlossResourceCount > 0)
					{
						lSubMenu.Add(CreateSeparator());
					}

					lSubMenu.Add(CreateToolStripMenuItem(Localizer.Str("SLTInterlinear_58", "Copy"), tString, CopyGloss));
					break;
			}

			return lSubMenu;
		}

		/// <summary>
		/// Produces a complete HTML page for a note. Every size derived from the item font is
		/// multiplied by _fZoom and rounded by Convert.ToInt32, so 12pt at zoom 1.25 gives 15pt.
		/// The "(color:...)" tokens are left for the theme to fill in at the end.
		/// </summary>
		public string FormatNote(string tNote)
		{
			string lString;
			lString = "<" + "html" + ">" + StringUtils.Crlf;
			lString = lString + "  <" + "head" + ">" + StringUtils.Crlf;
			lString = lString + "    <" + "META" +
				" http-equiv=" + "\"" + "Content-Type" + "\"" +
				" content=" + "\"" + "text/html; charset=utf-8" + "\"" + ">" + StringUtils.Crlf;
			lString = lString + "    <" + "title" + ">" + "Apparatus" + "<" + "/title" + ">" + StringUtils.Crlf;
			lString = lString + "    <" + "style" + ">" + StringUtils.Crlf;
			lString = lString + "      a:link {text-decoration: none; color: (color:text_link)}" + StringUtils.Crlf;
			lString = lString + "      a:visited {text-decoration: none; color: (color:text_link)}" + StringUtils.Crlf;
			lString = lString + "      a:hover {color: red;}" + StringUtils.Crlf; 
			lString = lString + "      a.hlplnk:hover {color: (color:text_link); cursor: pointer}" + StringUtils.Crlf;
			lString += @"      p {margin-top: -10px;}" + StringUtils.Crlf;
			lString += @"      p.lnk {color: navy; font-family: """ + SearchModule.gStandardFont.Name +
				@"""; font-size: " + Convert.ToInt32(SearchModule.gStandardFont.Size).ToString() + @"pt;}" + StringUtils.Crlf;
			lString += @"      span.caller {font-family: """ + SearchModule.gStandardFont.Name +
				@"""; font-size: " + (Convert.ToInt32(this._fItemFont.Size * this._fZoom).ToString() + @"pt; font-weight: normal; font-style: normal; color: " + this._fHighlightColor.Name + "}") + StringUtils.Crlf;
			lString += @"      span.f {font-family: """ + SearchModule.gStandardFont.Name +
				@"""; font-size: " + (Convert.ToInt32(this._fItemFont.Size * this._fZoom).ToString() + @"pt; font-weight: normal; font-style: normal}") + StringUtils.Crlf;
			lString += @"      span.fr {font-family: """ + SearchModule.gStandardFont.Name +
				@"""; font-size: " + (Convert.ToInt32(this._fItemFont.Size * this._fZoom).ToString() + @"pt; font-weight: bold; font-style: normal}") + StringUtils.Crlf;
			lString += @"      span.ft {font-family: """ + SearchModule.gStandardFont.Name +
				@"""; font-size: " + (Convert.ToInt32(this._fItemFont.Size * this._fZoom).ToString() + @"pt; font-weight: normal; font-style: normal}") + StringUtils.Crlf;
			lString += @"      span.fk {font-family: """ + this._fItemFont.Name +
				@"""; font-size: " + (Convert.ToInt32(this._fItemFont.Size * this._fZoom).ToString() + @"pt}") + StringUtils.Crlf;
			lString += @"      span.x {font-family: """ + SearchModule.gStandardFont.Name +
				@"""; font-size: " + (Convert.ToInt32(this._fItemFont.Size * this._fZoom).ToString() + @"pt; font-weight: normal; font-style: normal}") + StringUtils.Crlf;
			lString += @"      span.xo {font-family: """ + SearchModule.gStandardFont.Name +
				@"""; font-size: " + (Convert.ToInt32(this._fItemFont.Size * this._fZoom).ToString() + @"pt; font-weight: bold; font-style: normal}") + StringUtils.Crlf;
			lString += @"      span.xq {font-family: """ + this._fItemFont.Name +
				@"""; font-size: " + (Convert.ToInt32(this._fItemFont.Size * this._fZoom).ToString() + @"pt}") + StringUtils.Crlf;
			lString += @"      span.xt {font-family: """ + SearchModule.gStandardFont.Name +
				@"""; font-size: " + (Convert.ToInt32(this._fItemFont.Size * this._fZoom).ToString() + @"pt; font-weight: normal; font-style: normal}") + StringUtils.Crlf;
			lString += @"      span.xtt {font-size: " + (Convert.ToInt32(_fItemFont.Size * this._fZoom).ToString() + @"pt}") + StringUtils.Crlf;
			lString += @"      span.zap {font-family: ""Gentium Plus; font-size: """ + Convert.ToInt32(_fItemFont.Size * this._fZoom).ToString() + @"pt}" + StringUtils.Crlf;
			lString += @"      span.zapy {font-family: ""LibronixApparatusFont; font-size: """ + Convert.ToInt32(_fItemFont.Size * this._fZoom).ToString() + @"pt}" + StringUtils.Crlf;
			lString += @"      sup.1 {font-size: " + Convert.ToInt32(_fItemFont.Size * this._fZoom).ToString() + @"pt; font-style: italic}" + StringUtils.Crlf;
			lString += @"      sup.2 {font-size: " + Convert.ToInt32(_fItemFont.Size * this._fZoom).ToString() + @"pt; font-style: italic}" + StringUtils.Crlf;
			// PreventUserSelect is inserted as extra style text.
			lString += PreventUserSelect + StringUtils.Crlf;
			lString += @"    </style>" + StringUtils.Crlf;
			lString = lString + "  " + "</" + "head" + ">" + StringUtils.Crlf;
			lString = lString + "  " + "<" + "body" + ">" + StringUtils.Crlf;

			lString += @"  <p>";
			lString += @"<span";
			lString += @" class=""x""";
			lString += ">";

			// The note body is converted by FormatNote2 and placed inside a span of class "x".
			lString += FormatNote2(tNote);

			lString += @"</span>";

			// The help link is shown only when the reference has a book and falls after MAT 1:0.
			// Its "{help:...}" target is handled by Note_BeforeNavigate.
			if (Reference.BookNum != 0 && Reference > new VerseRef("MAT 1:0"))
			{
				lString += @"  &nbsp;&nbsp;&nbsp;<a class='hlplnk' href='{help:028f33127168}'>"
					+ Localizer.Str("SLTInterlinear_MoreHelp", "More&nbsp;help...") + @"</a>";
			}

			lString += StringUtils.Crlf + "  </p>" + StringUtils.Crlf;

			lString = lString + "  " + "</" + "body" + ">" + StringUtils.Crlf;
			lString = lString + "" + "</" + "html" + ">" + StringUtils.Crlf;

			// Token replacement must come last so that the colour tokens in every style rule above
			// are substituted.
			lString = Paratext.Data.Themes.Theme.Current.ReplaceTokens(lString, true);

			return lString;
		}

		/// <summary>
		/// Converts backslash markers to HTML in one character-by-character pass. A backslash
		/// starts a marker in lReplace, and the next '*' or space completes it. Characters outside
		/// markers are copied unchanged. For example, "\fr 1:2\fr*" becomes an opening span of
		/// class "fr", then "1:2", then "&lt;/span&gt;". Completed markers not listed in the switch
		/// are dropped.
		/// </summary>
		public string FormatNote2(string tItem)
		{
			string lString;
			string lItem;
			string lReplace;
			bool lFontChange;
			bool lSuperscriptOpen;
			bool lZapySpanOpen;

			lReplace = "";

			lString = "";
			lFontChange = false;
			lSuperscriptOpen = false;
			lZapySpanOpen = false;

			for (ushort i = 0; i <= tItem.Length - 1; i++)
			{
				lItem = tItem.Substring(i, 1);

				// A backslash restarts the marker and discards any partial marker already
				// collected.
				if (lItem == "\\")
				{
					lReplace = "\\";
					continue;
				}

				// A '*' or space ends a marker only while one is being collected. Otherwise it is
				// ordinary text.
				if (lItem == "*" || lItem == " ")
				{
					if (!string.IsNullOrEmpty(lReplace))
					{
						lReplace = lReplace + lItem;
					}
					else
					{
						lString += tItem.Substring(i, 1); continue;
					}
				}
				else
				{
					if (!string.IsNullOrEmpty(lReplace))
					{
						lReplace = lReplace + lItem;
						continue;
					}
					else
					{
						lString += tItem.Substring(i, 1); continue;
					}
				}

				// Reached only with a completed marker such as "\xt " or "\xt*".
				switch (lReplace)
				{
					case @"\fr*":
					case @"\ft*":
					case @"\fk*":
					case @"\xo*":
					case @"\xq*":
					case @"\xt*":
					case @"\zapy*":
						lFontChange = false;
						lString += @"</span>";

						break;
					case @"\zup*":
						lSuperscriptOpen = false;
						lString += @"</sup></sup>";
						break;
					case @"\zup2*":
						lSuperscriptOpen = false;
						lString += @"</sup></sup>";
						break;
					// lFontChange tracks one open styling span, so opening another closes the
					// previous one first and spans never nest.
					case @"\fr ":
						if (lFontChange)
						{
							lString += @"</span>";
						}
						lFontChange = true;
						lString += @"<span dir=""LTR"" class=""fr"">";
						break;
					case @"\ft ":
						if (lFontChange)
						{
							lString += @"</span>";
						}
						lFontChange = true;
						lString += @"<span dir=""LTR"" class=""ft"">";
						break;
					case @"\fk ":
						if (lFontChange)
						{
							lString += @"</span>";
						}
						lFontChange = true;

						// The keyword span takes its direction from the text, whereas "\fr " and
						// "\ft " always use LTR.
						lString += @"<span dir=""" + (TextSourceEx.IsRightToLeft(_fText) ? "RTL" : "LTR") + @""" class=""fk"">";
						break;
					case @"\xo ":
						if (lFontChange)
						{
							lString += @"</span>";
						}
						lFontChange = true;
						lString += @"<span class=""xo"">";
						break;
					case @"\xq ":
						if (lFontChange)
						{
							lString += @"</span>";
						}
						lFontChange = true;
						lString += @"<span class=""xq"">";
						break;
					case @"\xt ":
						if (lFontChange)
						{
							lString += @"</span>";
						}
						lFontChange = true;
						lString += @"<span class=""xt"">";
						break;
					// Sets lZapySpanOpen, not lFontChange, so the span opened here is closed by a
					// following "\zup " or by "\zapy*".
					case @"\zapy ":
						if (lFontChange)
						{
							lString += @"</span>";
						}
						lZapySpanOpen = true;
						lString += @"<span class=""zapy"">";
						break;
					// Closes an open zapy span, then acts as a toggle. If a "\zup2 " superscript
					// is open it closes one sup; otherwise it opens a class "1" sup, leaving
					// lSuperscriptOpen false.
					case @"\zup ":
						if (lZapySpanOpen)
						{
							lString += @"</span>";
							lZapySpanOpen = false;
						}

						if (lSuperscriptOpen)
						{
							lSuperscriptOpen = false;
							lString += @"</sup>";
						}
						else
						{
							lString += @"<sup class=""1"">";
						}
						break;
					case @"\zup2 ":
						lSuperscriptOpen = true;
						lString += @"<sup class=""2"">";
						break;
					// Italic markers are copied through unchanged and converted after the loop.
					case @"\it ":
					case @"\it*":
						lString += lReplace;
						break;
				}

				lReplace = "";
			}

			// Backslashes are never copied as plain text, so the only "\it " and "\it*" left here
			// are the ones copied by the switch. Note that they become bold tags.
			lString = lString.Replace("\\it ", "<b>");
			lString = lString.Replace("\\it*", "</b>");

			return lString;
		}

		/// <summary>
		/// Handles help links in the note view. It finds the last ':' in the target and requires
		/// the four characters before it to read "help". It then opens the help browser with the
		/// text after the colon, minus its final three characters.
		/// </summary>
		protected void Note_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			int i = e.Target.LastIndexOf(':');
			if (i > -1 && e.Target.Substring(i - 4, 4) == "help"
				&& e.Target.Length > i)
			{
				HelpSystem.HelpSystemAccess.ShowHelpBrowserWindow(this,
					e.Target.Substring(i + 1, e.Target.Length - 3 - (i + 1)));
			}
		}
		/// <summary>
		/// Sets the word key for the word position _fWord in verse vr. Verse "0" is treated as "1",
		/// and a range such as "3-5" uses its first verse. The method finds the "\v" token followed
		/// by that verse number, then counts non-empty tokens that do not start with a backslash.
		/// The _fWord-th one gives "W" plus its index padded to five digits, for example index 42
		/// gives "W00042". Counting continues past later "\v" markers. If nothing matches, the key
		/// is left unchanged.
		/// </summary>
		void CalculateKey(SLT tSLT, VerseRef vr, bool tAlternate = false)
		{
			string lVerse;
			lVerse = vr.Verse;
			if (lVerse == "0")
			{
				lVerse = "1";
			}

			int lIndex;
			lIndex = lVerse.IndexOf('-');
			if (lIndex > -1)
			{
				lVerse = lVerse.Substring(0, lIndex);
			}

			if (tSLT == null)
			{
				return;
			}

			if (tSLT.DisplayWord == null)
			{
				return;
			}

			// The bound is Count - 2 because the verse number is read from the token after "\v".
			for (int i = 0; i <= tSLT.DisplayWord.Count - 2; i++)
			{
				if (tSLT.DisplayWord[i] == @"\v" && tSLT.DisplayWord[i + 1] == lVerse)
				{
					short lWord;
					lWord = 1;
					for (int j = i + 2; j <= tSLT.DisplayWord.Count - 1; j++)
					{
						if (!string.IsNullOrEmpty(tSLT.DisplayWord[j]))
						{
							if (tSLT.DisplayWord[j].Substring(0, 1) != @"\")
							{
								if (lWord >= _fWord)
								{
									if (tAlternate)
									{
										_fCurrentKeyAlternate = "W" + j.ToString("00000");
									}
									else
									{
										_fCurrentKey = "W" + j.ToString("00000");
									}
									return;
								}

								lWord++;
							}
						}
					}

					return;
				}
			}
		}

		/// <summary>
		/// Moves the view to vr. An invalid reference is accepted only when its verse is excluded
		/// and the same chapter at verse 0 is valid. Anything else jumps to Error, which alerts
		/// only when tShowError is set.
		/// </summary>
		public void GoReference(VerseRef vr, bool tShowError = false)
		{
			if (_fSLT == null || vr.IsDefault)
				return;

			// For an SLT, we always ignore the verse number; that's important for segment-based
			// books, and more consistent elsewhere.

			if (!vr.Valid)
			{
				if (!vr.IsExcluded)
					goto Error;

				var refNoVerse = new VerseRef(vr.BookNum, vr.ChapterNum, 0, vr.Versification);
				if (!refNoVerse.Valid)
					goto Error;
			}

			// The alternate window is shown or hidden before any key is calculated for it.
			ShowAlternateWindow(MenuViewAlternate.Checked, vr);

			// When book and chapter are unchanged, highlighting and selection are cleared and only
			// the key moves. The chapter is redrawn just when the full-chapter view is off.
			if (!_fSLT.Reference.IsDefault && _fSLT.Reference.Book == vr.Book &&
				_fSLT.Reference.Chapter == vr.Chapter)
			{
				// The chapter should not have changed (or we're wasting time re-doing the display).
				ClearHighlighting();
				ClearSelection();

				// The reference must be set before CalculateKey, which reads DisplayWord for the
				// new verse.
				_fSLT.Reference = vr;
				CalculateKey(_fSLT, vr);

				if (!MenuViewShowFullChapter.Checked)
					DisplayChapter(_fSLT);

				// The alternate text is updated only when it exists and CheckAlternate accepts vr,
				// and it writes _fCurrentKeyAlternate instead of _fCurrentKey.
				if (_fSLTAlternate != null && _fSLT.CheckAlternate(vr))
				{
					ClearHighlightingAlternate();
					ClearSelectionAlternate();

					_fSLTAlternate.Reference = vr;
					CalculateKey(_fSLTAlternate, vr, true);

					if (!MenuViewShowFullChapter.Checked)
						DisplayChapter(_fSLTAlternate, true);
				}
			}
			else
			{
				//  ----------------------------------------------------------
				//  Only display a chapter when there is a need for a change.
				//  ----------------------------------------------------------
				_fSLT.Reference = vr;
				CalculateKey(_fSLT, vr);

				// A different book or chapter always redraws both texts.
				DisplayChapter(_fSLT);

				if (_fSLTAlternate != null && _fSLT.CheckAlternate(vr))
				{
					_fSLTAlternate.Reference = vr;
					CalculateKey(_fSLTAlternate, vr, true);

					DisplayChapter(_fSLTAlternate, true);
				}
			}

			//  --------------------
			//  Display with Colors.
			//  --------------------
			_fSelectedKeys = new List<string>();
			// Selection lists are recreated empty before selecting and highlighting from the newly
			// calculated keys.
			SelectKeys(true);
			HighlightKey(true);

			if (_fSLTAlternate != null && _fSLT.CheckAlternate(vr))
			{
				_fSelectedKeysAlternate = new List<string>();
				SelectKeysAlternate(true);
				HighlightKeyAlternate(true);
			}

			return;

		Error:
			if (tShowError)
				Alert.Show(_fSLT.ErrorContent, string.Empty, AlertButtons.OK,
					AlertLevel.Warning, AlertDefaultButton.One, false);
		}

		/// <summary>
		/// Refreshes word info only when the key is non-empty and the word-info view is checked.
		/// The window title is updated whenever the key is not null.
		/// </summary>
		void UpdateStatusBar()
		{
			if (_fCurrentKey != null)
			{
				string lKey;
				lKey = this._fCurrentKey;
				if (!string.IsNullOrEmpty(lKey) && ((this.MenuViewWordInfo)).Checked)
				{
					this.DisplayWordInfo(this._fSLT, lKey);
				}

				this.UpdateWindowTitle();
			}
		}
	}
}
