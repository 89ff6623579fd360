using System.Collections.Generic;
using System.Linq;
using Paratext.Data;

namespace Paratext.Base.CommonForms
{
	/// <summary>
	/// Represents information from the Select Project and Select in My Paratext dialogs
	/// </summary>
	public interface ISelectedScrTexts
	{
		/// <summary>
		/// List of ScrTexts selected in the Select Project (and Select in My Paratext?) dialogs
		/// </summary>
		List<ScrText> Selections { get; }

		/// <summary>
		/// List of project name + number of the <paramref name="Selections"/>
		/// </summary>
		/// <remarks>Coordinated with <paramref name="Selections"/></remarks>
		List<string> SelectionNames { get; }
	}
}
