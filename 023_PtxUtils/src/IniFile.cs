/*
 * Ties an ini-style config to one file path: Load and Save pass that path to the base class, and
 * Create replaces the contents with one section header and saves.
 */
namespace PtxUtils
{
	//! Representation of an ini-file (a ConfigFile)
	/*!
	 * \see IniLines
	 */
	public class IniFile : IniLines
	{
		public IniFile(string filename)
		{
			this.filename = filename;
		}

		public void Load() { LoadIfChanged(filename); }
		public void Save()   { Save(filename);         }

		public string Filename { get { return filename; } }

		public void Create(string sectionName) { Load( new string [] { "["+sectionName+"]" } );   Save(); }

		private readonly string filename;
	}
}
