using System.Windows.Forms;
using Paratext.SubsystemInterfaces;

namespace HelpEditor
{
	public static class HelpEditorAccess
	{
		public static IHelpEditorWindow CreateHelpEditorWindow(Form callingForm = null, string application = null)
		{
			// We must do validation that we can get a username and password to
			// the database BEFORE creating an instance of HelpEditorMainForm.
			var mgr = new EditorHelpManager(application);
			return (mgr.GetConnectionPasswordFromUser(callingForm)) ?
				new HelpEditorMainForm(mgr) :
				null;
		}
	}
}
