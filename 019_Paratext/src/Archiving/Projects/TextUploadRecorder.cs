using Paratext.Base.Archiving;
using Paratext.Data;
using Paratext.Data.DBLServices;
using Paratext.Data.Repository;
using NetLoc;

namespace Paratext.Archiving.Projects;

    /// <summary>
    /// Save the "last upload/archive" information for this project text.
    /// </summary>
    internal class TextUploadRecorder : UploadRecorder
    {
        private readonly ScrText scrText;

        public TextUploadRecorder(ScrText scrText)
        {
            this.scrText = scrText;
        }

        /// <summary>
        /// Save the "last upload/archive" information for this project text.
        /// </summary>
        /// <param name="md">The metadata used use at the time of upload</param>
        public void RecordUpload(DBLMetadata md)
        {
            // The archived date is set and saved before the commit, so the commit holds it.
            scrText.Settings.DateArchived = md.ArchivedDate;
            scrText.Save();
            // The commit message is the localized "Uploaded to DBL", with the metadata revision
            // passed as the second argument, so the upload is marked in the version history.
            VersioningManager.Get(scrText).Commit(Localizer.Str("TextUploadRecorder_1","Uploaded to DBL"), md.Revision.ToString(), true, null, false);
        }
    }
