/*
 * Adds audio-specific fields to the shared metadata editing control and checks the edited metadata
 * through EntryUtils.ValidateMetadata. CreateMetadataControl builds the control and hands it back
 * as the base EditMetadataControl type. CreateControls first runs the base setup and then adds six
 * audio text fields, each bound to a metadata path.
 */
using Newtonsoft.Json.Linq;
using NetLoc;
using Paratext.Base.Archiving;
using PtxUtils;
using System.Collections.Generic;

namespace Paratext.Archiving.Audio
{

	internal class AudioEditMetadataControl : DBLEditMetadataControl
	{
		public AudioEditMetadataControl(DBLUser user, bool isExistingEntry, ProjectWorkspaceManager workspaceManager) :
			base(user, isExistingEntry, workspaceManager)
		{

		}

		/// <summary>
		/// Creater function for controls
		/// </summary>
		public static EditMetadataControl CreateMetadataControl(DBLUser user,
			bool isExistingEntry,
			ProjectWorkspaceManager workspaceManager)
		{
			return new AudioEditMetadataControl(user, isExistingEntry, workspaceManager);
		}
		protected override void CreateControls()
		{
			// Calling the base first keeps the common fields; without it only the six audio fields
			// would be created.
			base.CreateControls();
			// Each call passes a localized label, a path into the metadata, and a
			// DBLMetadataJsonModelServices method as a delegate.
			this.AddTextField(Localizer.Str("Audio Dramatization"), "/DBLMetadata/type/dramatization", DBLMetadataJsonModelServices.CreateTypeDramatization);
			this.AddTextField(Localizer.Str("Audio Compression"), "/DBLMetadata/format/compression", DBLMetadataJsonModelServices.CreateFormatCompression);
			this.AddTextField(Localizer.Str("Audio Track Configuration"), "/DBLMetadata/format/trackConfiguration", DBLMetadataJsonModelServices.CreateFormatTrackConfiguration);
			this.AddTextField(Localizer.Str("Audio Bit Rate"), "/DBLMetadata/format/bitRate", DBLMetadataJsonModelServices.CreateFormatBitRate);
			this.AddTextField(Localizer.Str("Audio Bit Depth"), "/DBLMetadata/format/bitDepth", DBLMetadataJsonModelServices.CreateFormatBitDepth);
			this.AddTextField(Localizer.Str("Audio Sampling Rate"), "/DBLMetadata/format/samplingRate", DBLMetadataJsonModelServices.CreateFormatSamplingRate);

		}

		protected override List<ValidationError> FindValidationErrors()
		{
			// Validation is given the XML text of the whole metadata document, so its errors can
			// concern any field, not only the audio ones.
			return EntryUtils.ValidateMetadata(this.metadata.OuterXml);
		}
	}
}
