namespace Paratext.Data
{
	public class WriteLockManager
	{
	}
}
