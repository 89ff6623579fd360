using System.IO;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// The versifications of the program: the standard ones, and the customized one of each project that has a
	/// "custom.vrs" file, named "BASE-PROJECT" (its base versification, then the project's short name).
	/// </summary>
	public class ParatextVersificationTable : Versification.Table
	{
		public const string CustomVersificationFileName = "custom.vrs";

		/// <summary>Gets a versification by name, reading a project's customized one when first asked for.</summary>
		public override Versification Get(string name)
		{
			Versification versification = base.Get(name);
			if (versification != null)
				return versification;
			int dash = name.IndexOf('-');
			if (dash <= 0)
				return null;
			ScrText scrText = ScrTextCollection.Find(name.Substring(dash + 1), false);
			if (scrText == null)
				return null;
			ScrVers custom = LoadCustomVersification(scrText, new ScrVers(name.Substring(0, dash)));
			return custom == null ? null : base.Get(custom.Name);
		}

		/// <summary>
		/// The customized versification of the project (its "custom.vrs" laid over the base versification), loaded
		/// into the table; null when the project has none.
		/// </summary>
		public static ScrVers LoadCustomVersification(ScrText scrText, ScrVers baseVersification)
		{
			string path = scrText.Directory == null ? null : Path.Combine(scrText.Directory, CustomVersificationFileName);
			if (path == null || !File.Exists(path))
				return null;
			string name = baseVersification.Name + "-" + scrText.Name;
			return Implementation.Exists(name) ? new ScrVers(name) : Implementation.Load(path, baseVersification, name);
		}
	}
}
