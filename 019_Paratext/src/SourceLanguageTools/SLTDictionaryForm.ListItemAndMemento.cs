/*
 * Holds two nested helpers for the dictionary window: a list item wrapping display text, and a
 * memento that stores the dictionary name, entry, popup flag and zoom. The memento reports the
 * form's assembly-qualified type name as its window type, and a localized name.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Paratext.Base.ParatextWindows;
using PtxUtils;
using PtxUtils.UI;
using SIL.Scripture;
using WeifenLuo.WinFormsUI.Docking;

namespace Paratext.SourceLanguageTools;
public partial class SLTDictionaryForm : ParatextWindowWithMenus, IZoomable
{
    private class RtlDisplayableListItem
    {
        private string _rtlModifiedText;
        public string Text { get; private set; }
        public RtlDisplayableListItem(string text)
        {
            Text = text;
        }

        public override string ToString()
        {
            // The display string is built on the first ToString call and cached after that. For
            // now it is just the unmodified Text.
            if (_rtlModifiedText == null)
            {
                _rtlModifiedText = Text;
            }
            return _rtlModifiedText;
        }
    }
    public class DictionaryFormMemento : ParatextWindowMemento
    {
        public string DictionaryName;
        public string DictionaryEntry;
        public bool IsPopup;
        public double Zoom;


        public override string WindowType
        {
            get
            {
                // The type name is built from typeof, so it follows the form class if that class
                // is renamed.
                return typeof(SLTDictionaryForm).AssemblyQualifiedName;
            }
        }

        public override string LocalizedName
        {
            get
            {
                return NetLoc.Localizer.Str("SLTDictionaryForm_13", "Dictionary");
            }
        }

        public DictionaryFormMemento() : base()
        {
        }
    }
}
