using System.Xml.Serialization;

#pragma warning disable SA1600 // Elements should be documented

namespace Paratext.Checklists
{
	/// <summary>
	/// Used to create an error string for the popup when hovering over an error box.
	/// </summary>
	public class CLCellError
	{
		/// <summary>
		/// Written as the XML attribute "errorText"; Tooltip is written as a child element.
		/// </summary>
		[XmlAttribute("errorText")]
		public string Error;

		public string Tooltip;

		public CLCellError()
		{
		}

		public CLCellError(string error, string toolTip)
		{
			Error = error;
			Tooltip = toolTip;
		}
	}
}
