using Paratext.RegExPal;
using static Paratext.Data.Repository.Hg;

namespace Paratext.Repository
{
    #region Handler Definitions

    /// <summary>
    /// Called at the start of converting all the files in a command and for each file change within a commit.
    /// </summary>
    public delegate void ConvertProgressHandler(int current, int total);

    /// <summary>
    /// Gives the consumer a chance to rename or drop the file being processed.
    /// </summary>
    public delegate void ConvertFileHandler(ref string filename, FileStatus status);
    #endregion
}
