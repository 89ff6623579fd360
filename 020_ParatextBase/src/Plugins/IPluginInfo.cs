using System.Windows.Forms;

namespace Paratext.Base.Plugins
{
    /// <summary>
    /// Allows dynamically loading a plugin and querying its name, description and enabled state
    /// </summary>
    public interface IPluginInfo
    {
        string Name { get; }
        string Description { get; }
        string Version { get; }
        string Key { get; }
        bool Enabled { get; }

        /// <summary>
        /// Owner is passed so any window shown while switching the add-on on or off can be parented
        /// to the calling form.
        /// </summary>
        void SetEnabledState(bool enabled, Form owner);
    }
}
