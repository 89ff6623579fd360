using Paratext.EditMenu;
using System;

namespace Paratext.ToolsMenu
{
    /// <summary>
    /// Anyone calling ExportForm.ShowDialog should care to implement this interface in order to
    /// avoid the dependency on ParatextData.Export
    /// </summary>
    public interface IExportBaseForm
    {
        /// <summary>
        /// derived form should call DoExportBook
        /// </summary>
        void ExportBook(int bookNum);

        /// <returns>the full path to the file to be exported forthe given book number</returns>
        String GetFilePath(int bookNum);
    }
}
