using System.Windows.Forms;
using Paratext.Base.SharedSettings;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;

namespace Paratext.Base.ProjectComments
{
	/// <summary>The note editor window</summary>
	public class CommentEditorForm : Form
	{
		/// <summary>The consultant notes project last made or written in, if it is still there; otherwise null</summary>
		public static ScrText LastUsedConsultantProject()
		{
			string name = Settings.Default.CommentEditorFormMemento?.LastConsultantNoteProject;
			if (string.IsNullOrEmpty(name))
				return null;
			ScrText scrText = ScrTextCollection.Find(name);
			return scrText != null && scrText.Settings.TranslationInfo.Type == ProjectType.ConsultantNotes ? scrText : null;
		}
	}
}
