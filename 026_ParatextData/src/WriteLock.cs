namespace Paratext.Data
{
	public class WriteLock
	{
	}
}
