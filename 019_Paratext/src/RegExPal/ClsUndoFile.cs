using System;
using System.Text;
using System.IO;
using Paratext.Data;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.RegExPal
{
	/// <summary>
	/// Manages creation of backups of a Scripture book, one per chapter.
	/// </summary>
	public class ClsUndoFile
	{
		#region Member variables

		private int chapterCount = 0;

		private string fileName;
		private readonly UnicodeEncoding _encoding = new UnicodeEncoding();
		private StreamWriter _writer = null;
		private ScrText _scr = null;
		private VerseRef _ref;
		private bool _bookIdWritten = false;

		#endregion

		#region Methods

		/// <summary>
		/// Initializes a saving session of the specified Scripture project.
		/// </summary>
		public void Open(ScrText scr)
		{
			_scr = scr;
			_ref = default(VerseRef);
			_bookIdWritten = false;
		}

		private bool OpenWriter()
		{
			try
			{
				// Get the path of the save directory.
				string dir = _scr.Directory;

				if (!dir.EndsWith("\\"))
					dir += "\\";

				// Get rid of oldest backup if the maximum number of backups have been done.
				FileInfo fi = new FileInfo(dir + "RegExBackup10.sfm");

				if (fi.Exists)
					fi.Delete();

				// Shift the filenames of all of the remaining backup files up by one digit.
				for (int i = 9; i >= 1; i--)
				{
					var oldName = dir + "RegExBackup" + i + ".sfm";
					var newName = dir + "RegExBackup" + (i + 1) + ".sfm";

					fi = new FileInfo(oldName);
					if (fi.Exists)
						fi.MoveTo(newName);
				}

				// Name for the undo file
				fileName = dir + "RegExBackup1.sfm";

				// Open writer
				_writer = new StreamWriter(fileName, false, _encoding);

				return true;
			}
			catch(Exception e)
			{
				// On failure the writer stays null, so the next Write tries the rotation again.
				Alert.Show(e.Message);
				return false;
			}
		}

		// Writes text out.
		private void WriteText(string text)
		{
			try
			{
				if (_writer == null)
					return;

				// No \id line is added before chapter 1. Any other first chapter of a book gets
				// one \id line first.
				if (_ref.Chapter == "1")
					_bookIdWritten = true;
				else if (!_bookIdWritten)
				{
					_writer.Write(@"\id " + _ref.Book + StringUtils.Crlf);
					_bookIdWritten = true;
				}

				_writer.Write(text);
				chapterCount++;
			}
			catch (Exception e)
			{
				Alert.Show(e.Message);
			}
		}

		/// <summary>
		/// Writes the portion of Scripture provided to the RegExUndo file.
		/// </summary>
		/// <param name="ref">VerseRef to save.</param>
		/// <param name="text">Text to write.</param>
		public void Write(VerseRef @ref, string text)
		{
			// The first call starts tracking at that reference. After that, only the first text
			// for each book and chapter is written, and repeats of the last chapter are ignored.
			if (_ref.IsDefault)
			{
				_ref = new VerseRef(@ref);
				_bookIdWritten = false;
			}
			else if (_ref.Book == @ref.Book & _ref.Chapter == @ref.Chapter)
				return;

			// The writer opens lazily, so backups rotate only when something is actually written.
			if (_writer == null && !OpenWriter())
				return;

			// When there's a change in the book, start a new set.
			if (_ref.Book != @ref.Book)
				_bookIdWritten = false;

			// Adjust the property to reflect the change.
			_ref.Book = @ref.Book;
			_ref.Chapter = @ref.Chapter;

			// Output the object's text.
			WriteText(text);
		}

		/// <summary>
		/// Closes the text writer.
		/// </summary>
		public void Close()
		{
			if (_writer != null)
				_writer.Close();

			_writer = null;
		}

		#endregion
	}
}
