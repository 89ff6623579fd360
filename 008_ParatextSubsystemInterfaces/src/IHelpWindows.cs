using System;
using System.Drawing;
using Paratext.Data.Feedback;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>
	/// The help system's services as the program sets them up: language and direction of the help, the user,
	/// whether dialog guides show, and the main window's menus for the title-bar search.
	/// </summary>
	public interface IHelpManager
	{
		string Language { get; set; }
		string User { get; set; }
		bool GuidesEnabled { get; set; }
		bool RightToLeft { get; set; }
		Icon FormIcon { get; set; }
		IWindowMenuProvider WindowMenuProvider { get; set; }
		Action<FeedbackType, string> ShowFeedbackFormCallback { get; set; }
	}

	/// <summary>The title-bar search box for help topics and menu commands.</summary>
	public interface IHelpLauncherControl
	{
	}

	/// <summary>A box that shows the guide for the form it sits on.</summary>
	public interface IHelpBoxControl
	{
		bool AllowResizeGuidedForm { get; set; }
		bool Hidden { get; set; }
		string OverrideFormName { get; set; }
		bool PollVisibility { get; set; }
		string Text { get; set; }
	}

	/// <summary>A button or menu item that opens the guide of its form.</summary>
	public interface IHelpGuideButtonAdapter
	{
		string OverrideFormName { set; }
	}

	/// <summary>A tab control whose guide follows the selected tab.</summary>
	public interface IHelpGuideTabControlAdapter
	{
	}

	/// <summary>An open help browser.</summary>
	public interface IHelpBrowserWindow
	{
		event Action WindowClosed;
	}

	/// <summary>A dialog guide window (kept out of the main program's window handling).</summary>
	public interface IGuideWindow
	{
		void Close();
	}

	/// <summary>
	/// A window made from an HTML page with a help guide beside it; the caller reads and sets the page's controls
	/// by id. To end it, Dispose() must be called.
	/// </summary>
	public interface IHtmlHelpWindow : IModalWindow
	{
		string Text { get; set; }
		string Name { set; }
		Size MinimumSize { get; set; }
		string HelpText { set; }
		event Action ControlReady;
		event Action<string> HtmlButtonClick;
		event Action<string> HtmlCheckBoxClick;
		event EventHandler Resize;
		void Close();
		void AddHtmlComboBoxValue(string id, string value);
		void DisableHtmlControl(string id);
		bool GetHtmlCheckBoxValue(string id);
		string GetHtmlComboBoxValue(string id);
		string GetHtmlTextBoxValue(string id);
		void SetHtmlElementsInnerHtml(string id, string html);
		/// <summary>Fixes the element's height so its bottom stays margin pixels above the top of the other element.</summary>
		void ConstrainSizeOfElement(string elementId, string constrainElementId, int margin);
		void SetHtmlTextBoxValue(string id, string value);
	}
}
