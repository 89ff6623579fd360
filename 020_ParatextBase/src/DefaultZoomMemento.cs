using System.Collections.Generic;
using Paratext.Data;

namespace Paratext.Base
{
	/// <summary>
	/// The zoom last used for a project in a kind of window (by form name), so the next window of that kind on the
	/// project opens at the same zoom (1.0 = normal size).
	/// </summary>
	public static class DefaultZoomMemento
	{
		private static readonly Dictionary<string, double> zooms = new Dictionary<string, double>();

		public static double GetZoom(ScrText scrText, string formName)
		{
			lock (zooms)
				return zooms.TryGetValue(Key(scrText, formName), out double zoom) ? zoom : 1.0;
		}

		public static void SaveZoom(ScrText scrText, string formName, double zoom)
		{
			lock (zooms)
				zooms[Key(scrText, formName)] = zoom;
		}

		/// <summary>Forgets the zooms of the project's windows (its font changed), so they open at normal size.</summary>
		public static void ResetZoom(ScrText scrText)
		{
			string prefix = (scrText?.Name ?? "") + "|";
			lock (zooms)
			{
				foreach (string key in new List<string>(zooms.Keys))
					if (key.StartsWith(prefix))
						zooms.Remove(key);
			}
		}

		private static string Key(ScrText scrText, string formName)
		{
			return (scrText?.Name ?? "") + "|" + (formName ?? "");
		}
	}
}
