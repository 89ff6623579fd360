/*
 * Plain data holder for the install-resources window's layout, its drive or folder source choice,
 * its filter toggles, and the resource ids already seen. Each instance starts with its own empty
 * SeenResources set.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Paratext.Data;

namespace Paratext.FileMenu
{
	public class InstallResourcesFormMemento
	{
		public Point DesktopLocation;
		public Size Size;
		public bool UseFolder;
		public string ResourceDrive;
		public FormWindowState FormWindowState;
		public bool FilterButtonsSet;
		public bool ResourcesSelected;
		public bool EnhancedResourcesSelected;
		public bool SourceLangauagesSelected;
		public bool DictionariesSelected;
		public bool ConsultantNotesSelected;
		public bool MediaSelected;
		public HashSet<HexId> SeenResources = new HashSet<HexId>();
	}
}
