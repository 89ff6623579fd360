using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Paratext.Base.ScriptureEditor;
using Paratext.Data.StudyBible;
using Paratext.InternalShared.ScriptureEditor;

namespace Paratext.TextWindow
{
    /// <summary>
    /// Base of the context menu items that act on the Study Bible addition (caller) the selection in the
    /// text window is in. Setup caches the context, the addition and the side of the caller relative to
    /// the text it is attached to.
    /// </summary>
    public abstract class BaseStudyBibleCaller : IScriptureEditorRightClickMenuItem
    {
        protected RightClickMenuItemContext _context;

        /// <summary>The selected addition, or null when the selection is in none.</summary>
        protected UsfmModify _cachedAddition;

        /// <summary>
        /// True when the caller stands right of the word or selection it is attached to, false when left,
        /// null when it is attached to neither. A word attachment keeps the side of its stored context
        /// (BeforeContext means the caller follows the word); a selection is mapped through RightToLeft.
        /// </summary>
        protected bool? _footnoteIsRightOfContext;

        public virtual void Setup(RightClickMenuItemContext context)
        {
            _context = context;
            _cachedAddition = null;
            _footnoteIsRightOfContext = null;

            if (!(context.ScriptureEditorControl?.UsfmPane?.Usfm is StudyBibleSourceObject source) ||
                !(context.UsfmSelection is StudyBibleUsfmSelection selection))
                return;
            _cachedAddition = source.Additions.FirstOrDefault(x => x.Guid == selection.SelectedAddition && !x.Deleted);
            if (_cachedAddition == null)
                return;

            var attachment = _cachedAddition.Attachment;
            if (attachment.Type == AttachmentType.Word)
            {
                _footnoteIsRightOfContext = !string.IsNullOrEmpty(attachment.BeforeContext);
                return;
            }
            if (attachment.Type != AttachmentType.Selection)
                return;

            bool callerAfterText;
            if (!string.IsNullOrEmpty(attachment.SelectedText))
                callerAfterText = attachment.PlaceCallerBeforeSelection != true;
            else
            {
                // Without selected text the caller sits between the two contexts: it follows the
                // text before it when that ends in a word (or when there is no text after it).
                string before = attachment.BeforeContext;
                if (string.IsNullOrEmpty(before))
                    callerAfterText = false;
                else
                    callerAfterText = string.IsNullOrEmpty(attachment.AfterContext) ||
                        context.ScriptureText.CharacterCategorizer.IsWordFormingCharacter(before[before.Length - 1], true);
            }
            _footnoteIsRightOfContext = callerAfterText != context.ScriptureText.RightToLeft;
        }

        public Keys Shortcut => Keys.None;

        public Image Icon => null;

        public abstract string Text { get; }

        public abstract bool Enabled { get; }

        public abstract bool Visible { get; }

        public abstract string Name { get; }

        public abstract void Execute(object o, EventArgs ev);
    }
}
