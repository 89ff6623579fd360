namespace Paratext.Data
{
	public class ParatextInfo
	{
	}
}
