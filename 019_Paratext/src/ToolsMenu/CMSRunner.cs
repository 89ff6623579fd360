#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using IronPython.Hosting;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using NetLoc;
using Paratext.Checks.CMS;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Encodings;
using Paratext.Data.Find;
using Paratext.Data.Languages;
using Paratext.Python;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using SIL.IO;
using SIL.Scripture;
#endregion

namespace Paratext.ToolsMenu
{
	#region Class CMSRunner

	/// <summary>
	/// This class has all the functionality for calling the Python scripts. The Python scripts
	/// invoke PythonWrapper methods that return some other object (Checks, ParatextChecks etc.)
	/// and call methods on them.
	/// </summary>
	public class CMSRunner
	{
		/// <summary>
		/// Matches "&lt;ref&gt;\t[&lt;count&gt;]&lt;target&gt;\t&lt;message&gt;", where a second
		/// tab before the bracket is optional. Group 1 is the reference, 2 the occurrence count, 3
		/// the word to select and 4 the rest of the message.
		/// </summary>
		private static readonly Regex
			messageWithTarget = new Regex(@"(.*?)\t\t?\[(\d+)\]([^\t]*)\t?(.*)", RegexOptions.Compiled);

		/// <summary>
		/// This is the fallback for lines with no bracketed count: "&lt;ref&gt;\t&lt;message&gt;",
		/// linked to the verse only.
		/// </summary>
		private static readonly Regex messageWithoutTarget =
			new Regex(@"(.*?)\t\t?(.*)", RegexOptions.Compiled);

		/// <summary>
		/// This strips runs of dots and three-character words followed by exactly three dots, so
		/// stderr made only of such progress text counts as empty.
		/// </summary>
		private static readonly Regex trivialOutputReplacer = new Regex(@"(\w{3,3}\.{3,3}|\.+)",
			RegexOptions.Compiled);

		private readonly string inputFileName;
		private readonly string outputFileName;
		private readonly CMSItem item;
		/// <summary>
		/// Each runner owns its own engine, so the search paths and builtin variables set here
		/// never leak into another runner.
		/// </summary>
		private readonly ScriptEngine engine = IronPython.Hosting.Python.CreateEngine();

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CMSRunner"/> class.
		/// </summary>
		public CMSRunner(CMSItem item)
		{
			this.item = item;
			// The default search paths are cleared, so a script can only import from the CMS
			// directory, the assembly directory and PythonLib.zip.
			ICollection<string> paths = engine.GetSearchPaths();
			paths.Clear();
			paths.Add(ScrTextCollection.CMSDirectory);
			paths.Add(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)); // so Python can find ParatextPython.dll
			paths.Add(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
				"PythonLib.zip"));
			engine.SetSearchPaths(paths);
			inputFileName = Path.Combine(ScrTextCollection.CMSDirectory, "checktext.in");
			// For any other output mode outputFileName stays null. The deletion, parsing and
			// viewer steps all check for that.
			if (item.OutputMode == CMSOutputMode.HTMLViewer)
				outputFileName = Path.Combine(ScrTextCollection.CMSDirectory, "checktext.htm");
			else if (item.OutputMode == CMSOutputMode.TextFile)
				outputFileName = Path.Combine(ScrTextCollection.CMSDirectory, "checktext.txt");
			else if (item.OutputMode == CMSOutputMode.Display)
				outputFileName = Path.Combine(ScrTextCollection.CMSDirectory, "checktext.out");
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Runs the tool.
		/// </summary>
		/// <param name="books">The books.</param>
		/// <param name="parameter1Value">The parameter1 value.</param>
		/// <param name="parameter2Value">The parameter2 value.</param>
		/// <param name="scrTextIn">The scr text in.</param>
		/// <param name="scrTextOut">The scr text out.</param>
		/// <param name="textForm">The text form.</param>
		/// <param name="checkListResults">The check list results.</param>
		/// <exception cref="Exception">
		/// * The chosen script fails to run.
		///
		/// All other exceptions are dealt with internally.
		///
		/// Note that the Python CMS uses Alert.Show() to display messages, so this will normally return
		/// gracefully.
		///
		/// The things that will cause an internal python crash are:
		/// - Failing to specify Parameter1/Parameter2 via the CMS table.  Solution: configure the
		///   individual script!
		/// - Calling GetClassifier().Check() causes an internal error if CMSDirectory is not absolute.
		///
		/// Write locks are held throughout the method (and if no errors occur, throughout the python execution).
		/// </exception>
		public void Run(BookSet books, string parameter1Value, string parameter2Value, ScrText scrTextIn,
			ScrText scrTextOut, TextForm textForm, List<VerseListItem> checkListResults)
		{
			// A null book set means every book present in the input project.
			books = books ?? scrTextIn.Settings.BooksPresentSet;
			if (!ValidateUserPermissions(books, scrTextIn, scrTextOut))
				return;

			// Permissions are checked before any lock is taken, so a refusal never leaves a lock
			// to release.
			LockInfo lockInfo = GetProjectLocks(scrTextIn, scrTextOut);
			if (lockInfo == null)
				return;
			try
			{
				// The input file is kept for wordlist checks because they pass it to the script as
				// InputFile.
				if (inputFileName != null && !item.WordlistCheck)
				{
					// Remove the old file so as not to be confusing in the event of a crash.
					// (wordlist checks write a new version of this file before each run.)
					if (File.Exists(inputFileName))
						RobustFile.Delete(inputFileName);
				}

				if (outputFileName != null)
				{
					// Remove the old file so as not to be confusing in the event of a crash.
					if (File.Exists(outputFileName))
						RobustFile.Delete(outputFileName);
				}

				var capturedOutput = new MemoryStream();
				var capturedError = new MemoryStream();
				// Both streams are captured in memory. stderr decides whether an alert is shown,
				// and stdout is the fallback source of results when no output file exists.
				engine.Runtime.IO.SetOutput(capturedOutput, Encoding.UTF8);
				engine.Runtime.IO.SetErrorOutput(capturedError, Encoding.UTF8);

				SetupGlobalScriptVariables(scrTextIn, scrTextOut, parameter1Value, parameter2Value, books);
				var script = engine.CreateScriptSourceFromString(CreatePythonScript(scrTextIn),
					SourceCodeKind.File);
				string errors;
				try
				{
					// The script runs under a progress dialog with no cancel option, so a running
					// check cannot be stopped midway.
					ProgressUtils.Execute(NetLoc.Localizer.Str("CMSRunner_1", "Running Check"), CancelModes.None,
						() => script.Execute(engine.CreateScope()), false);
				}
				catch (Exception e)
				{
					string errorDetails = engine.GetService<ExceptionOperations>().FormatException(e);
					Trace.TraceError("{0}", errorDetails);

					// Only show 25 lines of the error to not overwhelm the user
					string errorMessage = string.Format(
						NetLoc.Localizer.Str("CMSRunner_2",
							"The check encountered a problem while running.\n\n" +
							"Make sure that any required steps for the check have been completed.\n\n" +
							"For technical support personnel:\n{0}"),
						string.Join(
								"\n",
								Enumerable.Reverse(Regex.Split(errorDetails, "\r\n"))
									.Take(25)
									.Reverse()));
					Alert.Show(errorMessage, NetLoc.Localizer.Str("CMSRunner_3", "Paratext"),
						AlertButtons.Ok, AlertLevel.Error);
					// This return still runs both finally blocks, so the console is restored and
					// the locks are released.
					return;
				}
				finally
				{
					// Output is restored to the console even on failure, so later engine use does
					// not write into the discarded streams.
					engine.Runtime.IO.RedirectToConsole();
				}

				// Both streams are rewound before reading, because the script left them positioned
				// at their ends.
				capturedOutput.Position = 0;
				capturedError.Position = 0;
				using (TextReader errorReader = new StreamReader(capturedError, Encoding.UTF8))
				{
					errors = errorReader.ReadToEnd();
				}

				// Meaningful stderr output replaces any results. No list is shown and no viewer is
				// opened.
				if (HasNonTrivialOutput(errors))
				{
					Alert.Show(errors, NetLoc.Localizer.Str("CMSRunner_4", "Paratext"));
					return;
				}

				// When the caller supplies a list, results go into it and no window is opened,
				// whatever the output mode.
				if (checkListResults != null)
				{
					ParseErrors(scrTextIn, checkListResults, capturedOutput);
				}
				else if (item.OutputMode == CMSOutputMode.Display)
				{
					checkListResults = new List<VerseListItem>();
					ParseErrors(scrTextIn, checkListResults, capturedOutput);

					IListWindow window = MainForm.Current.Windows.FindOrCreateListWindow(true);

					string name = string.IsNullOrEmpty(item.CheckName)
						? NetLoc.Localizer.Str("CMSRunner_5", "Check results")
						: item.CheckName;

					window.LoadCheckResults(new DefaultVerseListHandler(name,
						VerseListType.CheckingTool, null), checkListResults, textForm);
				}
				else
				{
					// Display output from the CMS where it's expected it will be shown in Paratext (if at all)
					// - an external program such as a browser window.
					if (!item.WordlistCheck && !item.OutputToProject)
					{
						if (outputFileName != null && File.Exists(outputFileName))
						{
							// The file is opened with the shell's default program for its
							// extension (.htm or .txt).
							Process.Start((outputFileName));
						}
					}
				}
			}
			finally
			{
				// Locks are released on every exit path after they are obtained, including the
				// early returns above.
				lockInfo.Release();
			}
		}

		/// <summary>
		/// Obtains write locks on the input and output projects.
		/// Show an alert if a lock cannot be obtained.
		/// </summary>
		private LockInfo GetProjectLocks(ScrText scrTextIn, ScrText scrTextOut)
		{
			WriteLock writeLockIn = WriteLockManager.Default.ObtainLock(WriteScope.ProjectData(scrTextIn));
			if (writeLockIn == null)
			{
				Alert.Show(string.Format(NetLoc.Localizer.Str("CMSRunner_6",
						       "Unable to get a lock on input project {0} so '{1}' could not be run."),
						scrTextIn.Name, item.CheckName), NetLoc.Localizer.Str("CMSRunner_7", "Paratext"),
					AlertButtons.Ok, AlertLevel.Error);
				return null;
			}

			WriteLock writeLockOut = null;
			if (scrTextOut != null)
			{
				// When input and output are the same project, the one lock is shared rather than
				// taken twice.
				writeLockOut = scrTextOut == scrTextIn
					? writeLockIn
					: WriteLockManager.Default.ObtainLock(WriteScope.ProjectData(scrTextOut));
				if (writeLockOut == null)
				{
					Alert.Show(string.Format(NetLoc.Localizer.Str("CMSRunner_8",
							       "Unable to get a lock on output project {0} so '{1}' could not be run."),
							scrTextOut.Name, item.CheckName), NetLoc.Localizer.Str("CMSRunner_9", "Paratext"),
						AlertButtons.Ok, AlertLevel.Error);
					// The input lock is released here because no LockInfo exists yet to release
					// it.
					writeLockIn.Release();
					return null;
				}
			}

			try
			{
				return new LockInfo(writeLockIn, writeLockOut, scrTextOut);
			}
			catch
			{
				if (writeLockOut != null && writeLockOut != writeLockIn)
					writeLockOut.Release();
				writeLockIn.Release();
				throw;
			}
		}

		/// <summary>
		/// Parses the check output into the list of results.
		/// </summary>
		private void ParseErrors(ScrText scrTextIn, List<VerseListItem> checkListResults, Stream stdOutputStream)
		{
			// A file written by the script takes precedence over captured stdout.
			bool useFile = (outputFileName != null && File.Exists(outputFileName));
			Stream source = useFile
				? new FileStream(outputFileName, FileMode.Open)
				: stdOutputStream;

			using (StreamReader reader = new StreamReader(source, Encoding.UTF8))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					line = line.Trim();
					if (line.StartsWith("Encoding", StringComparison.OrdinalIgnoreCase)
						|| line == "")
					{
						// Filter out stdout messages from UnicodeEncoding.Detect (eg "EncodingInformative:  ...")
						continue;
					}
					ParsePythonCheckErrorMessage(line, scrTextIn, out var message, out var selection);
					checkListResults.Add(
						new VerseListItem(selection, message, MessageId.UnknownUseMsgText, VerseListItemType.Check));
				}
			}
		}

		/// <summary>
		/// Parses a line of check output into a message and the scripture selection it refers to
		/// </summary>
		/// <param name="line">The line containing the scripture reference.</param>
		/// <param name="scrTextIn">The source of the scripture reference provided.</param>
		/// <param name="message">A out parameter representing the message text.</param>
		/// <param name="selection">A out parameter representing the verse and word of the
		/// line provided.</param>
		static void ParsePythonCheckErrorMessage(string line, ScrText scrTextIn, out string message,
			out ScriptureSelection selection)
		{
			// Lines starting with '#' are kept as plain messages with no link.
			if (line.StartsWith('#'))
			{
				// Comments are not linked.
				selection = null;
				message = line;
				return;
			}

			VerseRef? verseRef = default;

			Match match = messageWithTarget.Match(line);
			if (match.Success)
			{
				try
				{
					// A reference that fails to parse leaves verseRef null, so the code falls
					// through to the next pattern.
					verseRef = new VerseRef(match.Groups[1].Value, scrTextIn.Settings.Versification);
				}
				catch (VerseRefException)
				{
				} // Ignore; message just won't be hotlinked.

				if (verseRef != null)
				{
					// This cannot throw, because group 2 only matches digits. Very long digit runs
					// could still overflow.
					int count = int.Parse(match.Groups[2].Value);
					selection = GetSelectionFromCount(scrTextIn, verseRef.Value, count, match.Groups[3].Value);
					message = match.Groups[3].Value + "\t" + match.Groups[4].Value;
					return;
				}
			}

			match = messageWithoutTarget.Match(line);
			if (match.Success)
			{
				try
				{
					verseRef = new VerseRef(match.Groups[1].Value, scrTextIn.Settings.Versification);
				}
				catch (VerseRefException)
				{
				} // Ignore; message just won't be hotlinked.

				if (verseRef != null)
				{
					selection = new ScriptureSelection(verseRef.Value, "", 0);
					message = match.Groups[2].Value;
					return;
				}
			}

			selection = null;
			message = line;
		}

		/// <summary>
		/// Gets the selection from the verse ref and word count provided.
		/// </summary>
		/// <param name="scrText">The project containing the text.</param>
		/// <param name="vref">The location in the source text to focus and highlight in a message box.</param>
		/// <param name="count">A count going through the text to the item being looked.</param>
		/// <param name="target">The word being looked for in the text provided.</param>
		/// <returns>The selection being calculated from the verse number and offsets being calculated.</returns>
		static ScriptureSelection GetSelectionFromCount(ScrText scrText, VerseRef vref, int count, string target)
		{
			string text = scrText.GetText(vref, true);
			// For verse 1 the search starts at the \c marker, so text before \v 1, such as
			// headings, can also be matched.
			int start = vref.VerseNum == 1 ? GetChapterOffset(text) : GetVerseOffset(text, vref.Verse);
			int offset = start;
			while (true)
			{
				// The search counts the target's occurrences from the verse start. A count of 2
				// selects the second occurrence; a count of 0 or 1 selects the first.
				int pos = text.IndexOf(target, offset, StringComparison.Ordinal);
				if (pos == -1)
					break;
				count--;
				if (count <= 0)
				{
					int adjustStart = start;
					if (vref.VerseNum == 1)
					{
						// A match before \v 1 is moved to verse 0, with its offset counted from
						// the start of the text.
						if (pos < GetVerseOffset(text, "1"))
						{
							vref = vref.Clone();
							vref.VerseNum = 0;
							adjustStart = 0;
						}
						else
						{
							adjustStart =
								GetVerseOffset(text, "1"); // remove chapter number and \v 1 when making selection.
						}
					}

					// Newlines between the start and the match are removed from the offset. For
					// example, a match at index 20 with 2 newlines after a start of 5 gives an
					// offset of 13.
					int crLfs = 0;
					for (int idx = adjustStart; idx < pos; idx++)
					{
						if (text[idx] == '\n')
							crLfs++;
					}

					return new ScriptureSelection(vref, target, pos - adjustStart - crLfs);
				}

				offset = pos + target.Length;
			}

			// If the target is not found enough times, the selection falls back to offset 0 in the
			// verse.
			return new ScriptureSelection(vref, target, 0);
		}

		/// <summary>
		/// Returns the index of the "\c n" part of the text
		/// </summary>
		/// <param name="text">The text.</param>
		/// <returns></returns>
		private static int GetChapterOffset(string text)
		{
			int offset = text.IndexOf(@"\c ", StringComparison.Ordinal);
			if (offset < 0)
			{
				return 0;
			}

			return offset;
		}

		/// <summary>
		/// Returns the index of the "\v n" part of the text
		/// </summary>
		/// <param name="text">Text to search.</param>
		/// <param name="verseNum">Number of verse to search.</param>
		/// <returns>index of the verse number</returns>
		private static int GetVerseOffset(string text, string verseNum)
		{
			// Verse 0 sits at the start of the chapter text.
			if (verseNum == "0")
			{
				return 0;
			}

			// verseNum is inserted into the pattern unescaped. The trailing \s stops "\v 1" from
			// matching "\v 12".
			string regex = string.Format(@"\\v\s+{0}\s", verseNum);
			Regex findVerse = new Regex(regex);
			Match mVerse = findVerse.Match(text);
			if (!mVerse.Success)
			{
				return 0;
			}

			return mVerse.Groups[0].Index;
		}

		#endregion

		#region Helper methods

		/// <summary>
		/// Creates the python script to run.
		/// </summary>
		/// <param name="scrTextIn">The scr text in.</param>
		/// <returns>Full python script as a string.</returns>
		private string CreatePythonScript(ScrText scrTextIn)
		{
			StringBuilder script = new StringBuilder();

			StringEncoder encoder = item.EncodeFilesAsUtf8
				? StringEncoders.UTF8
				: scrTextIn.Settings.Encoder;
			// The coding line tells Python how to decode the script source. Code page 65001 is
			// written as "utf-8" instead of its short name.
			script.AppendFormat("# coding={0}\r\n\r\n" +
			                    "import sys\r\n" +
			                    "import clr\r\n" +
			                    "clr.AddReference('ParatextPython.dll')\r\n\r\n" +
			                    "import {1} # Run the scrip the user chose\r\n\r\n" +
			                    "# script may have changed stdout or stderr to be files. Make sure they are closed so the files aren't locked if they're opened\r\n" +
			                    "if sys.stdout != sys.__stdout__:\r\n" +
			                    "    sys.stdout.close()\r\n" +
			                    "    sys.stdout = sys.__stdout__\r\n\r\n" +
			                    "if sys.stderr != sys.__stderr__:\r\n" +
			                    "    sys.stderr.close()\r\n" +
			                    "    sys.stderr = sys.__stderr__\r\n",
				encoder == 65001 ? "utf-8" : encoder.ShortName,
				Path.GetFileNameWithoutExtension(item.ScriptFileName));
			return script.ToString();
		}

		/// <summary>
		/// Check that the user has permission for the books in use.
		/// </summary>
		private bool ValidateUserPermissions(BookSet books, ScrText scrTextIn, ScrText scrTextOut)
		{
			string fullFileName = Path.Combine(ScrTextCollection.CMSDirectory, item.ScriptFileName);
			if (!File.Exists(fullFileName))
			{
				Alert.Show(NetLoc.Localizer.Str("CMSRunner_10", "Not found") + ": " + fullFileName,
					NetLoc.Localizer.Str("CMSRunner_11", "Paratext"));
				return false;
			}
			string cmsFileText = RobustFile.ReadAllText(fullFileName);
			// Permission is also required when the script's source calls .putText(, even if
			// OutputToProject is not set.
			if (item.OutputToProject || cmsFileText.IndexOf(".putText(", StringComparison.Ordinal) >= 0)
			{
				// Check project permission
				ScrText projectCheckChanges = scrTextOut ?? scrTextIn;
				foreach (int bookNum in books.SelectedBookNumbers)
				{
					// The first book without permission stops the run, after the warning has been
					// shown.
					if (projectCheckChanges.Permissions.WarnNoPermission(bookNum, 0, projectCheckChanges.Name))
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Figures out if this has any non-trivial output to display using this filtering method.
		/// </summary>
		/// <param name="text">String containing error output from python</param>
		/// <returns>true if non-trivial output, false otherwise</returns>
		private static bool HasNonTrivialOutput(string text)
		{
			// Remove any trivial outputs (those composed of 3 or fewer letters followed by 3 dots or any
			//    number of dots) with an empty string.
			string filtered = trivialOutputReplacer.Replace(text, "");

			// if the string is nothing but spaces, assume there's nothing to show.
			return filtered.Trim() != "";
		}

		/// <summary>
		/// Sets the global script variables.
		/// </summary>
		/// <param name="scrTextIn">The scr text in.</param>
		/// <param name="scrTextOut">The scr text out.</param>
		/// <param name="parameter1Value">The parameter1 value.</param>
		/// <param name="parameter2Value">The parameter2 value.</param>
		/// <param name="books">The books.</param>
		private void SetupGlobalScriptVariables(ScrText scrTextIn, ScrText scrTextOut, string parameter1Value,
			string parameter2Value, BookSet books)
		{
			var module = IronPython.Hosting.Python.GetBuiltinModule(engine);
			module.SetVariable("Project", scrTextIn.Name);
			module.SetVariable("Books", books.Books);
			module.SetVariable("OutputProject", scrTextOut == null
				? null
				: scrTextOut.Name);
			module.SetVariable("InputFile", item.WordlistCheck
				? inputFileName
				: null);
			module.SetVariable("OutputFile", string.IsNullOrEmpty(outputFileName)
				? null
				: outputFileName);
			// An empty caption means the parameter is unused, so the script sees None whatever
			// value was passed in.
			module.SetVariable("Parameter1", item.Parameter1Caption == ""
				? null
				: parameter1Value);
			module.SetVariable("Parameter2", item.Parameter2Caption == ""
				? null
				: parameter2Value);

			ScrLanguage scrLanguage = scrTextIn.Language;
			module.SetVariable("WordMedialPunctuation", scrLanguage.MedialPunctuation);
			module.SetVariable("UpperCaseLetters", scrLanguage.Characters.UpperCaseLetters);
			module.SetVariable("LowerCaseLetters", scrLanguage.Characters.LowerCaseLetters);
			module.SetVariable("NoCaseLetters", scrLanguage.Characters.NoCaseLetters);
			module.SetVariable("Separator", "/");
			module.SetVariable("Diacritics", scrLanguage.Diacritics);
			module.SetVariable("FootnoteCallerSequence", scrLanguage.FootnoteCallers);
			module.SetVariable("Encoding", scrTextIn.Settings.Encoder.ShortName);
			module.SetVariable("Language", scrTextIn.Settings.LanguageID.Id);
			module.SetVariable("DiacriticsFollow", scrLanguage.DiacriticsFollow);
			module.SetVariable("SettingsDirectory", ScrTextCollection.SettingsDirectory);

			foreach (CMSOption cmsOption in item.OptionsList)
			{
				// Options are set last, so an option whose name matches a variable above overrides
				// it.
				module.SetVariable(cmsOption.Name, GetIdealValue(cmsOption.GetValue(scrTextIn)));
			}
		}

		/// <summary>
		/// Tries to convert to an integer, if possible.
		/// </summary>
		/// <param name="strValue">A string value that may be able to converted to integer or not.</param>
		/// <returns>Original string, or string converted to an integer value.</returns>
		private static object GetIdealValue(string strValue)
		{
			if (string.IsNullOrWhiteSpace(strValue))
				return strValue;
			// don't convert to integer if it has a leading zero (used for lengths of words).
			if (strValue.StartsWith("0", StringComparison.Ordinal))
				return strValue;
			int iValue;
			return int.TryParse(strValue, out iValue) ? iValue : strValue;
		}

		#endregion

		private sealed class LockInfo
		{
			private readonly ScrText scrTextOut;
			private readonly WriteLock writeLockIn;
			private readonly WriteLock writeLockOut;

			public LockInfo(WriteLock writeLockIn, WriteLock writeLockOut, ScrText scrTextOut)
			{
				this.writeLockIn = writeLockIn;
				this.writeLockOut = writeLockOut;
				this.scrTextOut = scrTextOut;
				if (scrTextOut != null)
				{
					// Only one project-writing script may run at a time, because
					// ScrTextPy.WriteLock is a single static slot.
					if (ScrTextPy.WriteLock != null)
					{
						throw new InvalidOperationException(
							"Can not run two python scripts that output to a project at the same time.");
					}

					// This verifies that the lock covers the output text before it is given to the
					// scripts.
					writeLockOut.VerifyTextLock(scrTextOut, 0, 0);
					ScrTextPy.WriteLock = writeLockOut;
					// Notifications stay suspended while the script writes, and resume on Release.
					scrTextOut.SuspendNotifications();
				}
			}

			public void Release()
			{
				// When input and output share one lock, it is released only once, through the
				// output path below.
				if (!writeLockIn.Equals(writeLockOut))
				{
					writeLockIn.Release();
				}

				scrTextOut?.ResumeNotifications(false);
				writeLockOut?.ReleaseAndNotify(null);
				ScrTextPy.WriteLock = null;
			}
		}
	}

	#endregion
}
