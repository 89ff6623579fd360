/*
 * Dialog on top of StudyBibleLogForm that adds a Revert button. After the user picks a revision
 * and confirms, RevertTo commits the current state. It then replaces every additions file with its
 * content at that revision, reloads the additions and commits again.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Repository;
using PtxUtils;

namespace Paratext.StudyBibleTools
{
	/// <summary>Reverts the Study Bible Additions of a project to what they were at a revision the user picks.</summary>
	public class StudyBibleUndoForm : StudyBibleLogForm
	{
		public StudyBibleUndoForm(ScrText additionsText) : base(additionsText)
		{
			Text = string.Format(Localizer.Str("Revert Study Bible Additions: {0}"), additionsText.Name);
			var btnRevert = new Button { Text = Localizer.Str("Revert"), Width = 90 };
			btnRevert.Click += btnRevert_Click;
			buttons.Controls.Add(btnRevert);
		}

		/// <summary>Makes the additions what they were at the revision; the states before and after are committed.</summary>
		public void RevertTo(HgRevision revision)
		{
			VersionedText versionedText = VersioningManager.Get(additionsText);
			// Committing first keeps the present additions in history, so the revert itself can
			// later be undone.
			versionedText.Commit(Localizer.Str("Before reverting Study Bible Additions"), true);
			// hg manifest lists each tracked path at the revision on its own line. Splitting on
			// both \n and \r with empty entries removed handles CRLF output.
			string[] filesAtRevision = Hg.Default.RunCommand(additionsText.Directory, "manifest -r " + revision.Id, true).StdOut
				.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Where(IsAdditionsFile).ToArray();

			// Both the single-file store and the Additions folder are removed first. This way,
			// additions files that did not exist at the revision do not survive the revert.
			string singleFile = Path.Combine(additionsText.Directory, "StudyBibleAdditions.xml");
			if (File.Exists(singleFile))
				File.Delete(singleFile);
			string folder = Path.Combine(additionsText.Directory, "Additions");
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
			foreach (string file in filesAtRevision)
			{
				string path = Path.Combine(additionsText.Directory, file);
				// Subfolders must be recreated because the folder was deleted above.
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, Hg.Default.GetFileRevision(additionsText.Directory, revision.Id, file));
			}
			// Reloading makes the in-memory additions match the restored files before the second
			// commit.
			additionsText.StudyBibleOperations.Reload();
			versionedText.Commit(string.Format(Localizer.Str("Study Bible Additions reverted to revision {0}"),
				revision.LocalRevisionNumber), true);
		}

		private void btnRevert_Click(object sender, EventArgs e)
		{
			HgRevision revision = SelectedRevision;
			if (revision == null)
				return;
			if (Alert.Show(this, string.Format(Localizer.Str("Revert all Study Bible Additions to revision {0}?"),
					revision.LocalRevisionNumber), Text, AlertButtons.YesNo) != AlertResult.Yes)
				return;
			RevertTo(revision);
			DialogResult = DialogResult.OK;
		}
	}
}
