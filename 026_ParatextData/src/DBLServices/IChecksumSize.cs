/*
 * Exposes a checksum string and a size for one piece of content.
 */
namespace Paratext.Data.DBLServices
{
    public interface IChecksumSize
    {
        string Checksum { get; }
        long Size { get; }
    }
}
