using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.MegaMenu;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.Terms;
using Paratext.SubsystemInterfaces;
using Paratext.Terms.Internal.UI;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.Terms
{
	/// <summary>
	/// Builds and reads the gloss-language submenu of the key-terms grid; the first drop-down item
	/// is always the UI-language entry and every later menu item stands for one extra gloss
	/// language.
	/// </summary>
	internal static class AdditionalGlossesHelper
	{
		private const string menuItemPrefix = "GlossLanguage.";

		public static void InitializeMenuItem(BiblicalTermsGridControl btGrid,
			DisplayOptionsMenuItem glossLanguageColumnToolStripMenuItem, ToolStrip ribbonCenterToolStrip)
		{
			// The Apply handler is attached before the early return, so Apply still runs even when
			// the submenu is never filled.
			glossLanguageColumnToolStripMenuItem.ApplyClicked += (sender, args) => HandleApplyClicked(btGrid,
				glossLanguageColumnToolStripMenuItem, ribbonCenterToolStrip);

			IMarbleDataAccess marbleAccess = DependencyLookup.Get<IMarbleDataAccess>();
			if (marbleAccess == null)
				return;

			// Clearing first keeps a repeated call from adding the UI-language item and its
			// siblings twice.
			ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					glossLanguageColumnToolStripMenuItem.DropDownItems.Clear();

					LanguageId uiLangID = LanguageId.FromEthnologueCode(TermLocalizations.Localizations.LanguageCode);
					ToolStripMenuItem uiLanguageMenuItem = new ToolStripMenuItem(
						String.Format(Localizer.Str("AdditionalGlossesHelper_DefaultLanguageMenuItem",
						"{0} (default language)"), TermLocalizations.Localizations.Language))
						{
							Name = menuItemPrefix + uiLangID.Id,
							Tag = uiLangID
						};
					glossLanguageColumnToolStripMenuItem.DropDownItems.Add(uiLanguageMenuItem);

					List<string> availableLangIds = marbleAccess.AvailableGlossLanguages;
					if (availableLangIds.Count > 0)
					{
						glossLanguageColumnToolStripMenuItem.DropDownItems.Add(new ToolStripSeparator());
					}
					else
					{
						// No lexicon gloss languages are available, so we are displaying the UI language
						// in a "gloss column". Set the chosen UI language to behave pretty much the same as
						// a chosen gloss language by toggling the display of the "gloss column".
						uiLanguageMenuItem.Click += (sender, e) => btGrid.ShowGlossColumn = !btGrid.ShowGlossColumn;
					}

					// We sort the menu language items by language display name so that it winds up in the same
					// order as the lexicon's language list.
					SortedDictionary<string, LanguageId> sortedList = 
						new SortedDictionary<string, LanguageId>();
					foreach (string langId in availableLangIds)
					{
						// Don't include the current UI language twice.
						if (langId == TermLocalizations.Localizations.LanguageCode)
							continue;

						LanguageId id = LanguageId.FromEthnologueCode(langId);
						// Add throws if two language codes share one display name; keying by name
						// is what gives the alphabetical order.
						sortedList.Add(id.GetUILanguageName(), id);
					}

					foreach (KeyValuePair<string, LanguageId> kvp in sortedList)
					{
						ToolStripMenuItem menuItem = new ToolStripMenuItem(kvp.Key)
							{
								Name = menuItemPrefix + kvp.Value.Id,
								Tag = kvp.Value
							};
						glossLanguageColumnToolStripMenuItem.DropDownItems.Add(menuItem);
					}
				});
		}	

		public static void UpdateMenuItem(BiblicalTermsGridControl btGrid,
			DisplayOptionsMenuItem glossLanguageColumnToolStripMenuItem)
		{
			// The submenu is filled later on the UI thread and stays empty when no lexicon access
			// is registered, so there may be nothing to check yet.
			if (glossLanguageColumnToolStripMenuItem.DropDownItems.Count == 0)
				return;

			// Index 0 is always the UI-language item added first in InitializeMenuItem, so it maps
			// to ShowGlossColumn rather than to an extra gloss column.
			ToolStripMenuItem uiLanguageMenuItem = (ToolStripMenuItem)glossLanguageColumnToolStripMenuItem.DropDownItems[0];
			uiLanguageMenuItem.Checked = btGrid.ShowGlossColumn;
			// Skip(1) passes over the UI-language item; OfType drops the separator, which would
			// otherwise fail the cast.
			foreach (ToolStripMenuItem item in glossLanguageColumnToolStripMenuItem.DropDownItems.OfType<ToolStripMenuItem>().Skip(1))
			{
				LanguageId langId = (LanguageId) item.Tag;
				item.Checked = btGrid.AdditionalGlossColumns.Any(gc => gc.Id == langId.Id);
			}
		}

		private static void HandleApplyClicked(BiblicalTermsGridControl btGrid, 
			DisplayOptionsMenuItem glossLanguageColumnToolStripMenuItem, ToolStrip ribbonCenterToolStrip)
		{
			// Remember what was visible before to see if we should inform the user of vertical scrolling
			// due to columns that became visible.
			List<LanguageId> prevGlossCols = btGrid.AdditionalGlossColumns.ToList();

			if (glossLanguageColumnToolStripMenuItem.DropDownItems.Count == 0)
				return;

			ToolStripMenuItem uiLanguageMenuItem = (ToolStripMenuItem)glossLanguageColumnToolStripMenuItem.DropDownItems[0];
			btGrid.ShowGlossColumn = uiLanguageMenuItem.Checked;

			List<LanguageId> langIds = glossLanguageColumnToolStripMenuItem.DropDownItems
				.OfType<ToolStripMenuItem>()
				.Skip(1)
				.Where(item => item.Checked)
				.Select(item => (LanguageId)item.Tag)
				.ToList();

			btGrid.AdditionalGlossColumns = langIds;

			// The hint shows only when at least one checked language was not shown before;
			// removing or keeping columns shows nothing. For example, old {fr}, new {fr, de} shows
			// the hint; new {fr} does not.
			if (!langIds.Except(prevGlossCols).Any())
			{
				// No new columns were added and therefore none are visible, so there's no need to inform
				// the user that one or more are hidden.
				return;
			}

			FloatingRibbonMessagePopup message = new FloatingRibbonMessagePopup();
			message.MessageType = RibbonMessageType.Helpful;
			message.MessageIcon = RibbonIconType.Helpful;
			// Five seconds before the popup hides itself.
			message.AutoDismissMilliseconds = 5000;
			message.MessageWidth = 650;
			message.SetMessage(
				new LabelTextSpan(Localizer.Str("AdditionalGlossesHelper_InfoPopup",
					"Right-click on a column header to move/hide the column or change its zoom"),
					null, new TextStyle(false, false, false, null, TextAlign.Center, null, null)));
			// Shown on a later UI-thread pass so the menu can close before the popup is placed
			// over the ribbon.
			ProgressUtils.InvokeLaterOnUIThread(() => message.ShowCentered(ribbonCenterToolStrip, RibbonAlignment.Center));
		}
	}
}
