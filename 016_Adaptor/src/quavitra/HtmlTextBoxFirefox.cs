namespace quavitra
{
	/// <summary>The HtmlTextBox drawn by the Firefox-based editor.</summary>
	public class HtmlTextBoxFirefox : HtmlTextBox
	{
	}
}
