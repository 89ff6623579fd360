namespace Paratext.Data
{
	public class HexId
	{
	}
}
