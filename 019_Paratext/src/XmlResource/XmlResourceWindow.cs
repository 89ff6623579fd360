using System.Windows.Forms;
using Paratext.Base.ParatextWindows;
using Paratext.Data;

namespace Paratext.XmlResource
{
	/// <summary>
	/// Window showing an XML resource file of a project (USX or XHTML) in a browser, restored from
	/// a <see cref="ResourceEditorMemento"/>.
	/// </summary>
	public class XmlResourceWindow : ParatextWindow
	{
		private readonly WebBrowser browser = new WebBrowser { Dock = DockStyle.Fill, Name = "browser" };
		private ScrText scrText;
		private ResourceEditorMemento state = new ResourceEditorMemento();

		public XmlResourceWindow()
		{
			Controls.Add(browser);
		}

		public override ScrText ScriptureText => scrText;

		public override void Save()
		{
		}

		public override bool PrepareToClose() => true;

		public override void UpdateWindowTitle()
		{
			Text = XmlResourceWindowUtility.GetWindowTitle(false, false, Reference, scrText?.Name ?? "");
		}

		protected override ParatextWindowMemento CreateMementoInternal() => new ResourceEditorMemento
		{
			htmlEditorZoom = state.htmlEditorZoom, navigationZoom = state.navigationZoom,
			SelectedNavigationItem = state.SelectedNavigationItem, LoadedFileName = state.LoadedFileName,
			XmlResourceViewName = state.XmlResourceViewName
		};

		protected override void SetState(ParatextWindowMemento memento)
		{
			state = (ResourceEditorMemento)memento;
			scrText = ScrTextCollection.FindById(memento.ScrTextId, memento.ScrTextName);
		}

		protected override void LoadMemento(ParatextWindowMemento memento)
		{
			if (scrText == null)
				throw new RestoreMementoException();
			// The loaded file is relative to the project folder; USX is shown with its styles as classes.
			if (!string.IsNullOrEmpty(state.LoadedFileName) && scrText.FileManager.Exists(state.LoadedFileName))
			{
				string xml = scrText.FileManager.ReadAllText(state.LoadedFileName);
				bool isUsx = xml.Contains("<usx");
				xml = XmlResourceWindowUtility.CleanXml(xml, isUsx);
				browser.DocumentText = isUsx ? XmlResourceWindowUtility.ConvertUsxForXHtml(xml, scrText)
					: XmlResourceWindowUtility.ConvertForXHtml(xml, scrText);
			}
			UpdateWindowTitle();
		}
	}
}
