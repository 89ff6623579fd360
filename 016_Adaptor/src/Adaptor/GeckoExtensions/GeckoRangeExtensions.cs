/*
 * Measures a DOM range as its text length plus one per <br> element, either by running a
 * JavaScript function in the browser window or, in the obsolete managed version, by walking a
 * cloned fragment of the range. The static constructor also takes over SpiderMonkey garbage
 * collection: unless ALLOW_UNRESTRICTED_GC is set in the environment, collection is suspended.
 * Each user-idle event then resumes it, minimizes the heap and suspends it again.
 * AllowUnrestrictedGC switches between the two modes at run time.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Gecko;
using PtxUtils.Progress;
using PtxUtils.UI.Winforms;


namespace Adaptor.GeckoExtensions
{
  public static class GeckoRangeExtensions
  {
    private static nsIMemory _memoryService;
    private static bool allowUnrestrictedGC;

    /// <summary>
    /// Counts &lt;br&gt; tags in the outerHTML of each top-level node of the cloned contents; text
    /// nodes have no outerHTML and add nothing. When the range ends at offset 0 and the last node
    /// is a br, one break is subtracted. For example, text "ab" followed by a trailing br gives 2 +
    /// 1 - 1 = 2.
    /// </summary>
    private const string script = @"function getRangeLength(range) {
			
				if (range.startOffset == range.endOffset && range.startContainer == range.endContainer)
				       return 0;
				
				var documentFragment = range.cloneContents();
				var numberOfBreakElements = 0;
				var re = new RegExp('<[\\s]*br(?:[\\s][^>]*|[\\s]*/*[\\s]*)>', 'gi');
				var last = null;
				var nodes = documentFragment.childNodes;
				var nodeLength = nodes.length;
				for(i = 0; i < nodeLength; i++)
				{
                    var outer = nodes[i].outerHTML;
					if (outer)					
					{
						var matches = outer.match(re);
						if (matches != null)
					    	numberOfBreakElements += matches.length;                                           
					}
					last = nodes[i];
				}
				
				if (range.endOffset == 0 && last != null && last.outerHTML && (last.tagName.toLowerCase() == ""br"" || last.textContent.match(re) != null))
				       numberOfBreakElements--;
				
				return documentFragment.textContent.length + numberOfBreakElements;			      
			}";

    static GeckoRangeExtensions()
    {
      allowUnrestrictedGC = Environment.GetEnvironmentVariable("ALLOW_UNRESTRICTED_GC") != null;
      // Idle events drive the resume, minimize and suspend cycle, and the monitor is started on
      // the UI thread.
      UserIdleMonitor.UserIdle += HandleFirefoxGcTimerElapsed;
      ProgressUtils.InvokeOnUIThread(UserIdleMonitor.Start);
      if (!allowUnrestrictedGC)
      {
        SpiderMonkey.JS_SuspendGC();
      }
    }

    /// <summary>
    /// Set this flag on process startup to disallow throttling garbage collection.
    /// </summary>
    public static bool AllowUnrestrictedGC
    {
      get { return allowUnrestrictedGC; }
      set
      {
        allowUnrestrictedGC = value;
        if (allowUnrestrictedGC)
        {
          SpiderMonkey.JS_ResumeGC();
        }
        else
        {
          SpiderMonkey.JS_SuspendGC();
        }
      }
    }

    public static void SimulateIdle()
    {
      HandleFirefoxGcTimerElapsed(null, null);
    }

    /// <summary>
    /// When collection is suspended, it is resumed only around HeapMinimize, so collection runs
    /// while the user is idle; the memory service is fetched on first use and then reused.
    /// </summary>
    private static void HandleFirefoxGcTimerElapsed(object timerSender, EventArgs timerE)
    {
      if (!allowUnrestrictedGC)
      {
        SpiderMonkey.JS_ResumeGC();
      }

      if (_memoryService == null)
      {
        _memoryService = Xpcom.GetService<nsIMemory>("@mozilla.org/xpcom/memory-service;1");
      }

      Trace.TraceInformation("calling HeapMinimize");

      _memoryService.HeapMinimize(true);
      if (!allowUnrestrictedGC)
      {
        SpiderMonkey.JS_SuspendGC();
      }
    }


    public static int JSGetRangeLength(this GeckoRange range, GeckoWebBrowser browser)
    {
      using (AutoJSContext context = new AutoJSContext(browser.Window, true))
      {
        string retVal;
        // Appends a call to the function definition and evaluates it with the range as 'this'. A
        // failed evaluation or a non-integer result returns 0, so a return of 0 cannot be told
        // apart from an empty range.
        bool result = context.EvaluateScript(script + "getRangeLength(this)", (nsISupports)range.DomRange, out retVal);
        if (!result)
          return 0;
        int parsedResult;
        if (!int.TryParse(retVal, out parsedResult))
          return 0;
        return parsedResult;
      }
    }

    [Obsolete]
    public static int GetRangeLength(this GeckoRange range)
    {
      if (range.StartOffset == range.EndOffset && range.StartContainer.Equals(range.EndContainer))
      {
        return 0;
      }

      var documentFragment = range.CloneContents();
      var numberOfBreakElements = 0;
      GeckoNode last = null;
      foreach (var node in documentFragment.ChildNodes)
      {
        var element = node as GeckoHtmlElement;
        if (element != null)
        {
          numberOfBreakElements += element.CountNumberOfBreakElements();
        }
        last = node;
      }

      var lastElement = last as GeckoHtmlElement;

      // Handle the special case where the native browser doesn't count <br> tags at the end of the range for some reason. 
      if (range.EndOffset == 0 && (lastElement != null))
      {
        // The pattern is anchored at the end, so it matches only a br that closes the last node's
        // text; in that case, with an end offset of 0, one break is dropped from the count.
        var reBr = new Regex(@"<br[\s]*/*[\s]*>$");
        if (lastElement.IsBr() || reBr.Matches(last.TextContent).Count > 0)
        {
          numberOfBreakElements--;
        }
      }

      return documentFragment.TextContent.Length + numberOfBreakElements;
    }
  }
}
