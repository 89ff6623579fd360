using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using PtxUtils;
using PtxUtils.Progress;
using Paratext.Data;
using NetLoc;
using SIL.Scripture;
using SIL.IO;

namespace Paratext.Archiving.Projects
{
	/// <summary>
	/// Validates USX from ScrTexts against RNG version 3.1
	/// </summary>
	public class UsxValidator : RelaxNgValidator
	{
		/// <summary>
		/// Creates a new validator for USX v3.1 with default options
		/// </summary>
		public UsxValidator()
			: base(Paratext.Base.DBLServices.DBLSchemaProviderFactory.Create(DBLSchemaSelections.Usx31).SchemaRng)
		{
		}

		/// <summary>
		/// Creates a new validator for the specified grammar with default options.
		/// </summary>
		/// <param name="schema">The RelaxNG schema to validate against</param>
		public UsxValidator(string schema)
			: base(schema)
		{
		}

		/// <summary>
		/// Returns validation errors
		/// </summary>
		public override IEnumerable<string> Errors
		{
			get
			{
				// ErrorMessages and ErrorNodes are indexed in parallel; each message belongs to
				// the node at the same index.
				for (var i = 0; i < ErrorMessages.Count; ++i)
				{
					var err = ErrorNodes[i];
					var errMarkup = err.OuterXml;
					// Long markup is cut to about 50 characters without splitting a surrogate
					// pair, then marked with "...".
					if (errMarkup.Length > 50)
					{
						var beginLimit = 0;
						var endLimit = 50;
						errMarkup = StringUtils.SubstringWithSurrogates(errMarkup, ref beginLimit, ref endLimit) + "...";
					}
					// The location comes from the nearest preceding book, chapter and verse
					// markers in document order. Missing markers fall back to "???", chapter 1 and
					// verse 0, e.g. "GEN 1:0" for an error before the first verse.
					var bookNav = err.SelectSingleNode("preceding::book[1]/@code");
					var chapterNav = err.SelectSingleNode("preceding::chapter[1]/@number");
					var verseNav = err.SelectSingleNode("preceding::verse[1]/@number");
					var refLoc = string.Format("{0} {1}:{2}", bookNav == null ? "???" : bookNav.Value,
						chapterNav == null ? "1" : chapterNav.Value, verseNav == null ? "0" : verseNav.Value);
					yield return string.Format("{0} - {1} at: {2}", refLoc, ErrorMessages[i], errMarkup);
				}
			}
		}

		/// <summary>
		/// Validates the specified project(s) and creates a report containing any errors reported
		/// </summary>
		public void ValidateProjects(IEnumerable<ScrText> scrTexts)
		{
			// A single report accumulates across all projects, so a later failing project's report
			// also contains the text of earlier projects.
			var sb = new StringBuilder();
			foreach (var scrText in scrTexts)
			{
				bool errors = false;
				sb.AppendFormat("Validating USX for {0}\r\n", scrText.Name);
				// Progress counts every present book, including non-canonical ones that are
				// skipped below, so the bar still reaches its total.
				using (var progLevel = Progress.Mgr.StartTask(0, scrText.Settings.BooksPresentSet.Count, scrText.Name))
				{
					foreach (int book in scrText.Settings.BooksPresentSet.SelectedBookNumbers)
					{
						progLevel.Incr();
						if (!Canon.IsCanonical(book))
							continue;
						var text = scrText.GetText(book);
						var usx3_1 = UsfmToUsx.ConvertToXmlString(scrText, book, text, true);
						if (!Validate(usx3_1))
						{
							sb.AppendFormat("\r\n{0}:{1} failed validation\r\n", scrText.Name, Canon.BookNumberToId(book));
							// Only the first 50 errors per book are written, to keep the report
							// bounded.
							foreach (string error in Errors.Take(50))
								sb.AppendLine(" Error: " + error);
							errors = true;
						}
					}
				}
				if (errors)
				{
					var alertmsg = string.Format(Localizer.Str("{0}: Project failed validation. Click OK to see the report."), scrText.Name);
					Alert.Show(alertmsg, "");

					// A random file name keeps each report from overwriting an earlier one.
					string tempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".txt");
					RobustFile.WriteAllText(tempFile, sb.ToString());
					Trace.TraceInformation(sb.ToString());
					try
					{
						// Opening the .txt uses the shell's associated program; if that fails,
						// Notepad is launched directly.
						Process.Start(tempFile);
					}
					catch (Exception)
					{
						Process.Start("Notepad.exe", tempFile);
					}
				}
			}
		}

		/// <summary>
		/// Provides the VerseRef of the error at the specified index in the ErrorNodes list
		/// </summary>
		public VerseRef GetErrorVerseRef(int errNum, string bookId, ScrVers versification)
		{
			// Unlike the Errors text, a missing verse here defaults to verse 1, not 0.
			var chapNav = ErrorNodes[errNum].SelectSingleNode("preceding::chapter[1]/@number");
			var verseNav = ErrorNodes[errNum].SelectSingleNode("preceding::verse[1]/@number");
			return new VerseRef(bookId, chapNav != null ? chapNav.Value : "1",
				verseNav != null ? verseNav.Value : "1", versification);
		}
	}
}
