using System;
using System.IO;
using PtxUtils;

namespace Paratext.ScriptureBurrito
{
	/// <summary>A representation of a Scripture Burrito</summary>
	internal abstract class Burrito
	{
		/// <summary>Returns the stream with the metadata JSON in it</summary>
		/// <remarks>Getting the metadata from an existing stream is useful when we
		/// already have a stream and want to get the metadata out.</remarks>
		protected abstract Stream GetMetadataInputStream();

		/// <summary>Returns the contents of the ingredient specified by the path</summary>
		/// <remarks>It is better to get the stream of the ingredient because then this
		/// will not suck the whole file into memory, but there is the occasional edge case
		/// when it saves a little work to get the whole file contents as a string.</remarks>
		public abstract string GetIngredientContents( string ingredientPath );

		/// <summary>Returns the ingredient specified by the path</summary>
		/// <remarks>It is better to get the stream of the ingredient because then this
		/// will not suck the whole file into memory, but then it can save a little work
		/// to get the whole file contents as a string.</remarks>
		public abstract Stream GetIngredientInputStream( string ingredientPath );

		/// <summary>Returns the metadata from the passed in burrito</summary>
		/// <remarks>This allows the ingredients to be processed later so that we don't
		/// have to do everything up front. If the metadata can not be found, this will
		/// return null.</remarks>
		public Metadata.SBMetadata GetMetadata()
		{
			// Get the input stream
			Stream metadataStream = GetMetadataInputStream();
			// If there is no metadata, return null... something else will have to deal with this
			if ( metadataStream == null )
				return null;
			// The finally block closes whichever stream is current, including a reopened one.
			try
			{
				// Inspect the burrito for contents matching an anti-pattern
				string reason = FoodInspector.InspectBurrito( metadataStream );
				// If there are valid reasons flag as toxic
				if ( !String.IsNullOrEmpty( reason ) )
				{
					Alert.Show( $"Burrito is toxic and cannot be consumed because:\n{reason}", "Paratext", AlertButtons.Ok, AlertLevel.Warning, AlertDefaultButton.Button1, false );
					return null;
				}
				// If we can seek in the stream, assume it's not quite at the beginning
				if ( metadataStream.CanSeek )
					metadataStream.Position = 0;
				// Otherwise grab it again in some cases, assume SharpZip InflaterInputStream losing track
				else
				{
					metadataStream.Close();
                    metadataStream = GetMetadataInputStream();
				}
                // Getting the metadata could fail, in which case, ignore any error and return nothing
                using ( TextReader reader = new StreamReader( metadataStream ) )
                    return ErrorUtils.IgnoreErrors( "Ignore errors while deserializing Scripture Burrito", () => Metadata.SBMetadata.DeserializeBurrito( reader ), true );
			}
			finally
			{
				// The reader's using block has usually closed it already; closing again is
				// harmless.
				metadataStream?.Close();
			}
		}
	}
}
