using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using PtxUtils.Zip;

namespace Paratext.ScriptureBurrito
{
	/// <summary>A representation of a Scripture Burrito zip file</summary>
	internal sealed class ZipBurrito : Burrito
	{
		/// <summary>
		/// The archive stays open for this object's lifetime so entries can be read on demand.
		/// </summary>
		private readonly ZipFile zipFile;

		/// <summary>Instantiates a new Scripture Burrito from a Zip file</summary>
		/// <param name="burritoLocation">a string containing a path to the Zip file</param>
		public ZipBurrito( string burritoLocation )
		{
			zipFile = new ZipFile( burritoLocation );
		}

		/// <see cref="Burrito.GetMetadataInputStream"/>
		protected override Stream GetMetadataInputStream()
		{
			// Returns null when the archive has no metadata.json, so GetMetadata returns null.
			var entry = zipFile.GetEntry( BurritoUtensils.metadataFileName );
			if ( entry == null )
				return null;
			return zipFile.GetInputStream( entry );
		}

		/// <see cref="Burrito.GetIngredientContents"/>
		public override string GetIngredientContents( string ingredientPath )
		{
			var entry = zipFile.GetEntry( ingredientPath );
			if ( entry == null )
				return null;
			// Reads the entry as UTF-8 text.
			using ( TextReader tr = new LockingStreamReader( zipFile, entry, System.Text.Encoding.UTF8 ) )
				return tr.ReadToEnd();
		}

		/// <see cref="Burrito.GetIngredientInputStream"/>
		public override Stream GetIngredientInputStream( string ingredientPath )
		{
			// Zip entry names use '/', so Windows-style paths would otherwise not be found.
			ingredientPath = ingredientPath.Replace( '\\', '/' ); // Fix up in case we have a path that uses backslash char
			var entry = zipFile.GetEntry( ingredientPath );
			if ( entry == null )
				return null;
			return zipFile.GetInputStream( entry );
		}
	}
}
