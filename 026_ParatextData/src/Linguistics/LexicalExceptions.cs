using System;

namespace Paratext.Data.Linguistics
{
	/// <summary>A gloss language id that is not valid</summary>
	public class InvalidLanguageIdException : Exception
	{
		public InvalidLanguageIdException(string message)
			: base(message)
		{
		}
	}

	/// <summary>A lexicon plug-in that could not be loaded</summary>
	public class LoadLexicalPluginException : Exception
	{
		public LoadLexicalPluginException(Exception innerException)
			: base("The lexicon plug-in could not be loaded: " + innerException.Message, innerException)
		{
		}
	}
}
