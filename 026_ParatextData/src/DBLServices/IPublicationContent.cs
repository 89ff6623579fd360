/*
 * One content entry in a publication: name, source, source part and role.
 */
namespace Paratext.Data.DBLServices
{
    public interface IPublicationContent
    {
        string Name { get; }
        string Src { get; }
        string SrcPart { get; }
        string Role { get; }
    }
}
