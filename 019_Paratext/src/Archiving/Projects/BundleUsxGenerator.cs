/*
 * Turns one book of a Paratext project into a USX document written to a caller's XmlWriter, and
 * supplies the helpers that validate and name such books for a bundle. ConvertToXmlWriter reads
 * the book's USFM and, for Greek Daniel, merges in Hebrew Daniel chapters. It then normalizes the
 * text, applies an optional DBLChanges.txt mapping, decorates cross references when
 * GenerateMachineReadableXrefs is set, normalizes again, appends Psalm 151 or the Letter of
 * Jeremiah for those canon variants, and converts through UsfmToUsx. An instance caches a
 * JumpDecorater per project and keeps the reference errors of the last book it decorated. Variants
 * come from three canon flags, and a book name is the book id joined to its variant by an
 * underscore.
 */
using NetLoc;
using Paratext.Base.Archiving;
using Paratext.Checks.Archiving;
using Paratext.Checks.References;
using Paratext.Data;
using PtxUtils.Progress;
using SIL.Scripture;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Paratext.Archiving.Projects
{
	/// <summary>
	/// Generates USX from data from a paratext project using methods used by other
	/// Paratext code (ConvertUsfmToUsx, etc.)
	/// </summary>
	internal class BundleUsxGenerator
	{
		/// <summary>
		/// Returns a copy, so callers cannot change the stored list. The errors come from the last
		/// conversion that decorated cross references; the list is not cleared when decoration is
		/// turned off.
		/// </summary>
		public List<string> ReferenceErrors { get { return new List<string>(referenceErrors); } }

		private ScrText scrText;
		private JumpDecorater jumpDecorater;

		public void ConvertToXmlWriter(ScrText scrText, CustomCanon canon, int bookNum, IGetText getText,
			XmlWriter xmlw)
		{
			ConvertToXmlWriter(scrText, new BookAndVariant(bookNum, canon), getText, xmlw);
		}
		public void ConvertToXmlWriter(ScrText scrText, BookAndVariant bookAndVariant, IGetText getText,
			XmlWriter xmlw)
		{
			// The decorator is rebuilt only when the project Guid changes, so converting many
			// books of one project reuses it.
			if (this.scrText == null || this.scrText.Guid != scrText.Guid || jumpDecorater == null)
			{
				this.scrText = scrText;
				jumpDecorater = new JumpDecorater(scrText);
			}
			var bookNum = bookAndVariant.BookNum;
			var bookCode = Canon.BookNumberToId(bookNum);
			// Reads the book from chapter 0, verse 0, which includes its header. For Greek Daniel
			// this text is replaced below unless the canon sets the DagPartial variant.
			string text = getText.GetText(new VerseRef(bookNum, 0, 0), false, true);
			if (bookCode == "DAG" && bookAndVariant.Variant != "DagPartial")
			{
				// In the Septuagint, Daniel has the additional chapters 13 and 14.  However, many catholic bibles
				// will include just a part of chapter 13 and no chapter 14.  DagPartialVariant would need to be
				// set if that should be indicated.  Otherwise whole bookes will include Greek Daniel chapters.
				// For ETs without Greek Daniel, we will be using Hebrew Daniel for chapters 1 through 12,
				// and then the part of Greek Daniel chapter 13 that is in the Deuterocanonical Apocrypha.
				// For ETs with Greek Daniel, we will use Greek Daniel verbatim.
				var daniel = new StringBuilder();
				for (int chapter = 1; chapter <= scrText.Settings.Versification.GetLastChapter(bookNum); chapter++)
				{
					if (chapter == 1)
					{
						var greekDanielChapter1 = getText.GetText(new VerseRef("DAG 1:0"), true, true);
						// Splitting on the chapter 1 marker separates the header at index 0, which
						// is always taken from Greek Daniel, from the chapter body.
						var greekDanielChapter1Split = greekDanielChapter1.Split(new[] { @"\c 1" }, StringSplitOptions.None);
						daniel.Append(greekDanielChapter1Split[0]);
						var hebrewDanielChapter1 = getText.GetText(new VerseRef("DAN 1:0"), true, true);
						var hebrewDanielChapter1Split = hebrewDanielChapter1.Split(new[] { @"\c 1" }, StringSplitOptions.None);
						// Greek chapter 1 is used only if the marker was found exactly once and
						// more than 10 characters follow it. Otherwise Hebrew chapter 1 is used,
						// and if that split also fails, no chapter 1 is appended.
						if (greekDanielChapter1Split.Length == 2 && greekDanielChapter1Split[1].Length > 10)
						{
							daniel.Append(@"\c 1 " + greekDanielChapter1Split[1]);
						}
						else if (hebrewDanielChapter1Split.Length == 2)
						{
							daniel.Append(@"\c 1 " + hebrewDanielChapter1Split[1]);
						}
					}
					else
					{
						var greekDanielChapterText = getText.GetText(new VerseRef(bookNum, chapter, 0), true, true);
						var hebrewDanielChapterText = getText.GetText(new VerseRef(Canon.BookIdToNumber("DAN"), chapter, 0), true, true);
						// Hebrew text replaces a chapter only when the Greek chapter has under 10
						// characters and the Hebrew one has more than 10. A chapter missing from
						// Hebrew, such as 13, keeps the Greek text even when it is short.
						if (greekDanielChapterText.Length < 10 && hebrewDanielChapterText.Length > 10)
						{
							daniel.Append(hebrewDanielChapterText);
						}
						else
						{
							daniel.Append(greekDanielChapterText);
						}
					}
				}
				// The merged Daniel replaces the book text read above, so it is normalized, mapped
				// and decorated below like any other book.
				text = daniel.ToString();
			}
			text = UsfmToken.NormalizeUsfm(scrText, bookNum, text);

			// Due to issues reading the DBL XML files in other projects/applications, fix the
			// usfm in here, if there is a DBLChanges.txt mapping file.
			XmlDocument doc;
			if (scrText.FileManager.Exists("DBLChanges.txt"))
			{
				var dblChanges = new TextMapper();
				var replacements = dblChanges.ReadMap(scrText, "DBLChanges.txt");

				text = dblChanges.MapText(replacements, text);

				// The mapped text is normalized again so the decorator and the final pass see
				// normalized USFM.
				text = UsfmToken.NormalizeUsfm(scrText, bookNum, text);
			}
			if (GenerateMachineReadableXrefs)
			{
				var vref = new VerseRef(bookNum, 1, 0, scrText.Settings.Versification);
				// Overwrites referenceErrors. References are resolved against the project's
				// versification, starting at chapter 1.
				text = jumpDecorater.Decorate(text, vref, out referenceErrors);
			}
			text = NormalizeUsfmSkippingRtlMarkerInsertion(scrText, bookNum, text, GenerateMachineReadableXrefs);
			if (bookAndVariant.Variant == "Psa151inPsa")
			{
				var psa151InPsa = getText.GetText(new VerseRef("PS2 1:0"), true, true);
				if (!string.IsNullOrEmpty(psa151InPsa))
				{
					// Chapter 1 of the PS2 book is appended after all of Psalms, renumbered as
					// chapter 151. Nothing is added if PS2 is empty or its chapter 1 marker does
					// not split the text into exactly two parts.
					var psa151InPsaChapterSplit = psa151InPsa.Split(new[] { @"\c 1" }, StringSplitOptions.None);
					if (psa151InPsaChapterSplit.Length == 2)
					{
						text += @"\c 151 " + psa151InPsaChapterSplit[1];
					}
				}
			}
			if (bookAndVariant.Variant == "LjeInBar")
			{
				var letterOfJeremiahInBaruch = getText.GetText(new VerseRef("LJE 1:0"), true, true);
				if (!string.IsNullOrEmpty(letterOfJeremiahInBaruch))
				{
					var letterOfJeremiahInBaruchChapterSplit = letterOfJeremiahInBaruch.Split(new[] { @"\c 1" }, StringSplitOptions.None);
					if (letterOfJeremiahInBaruchChapterSplit.Length == 2)
					{
						// Same approach: the Letter of Jeremiah's chapter 1 body is appended to
						// Baruch as chapter 6.
						text += @"\c 6 " + letterOfJeremiahInBaruchChapterSplit[1];
					}
				}
			}

			// The finished document is written into the caller's writer, which the caller still
			// owns and must close.
			doc = ConvertUsfmToUsx(scrText, bookNum, text);
			doc.WriteTo(xmlw);
		}

		/// <summary>
		/// R and L markers are added only for right-to-left projects whose text was not decorated
		/// with machine-readable cross references.
		/// </summary>
		internal static string NormalizeUsfmSkippingRtlMarkerInsertion(ScrText scrText, int bookNum, string usfm, bool hasMachineReadableXrefDecoration)
		{
			bool addRandLforRtlProject = !hasMachineReadableXrefDecoration && scrText.RightToLeft;
			usfm = UsfmToken.NormalizeUsfm(scrText.ScrStylesheet(bookNum), usfm, false, addRandLforRtlProject, scrText);
			return usfm;
		}

		private static XmlDocument ConvertUsfmToUsx(ScrText scrText, int bookNum, string usfm)
		{
			XmlDocument usx = new XmlDocument();
			// The writer appends into the document. It is closed before return so its content is
			// committed to the document.
			XmlWriter xw = usx.CreateNavigator().AppendChild();
			UsfmToUsx.ConvertToXmlWriter(scrText, bookNum, usfm, xw, true, UsfmToUsx.UsxVersionNumber);
			xw.Close();
			return usx;
		}

		/// <summary>
		/// One generator is shared across all books so its decorator cache is reused. A book goes
		/// into booksWithUsxErrors when its USX fails validation or when decoration reported
		/// reference errors, but only validation messages are returned. A book included by several
		/// canons is converted and validated once per canon, each time with that canon's variant.
		/// </summary>
		public static List<string> ValidateScrTextUsx(ScrText scrText, CanonsData canonsData, BookSet booksToSkip, BookSet booksInInclude, out BookSet booksWithUsxErrors)
		{
			booksWithUsxErrors = new BookSet();
			List<string> errors = new List<string>();
			
			var bundleUsxGenerator = new BundleUsxGenerator();
			var validator = new UsxValidator();
			using (var progessCanon = Progress.Mgr.StartTask(0, canonsData.Canons.Count))
			{
				foreach (var canon in canonsData.Canons)
				{
					var canonBookSet = BundleCreatorServices.DetermineWhichBooksToInclude(canon, booksInInclude)
						.Where(bookNum => !booksToSkip.IsSelected(bookNum))
						.ToList();
					using (var progressBook = Progress.Mgr.StartTask(0, canonBookSet.Count))
					{
						foreach (var bookNum in canonBookSet)
						{
							progressBook.Incr();
							progressBook.Text = Localizer.Str("BundleUsxGenerator_1", "USX for book " + Canon.BookNumberToId(bookNum));

							StringBuilder xmlText = new StringBuilder();
							// The writer is disposed before xmlText is read, so all output has
							// been flushed.
							using (XmlWriter xw = XmlWriter.Create(xmlText, new XmlWriterSettings { Indent = true, NewLineChars = "\r\n" }))
							{
								bundleUsxGenerator.ConvertToXmlWriter(scrText, new BookAndVariant(bookNum, GetBookVariant(canon, bookNum)),
									scrText, xw);
							}
							ValidateUsx(validator, xmlText.ToString(), bookNum, booksWithUsxErrors, errors);
							if (bundleUsxGenerator.ReferenceErrors.Count > 0)
								booksWithUsxErrors.Add(bookNum);
						}
					}
					progessCanon.Incr();
				}
			}

			return errors;
		}

		/// <summary>
		/// Any validation error flags the book. At most ten messages per call are added to the
		/// shared list.
		/// </summary>
		public static void ValidateUsx(UsxValidator validator, string usx, int booknum, BookSet booksWithUsxErrors, List<string> errors)
		{
			validator.Validate(usx);
			if (validator.Errors.Any())
				booksWithUsxErrors.Add(booknum);

			// Limit reporting to only the first ten errors
			errors.AddRange(validator.Errors.Take(10));
		}

		/// <summary>
		/// Gathers each included book of each canon with its variant. Distinct uses the tuple's
		/// value equality, so a book with the same variant in several canons appears once. A book
		/// with different variants appears once per variant, and the result is sorted by book
		/// number.
		/// </summary>
		public static List<BookAndVariant> GetBookAndVariants(CanonsData canonsData, BookSet bookSet)
		{
			var bookAndVariants = new List<BookAndVariant>();

			foreach (var canon in canonsData.Canons)
			{
				var canonSet = BundleCreatorServices.DetermineWhichBooksToInclude(canon, bookSet);
				foreach (int bookNum in canonSet)
				{
					var bookAndVariant = new BookAndVariant(bookNum, GetBookVariant(canon, bookNum));
					bookAndVariants.Add(bookAndVariant);
				}
			}

			return bookAndVariants.Distinct().OrderBy(b => b.BookNum).ToList();
		}

		private const string bookNameVariantSeparator = "_";
		public bool GenerateMachineReadableXrefs = true;

		/// <summary>
		/// For a canon with Id "X" this gives "USX_X"; with no canon it gives "USX".
		/// </summary>
		public static string GetUsxRelativeFolder(CustomCanon canon = null)
		{
			return "USX" + (canon != null ? $"_{canon.Id}" : "");
		}

		/// <summary>
		/// A new dictionary is built on each call. Its keys are the three fixed book variants, each
		/// mapped to whether the given canon enables it.
		/// </summary>
		public static IDictionary<BookAndVariant, bool> GetBookVariantStatus(CustomCanon canon)
		{
			Dictionary<BookAndVariant, bool> bookVariantStatus = new Dictionary<BookAndVariant, bool>
			{
				{ new BookAndVariant("PSA", "Psa151inPsa"), canon.Psa151inPsa},
				{ new BookAndVariant("BAR", "LjeInBar"), canon.LjeInBar},
				{ new BookAndVariant("DAG", "DagPartial"), canon.DagPartial }
			};
			return bookVariantStatus;
		}

		public static string GetBookName(CustomCanon canon, string bookId)
		{
			return GetBookName(new BookAndVariant(bookId, canon));
		}

		public static string GetBookName(BookAndVariant bookAndVariant)
		{
			return GetBookName(bookAndVariant.BookNum, bookAndVariant.Variant);
		}

		public static string GetBookName(int bookNum, string bookVariant)
		{
			return GetBookName(Canon.BookNumberToId(bookNum), bookVariant);
		}

		public static string GetBookVariant(CustomCanon canon, string bookId)
		{
			return GetBookVariant(canon, Canon.BookIdToNumber(bookId));
		}

		public static string GetBookVariant(CustomCanon canon, int bookNum)
		{
			var bookVariants = GetBookVariantStatus(canon);
			// Each book has at most one entry in the table, so this yields that book's variant if
			// enabled, or "" otherwise.
			var bookVariant = bookVariants.Where(kvp => (kvp.Key.BookNum == bookNum) && kvp.Value).Select(kvp => kvp.Key.Variant).FirstOrDefault();
			return bookVariant ?? "";
		}

		/// <summary>
		/// For example, ("PSA", "Psa151inPsa") gives "PSA_Psa151inPsa" and ("GEN", "") gives "GEN".
		/// A null id gives "" plus any suffix.
		/// </summary>
		public static string GetBookName(string bookId, string bookVariant = "")
		{
			var bookName = bookId ?? "";
			if (!string.IsNullOrEmpty(bookVariant))
				bookName += bookNameVariantSeparator + bookVariant;
			return bookName;
		}

		/// <summary>
		/// Inheriting Tuple gives value equality and hashing, which Distinct and dictionary keys
		/// rely on.
		/// </summary>
		public class BookAndVariant : Tuple<int, string>
		{
			public BookAndVariant(int bookNum, CustomCanon canon) : this(bookNum, GetBookVariant(canon, bookNum)) { }
			public BookAndVariant(int bookNum, string variant) : base(bookNum, variant) { }

			public BookAndVariant(string bookId, CustomCanon canon) : this(Canon.BookIdToNumber(bookId), canon) { }
			public BookAndVariant(string bookId, string variant) : this(Canon.BookIdToNumber(bookId), variant) { }

			public int BookNum { get { return Item1; } }
			public string Variant { get { return Item2; } }
		}

		List<string> referenceErrors = new List<string>();
	}
}
