using System.Linq;
using Paratext.Data.Languages;
using SIL.WritingSystems;

namespace Paratext.Data
{
	public static class LanguageIdScriptName
	{
		/// <summary>Name of the language's ISO 15924 script (e.g. "Latin" for Latn); for a script not registered,
		/// its code when codeWhenUnknown, else null</summary>
		public static string GetIso15924ScriptName(this LanguageId languageId, bool codeWhenUnknown)
		{
			string code = languageId.Script;
			ScriptSubtag script = StandardSubtags.RegisteredScripts.FirstOrDefault(s => s.Code == code);
			return script?.Name ?? (codeWhenUnknown ? code : null);
		}
	}
}
