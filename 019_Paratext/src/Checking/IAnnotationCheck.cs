/*
 * Declares a check that reports the data format it needs, initializes from a checks data source,
 * then runs against that source and reports errors through a recorder.
 */
using Paratext.Checks;
using Paratext.Data.Checking;

namespace Paratext.Checking
{
    public interface IAnnotationCheck
    {
        CheckDataFormat NeededFormat { get; }

        void Initialize(ChecksDataSource source);

        void RunAnnotationCheck(ChecksDataSource source, IRecordAnnotationCheckError recordError);
    }
}
