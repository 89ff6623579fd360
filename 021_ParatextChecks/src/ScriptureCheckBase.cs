using System;
using Paratext.Data;
using Paratext.Data.Checking;
using PtxUtils;

namespace Paratext.Checks
{
    public abstract class ScriptureCheckBase
    {
        /// <summary>
        /// The check category/type, e.g. Check type, Guided check, thread safety check, etc
        /// </summary>
        public abstract Enum<CheckType> Type { get; }

        /// <summary>
        /// The format check needs to get its data (i.e. tokens available).  Some checks - e.g.
        /// check on whether a verse reference pairs with a text - should take upto 1000 times less
        /// time if a parser is not used.  The check will error out if the format does not let it
        /// work.
        /// </summary>
        public abstract CheckDataFormat NeededFormat { get; }

        /// <summary>
        /// Key used to store whether checking marks are enabled.  Checks with the same key will all
        /// be enabled or diasbled based on whichever key was most recently used.
        /// </summary>
        public abstract string CheckMarkSettingsKey { get; }

        /// <summary>
        /// When this is false, the runner adds a message naming the check and LocalizedSetupCommand
        /// to the results.
        /// </summary>
        public abstract bool SetupComplete { get; }
        public abstract string LocalizedSetupCommand { get; }

        public abstract void Initialize(ChecksDataSource source);

        /// <summary>
        /// Errors go through recordError; throwing RequiredCheckSettingsMissingException stops this
        /// check for the current book only.
        /// </summary>
        public abstract void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError);

        public virtual string GetLocalizedCheckName(ChecksDataSource source)
        {
            // let's return the localized result, as we want to be consistent with what the user sees in the UI
            // (was confusing them)
            return Type.ToLocalizedString();
        }
    }
}
