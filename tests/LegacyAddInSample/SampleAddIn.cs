using System.AddIn;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AddInSideViews;

namespace LegacyAddInSample
{
	/// <summary>Keeps the first verse of Matthew (with its number) of the project it is run with and the glosses of the
	/// project's key terms at that verse, as the host gives them, in its data of that project ("result"), and moves the
	/// host to the second verse; asked to shut down, it takes a moment to end (as an add-in closing its window)</summary>
	[AddIn("Sample add-in", Version = "1.0", Description = "Keeps a verse of the project")]
	public class SampleAddIn : IParatextAddIn
	{
		public void Run(IHost host, string activeProject)
		{
			IScrExtractor extractor = host.GetScriptureExtractor(activeProject, ExtractorType.PlainText);
			extractor.IncludeVerseNumbers = true;
			string verse = extractor.Extract(40001001, 40001001);
			string terms = string.Join(",", host.GetProjectKeyTerms(activeProject, "en").Where(t => t.BcvOccurrences.Contains(40001001)).Select(t => t.Term));
			host.PutPlugInData(this, activeProject, "result", verse + "|" + terms);
			host.GotoReference(40001002, host.GetProjectVersificationName(activeProject), activeProject);
		}

		public void RequestShutdown()
		{
			new Thread(() => Thread.Sleep(2000)).Start();
		}

		public Dictionary<string, IPluginDataFileMergeInfo> DataFileKeySpecifications => null;
	}
}
