namespace Paratext.Data
{
	public class FileUtils
	{
	}
}
