using System.Diagnostics;
using System.Threading;

namespace PtxUtils
{
	/// <summary>Simple timing of code: Mark() starts a measure, Mark(label) traces the time since the last mark.</summary>
	public static class Profiling
	{
		private static readonly ThreadLocal<Stopwatch> stopwatch = new ThreadLocal<Stopwatch>(() => new Stopwatch());

		public static void Mark(string label = null)
		{
			var watch = stopwatch.Value;
			if (label != null && watch.IsRunning)
				Trace.TraceInformation("Profiling {0}: {1} ms", label, watch.ElapsedMilliseconds);
			watch.Restart();
		}
	}
}
