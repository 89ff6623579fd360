/*
 * Describes a manifest resource: checksum and size plus a URI and MIME type.
 */
namespace Paratext.Data.DBLServices
{
    public interface IManifestResource : IChecksumSize
    {
        string Uri { get; }
        string MimeType { get; }
    }
}
