/*
 * Gives the first schema stored as usx.rng, whatever its version.
 */
using System.IO;

namespace Paratext.Data.DBLServices
{
    public class UsxLatestSchemaProvider: IRelaxNgSchemaProvider
    {
       public Stream SchemaRng => DBLSchemaProvider.GetSchemaStream("usx.rng");
    }
}
