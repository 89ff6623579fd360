using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NetLoc;
using Paratext.Base.Archiving;
using Paratext.Data;
using Paratext.Data.DBLServices;
using Paratext.Data.ProjectSettingsAccess;
using SIL.Scripture;
using SIL.Windows.Forms.Scripture;

namespace Paratext.Archiving.Projects
{
    /// <summary>
    /// Services to help extract publications, source zip or other information (such as messages to users) from resources text.
    /// </summary>
    internal static partial class TextBundleCreatorServices
    {
        /// <summary>
        /// Publications require canons, which are listed in custom_canon.xml. However, the two are not the same. In
        /// particular, custom_canon only lists canon for a single project (or a single source+scrtype).
        /// This function will match individual publications (such as 'Heb') to their corresponding canons (i.e. 'NT')
        /// so they can be described in metadata.xml. Note that multiple canons can exist per publication.
        /// </summary>
        /// <remarks>
        /// In many cases many-to-many relationships exist between canons.xml and custom_canon.xml.
        /// For example, the 'NT' canon may cover multiple publications such as 'mat', 'mrk' and 'luk'.
        /// In addition, multiple canons may cover the same publication, such as 'rev'.
        /// Therefore the output is a list _per publication_ referring to possibly multiple canons.
        /// </remarks>
        internal static IList<IPublication> ExportCanonsToPublications(CanonsData canonsData, BookSet includedBooks, IDictionary<string, BookNameInfo> includedBookNames,
            Func<CustomCanon, string, PublicationContent> createPublicationContent)
        {
            // The result has one publication per canon that holds a selected canonical book, in
            // the order of canonsData.Canons; an empty selection gives an empty list.
            var canonsWithIncludedBooks = GetCanonsWithIncludedBooks(canonsData, includedBooks);

            //DBL expects publications to list canons

            List<IPublication> publications = new List<IPublication>();
            foreach (CustomCanon canon in canonsWithIncludedBooks)
            {
                // Each publication comes from one canon, so a book listed in two canons appears in
                // both publications.
                var publication = CreatePublication(canon, includedBooks, includedBookNames, createPublicationContent);
                publications.Add(publication);
            }
            return publications;
        }

        /// <summary>
        /// The publication of a canon: its included canonical books, each with the content made for it (named by
        /// its book name reference when the book has names).
        /// </summary>
        private static IPublication CreatePublication(CustomCanon canon, BookSet includedBooks, IDictionary<string, BookNameInfo> includedBookNames,
            Func<CustomCanon, string, PublicationContent> createPublicationContent)
        {
            var books = canon.Books.Where(b => includedBooks.SelectedBookIds.Contains(b) && Canon.IsCanonical(b)).ToList();
            var structure = new XElement("structure");
            foreach (string book in books)
            {
                PublicationContent content = createPublicationContent(canon, book);
                if (includedBookNames.ContainsKey(book))
                    content.Element.SetAttributeValue("name", ScrTextToDBLMetadataJsonModelServices.GetBookNameRef(book));
                structure.Add(content.Element);
            }
            return new Publication(new XElement("publication",
                new XAttribute("id", "p" + canon.Id), new XAttribute("default", canon.Default ? "true" : "false"),
                new XElement("name", canon.Name), new XElement("abbreviation", canon.Abbreviation),
                new XElement("description", canon.Description),
                new XElement("canonicalContent", books.Select(b => new XElement("book", new XAttribute("code", b)))),
                structure));
        }

        /// <summary>
        /// Produce the canonsData filtered to those canons containing the booksToInclude, with those booksIncluded
        /// </summary>
        private static List<CustomCanon> GetCanonsWithIncludedBooks(CanonsData canonsData, BookSet includedBooks)
        {
            // A canon is kept only if it holds at least one selected book that is also canonical;
            // a canon holding only selected deuterocanonical or extra books is dropped, which also
            // removes it from the combined canon and from the exported publications.
            List<CustomCanon> canonsWithIncludedBooks = canonsData.Canons.Where(canon =>
                canon.Books.Any(b => includedBooks.SelectedBookIds.Contains(b) && Canon.IsCanonical(b))).ToList();
            return canonsWithIncludedBooks;
        }

        /// <summary>
        /// Flatten all minority world canons like mixed source resource to one resource:NT publication
        /// </summary>
        internal static CanonsData CreateCombinedCanons(CanonsData canonsData, BookSet includedBooks)
        {
            var filteredCanonList = GetCanonsWithIncludedBooks(canonsData, includedBooks);

            var filteredCanonDataCombined = new List<CustomCanon>();
            var combinedCanon = new CustomCanon() { Name = "resource", Id = 0 };
            // Collecting through a BookSet removes duplicates when two canons list the same book,
            // so a book shared by NT and another canon is added once.
            var combinedCanonBooks = new BookSet();

            foreach (var canon in filteredCanonList)
            {
                // Only selected books are copied from each canon, so unselected books in a kept
                // canon never reach the combined canon.
                foreach (var book in canon.Books.Where(b => includedBooks.SelectedBookIds.Contains(b)))
                {
                    combinedCanonBooks.Add(book);
                }
                // Abbreviations are joined with ", ", e.g. canons NT and DC give a Description of
                // "NT, DC".
                if (combinedCanon.Description.Length > 0)
                {
                    combinedCanon.Description += ", ";
                }
                combinedCanon.Description += canon.Abbreviation;
            }
            // Books are added in BookSet order, not in the order the canons listed them.
            combinedCanon.Books.AddRange(combinedCanonBooks.SelectedBookIds);
            filteredCanonDataCombined.Add(combinedCanon);
            // The single combined canon is marked as default, which the publication check in
            // metadata validation requires: exactly one default.
            filteredCanonDataCombined[0].Default = true;
            // Even when no canon matches, the result still holds one combined canon with no books
            // and an empty description.
            filteredCanonList = filteredCanonDataCombined; //The filtered canon list is now a single element list with the combinedCanon
            
            var canonsDataNew = new CanonsData();
            canonsDataNew.Canons.AddRange(filteredCanonList);
            return canonsDataNew;
        }

        /// <summary>
        /// This flavor of function contains post-processing required for generating Release type publications,
        /// which contain Canon element as a secondary filter, whereas source and partial release use the root element src as the filter.
        /// The difference is unfortunately hard-coded into the metadata.xml output.
        /// </summary>
        internal static PublicationContent CreateReleasePublicationContentSrcRole(CustomCanon canon, string book)
        {
            // For release publications the source file name is taken from the canon and book, not
            // from source.zip.
            string fileName = TextBundleCreator.GetPublicationContentSrcInternal(canon, book);
            
            return new PublicationContent()
            {
                Src = fileName,
                Role = book
            };
        }

        /// <summary>
        /// This flavor of function contains post-processing required for generating Source type publications,
        /// which contain Canon element as a secondary filter, whereas source and partial release use the root element src as the filter.
        /// </summary>
        internal static PublicationContent CreateSourcePublicationContentSrcRoleSrcPart(CustomCanon canon, string book, ProjectSettings settings)
        {
            // Source publications always point into source.zip, and the part within it comes from
            // the project settings for that book.
            string srcPart = DBLParatextResourceBundleCreator.GetSourcePartInternal(settings, book);
            return new PublicationContent()
            {
                Src = TextBundleCreator.sourceZipFile,
                SrcPart = srcPart,
                Role = book
            };
        }

        internal static string[] GetProjectInstalledFonts(ScrText scrText, bool throwIfMissing = true)
        {
            // The array may be empty or hold null entries when the default font's files cannot be
            // found.
            var fonts = FontFileFinder.Default.GetFilesForFont(scrText.Settings.DefaultFont).ToArray();
            if (throwIfMissing)
            {
                // Passing false returns the possibly incomplete array so the caller can skip or
                // report missing fonts itself.
                ThrowIfFontsAreMissing(scrText, fonts);
            }
            return fonts;
        }

        internal static bool AreAnyFontsMissing(string[] fonts)
        {
            // An empty array counts as missing, as does any null entry.
            return fonts.Length == 0 || fonts.Any(f => f == null);
        }

        internal static string GetErrorForMissingFonts(ScrText scrText)
        {
            string descriptiveError = Localizer.Str("TextBundleCreator_10", "Could not find font: ") + scrText.Settings.DefaultFont;
            string possibleCauses = Localizer.Str("TextBundleCreator_11", "Please review Project > Project Settings > Language settings...");
            return descriptiveError + Environment.NewLine + possibleCauses;
        }
        
        private static void ThrowIfFontsAreMissing(ScrText scrText, string[] fonts)
        {
            if (AreAnyFontsMissing(fonts))
            {
                throw new ApplicationException(GetErrorForMissingFonts(scrText));
            }
        }

        /// <summary>
        /// Create a <c>BookSet</c>, given a collection of book IDs, skipping any that are not valid.
        /// </summary>
        /// <remarks>This is similar to <see cref="Paratext.Scripts.ScriptsUtils.ConvertScrVersListToScrBookList"/></remarks>
        public static BookSet SafeConvertBookIdsToBookSet(IEnumerable<string> bookIds)
        {
            // Invalid IDs are dropped before the number conversion, so the conversion never sees
            // an unknown ID.
            var bookNums = bookIds.Where(Canon.IsBookIdValid).Select(id => Canon.BookIdToNumber(id, true));
            return new BookSet(bookNums);
        }

        /// <summary>
        /// Find books included in the publications (included) that are not in any canon (custom_canon.xml)
        /// </summary>
        public static List<string> DetermineBooksNotInCanons(CanonsData canonsData, BookSet booksToCompare)
        {
            // A hash set is used because every selected book is checked against the books of all
            // canons.
            var booksIdsnAllCanons = canonsData.Canons.SelectMany(c => c.Books).ToHashSet();
            
            // The result keeps BookSet order and lists each book at most once; an empty canon list
            // returns every selected book.
            List<string> booksMissingFromCanons = booksToCompare.SelectedBookIds.Where(b => !booksIdsnAllCanons.Contains(b))
                .ToList();
            return booksMissingFromCanons;
        }
    }
}
