using Paratext.Data;
using Paratext.Data.ParallelPassages;
using SIL.Scripture;

namespace Paratext.ParallelPassages 
{
    /// <summary>
    /// Values rise with confidence, so comparisons such as &gt;= ExpertClose follow the declared
    /// order.
    /// </summary>
    public enum DegreeOfParallelism
    {
        None = 0,               // presumably not used, but may be nice to reset
        CalculatedMatch,        // Lowest
        ExpertClose,            // Medium 
        ExpertExact,            // Highest
    }
}
