using System.IO;

namespace Paratext.Data.DBLServices
{
    /// <summary>
    /// The providers shown here return a new stream per get; callers dispose it.
    /// </summary>
    public interface IRelaxNgSchemaProvider
    {
        /// <summary>
        /// Stream of the actual Relax NG schema, used generally for validating xml
        /// </summary>
        Stream SchemaRng { get; }
    }
}
