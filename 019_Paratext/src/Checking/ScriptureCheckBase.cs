using Paratext.Data.Checking;
using PtxUtils;
using System;

namespace Paratext.Checking
{
    /// <summary>
    /// All Paratext Backend checks share this basic structure.
    /// </summary>
    public abstract class ScriptureCheckBase
    {
        /// <summary>
        /// Whatever type of CheckType this class is.
        /// </summary>
        public abstract Enum<CheckType> Type { get; }

        /// <summary>
        /// Which data must be provided to the check, when it is run.
        /// </summary>
        public abstract CheckDataFormat NeededFormat { get; }

        /// <summary>
        /// Setting key for the setting that indicates whether a check's button
        /// should show a checkmark or not.
        /// </summary>
        public abstract string CheckMarkSettingsKey { get; }

        /// <summary>
        /// Initialize must be called prior to Run or SetupComplete.
        /// </summary>
        public abstract void Initialize(ChecksDataSource source);

        /// <summary>Run the check on the given book, recording any errors found.</summary>
        public abstract void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError);

        /// <summary>
        /// False when enough of the inventory is still unmarked for the check to give reliable
        /// results.
        /// </summary>
        public abstract bool SetupComplete { get; }

        public abstract string LocalizedSetupCommand { get; }

        /// <summary>
        /// Defaults to the localized name of Type; subclasses may use the source to vary it.
        /// </summary>
        public virtual string GetLocalizedCheckName(ChecksDataSource source)
        {
            return Type.ToLocalizedString();
        }
    }

    /// <summary>
    /// Serializable so it can cross remoting or app domain boundaries like other exceptions.
    /// </summary>
    [Serializable]
    public class RequiredCheckSettingsMissingException : Exception
    {
        /// <param name="localizedMessage">Must be a message localized for the end user</param>
        public RequiredCheckSettingsMissingException(string localizedMessage) : base(localizedMessage)
        { }
    }
}
