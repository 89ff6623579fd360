namespace Paratext.Data
{
	public class ScrLanguage
	{
	}
}
