using System;
using System.IO;
using System.Text.RegularExpressions;
using Paratext.BackupRestore;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.ToolsMenu
{
	/// <summary>A book to copy or import (from a project or a file) and the book of the project it would replace.</summary>
	public class SourceAndDestFileInfo
	{
		public PtwFileInfo SourceFile;
		public PtwFileInfo DestFile;
		public bool IncludeThisFile;
		public PtwFileComparisonStates ComparisonResult;
		public string ToolTipInfo = "";
	}

	/// <summary>The text of a book (of a project, or of a USFM file) and when it was last changed.</summary>
	public class PtwFileInfo
	{
		/// <summary>The book of the project ("" text when the project lacks it)</summary>
		public PtwFileInfo(ScrText scrText, int bookNum)
		{
			BookNum = bookNum;
			if (scrText == null || !scrText.BookPresent(bookNum))
				return;
			Text = scrText.GetText(bookNum);
			ModificationDateTime = File.GetLastWriteTime(scrText.BookFilePath(bookNum));
		}

		/// <summary>A USFM file; its book is the one its \id line names (0 when it has none)</summary>
		public PtwFileInfo(string path)
		{
			Text = File.ReadAllText(path);
			ModificationDateTime = File.GetLastWriteTime(path);
			Match id = Regex.Match(Text, @"^\\id\s+(\w{3})", RegexOptions.Multiline);
			BookNum = id.Success ? Canon.BookIdToNumber(id.Groups[1].Value.ToUpperInvariant()) : 0;
		}

		public int BookNum { get; }

		public string Text { get; } = "";

		public DateTime ModificationDateTime { get; }

		/// <summary>The book and when it was changed ("" when there is no book)</summary>
		public override string ToString()
		{
			return Text == "" ? "" : Canon.BookNumberToId(BookNum) + "  " + ModificationDateTime.ToString("g");
		}
	}
}
