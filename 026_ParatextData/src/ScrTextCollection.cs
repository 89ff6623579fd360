namespace Paratext.Data
{
	public class ScrTextCollection
	{
	}
}
