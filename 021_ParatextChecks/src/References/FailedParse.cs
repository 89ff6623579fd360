namespace Paratext.Checks.References
{
    /// <summary>
    /// Use to handle failed parse attempts, for instance in ParseReference()
    /// </summary>
    /// <param name="error">The error message</param>
    /// <param name="startOffset">Offset in the string at which the failure occurred</param>
    /// <param name="reference">The reference that was being processed when the error occurred</param>
    public delegate void FailedParse(ReferenceError error, int startOffset, string reference);
}
