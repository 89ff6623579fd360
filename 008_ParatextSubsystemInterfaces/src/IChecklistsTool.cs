using System.Collections.Generic;
using Paratext.Data;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>The checklist window, as the parts below the main program open it (Biblical Terms: renderings checklist)</summary>
	public interface IChecklistsTool : INonModalWindow
	{
		void Initialize(ScrText scrText, ChecklistType checklistType);

		/// <summary>The primary text first, then the texts compared with it</summary>
		List<ScrText> ScrTexts { set; }

		/// <summary>The search strings of a word or phrase checklist, per text</summary>
		string SearchStringsForWordsOrPhrases { set; }

		bool DoMorphologicalMappingForWordsOrPhrases { set; }

		void Show(System.ComponentModel.IComponent ownerWindow = null);
	}
}
