using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Paratext.Data;
using PtxUtils;
using Paratext.Base.ParatextWindows;
using SIL.Scripture;

namespace Paratext
{
	/// <summary>
	/// Keeps track of all the layout and data
	/// for one window's worth of Paratext windows
	/// </summary>
	public class WindowCollectionMemento
	{
		// Members for serialization.
		public string LayoutName = "";
		/// <summary>
		/// Defaults cover a memento written before a layout was ever saved: an 800 by 600 rectangle
		/// at the origin, shown maximized.
		/// </summary>
		public Rectangle Bounds = new Rectangle (0, 0, 800, 600);
		public FormWindowState WindowState = FormWindowState.Maximized;
		public SerializableDictionary<string, double> Zoom = new SerializableDictionary<string, double> ();
		public List<string> WindowMementoTypes = new List<string> ();
		public List<string> WindowMementoData = new List<string> ();
		public int ParatextWindowCount;
		public string MementoData;
		public VerseRef VerseRef;
		public string ScrTextName;
		public HexId ScrTextId;
		public int ActiveWindowIndex;
		public int StackedColumns;
		public bool ListFormShown;
		public Rectangle ListFormBounds = new Rectangle (0, 0, 800, 600);

		public void AddWindowMementos(WindowMemento memento)
		{
			// Types and data are parallel lists: entry i of each describes the same window, so
			// they must always be appended together and kept the same length. The
			// assembly-qualified name is stored so the type can be resolved again when the layout
			// is read back.
			WindowMementoTypes.Add(memento.GetType().AssemblyQualifiedName);
			WindowMementoData.Add(memento.ToXml());
		}

		/// <summary>
		/// Makes a copy of the memento
		/// </summary>
		/// <returns>A copy of the memento</returns>
		public WindowCollectionMemento Clone()
		{
			// MemberwiseClone shares reference fields, so the two lists are copied to let the
			// clone gain windows without changing this memento. Zoom and Bounds are not copied
			// here.
			var memento = (WindowCollectionMemento) MemberwiseClone();
			memento.WindowMementoData = WindowMementoData.ToList();
			memento.WindowMementoTypes = WindowMementoTypes.ToList();

			return memento;
		}

		/// <summary>
		/// Is this a legacy memento (using old serialization scheme)?
		/// </summary>
		public bool IsLegacy => string.IsNullOrEmpty(MementoData);

		/// <summary>
		/// Returns an XML string of this memento.
		/// </summary>
		public string ToXml()
		{
			// Uses the runtime type, so a subclass is serialized with its own fields.
			var serializer = Memento.CreateXmlSerializer (GetType ());
			var output = new StringWriter ();
			serializer.Serialize (output, this);
			return output.ToString ();
		}
	}
}
