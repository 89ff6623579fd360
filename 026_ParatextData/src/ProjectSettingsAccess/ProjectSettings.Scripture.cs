using System;
using System.IO;
using System.Linq;
using SIL.Scripture;

namespace Paratext.Data.ProjectSettingsAccess
{
	/// <summary>
	/// The settings that concern the books of a project: its versification and its book files.
	/// </summary>
	public partial class ProjectSettings
	{
		/// <summary>
		/// The versification of the project, kept as the number of a standard versification or the name of another one;
		/// with the project's "custom.vrs" laid over it when the project has one.
		/// </summary>
		public ScrVers Versification
		{
			get
			{
				ScrVers baseVersification = BaseVersification;
				return ParatextVersificationTable.LoadCustomVersification(scrText, baseVersification) ?? baseVersification;
			}
			set
			{
				// A customized versification comes from the project's custom.vrs: the setting keeps its base.
				ScrVers stored = value.IsPresent && value.IsCustomized && value.BaseVersification != null ? value.BaseVersification : value;
				SetSetting(Setting.Versification, stored.Type == ScrVersType.Unknown ? stored.Name : ((int)stored.Type).ToString());
			}
		}

		private ScrVers BaseVersification
		{
			get
			{
				string value = GetSetting(Setting.Versification, "", true);
				int type;
				if (value == "")
					return ScrVers.English;
				if (int.TryParse(value, out type) && Enum.IsDefined(typeof(ScrVersType), type))
					return new ScrVers((ScrVersType)type);
				return new ScrVers(value);
			}
		}

		/// <summary>The books that have a book file in the project folder.</summary>
		public BookSet BooksPresentSet
		{
			get
			{
				var books = new BookSet();
				if (scrText?.Directory == null || !System.IO.Directory.Exists(scrText.Directory))
					return books;
				foreach (int bookNum in Canon.AllBookNumbers)
				{
					if (File.Exists(Path.Combine(scrText.Directory, BookFileName(bookNum))))
						books.Add(bookNum);
				}
				return books;
			}
		}

		/// <summary>The books whose parallel passages are shown.</summary>
		public BookSet ParallelPassagesBooks
		{
			get { return new BookSet(GetSetting("ParallelPassagesBooks", BookSet.AllBooks.Books)); }
			set { SetSetting("ParallelPassagesBooks", value.Books); }
		}

		/// <summary>The books of this project's own files (for study bible additions, without the base project's).</summary>
		public BookSet LocalBooksPresentSet
		{
			get { return BooksPresentSet; }
		}

		/// <summary>
		/// Name of the file of a book: pre part + book part (in the form FileNameForm gives) + post part.
		/// When useNameOnDisk is set and a file of that name exists in another case, its name on disk is given.
		/// </summary>
		public string BookFileName(int bookNum, bool useNameOnDisk = true)
		{
			string name = FileNamePrePart + BookPart(bookNum) + FileNamePostPart;
			if (useNameOnDisk && scrText?.Directory != null && System.IO.Directory.Exists(scrText.Directory) &&
				!File.Exists(Path.Combine(scrText.Directory, name)))
			{
				string onDisk = System.IO.Directory.GetFiles(scrText.Directory).Select(Path.GetFileName)
					.FirstOrDefault(f => string.Equals(f, name, StringComparison.OrdinalIgnoreCase));
				if (onDisk != null)
					return onDisk;
			}
			return name;
		}

		/// <summary>The book whose file has the given name; 0 when the name is not that of a book file.</summary>
		public int GetBookNumberFromFilename(string fileName)
		{
			fileName = Path.GetFileName(fileName);
			foreach (int bookNum in Canon.AllBookNumbers)
			{
				if (string.Equals(fileName, BookFileName(bookNum, false), StringComparison.OrdinalIgnoreCase))
					return bookNum;
			}
			return 0;
		}

		private string BookPart(int bookNum)
		{
			string bookId = Canon.BookNumberToId(bookNum);
			// Books are numbered in file names as 01-39 (OT), 41-67 (NT: one past the book number), then A0-..., B0-...
			int fileNum = bookNum < Canon.FirstNTBook ? bookNum : bookNum + 1;
			string number = fileNum < 100 ? fileNum.ToString("00") : ((char)('A' + (fileNum - 100) / 10)).ToString() + (fileNum % 10);
			switch (FileNameForm)
			{
				case "MAT":
					return bookId;
				case "41":
					return number;
				default:
					return number + bookId;
			}
		}
	}
}
