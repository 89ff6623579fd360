/*
 * Declares a generator that writes the XML for one InterlinearItem to an XmlWriter the caller
 * supplies.
 */
using Paratext.Data;
using Paratext.Data.Interlinear;
using Paratext.LexicalContracts;
using SIL.Xml;
using System.Xml;

namespace Paratext.Interlinear
{
    #region InterlinearItemXmlGenerator
    public interface InterlinearItemXmlGenerator
    {
        void WriteItemXml(XmlWriter xw, InterlinearItem item);
    }
    #endregion
}
