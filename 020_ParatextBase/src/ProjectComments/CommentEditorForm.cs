using System.Windows.Forms;
using Paratext.Base.SharedSettings;
using Paratext.Base.UsfmDiff;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.SubsystemInterfaces;
using PtxUtils;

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

		/// <summary>Keeps the compare style chosen for showing changes in the program's user settings</summary>
		public static void SaveDiffStyle(DiffChangeStyle style)
		{
			DependencyLookup.Get<IParatextUserSettings>().CompareChangeStyle = style.ToString();
		}
	}
}
