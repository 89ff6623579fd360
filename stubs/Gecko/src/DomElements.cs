// Stand-in for the Gecko HTML engine: the element classes of the HTML tags the code treats specially (links,
// forms and their controls, images, body), and the WebIDL document and text area objects.
using System;
using Gecko.Interop;
using System.Linq;
using Gecko.DOM;

namespace Gecko.DOM
{
	public class GeckoAnchorElement : GeckoHtmlElement
	{
		internal GeckoAnchorElement(GeckoDomDocument owner, string localName) : base(owner, localName)
		{
		}

		/// <summary>The link's address, made absolute against the document's address.</summary>
		public string Href
		{
			get
			{
				var href = GetAttribute("href");
				if (string.IsNullOrEmpty(href))
					return "";
				var baseUri = OwnerDocument?.Browser?.Url;
				return baseUri != null && Uri.TryCreate(baseUri, href, out var absolute) ? absolute.AbsoluteUri : href;
			}
			set { SetAttribute("href", value); }
		}
	}

	public class GeckoBodyElement : GeckoHtmlElement
	{
		internal GeckoBodyElement(GeckoDomDocument owner, string localName) : base(owner, localName)
		{
		}
	}

	public class GeckoImageElement : GeckoHtmlElement
	{
		internal GeckoImageElement(GeckoDomDocument owner, string localName) : base(owner, localName)
		{
		}

		public string Src
		{
			get { return GetAttribute("src") ?? ""; }
			set { SetAttribute("src", value); }
		}
	}

	public class GeckoFormElement : GeckoHtmlElement
	{
		internal GeckoFormElement(GeckoDomDocument owner, string localName) : base(owner, localName)
		{
		}

		public string Action
		{
			get { return GetAttribute("action") ?? ""; }
			set { SetAttribute("action", value); }
		}

		/// <summary>Puts every control of the form back to its starting value.</summary>
		public void Reset()
		{
			foreach (var control in TreeOrder.Descendants(this).OfType<GeckoInputElement>())
				control.Reset();
			foreach (var control in TreeOrder.Descendants(this).OfType<GeckoTextAreaElement>())
				control.Reset();
			foreach (var option in TreeOrder.Descendants(this).OfType<GeckoOptionElement>())
				option.Selected = option.DefaultSelected;
		}
	}

	/// <summary>A form control holding a value that the user changes apart from its starting attribute.</summary>
	public abstract class GeckoTextControlElement : GeckoHtmlElement
	{
		private string m_value;

		internal GeckoTextControlElement(GeckoDomDocument owner, string localName) : base(owner, localName)
		{
		}

		protected abstract string DefaultValue { get; }

		public string Value
		{
			get { return m_value ?? DefaultValue; }
			set
			{
				m_value = value ?? "";
				SelectionStart = SelectionEnd = (uint)m_value.Length;
			}
		}

		public uint SelectionStart { get; set; }

		public uint SelectionEnd { get; set; }

		public bool ReadOnly
		{
			get { return HasAttribute("readonly"); }
			set { if (value) SetAttribute("readonly", ""); else RemoveAttribute("readonly"); }
		}

		public GeckoFormElement Form
		{
			get
			{
				for (var element = Parent; element != null; element = element.Parent)
					if (element is GeckoFormElement form)
						return form;
				return null;
			}
		}

		public void Select()
		{
			SelectionStart = 0;
			SelectionEnd = (uint)Value.Length;
		}

		internal void Reset()
		{
			m_value = null;
			SelectionStart = SelectionEnd = 0;
		}
	}

	public class GeckoInputElement : GeckoTextControlElement
	{
		private bool? m_checked;

		internal GeckoInputElement(GeckoDomDocument owner, string localName) : base(owner, localName)
		{
		}

		protected override string DefaultValue => GetAttribute("value") ?? "";

		public string Type
		{
			get { return GetAttribute("type") ?? "text"; }
			set { SetAttribute("type", value); }
		}

		public bool Checked
		{
			get { return m_checked ?? HasAttribute("checked"); }
			// Checking a radio input here leaves the other inputs of its group checked, unlike the
			// engine, which unchecks them.
			set { m_checked = value; }
		}
	}

	public class GeckoTextAreaElement : GeckoTextControlElement
	{
		internal GeckoTextAreaElement(GeckoDomDocument owner, string localName) : base(owner, localName)
		{
		}

		protected override string DefaultValue => TextContent;
	}

	public class GeckoSelectElement : GeckoHtmlElement
	{
		internal GeckoSelectElement(GeckoDomDocument owner, string localName) : base(owner, localName)
		{
		}

		private GeckoOptionElement[] Options => TreeOrder.Descendants(this).OfType<GeckoOptionElement>().ToArray();

		/// <summary>The chosen option: the one marked selected, else the first.</summary>
		public int SelectedIndex
		{
			get
			{
				var options = Options;
				var index = Array.FindLastIndex(options, o => o.Selected);
				return index < 0 && options.Length > 0 ? 0 : index;
			}
			set
			{
				var options = Options;
				for (int i = 0; i < options.Length; i++)
					options[i].SetSelected(i == value);
			}
		}

		public string Value
		{
			get
			{
				var index = SelectedIndex;
				return index < 0 ? "" : Options[index].Value;
			}
			set { SelectedIndex = Array.FindIndex(Options, o => o.Value == value); }
		}
	}

	public class GeckoOptionElement : GeckoHtmlElement
	{
		private bool? m_selected;

		internal GeckoOptionElement(GeckoDomDocument owner, string localName) : base(owner, localName)
		{
		}

		private GeckoSelectElement Select
		{
			get
			{
				for (var element = Parent; element != null; element = element.Parent)
					if (element is GeckoSelectElement select)
						return select;
				return null;
			}
		}

		public string Value
		{
			get { return GetAttribute("value") ?? Text; }
			set { SetAttribute("value", value); }
		}

		public string Text
		{
			get { return TextContent.Trim(); }
			set { TextContent = value; }
		}

		public bool DefaultSelected
		{
			get { return HasAttribute("selected"); }
			set { if (value) SetAttribute("selected", ""); else RemoveAttribute("selected"); }
		}

		public bool Selected
		{
			get { return m_selected ?? DefaultSelected; }
			set
			{
				var select = Select;
				if (value && select != null)
					select.SelectedIndex = Index;
				else
					m_selected = value;
			}
		}

		internal void SetSelected(bool value) => m_selected = value;

		public int Index
		{
			get
			{
				var select = Select;
				return select == null ? 0 : Array.IndexOf(TreeOrder.Descendants(select).OfType<GeckoOptionElement>().ToArray(), this);
			}
		}
	}
}

namespace Gecko.WebIDL
{
	/// <summary>The script-side document object; carries out editing commands on the selection.</summary>
	public class HTMLDocument
	{
		private readonly GeckoDomDocument m_document;

		public HTMLDocument(object window, object document)
		{
			m_document = document as GeckoDomDocument;
		}

		/// <summary>
		/// bold and italic wrap the selected text in b or i; the table-editing and resizing switches have nothing to
		/// switch, as nothing is drawn. Other commands are not known and give false.
		/// </summary>
		public bool ExecCommand(string command, bool showUI, string value)
		{
			switch (command)
			{
				case "enableInLineTableEditing":
				case "enableObjectResizing":
					return true;
				// In this stub, bold and italic always wrap the selection in a new b or i element,
				// even when it is already bold or italic, where the engine's commands toggle the
				// style off. Any other command gives false here, while the engine carries out many
				// more, such as underline.
				case "bold":
				case "italic":
					var selection = m_document?.DefaultView?.Selection;
					if (selection == null || selection.IsCollapsed)
						return false;
					var range = selection.GetRangeAt(0);
					var element = m_document.CreateElement(command == "bold" ? "b" : "i");
					range.SurroundContents(element);
					selection.AddRange(range);
					return true;
				default:
					return false;
			}
		}
	}

	/// <summary>The script-side text area object.</summary>
	public class HTMLTextAreaElement
	{
		private readonly GeckoTextAreaElement m_element;

		public HTMLTextAreaElement(object window, nsISupports element)
		{
			m_element = element as GeckoTextAreaElement;
		}

		public string Value
		{
			get { return m_element.Value; }
			set { m_element.Value = value; }
		}

		public uint? SelectionStart
		{
			get { return m_element.SelectionStart; }
			set { m_element.SelectionStart = value ?? 0; }
		}

		public uint? SelectionEnd
		{
			get { return m_element.SelectionEnd; }
			set { m_element.SelectionEnd = value ?? 0; }
		}
	}
}
