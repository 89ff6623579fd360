namespace Paratext.BackupRestore
{
    /// <summary>
    /// Simple class to preserve some properties of the BackupForm for the next time it is
    /// run.
    /// </summary>
    public class BackupFormMemento
    {
        /// <summary>
        /// Public fields hold no defaults; both stay null until assigned.
        /// </summary>
        public string BackupFolder;
        public string UserName;
    }
}
