namespace Paratext.Data.Languages
{
	public class LanguageId { }
	public class LanguageIdHelper { }
	public class LanguageCharacters { }
}
