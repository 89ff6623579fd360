using Paratext.Data;

namespace Paratext.Terms.Internal.NameAdaptor
{
    /// <summary>
    /// The destination of a name update
    /// </summary>
    internal interface NameDestination
    {
        /// <summary>
        /// Get the name for the given name ID
        /// </summary>
        string GetName(string id);

        /// <summary>
        /// Set the given name
        /// </summary>
        void SetName(string id, string name);

        /// <summary>
        /// Get if the name has been approved.
        /// </summary>
        bool GetApproved(string id);

        /// <summary>
        /// Set whether or not the name has been approved
        /// </summary>
        void SetApproved(string id, bool approved);

        /// <summary>
        /// Set the case using the rules of this name living.
        /// </summary>
        string CaseName(string name);

        /// <summary>
        /// Set the name to lower case using the rules of this name living.
        /// </summary>
        string ToLowerCase(string name);
    }
}
