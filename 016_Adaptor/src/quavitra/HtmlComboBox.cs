using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Windows.Forms;

using Gecko;
using Gecko.Events;
using Gecko.DOM;

using Adaptor;

namespace quavitra
{
	/// <summary>
	/// Displays a combobox with an editable text area.
	/// </summary>
	public class HtmlComboBox : HtmlBaseControl
	{
		/// <summary>
		/// The select's onchange changes location to a fake URL. BeforeNavigate catches that to
		/// learn about selection changes.
		/// </summary>
		const string _htmlPage = @"<html>
				<head>

				<script type='text/javascript'>

				function OnChange(event) 
				{					
					// TODO - this event/message passing technique will not work with IE. -					
					location.href='http://somehost/combochanged.php?'+ event.target.value;
				}
				</script>
			
				<style>
					body.fillpage
					{
						width: 100%; 
						height: 100%; 
						padding: 0 0 0 0; 
						margin: 0 0 0 0; 
						overflow: hidden;
					}

					select.fillpage
					{
						position:absolute;
						top: 0px;
						left: 0px;
						width: 100%; 
						height: 100%; 
						display: inline;
					}

				</style>
				</head>
				<body contentEditable=""false"" class=""fillpage"" tabindex=""-1""><select class=""fillpage"" id=""combobox"" onchange=""OnChange(event)""></select></body></html>";

		#region HTMLCombox Item - Manages combobox item operations
		public class HtmlComboBoxItems
		{
			private HtmlComboBox _parent;

			public HtmlComboBoxItems(HtmlComboBox parent)
			{
				_parent = parent;
			}

			public void Add(string item)
			{
				// Before the page is ready, items only go into the cache, including duplicates.
				// OnControlReady adds them to the page later.
				if (!_parent.ControlReady)
				{
					_parent._cachedItems.Add(item);
				}
				else
				{
					// During OnControlReady replay the item is already cached, so this check keeps
					// it from being listed twice.
					if (!_parent._cachedItems.Contains(item))
						_parent._cachedItems.Add(item);

					var combobox = _parent.GeckoGetComboBox();
					// The item is inserted as raw HTML, so markup characters in it are read as
					// HTML.
					combobox.InnerHtml += String.Format("<option>{0}</option>", item);
				}

			}


			public string this[int index]
			{
				get
				{
					// The indexer reads from the cache, so indexes follow the order in which items
					// were added.
					return _parent._cachedItems[index];
				}
			}
		}
		#endregion

		#region Private Members
		// Values to store until we can write them into the control -
		private string _cachedText;

		// List of items to be added to the combobox once it exists in an iframe
		private List<string> _cachedItems = new List<string>();

		private int? _cachedDropDownWidth;

		#endregion

		#region Events
		public event EventHandler SelectedIndexChanged;
		#endregion

		#region Construction/Initialization Methods

		public HtmlComboBox()
		{
			// The page is loaded only if the base control created the editor by the time this
			// constructor runs.
			if (_htmlEditor != null)
			{
				_htmlEditor.LoadDocument(_htmlPage);
				_htmlEditor.HtmlEvent += new HtmlEventHandler(HtmlComboBox_HtmlEvent);
			}

			Items = new HtmlComboBoxItems(this);
		}

		protected override HtmlEditorAdaptor CreateHtmlEditorAdaptor()
		{
			var editorOptions = new HtmlEditorAdaptorOptions();
			return new HtmlEditorAdaptor(editorOptions)
			{
				IsDesignMode = false,
				Dock = DockStyle.Fill,
				IsContextMenuEnabled = false
			};
		}

		private void HtmlComboBox_HtmlEvent(object o, HtmlEventArgs htmlEventArgs)
		{
			if (htmlEventArgs.Event.EventType == "focusin")
			{
			}
		}

		#endregion


		#region Control Ready

		protected override void OnControlReady()
		{
			// Add any items that we cached -
			foreach (var item in _cachedItems)
				Items.Add(item);

			if (_cachedDropDownWidth != null)
				DropDownWidth = _cachedDropDownWidth.Value;

			// Write in any cached text values -
			if (_cachedText != null)
				Text = _cachedText;

			// We have to jump through some hoops to capture events from the select element, which we anticipate will be the
			// primary driving force behind this control. We're kind of overloading the BeforeNavigate event for this purpose.

			_htmlEditor.BeforeNavigate += new BeforeNavigateEventHandler(HtmlEditor_BeforeNavigate);
		}


		void HtmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			var comboBoxChangedPage = "combochanged.php";

			var target = e.Target;
			string matchingStem;
			if (PtxUtils.StringUtils.ParseUrl(target, comboBoxChangedPage, out matchingStem))
			{
				// The navigation is cancelled so the page never leaves for the fake URL.
				e.Cancel = true;
				
				// Since we know this page is only being set by the combobox onchange event, fire SelectedIndexChanged -
				if (SelectedIndexChanged != null)
					SelectedIndexChanged.Invoke(this, EventArgs.Empty);
			}
		}

		#endregion
		#region Control Paused

		private IHTMLElement GetComboBoxElement()
		{
			if (_htmlEditor == null)
				return null;

			if (_htmlEditor.DocumentHTML == null)
				return null;

			return _htmlEditor.DocumentHTML.GetElementByID("combobox");
		}

		private GeckoSelectElement GeckoGetComboBox()
		{
			// This assumes the element is a Gecko adaptor. Any other editor will fail this cast.
			return (GeckoSelectElement)((Adaptor.HTMLElementAdaptor)GetComboBoxElement()).m_wrappedElement;
		}


		#endregion

		#region Overrides

		public override string Text
		{
			get
			{
				if (ControlReady)
				{
					var geckoComboBox = GeckoGetComboBox();

					// Before the control is ready, the cached value is returned instead of the
					// live select value.
					return geckoComboBox.Value;
				}
				else
				{
					return _cachedText ?? String.Empty;
				}
			}
			set
			{
				if (ControlReady)
				{
					var geckoComboBox = GeckoGetComboBox();

					geckoComboBox.Value = value;
				}
				else
				{
					_cachedText = value;
				}
			}
		}

		#endregion

		#region Public Methods
		public HtmlComboBoxItems Items { get; private set; }

		/// <summary>
		/// Gets or sets the width of the dropdown box.
		/// </summary>
		public int DropDownWidth
		{
			get
			{
				// Only the setter exists, so reading this property always throws.
				throw new NotImplementedException();
			}
			set
			{
				if (ControlReady)
				{
					// A width set before the control is ready is cached and written in
					// OnControlReady.
					GetComboBoxElement().SetAttribute("Width", value.ToString() + "px");
				}
				else
				{
					_cachedDropDownWidth = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the maximum number of items to be shown in the dropdown.
		/// </summary>
		public int MaxDropDownItems { get; set; }
		#endregion

	}
}
