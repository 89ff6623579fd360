namespace Paratext.Data
{
	public class ScrText
	{
	}
}
