using System.Xml.Serialization;

#pragma warning disable SA1600 // Elements should be documented

namespace Paratext.Checklists
{
	/// <summary>
	/// Used to create an error string for the popup when hovering over an error box.
	/// </summary>
	public class CLCellMessage
	{
		/// <summary>
		/// Written as the XML attribute "messageText"; Tooltip is written as a child element.
		/// </summary>
		[XmlAttribute("messageText")]
		public string Text;

		public string Tooltip;

		public CLCellMessage()
		{
		}

		public CLCellMessage(string message, string toolTip)
		{
			Text = message;
			Tooltip = toolTip;
		}
	}
}
