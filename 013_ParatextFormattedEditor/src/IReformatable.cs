/*
 * Declares a pair of calls that switch reformatting off and back on.
 */
namespace Paratext.FormattedEditor
{
	public interface IReformatable
	{
		void DisableReformat();

		void EnableReformat();
	}
}
