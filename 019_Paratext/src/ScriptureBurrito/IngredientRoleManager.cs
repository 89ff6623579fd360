using System;
using System.IO;
using Paratext.Data;
using Paratext.ScriptureBurrito.Metadata;
using PtxUtils;

namespace Paratext.ScriptureBurrito
{
    /// <summary>
    /// Class to map imported burrito ingredient file names to the ingredient roles,
    /// and to access these mapped ingredient roles.
    /// </summary>
    sealed class IngredientRoleManager : PersistedProjectFile
    {
        public const string fileName = "ingredientTypesMap.xml";                // name of the file that the IngredientRoleMap is saved to 

        /// <summary>
        /// Keyed by ingredient file name without folder, matching what DigestRoughage records.
        /// </summary>
        SerializableDictionary< string, PtxUtils.Enum< IngredientRole > > ingredientRoleMap = new SerializableDictionary< string, PtxUtils.Enum< IngredientRole > >();       // stores burrito ingredient file name to ingredient role mapping

        /// <summary>
        /// Private constructor. Use Get() to get an instance of IngredientRoleManager.
        /// </summary>
        IngredientRoleManager( ScrText scrText, string relPath ) : base( scrText, relPath )
        {
            // Loads any saved map as soon as the instance is built.
            Reload();
        }

        /// <summary>
        /// Provides an instance of IngredientRoleManager.
        /// </summary>
        /// <param name="scrText"></param>
        /// <returns></returns>
        public static IngredientRoleManager Get( ScrText scrText )
        {
            var relPath = Path.Combine( "shared", BurritoUtensils.burritoSharedDirectory, fileName );

            // One cached instance is shared per project and path.
            return FromCache( scrText, relPath, (rp) => new IngredientRoleManager( scrText, rp ) );
        }

        /// <summary>
        /// Call to map a burrito ingredient file name to an ingredient role.
        /// </summary>
        /// <param name="ingredientFileName"></param>
        /// <param name="role"></param>
        public void MapIngredientRole( string ingredientFileName, PtxUtils.Enum< IngredientRole > role )
        {
            ingredientRoleMap[ ingredientFileName ] = role;
        }

        /// <summary>
        /// Called to retrieve an ingredient's role based on the burrito ingredient file name.
        /// </summary>
        /// <param name="ingredientFileName"></param>
        /// <returns>The ingredient role associated with the burrito ingredient file name, or null if it does not exist.</returns>
        public PtxUtils.Enum< IngredientRole > GetIngredientRole( string ingredientFileName )
        {
            PtxUtils.Enum< IngredientRole > role;

            ingredientRoleMap.TryGetValue( ingredientFileName, out role );

            // Null when the file name has no recorded role.
            return role;
        }

        #region Overrides of PersistedFile

        /// <inheritdoc />
        protected override void ReadFromDisk()
        {
            // A missing or unreadable file leaves an empty map rather than null.
            ingredientRoleMap = ReadFile< SerializableDictionary< string, PtxUtils.Enum< IngredientRole > > >()
                                ?? new SerializableDictionary< string, PtxUtils.Enum< IngredientRole > >();
        }

        /// <inheritdoc />
        protected override void WriteToDisk()
        {
            SaveFile( ingredientRoleMap );
        }

        #endregion
    }
}
