/*
 * Declares an interlinear item as anything that exposes a StringRange for its text; the interface
 * has no other member, so an implementer supplies only that range.
 */
using System.Xml.Serialization;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data;
using Paratext.Data.Users;
using Paratext.LexicalContracts;
using Paratext.Data.Linguistics;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.Interlinear;
using Paratext.Linguistics;
using SIL.Xml;
using PtxUtils;
using Paratext.Data.Repository;
using Paratext.Data.Checking;
using System.Web.UI.WebControls;
using SIL.Scripture;

namespace Paratext.Interlinear
{
    public interface InterlinearItem
    {
        StringRange TextRange { get; }
    }
}
