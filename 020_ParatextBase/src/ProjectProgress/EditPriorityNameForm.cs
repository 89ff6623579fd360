/*
 * Dialog for editing a priority group's names and descriptions per language through a
 * NameAndDescriptionControl. The constructor clones the given dictionaries, so edits change only
 * the copies exposed by PriorityNames and PriorityDescriptions, which the control's events keep up
 * to date. Name validation keeps OK disabled while the name is empty or duplicates another group's
 * name in the same language, and keeps the preview title in step with the name.
 */
using System;
using System.Windows.Forms;
using Paratext.Data.ProjectProgress;
using PtxUtils;

namespace Paratext.Base.ProjectProgress
{
	public partial class EditPriorityNameForm : Form
	{
		private readonly int groupIndex;
		private string titleTemplate = NetLoc.Localizer.Str("EditPriorityNameForm_1", "{0} Priority: {1} Preview");
		private readonly TranslationPriorities translationPriorities;
		private readonly string projName;

		private EditPriorityNameForm()
		{
			InitializeComponent();
			NetLoc.ParatextLocalizer.Ctrl(this);
		}

		public EditPriorityNameForm(SerializableStringDictionary priorityNames, SerializableStringDictionary priorityDescriptions,
			int groupIndex, TranslationPriorities translationPriorities, bool amAdministrator, string sourceLanguageId, string projName) : this()
		{
			this.translationPriorities = translationPriorities;
			PriorityNames = priorityNames.Clone();
			PriorityDescriptions = priorityDescriptions.Clone();
			this.groupIndex = groupIndex;
			nadControl.Setup(PriorityNames, PriorityDescriptions, amAdministrator);
			this.projName = projName;
			nadControl.PreviewTitle = string.Format(titleTemplate, projName, ProjectProgressUtils.GetBestString(PriorityNames));
			nadControl.CurrentLanguageId = sourceLanguageId;
		}

		public SerializableStringDictionary PriorityNames { get; private set; }

		public SerializableStringDictionary PriorityDescriptions { get; private set; }

		/// <summary>
		/// Edits are stored under the language currently chosen in the control.
		/// </summary>
		public string LanguageId { get { return nadControl.CurrentLanguageId; } }

		/// <summary>
		/// Returns the error text from VerifyName, or null when the name is valid, and stores the
		/// valid name with its spaces normalized.
		/// </summary>
		private string nadControl_ValidateName(string proposedName)
		{
			var toReturn = VerifyName(proposedName, LanguageId);
			if (string.IsNullOrEmpty(proposedName) || toReturn != null)
			{
				okButton.Enabled = false;
			}
			else
			{
				PriorityNames[LanguageId] = StringUtils.NormalizeSpaces(proposedName);
				okButton.Enabled = true;
				nadControl.PreviewTitle = string.Format(titleTemplate, projName, proposedName);
			}
			return toReturn;
		}

		/// <summary>
		/// Tells the control to cancel its edits before closing the dialog with Cancel.
		/// </summary>
		private void cancelButton_Click(object sender, EventArgs e)
		{
			nadControl.Cancel();
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Swaps in the control's dictionaries as a whole instead of merging them.
		/// </summary>
		private void nadControl_LocalizationsChanged(SerializableStringDictionary names, SerializableStringDictionary descriptions)
		{
			PriorityNames = names;
			PriorityDescriptions = descriptions;
		}

		private void nadControl_DescriptionChanged(string newDescription)
		{
			PriorityDescriptions[LanguageId] = newDescription;
		}

		private void nadControl_LanguageChanged(string newLanguageId)
		{
			if (PriorityNames.ContainsKey(newLanguageId))
				nadControl.PreviewTitle = string.Format(titleTemplate, projName, PriorityNames[newLanguageId]);
		}

		/// <summary>
		/// Compares the normalized name, ignoring case, with other groups' names in the same
		/// language, skipping this group's own index; "High  Priority" clashes with another group's
		/// "high priority". A group with no name in that language never clashes.
		/// </summary>
		private string VerifyName(string newName, string langId)
		{
			newName = StringUtils.NormalizeSpaces(newName);
			if (newName.Length == 0)
				return NetLoc.Localizer.Str("EditPriorityNameForm_2", "Name of priority group is empty");

			for (int i = 0; i < translationPriorities.AllPriorities.Count; i++)
			{
				string existingName;
				translationPriorities.AllPriorities[i].Names.TryGetValue(langId, out existingName);
				if (i != groupIndex && String.Equals(existingName, newName, StringComparison.OrdinalIgnoreCase))
					return NetLoc.Localizer.Str("EditPriorityNameForm_3", "Name of priority group must be unique after removing extra spaces");
			}
			return null;
		}
	}
}
