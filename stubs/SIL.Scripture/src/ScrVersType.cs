// Stand-in for the outside scripture-reference library: the kinds of standard versification.
namespace SIL.Scripture
{
	/// <summary>
	/// The standard versifications. Unknown is used for a customized one (read from a project's .vrs file).
	/// The numbers are stored in settings and handed to scripts, so they stay fixed.
	/// </summary>
	public enum ScrVersType
	{
		Unknown = 0,
		Original = 1,
		Septuagint = 2,
		Vulgate = 3,
		English = 4,
		RussianProtestant = 5,
		RussianOrthodox = 6
	}
}
