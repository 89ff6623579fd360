using System.Linq;
using Paratext.Data.Archiving;

namespace Paratext.Base.Archiving
{
	/// <summary>
	/// Metadata editor for a library (DBL) entry: the common fields of the metadata keys marked important, in their
	/// order. Entry types add their own fields after these.
	/// </summary>
	public abstract class DBLEditMetadataControl : EditMetadataControl
	{
		protected readonly DBLUser user;
		protected readonly bool isExistingEntry;

		protected DBLEditMetadataControl(DBLUser user, bool isExistingEntry, ProjectWorkspaceManager workspaceManager)
			: base(workspaceManager)
		{
			this.user = user;
			this.isExistingEntry = isExistingEntry;
		}

		protected override void CreateControls()
		{
			// Keys whose place needs a condition ([@type=...]) have no model key to write them with.
			foreach (var key in metadataKeys.Where(k => k.IsImportant && !k.XPath.Contains('[')).OrderBy(k => k.Sort))
			{
				string modelKey = key.XPath.Substring("/DBLMetadata/".Length).TrimStart('@').Replace('/', '_');
				// An existing entry keeps its id.
				AddTextFieldByKey(key.Name, key.Key, v => JsonServices.CreateKeyValue(modelKey, v),
					isExistingEntry && key.Key == "id");
			}
		}
	}
}
