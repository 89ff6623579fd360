namespace Paratext.Checks
{
    /// <summary>
    /// Exception that can be thrown by a check if setting is required before it can work correctly.
    /// This will abort the check that throws it and gives the end user an error message.
    /// </summary>
    [System.Serializable]
    public class RequiredCheckSettingsMissingException : System.Exception
    {
        /// <param name="localizedMessage">Message localized for user </param>
        public RequiredCheckSettingsMissingException(string localizedMessage) : base(localizedMessage) {}
    }
}
