/*
 * Lists the agency roles as shared EnumWrapper values, each built from its own string.
 * Agency.Roles holds these values. Agency.AddRole uses EnumWrapper's == operator, which compares
 * internal values, so a separately built wrapper with the same value counts as a duplicate and is
 * not added.
 */
using PtxUtils;

namespace Paratext.ScriptureBurrito.Metadata
{
    public sealed class AgencyRole : EnumType
    {
        public static readonly EnumWrapper<AgencyRole> RightsAdmin = new EnumWrapper<AgencyRole>("rightsAdmin");
        public static readonly EnumWrapper<AgencyRole> RightsHolder = new EnumWrapper<AgencyRole>("rightsHolder");
        public static readonly EnumWrapper<AgencyRole> Content = new EnumWrapper<AgencyRole>("content");
        public static readonly EnumWrapper<AgencyRole> Publication = new EnumWrapper<AgencyRole>("publication");
        public static readonly EnumWrapper<AgencyRole> Management = new EnumWrapper<AgencyRole>("management");
        public static readonly EnumWrapper<AgencyRole> Finance = new EnumWrapper<AgencyRole>("finance");
        public static readonly EnumWrapper<AgencyRole> Qa = new EnumWrapper<AgencyRole>("qa");
    }
}
