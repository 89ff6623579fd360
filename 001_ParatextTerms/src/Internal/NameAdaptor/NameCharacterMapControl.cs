using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;

namespace Paratext.Terms.Internal.NameAdaptor
{
	/// <summary>
	/// The table of how each letter (or letter group) of the source names is written in the project: one row a
	/// source letter, the project's spelling beside it (at first the letter itself).
	/// </summary>
	internal sealed class NameCharacterMapControl : DataGridView
	{
		/// <summary>Characters of names that are not letters to map (spaces, punctuation, rendering patterns)</summary>
		public static readonly char[] invalidCharacters = { ' ', '-', '*', '(', ')', '\'', '’', '.', ',', ';', ':', '?', '!' };

		public NameCharacterMapControl()
		{
			AllowUserToAddRows = AllowUserToDeleteRows = false;
			RowHeadersVisible = false;
			AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			Columns.Add("source", Localizer.Str("NameCharacterMapControl_1", "Source"));
			Columns.Add("target", Localizer.Str("NameCharacterMapControl_2", "Project"));
			Columns[0].ReadOnly = true;
		}

		/// <summary>The source letters to map, each mapped to itself until changed</summary>
		public void SetCharacters(IEnumerable<string> characters)
		{
			Rows.Clear();
			foreach (string c in characters)
				Rows.Add(c, c);
		}

		/// <summary>Source letter to the project's spelling of it</summary>
		public IEnumerable<KeyValuePair<string, string>> Mappings =>
			Rows.Cast<DataGridViewRow>().Select(r => new KeyValuePair<string, string>((string)r.Cells[0].Value, (string)r.Cells[1].Value ?? ""))
				.GroupBy(kvp => kvp.Key).Select(g => g.First());
	}
}
