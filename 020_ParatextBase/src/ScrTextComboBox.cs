/*
 * Fills a combo box with projects from ScrTextCollection, optionally filtered by a predicate, and
 * maps the selected row back to its ScrText. Load keeps Items and the private scrTexts list
 * aligned index for index. When AllowNone is set, a null entry sits at index 0, so ScrText can
 * read scrTexts[SelectedIndex] directly. Each LoadX helper calls Load with its own filter.
 * AllowNone and SetNoneText must be set before Load, since Load reads them when it adds the first
 * row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using JetBrains.Annotations;
using NetLoc;
using PtxUtils.Progress;
using Paratext.Data;

namespace Paratext.Base
{
    public class ScrTextComboBox : ComboBox
    {
        public void SetNoneText(string text)
        {
            noneText = text;
        }

        public void LoadAll(IncludeProjects includedProjects = IncludeProjects.All)
        {
            Load(null, includedProjects);
        }

        public void LoadAllScripture()
        {
            Load(scrText => scrText.Settings.TranslationInfo.Type.IsScripture());
        }

        /// <summary>
        /// Only load scripture with books.
        /// </summary>
        /// <param name="includeLimited">
        /// Include or exclude limited copyright scripture.
        /// </param>
        public void LoadAllScriptureWithBooks(bool includeLimited = true)
        {
            Load(scrText => scrText.HasScriptureBooks(includeLimited));
        }

        public void LoadNonProtectedTexts()
        {
            Load(scrText => scrText.IsNonProtectedText());
        }

        public void LoadEditableTexts()
        {
            Load(scrText => scrText.IsEditableText() && scrText.FileManager.IsWritable);
        }

        public void LoadSbaScripture()
        {
            Load(scrText => scrText.Settings.IsStudyBibleAdditions &&
                     scrText.Settings.TranslationInfo.Type.IsScripture());
        }

        public void LoadNonSbaScripture()
        {
            Load(scrText => !scrText.Settings.IsStudyBibleAdditions &&
                     scrText.Settings.TranslationInfo.Type.IsScripture());
        }

        /// <summary>
        /// Clears both lists first, so a reload replaces the rows rather than appending to them,
        /// and the earlier selection is not restored. A null pred keeps every project that
        /// includedProjects yields.
        /// </summary>
        public void Load(Predicate<ScrText> pred, IncludeProjects includedProjects = IncludeProjects.All)
        {
            Items.Clear();
            scrTexts = [];
            if (allowNone)
            {
                Items.Add(noneText ?? "None".Localize("ScrTextComboxBox_1"));
                // The null placeholder keeps scrTexts indices aligned with Items, so row 0 maps to
                // no project.
                scrTexts.Add(null);
            }
            foreach (var scrText in ScrTextCollection.ScrTexts(includedProjects))
            {
                if (pred != null && !pred(scrText))
                    continue;
                Items.Add(scrText.Settings.AnnotatedName);
                scrTexts.Add(scrText);
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public ScrText ScrText
        {
            // Works only because scrTexts and Items match index for index; with AllowNone, row 0
            // yields null.
            get => SelectedIndex == -1 ? null : scrTexts[SelectedIndex];
            set => ScrTextId = value?.Guid;
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public HexId ScrTextId
        {
            get => ScrText?.Guid;

            set
            {
                if (value == null)
                {
                    SelectedIndex = allowNone ? 0 : -1;
                    return;
                }
                // Starts past the null placeholder so Guid is never read from it. Example:
                // AllowNone with projects A and B gives [null, A, B]; B's Guid selects index 2,
                // and an unknown Guid leaves -1.
                for (int i = allowNone ? 1 : 0; i < scrTexts.Count; i++)
                {
                    if (scrTexts[i].Guid != value)
                        continue;
                    SelectedIndex = i;
                    return;
                }
                SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Changing this does not alter rows already loaded; only the next Load and the ScrTextId
        /// setter read it.
        /// </summary>
        public bool AllowNone
        {
            get => allowNone;
            set => allowNone = value;
        }

        public void SelectById([CanBeNull] HexId idToSelect, bool useDefaultIfMissing)
        {
            // A null or unmatched id can leave index -1; useDefaultIfMissing turns that into row
            // 0, which is the none row with AllowNone or else the first project. An empty list
            // stays at -1.
            ScrTextId = idToSelect;
            if (SelectedIndex == -1 && Items.Count > 0 && useDefaultIfMissing)
                SelectedIndex = 0;
        }

        /// <summary>
        /// Entry i is the project shown in row i, or null for the none row.
        /// </summary>
        List<ScrText> scrTexts = [];
        bool allowNone;
        string noneText;
    }
}
