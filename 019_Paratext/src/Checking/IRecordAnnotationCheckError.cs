using PtxUtils;
using Paratext.Data;
using Paratext.Data.Checking;

namespace Paratext.Checking
{
    /// <summary>
    /// Offset counts from the start of the verse text, not from the token. So offset 3 with length
    /// 4 marks characters 3 through 6.
    /// </summary>
    public interface IRecordAnnotationCheckError
    {
        /// <summary>
        /// Record an error
        /// </summary>
        /// <remarks>
        /// Unless you are reporting an error in a called style don't use the token parameter
        /// Be sure to remember to set checkType Warning or Error appropriately
        /// </remarks>
        /// <param name="token">Markup Token to attached error to.
        /// Be sure to remember to set checkType Warning or Error as appropriate
        /// </param>
        /// <param name="offset">0 based offset in verse text for start of error</param>
        /// <param name="length">Length of error text</param>
        /// <param name="checkType">Whether error should be recorded as warning or error.</param>
        void RecordError(ITextToken token, int offset, int length, Enum<CheckType> checkType);
    }
}
