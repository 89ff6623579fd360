namespace Paratext.Data
{
	public class WriteScope
	{
	}
}
