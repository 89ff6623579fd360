using System.Windows.Forms;
using NetLoc;

namespace Paratext.Base.Archiving
{
	/// <summary>
	/// The last step of the publishing wizard: whether the bundle is uploaded to the DBL or only saved to a folder
	/// on disk (OnlyExport). Set OnlyExport to allow saving to disk only (e.g. without a DBL login).
	/// </summary>
	public class PublishStepControl : UserControl
	{
		private readonly RadioButton uiUpload = new RadioButton { AutoSize = true, Checked = true };
		private readonly RadioButton uiExport = new RadioButton { AutoSize = true };

		public PublishStepControl()
		{
			uiUpload.Text = Localizer.Str("PublishStepControl_1", "Upload the bundle to the DBL");
			uiExport.Text = Localizer.Str("PublishStepControl_2", "Save the bundle to a folder on disk");
			var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(8) };
			layout.Controls.Add(uiUpload);
			layout.Controls.Add(uiExport);
			Controls.Add(layout);
		}

		/// <summary>True when the bundle is only saved to disk</summary>
		public bool OnlyExport
		{
			get => uiExport.Checked;
			set
			{
				uiExport.Checked = value;
				uiUpload.Checked = !value;
				uiUpload.Enabled = !value;
			}
		}
	}
}
