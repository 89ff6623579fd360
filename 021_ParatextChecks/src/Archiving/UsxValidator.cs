/*
 * Validates USX against a RELAX NG schema and turns each failure into a readable line that gives
 * its book, chapter and verse. The schema comes either from the DBL USX schema provider or from
 * schema text the caller passes in. ValidateProjects converts each canonical book of each project
 * from USFM to USX and calls Validate. It then reads Errors, which depends on the ErrorMessages
 * and ErrorNodes that this Validate call left behind.
 */
using Paratext.Data;
using Paratext.Data.DBLServices;
using PtxUtils;
using PtxUtils.Progress;
using NetLoc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using SIL.IO;
using SIL.Scripture;
using System.Xml.XPath;

namespace Paratext.Checks.Archiving
{
	/// <summary>
	/// RelaxNgValidator using the USX schema.
	/// </summary>
	public class UsxValidator : RelaxNgValidator
	{
		/// <summary>
		/// Do standard initialization.
		/// </summary>
		public UsxValidator()
			: base(DBLSchemaProviderFactory.Create(DBLSchemaSelections.Usx).SchemaRng)
		{
		}

		/// <summary>
		/// Takes the schema text itself, as UsxSchemaCheck does with the text it reads from its
		/// embedded resource.
		/// </summary>
		public UsxValidator(string schema) : base(schema)
		{
		}

		/// <summary>
		/// Return errors with some context to help reporting.
		/// </summary>
		public override IEnumerable<string> Errors
		{
			get
			{
				// ErrorNodes is read at the same index as each ErrorMessages entry, so each
				// message is paired with the node where it was raised.
				for (int i = 0; i < ErrorMessages.Count; i++)
				{
					XPathNavigator errorNode = ErrorNodes[i];
					string context = errorNode.OuterXml;
					// Node markup longer than 50 characters is cut by SubstringWithSurrogates to a
					// 50-character prefix and marked with "...".
					if (context.Length > 50)
					{
						int start = 0;
						int max = 50;
						context = StringUtils.SubstringWithSurrogates(context, ref start, ref max) + "...";
					}
					// The preceding axis finds the nearest book, chapter and verse markers before
					// the failing node in document order. When one is absent the line shows ???
					// for the book, 1 for the chapter or 0 for the verse, e.g. "GEN 3:15 - message
					// at: <verse ...".
					XPathNavigator bookParent = errorNode.SelectSingleNode("preceding::book[1]/@code");
					XPathNavigator chapParent = errorNode.SelectSingleNode("preceding::chapter[1]/@number");
					XPathNavigator verseParent = errorNode.SelectSingleNode("preceding::verse[1]/@number");
					yield return string.Format("{0} {1}:{2} - {3} at: {4}", bookParent != null ? bookParent.Value : "???",
						chapParent != null ? chapParent.Value : "1", verseParent != null ? verseParent.Value : "0", ErrorMessages[i], context);
				}
			}
		}

		/// <summary>
		/// Check all projects in ScrTextCollection and show a report if there is a validation error.
		/// </summary>
		public void ValidateProjects(IEnumerable<ScrText> scrTexts)
		{
			StringBuilder sbErr = new StringBuilder();
			foreach (var p in scrTexts)
			{
				bool proj_fail = false;
				sbErr.AppendFormat("Validating USX for {0}\r\n", p.Name);
				// Progress advances once for every selected book, including the non-canonical ones
				// skipped below.
				using (var progress = Progress.Mgr.StartTask(0, p.Settings.BooksPresentSet.Count, p.Name))
				{
					foreach (int bookNum in p.Settings.BooksPresentSet.SelectedBookNumbers)
					{
						progress.Incr(1);
						if (!Canon.IsCanonical(bookNum))
							continue;

						var usfm = p.GetText(bookNum);
						var usx = UsfmToUsx.ConvertToXmlString(p, bookNum, usfm, true);
						if (!Validate(usx))
						{
							sbErr.AppendFormat("\r\n{0}:{1} failed validation\r\n", p.Name, Canon.BookNumberToId(bookNum));
							// Errors is an iterator, so Take(50) stops building lines after the
							// first 50.
							foreach (var err in Errors.Take(50))
								sbErr.AppendLine(" Error: " + err);
							proj_fail = true;
						}
					}
				}
				// sbErr is not cleared between projects, so the report written for a failing
				// project also holds the lines gathered for the projects before it.
				if (proj_fail)
				{
					Alert.Show(string.Format(Localizer.Str("UsxValidator_1",
							"{0}: Project failed validation. Click OK to see the report."), p.Name));
					var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".txt");
					RobustFile.WriteAllText(path, sbErr.ToString());
					Trace.TraceInformation(sbErr.ToString());
					try
					{
						// Opens the report with the program associated with .txt files; if that
						// throws, Notepad is started with the path instead.
						Process.Start(path);
					}
					catch (Exception)
					{
						Process.Start("Notepad.exe", path);
					}
				}
			}
		}

		/// <summary>
		/// errNum indexes ErrorNodes and must be below its count; unlike Errors, a missing verse
		/// defaults to 1 here rather than 0.
		/// </summary>
		public VerseRef GetErrorVerseRef(int errNum, string bookId, ScrVers versification)
		{
			XPathNavigator chapParent = ErrorNodes[errNum].SelectSingleNode("preceding::chapter[1]/@number");
			XPathNavigator verseParent = ErrorNodes[errNum].SelectSingleNode("preceding::verse[1]/@number");
			return new VerseRef(bookId,
				chapParent != null ? chapParent.Value : "1",
				verseParent != null ? verseParent.Value : "1", versification);
		}
	}
}
