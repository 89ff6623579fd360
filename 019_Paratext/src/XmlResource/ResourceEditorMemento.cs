
/*
 * Carries the state of a resource window: zoom factors for the HTML editor and navigation pane,
 * both starting at 1.0, the selected navigation item, the loaded file and the view name.
 */
namespace Paratext.XmlResource
{
    public class ResourceEditorMemento : Paratext.Base.ParatextWindows.ParatextWindowMemento
    {
        public double htmlEditorZoom = 1.0;
        public double navigationZoom = 1.0;
        public string SelectedNavigationItem;
        public string LoadedFileName;
        public string XmlResourceViewName;

        public override string WindowType
        {
            get { return typeof(XmlResourceWindow).AssemblyQualifiedName; }
        }

        public override string LocalizedName
        {
            // ScrTextName fills the {0} slot of the localized title.
            get { return string.Format(NetLoc.Localizer.Str("XmlResourceWindow_18", "Resource window for {0}"), ScrTextName); }
        }
    }
}
