/*
 * Shows one verse of the text source and marks in bold, in the highlight colour, every concordance
 * entry already indexed in it, letting the user add words or phrases to a heading. The constructor
 * builds two lookup maps from all topics' entries, and UpdateVerse redraws the verse from those
 * maps whenever the verse control changes. Double-click and the "Index phrase..." menu item both
 * go through CreateEntry, which asks the user for a heading, records the entry in the maps and
 * applies the change as one compound action through the ActionManager. "View Selected Heading"
 * stores the heading under the right-click in GotoTopic and closes the form, so the caller reads
 * GotoTopic after the dialog returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using CBUtilities;
using ConcordanceTool.Data;
using NetLoc;
using Paratext.Data;
using SIL.Scripture;
using SIL.Windows.Forms.Scripture;

namespace ConcordanceTool
{
	public partial class ViewByVerseForm : Form
	{
		Concordance conc;
		TextSource textSource;
		public Font VerseTextFont;
		/// <summary>
		/// Keyed by the nine-digit verse string; built in the constructor and extended by
		/// CreateEntry, so highlighting stays current without rebuilding from the concordance.
		/// </summary>
		Dictionary<string, List<ConcEntry>> entriesByVerse;
		/// <summary>
		/// Maps each entry back to its topic so a heading title can be shown for any highlighted
		/// span.
		/// </summary>
		Dictionary<ConcEntry, ConcTopic> topicByEntry;
		/// <summary>
		/// Set by a right-click over an entry and read only when the goto menu item is clicked.
		/// </summary>
		ConcTopic popupTopic;
		ConcEntry popupEntry;
		ConcTopic gotoTopic;
		/// <summary>
		/// Holds the nine-digit reference of the shown verse, or null when the text source has no
		/// such verse; every mouse handler returns early on null.
		/// </summary>
		string verseRef;
		ActionManager actionManager;

		/// <summary>
		/// Do not call - it's here to make the designer happy
		/// </summary>
		private ViewByVerseForm()
		{
			InitializeComponent(); ParatextLocalizer.Ctrl(this);
		}

		public ViewByVerseForm(Concordance conc, TextSource textSource, string bbbcccvvv, ActionManager actionManager)
		{
			InitializeComponent(); ParatextLocalizer.Ctrl(this);
			this.conc = conc;
			this.textSource = textSource;
			this.actionManager = actionManager;

			uiVerseControl.BooksPresentSet = conc.Canon.BookSet;
			// Disable double-click to index when concordance is read-only.
			uiDoubleClickLabel.Enabled = !conc.ReadOnly;

			// Both maps must be filled before UpdateVerse runs below, because it reads them to
			// highlight entries.
			entriesByVerse = new Dictionary<string, List<ConcEntry>>();
			topicByEntry = new Dictionary<ConcEntry, ConcTopic>();
			foreach (ConcTopic topic in conc.Topics)
			{
				foreach (ConcEntry entry in topic.Entries)
				{
					topicByEntry[entry] = topic;
					List<ConcEntry> entriesForVerse;
					if (!entriesByVerse.TryGetValue(entry.VerseRef, out entriesForVerse))
					{
						entriesForVerse = new List<ConcEntry>();
						entriesByVerse.Add(entry.VerseRef, entriesForVerse);
					}
					entriesForVerse.Add(entry);
				}
			}
			VerseTextFont = conc.Format.DisplayFont;
			uiIndexedUnder.Font = VerseTextFont;

			VerseControlBBBCCCVVV = bbbcccvvv;
			UpdateVerse();
		}

		/// <summary>
		/// Converts between the verse control's VerseRef and a zero-padded nine-digit string; for
		/// example, a value of 1001001 becomes "001001001". The setter parses the string back as an
		/// integer and applies the text source's versification.
		/// </summary>
		string VerseControlBBBCCCVVV
		{
			get
			{
			return ScrVerseRefX.ToBCV(uiVerseControl.VerseRef).ToString().PadLeft(9, '0');
			}
			set
			{
				var verseRef = new VerseRef(Int32.Parse(value));
				verseRef.Versification = textSource.Versification;
				uiVerseControl.VerseRef = verseRef;
			}
		}

		public ConcTopic GotoTopic
		{
			get { return gotoTopic; }
		}

		/// <summary>
		/// Resets the whole text to black in the verse font, then re-highlights each entry's span
		/// in bold, so entries removed from the maps lose their highlight. When the verse is
		/// missing, placeholder text is shown and verseRef is cleared so clicks and menus do
		/// nothing.
		/// </summary>
		private void UpdateVerse()
		{
			verseRef = VerseControlBBBCCCVVV;
			string verse = textSource.GetVerse(verseRef);
			if (verse == null)
			{
				verse = Localizer.Str("ViewByVerseForm_1", "No verse present");
				verseRef = null;
			}
			uiVerse.Font = VerseTextFont;
			uiVerse.Text = verse;
			uiVerse.SelectAll();
			uiVerse.SelectionColor = Color.Black;
			uiVerse.SelectionFont = VerseTextFont;
			uiIndexedUnder.Text = "";
			uiIndexedLabel.Enabled = false;
			uiIndexedUnder.Enabled = false;
			if (verseRef != null)
			{
				ReferenceFormatter refFormatter = new ReferenceFormatter(conc.Format, textSource);
				uiVerseGroupBox.Font = VerseTextFont;
				uiVerseGroupBox.Text = refFormatter.FormattedReference(VerseControlBBBCCCVVV);
				List<ConcEntry> entriesForVerse;
				if (entriesByVerse.TryGetValue(verseRef, out entriesForVerse))
				{
					var boldFont = new Font(VerseTextFont, FontStyle.Bold);
					foreach (ConcEntry entry in entriesForVerse)
					{
						uiVerse.Select(entry.SelStart, entry.SelLen);
						uiVerse.SelectionColor = Properties.Settings.Default.SelectionHighlightColor;
						uiVerse.SelectionFont = boldFont;
					}
					// With several entries the heading box stays empty here; uiVerse_MouseMove
					// then chooses the heading by the pointer's position.
					if (entriesForVerse.Count == 1)
					{
						uiIndexedUnder.Text = topicByEntry[entriesForVerse[0]].Title;
						uiIndexedLabel.Enabled = true;
						uiIndexedUnder.Enabled = true;
					}
				}
			}
			uiVerse.Select(0, 0); // Select nothing and scroll to top.
			// The box is read-only, so hiding the caret keeps it looking like a display rather
			// than an editor.
			uiVerse.HideCaret();
		}

		private void uiVerse_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (verseRef == null)
				return;
			if (conc.ReadOnly)
				return;
			// A verse outside the selected books only raises a warning; indexing still goes ahead.
			if (!conc.Canon.BookSet.IsSelected(
				uiVerseControl.VerseRef.BookNum))
			{
				MessageBox.Show(Localizer.Str("ViewByVerseForm_2", "Warning: This verse is outside the " +
					"selected books for this project."));
			}
			int charIndex = uiVerse.GetCharIndexFromPosition(e.Location);
			if (charIndex == -1)
				return;

			CharacterRange[] selectableWords = textSource.GetWordRanges(VerseControlBBBCCCVVV);
			CharacterRange word = new CharacterRange(-1, -1);
			// Finds the word whose range holds the clicked character: a word with First 4 and
			// Length 5 covers indexes 4 to 8. A click between words matches nothing and the
			// handler returns.
			for (int i = 0; i < selectableWords.Length; ++i)
			{
				if (selectableWords[i].First <= charIndex
					&& selectableWords[i].First + selectableWords[i].Length > charIndex)
				{
					word = selectableWords[i];
					break;
				}
			}
			if (word.First == -1)
				return;

			string verse = textSource.GetVerse(verseRef);
			CreateEntry(verseRef, verse, word.First, word.Length);
			UpdateVerse();
		}

		/// <summary>
		/// Builds the entry, including the verse hash, and lets the user choose an existing or new
		/// heading. On OK, the maps are updated before the action runs, so the following
		/// UpdateVerse can highlight the new span.
		/// </summary>
		private void CreateEntry(string verseRef, string verse, int start, int length)
		{
			ConcEntry entry = new ConcEntry();
			entry.VerseRef = verseRef;
			entry.VerseHash = textSource.GetVerseHash(verseRef);
			entry.SelStart = start;
			entry.SelLen = length;
			entry.SelText = verse.Substring(start, length);
			CompoundAction compoundAction = null;
			ModifyEntrySelectionForm modifyEntryForm = new ModifyEntrySelectionForm
				(conc, textSource, null, entry, start, length);
			DialogResult result = modifyEntryForm.ShowDialog(this);
			if (result == DialogResult.OK)
			{
				ConcTopic topicForEntry = null;
				switch (modifyEntryForm.Result)
				{
					case ModifyEntrySelectionForm.Results.MoveToExisting:
						if (compoundAction == null)
							compoundAction = new CompoundAction();
						compoundAction.AddAction(new AddEntriesAction(
														modifyEntryForm.ExistingTopic, entry));
						topicForEntry = modifyEntryForm.ExistingTopic;
						break;
					case ModifyEntrySelectionForm.Results.MoveToNew:
						ConcTopic newTopic = new ConcTopic();
						newTopic.Id = conc.CreateTopicId();
						newTopic.Title = modifyEntryForm.NewTopicTitle;
						// The new topic's generalized form is derived from the selected span.
						newTopic.GeneralizedForm = textSource.GetGeneralizedForm(entry.VerseRef, start, length);
						if (compoundAction == null)
							compoundAction = new CompoundAction();
						compoundAction.AddAction(new AddTopicAction(conc, newTopic));
						compoundAction.AddAction(new AddEntriesAction(newTopic, entry));
						topicForEntry = newTopic;
						break;
				}

				List<ConcEntry> entriesForVerse;
				if (!entriesByVerse.TryGetValue(entry.VerseRef, out entriesForVerse))
				{
					entriesForVerse = new List<ConcEntry>();
					entriesByVerse.Add(entry.VerseRef, entriesForVerse);
				}
				entriesForVerse.Add(entry);
				topicByEntry.Add(entry, topicForEntry);
				uiVerse.Refresh();
			}

			// The action runs only when one of the two cases built it, so undo records adding the
			// topic and the entry as a single step.
			if (compoundAction != null)
				actionManager.DoAction(compoundAction, null, Localizer.Str("ViewByVerseForm_3", "Add Specific Verses"));
		}

		private void uiVerse_MouseMove(object sender, MouseEventArgs e)
		{
			if (verseRef == null)
				return;
			int charIndex = uiVerse.GetCharIndexFromPosition(e.Location);
			if (charIndex == -1)
				return;
			List<ConcEntry> entriesForVerse;
			if (entriesByVerse.TryGetValue(verseRef, out entriesForVerse))
			{
				foreach (ConcEntry entry in entriesForVerse)
				{
					// When the verse has one entry, its heading is shown wherever the pointer is;
					// otherwise it is shown only while the pointer is inside that entry's span.
					if (entriesForVerse.Count == 1
						|| (entry.SelStart <= charIndex
						&& entry.SelStart + entry.SelLen > charIndex))
					{
						ConcTopic topic;
						topic = topicByEntry[entry];
						uiIndexedLabel.Enabled = true;
						uiIndexedUnder.Enabled = true;
						uiIndexedUnder.Text = topic.Title;
						return;
					}
				}
			}
			// Reached when no entry matched, so the heading box is cleared and greyed.
			uiIndexedUnder.Text = "";
			uiIndexedLabel.Enabled = false;
			uiIndexedUnder.Enabled = false;
		}

		private void uiVerse_MouseLeave(object sender, EventArgs e)
		{
			uiToolTip.Hide(this);
		}

		private void uiVersePopupGoto_Click(object sender, EventArgs e)
		{
			gotoTopic = popupTopic;
			Close();
		}

		/// <summary>
		/// Opens the selection dialog seeded with the current selection. UpdateVerse runs even on
		/// cancel so the highlighting is redrawn.
		/// </summary>
		private void uiVersePopupPhrase_Click(object sender, EventArgs e)
		{
			string verse = textSource.GetVerse(verseRef);
			EntrySelectionForm selForm = new EntrySelectionForm(textSource, verse, VerseTextFont, uiVerse.SelectionStart, uiVerse.SelectionLength);
			if (selForm.ShowDialog(this) == DialogResult.OK)
			{
				CreateEntry(verseRef, verse, selForm.SelStart, selForm.SelLen);
			}
			UpdateVerse();
		}

		private void uiVerse_MouseDown(object sender, MouseEventArgs e)
		{
			if (verseRef == null)
				return;
			// Prepare and show context menu on Right Click only.
			if (e.Button == MouseButtons.Right)
			{
				// Hide "goto" context menu item until we know it's needed.
				uiVersePopupGoto.Visible = false;
				// The menu still opens on a read-only concordance, with indexing disabled, so the
				// goto item stays usable.
				uiVersePopupPhrase.Enabled = !conc.ReadOnly;
				int charIndex = uiVerse.GetCharIndexFromPosition(e.Location);
				if (charIndex == -1)
				{
					return;
				}
				// Goto is shown only when the click lands inside an entry's span; popupTopic keeps
				// its last value otherwise, but the hidden item cannot use it.
				if (entriesByVerse.ContainsKey(VerseControlBBBCCCVVV))
				{
					List<ConcEntry> entriesForVerse = entriesByVerse[VerseControlBBBCCCVVV];
					foreach (var entry in entriesForVerse)
					{
						if (entry.SelStart <= charIndex && (entry.SelStart + entry.SelLen) > charIndex)
						{
							popupTopic = topicByEntry[entry];
							popupEntry = entry;
							// Uncollapse this context menu item if it's required.
							uiVersePopupGoto.Visible = true;
							break;
						}
					}
				}
				uiVersePopup.Show(uiVerse, e.X, e.Y);
			}
		}

		private void uiVerseControl_VerseRefChanged(object sender, PropertyChangedEventArgs e)
		{
			UpdateVerse();
		}
	}
}
