namespace Paratext.Data.Themes
{
	public class Theme { }
}
