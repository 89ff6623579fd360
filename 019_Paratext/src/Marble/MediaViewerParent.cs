/*
 * Declares the host that media viewers register with: it exposes a MarbleForm and its own height
 * and width, adds and removes HtmlEditorAdaptor viewers, and returns lists of image ID lists in
 * scope.
 */
using quavitra;
using Paratext.FileMenu;
using SIL.Scripture;
using System.Collections.Generic;
using System.Windows.Forms;
using Paratext.Checking.Reference;

namespace Paratext.Marble
{
    public interface MediaViewerParent
    {
        MarbleForm MarbleForm { get; }

        void AddViewer(HtmlEditorAdaptor htmlEditor);
        void RemoveViewer(HtmlEditorAdaptor htmlEditor);
        int GetHeight();
        int GetWidth();

        List<List<string>> GetImageIdsInScope(int parentDisplayIndex, string currImageId, MediaViewer viewer);
    }
}
