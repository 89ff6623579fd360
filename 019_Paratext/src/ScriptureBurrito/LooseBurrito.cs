using System;
using System.IO;

namespace Paratext.ScriptureBurrito
{
	/// <summary>A representation of a Scripture Burrito with it's ingredients "loose"</summary>
	internal sealed class LooseBurrito : Burrito
	{
		private readonly string burritoPath;

		/// <summary>Instantiates a new Scripture Burrito from loose files</summary>
		/// <param name="metadataLocation">A string containing a file path to any one of the files that are part of
		/// the loose burrito, but really, only the metadata file is required.</param>
		/// <remarks>This constructor is designed to take the simplest string to identify a given loose Scripture
		/// Burrito. It will accept the path and filename of any one of the ingredients in the Scripture Burrito
		/// folder (though it is recommended to use the metadata.json path), or the folder path as well.</remarks>
		public LooseBurrito( string metadataLocation )
		{
			// A folder path is kept whole; otherwise only the directory part is kept, and the file named does not have to exist.
			burritoPath = Directory.Exists( metadataLocation ) ? metadataLocation : Path.GetDirectoryName( metadataLocation );
		}

		/// <see cref="Burrito.GetMetadataInputStream"/>
		protected override Stream GetMetadataInputStream()
		{
			var metadataPath = Path.Combine( burritoPath, BurritoUtensils.metadataFileName );
			if ( !File.Exists( metadataPath ) )
				return null;
			// Throws if the file disappears between the Exists check and the open.
			return new FileStream( metadataPath, FileMode.Open, FileAccess.Read );
		}

		/// <see cref="Burrito.GetIngredientContents"/>
		public override string GetIngredientContents( string ingredientPath )
		{
			var path = ResolveIngredientPath( ingredientPath );
			if ( path == null || !File.Exists( path ) )
				return null;
			// Reads with ReadAllText's default encoding detection.
			return File.ReadAllText( path );
		}

		/// <see cref="Burrito.GetIngredientInputStream"/>
		public override Stream GetIngredientInputStream( string ingredientPath )
		{
			var path = ResolveIngredientPath( ingredientPath );
			if ( path == null || !File.Exists( path ) )
				return null;
			return new FileStream( path, FileMode.Open, FileAccess.Read );
		}

		/// <summary>Returns the full path of the ingredient, or null if it lies outside the burrito folder</summary>
		private string ResolveIngredientPath( string ingredientPath )
		{
			// An empty directory (bare file name) resolves against the current working directory.
			string basePath = Path.GetFullPath( string.IsNullOrEmpty( burritoPath ) ? "." : burritoPath );
			// GetFullPath collapses "..", so an escaping path is caught by the prefix test below.
			string fullPath = Path.GetFullPath( Path.Combine( basePath, ingredientPath ) );
			// The trailing separator stops a sibling folder such as "book2" from passing as inside
			// "book".
			string basePrefix = basePath.EndsWith( Path.DirectorySeparatorChar.ToString() )
				? basePath
				: basePath + Path.DirectorySeparatorChar;
			if ( !fullPath.StartsWith( basePrefix, StringComparison.OrdinalIgnoreCase ) )
				return null;
			return fullPath;
		}
	}
}
