namespace HelpEditor
{
	/// <summary>What came of trying a password for the help database (EditorHelpManager.TryConnectionPassword).</summary>
	internal enum HelpEditorPasswordResult
	{
		Success,
		PasswordEmpty,
		DecryptionFailed,
		PasswordIncorrect,
		ServerTimeOut,
		OtherSqlException
	}
}
