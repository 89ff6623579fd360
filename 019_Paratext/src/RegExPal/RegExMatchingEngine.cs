/*
 * Runs regular expressions through a Python script hosted in IronPython. It exchanges values with
 * the script by setting variables in one persistent scope, calling a script function, then reading
 * back "err", "result" and "replacements". Single-text matching uses CalculateMatches followed by
 * GetAt. Replacement uses CalculateReplacements followed by GetReplacementAt. Count/extract needs
 * StartRunCountExtract once, then ContinueRunCountExtract for each verse, then
 * FinishRunCountExtract.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using IronPython.Hosting;
using IronPython.Runtime;
using Microsoft.Scripting.Hosting;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.RegExPal
{
    public class RegExMatchingEngine : IRegExMatchingEngine
    {
        private readonly ScriptEngine engine;
        /// <summary>
        /// The scope holds the script's global variables between calls, so values set for one call
        /// stay visible to later script calls.
        /// </summary>
        private readonly ScriptScope scope;

        /// <summary>
        /// Python list of (start, end) tuples taken from the script's "result" variable. It is null
        /// until a run succeeds.
        /// </summary>
        private PythonList matches;
        private PythonList replacements;

        public RegExMatchingEngine()
        {
            engine = IronPython.Hosting.Python.CreateEngine();
            ICollection<string> searchPaths = engine.GetSearchPaths();
            // Adds PythonLib.zip from the folder of the running assembly to the paths the script's
            // imports are searched in.
            searchPaths.Add(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "PythonLib.zip"));
            engine.SetSearchPaths(searchPaths);

            // Use UTF-8 enabled version...but don't crash if it's not available
            string filename = Path.Combine(ScrTextCollection.CMSDirectory, "regEx_utf8.py");
            // Uses regEx.py only when regEx_utf8.py is not found in CMSDirectory.
            if (!File.Exists(filename))
                filename = Path.Combine(ScrTextCollection.CMSDirectory, "regEx.py");
            scope = engine.ExecuteFile(filename);
        }

        public string Data { get; set; }

        public string RegEx { get; set; }

        public int NumberOfMatches
        {
            get
            {
                if (matches != null)
                    return matches.Count;
                else
                    return 0;
            }
        }

        public bool CalculateMatches()
        {
            // Returns false without running the script when the pattern or the data is empty.
            if (string.IsNullOrEmpty(RegEx))
                return false;

            if (String.IsNullOrEmpty(Data))
                return false;

            scope.SetVariable("regEx", RegEx);
            scope.SetVariable("data", Data);
            engine.Execute("runRegEx()", scope);

            // The script reports failure through a non-empty "err". In that case false is returned
            // and the matches from any earlier run are kept.
            var error = scope.GetVariable<string>("err");
            if (!String.IsNullOrEmpty(error))
                return false;

            matches = scope.GetVariable<PythonList>("result");
            return true;
        }

        public Match GetAt(int index)
        {
            if (NumberOfMatches <= index)
                throw new IndexOutOfRangeException();

            // Element 0 of each tuple is the start offset and element 1 is the end offset.
            return new Match((int)( (PythonTuple)matches[index] )[0], (int)((PythonTuple)matches[index])[1]);
        }

        public string StartRunCountExtract(RunCountExtractOptions options)
        {
            scope.SetVariable("regEx", RegEx);
            // Each option is masked from the flags value, so the script gets the flag's enum value
            // when it is set and zero when it is not.
            scope.SetVariable("rdoCount", (options & RunCountExtractOptions.Count));
            scope.SetVariable("chkSort", (options & RunCountExtractOptions.Sort));
            scope.SetVariable("chkUnique", (options & RunCountExtractOptions.Unique));
            scope.SetVariable("chkCombineDigits", (options & RunCountExtractOptions.CombineDigits));
            scope.SetVariable("chkCombineNonMarkerText", (options & RunCountExtractOptions.CombineNonMarkerText));
            scope.SetVariable("chkIncludeReferences", (options & RunCountExtractOptions.IncludeReferences));
            string combineOptions = CountExtractOptionsHelper.ConvertOptionsToString(options);
            engine.Execute("runCountExtractInitialize()", scope);

            return combineOptions;
        }

        /// <summary>
        /// Uses the current Data, so the caller sets Data to the verse's text before each call.
        /// Returns true when the script left "err" empty.
        /// </summary>
        public bool ContinueRunCountExtract(VerseRef verseRef)
        {
            scope.SetVariable("reference", verseRef.ToString());
            scope.SetVariable("data", Data);
            engine.Execute("runCountExtract()", scope);

            var error = scope.GetVariable<string>("err");
            return String.IsNullOrEmpty(error);
        }

        public string FinishRunCountExtract()
        {
            // Returns the string built by runCountExtractResult from the verses processed since
            // the last StartRunCountExtract.
            return (string)engine.Execute("runCountExtractResult()", scope);
        }

        /// <summary>
        /// Unlike CalculateMatches, this runs even when the pattern or data is empty. On success it
        /// refreshes both matches and replacements.
        /// </summary>
        public bool CalculateReplacements(string replacement)
        {
            scope.SetVariable("regEx", RegEx);
            scope.SetVariable("data", Data);
            scope.SetVariable("replacement", replacement);
            engine.Execute("runReplacement()", scope);

            var error = scope.GetVariable<string>("err");
            if (!String.IsNullOrEmpty(error))
                return false;

            matches = scope.GetVariable<PythonList>("result");
            replacements = scope.GetVariable<PythonList>("replacements");
            return true;
        }

        public string GetReplacementAt(int index)
        {
            // The bound comes from NumberOfMatches, which is the count of the match list from the
            // same run.
            if (NumberOfMatches <= index)
                throw new IndexOutOfRangeException();

            return (string)replacements[index];
        }

        public void ClearResults()
        {
            // Clears the lists in place, so NumberOfMatches becomes 0 until the next successful
            // run.
            if (matches != null)
                matches.Clear();
            if (replacements != null)
                replacements.Clear();
        }
    }
}
