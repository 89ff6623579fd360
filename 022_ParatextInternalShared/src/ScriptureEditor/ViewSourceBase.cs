/*
 * Finds, builds and caches Scripture views by name from embedded resource prefixes, file
 * directories and views passed in directly. CreateByName assembles a view from up to four files
 * named after it: forward XSLT, reverse XSLT, CSS with its imports inlined, and XML settings.
 * Resources are searched before directories, so an embedded file hides a file of the same name on
 * disk. Lookups go through a lock-guarded cache that also remembers misses as null, and an unknown
 * name falls back to the subclass's default view. Each built view gets a resolver that reads
 * further files back through this source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using PtxUtils;

namespace Paratext.InternalShared.ScriptureEditor
{
	/// <summary>
	/// A source of Scripture Views for a particular family of Scripture Views a.k.a ViewSource
	/// </summary>
	public abstract class ViewSourceBase
	{
		/// <summary>
		/// Dictionary of cached ScriptureView instances.
		/// Please be aware that the ScriptureViews in this must not be used as view instances for the code editor
		/// Use GetDefaultScriptureView(vref) instead
		/// </summary>
		protected readonly Dictionary<string, ScriptureView> cachedViews = new Dictionary<string, ScriptureView>( );
		/// <summary>
		/// Guards cachedViews; GetViewByName holds it while creating a view, so loading files for
		/// one name blocks lookups of other names.
		/// </summary>
		protected object _cachedViewsLock = new object();
		private readonly List<string> resourcePaths;
		private readonly List<string> directories;
		private readonly List<ScriptureView> extraViews;
		/// <summary>
		/// Filled lazily by DefaultView; while the default view cannot be found it stays null and
		/// the lookup is tried again on the next access.
		/// </summary>
		private ScriptureView defaultView;

		protected ViewSourceBase(bool includeStandardViews, List<string> resourcePaths,
			List<string> directories, params ScriptureView[] extraViews)
		{
			this.resourcePaths = resourcePaths;
			// The caller's list itself is changed, and the standard prefix is appended, so it is
			// searched after any prefixes the caller passed.
			if (includeStandardViews)
			{
				// This has always been the assembly namespace, but being assembly-agnostic we need it here.
				resourcePaths.Add("Paratext.InternalShared.ScriptureViews.");
			}
			this.directories = directories;
			// The params array is copied into a new list, so later changes to the array do not
			// affect lookups.
			this.extraViews = new List<ScriptureView>(extraViews);
		}

		/// <summary>
		/// Name of the default view where StandardView.css is not found.
		/// </summary>
		protected abstract string DefaultViewName { get; }

		private ScriptureView DefaultView
		{
			get
			{

				if (defaultView == null)
				{
					// GetViewByName returns null rather than the fallback when asked for the
					// default name itself, so this lookup does not end up returning its own
					// fallback.
					defaultView = GetViewByName(DefaultViewName);
				}
				return defaultView;
			}
		}

		/// <returns>list of the names of all views</returns>
		public List<string> GetAllViewNames()
		{
			var viewList = new List<string>();
			// Names taken from files come first, followed by the names of the extra views.
			viewList.AddRange(GetViewNamesFromFileList(GetFileList()));
			viewList.AddRange(extraViews.Select(view => view.Name));
			return viewList;
		}

		/// <returns>Enumerable of all views found in resourcePaths and directories</returns>
		public IEnumerable<ScriptureView> GetAllViews()
		{
			// Each name is resolved through the cache, so this also builds any views not yet
			// created; OrderBy is stable, so views with equal DisplayOrder keep their listing
			// order.
			return GetAllViewNames().Select(GetViewByName).ToList().OrderBy(v => v.Settings.DisplayOrder).ToList();
		}

		/// <summary>
		/// This returns an instance of a view file based on its name
		/// </summary>
		/// <param name="name">The name of the view file</param>
		/// <returns>Returns a view file based on its name. If the view is not found, null is returned.</returns>
		public ScriptureView GetViewByName(string name)
		{
			ScriptureView view;
			lock (_cachedViewsLock)
			{
				// A null result is cached too, so a name with no files is never searched again;
				// extra views and the default fallback are checked after the cache.
				if (!cachedViews.TryGetValue(name, out view))
					cachedViews[name] = view = CreateByName(name);
			}

			if (view != null)
				return view;

			foreach (ScriptureView v in extraViews)
			{
				if (v.Name == name)
					return v;
			}

			// Unknown names get the default view, but the default's own name yields null.
			return name == DefaultViewName ? null : DefaultView;
		}

		/// <summary>
		/// This returns a stream to the file based on its name. The file can be a resource or it can be a file.
		/// </summary>
		/// <param name="name">Name of the file to get a stream to.</param>
		/// <returns>A stream to the file. If a stream couldn't be created, null is returned.</returns>
		public Stream GetFileStream(string name)
		{
			// The first match wins, and every resource prefix is tried before any directory.
			foreach (string path in resourcePaths)
			{
				Stream stream = GetResourceStream(path, name);
				if (stream != null)
					return stream;
			}
			foreach (string dir in directories)
			{
				var stream = GetFileStream(dir, name);
				if (stream != null)
					return stream;
			}
			return null;
		}

		/// <summary>
		/// This method uses GetFileStream to get the contents of the file as a string.
		/// </summary>
		/// <param name="name">Name of the file to load.</param>
		/// <returns>The files content in a string. If the file couldn't be loaded null is returned.</returns>
		public string LoadFile(string name)
		{
			Stream stream = GetFileStream(name);
			if (stream == null)
				return null;
			// Disposing the reader also closes the stream returned by GetFileStream.
			using (var reader = new StreamReader(stream))
				return reader.ReadToEnd();
		}

		public string ProcessImports(string css)
		{
			if (css == null || css.Length == 0)
				return css;
			// Matches are taken from the original text, so @import lines inside inlined files are
			// not expanded, and an import whose file cannot be loaded is left as it is.
			Regex importMatcher = new Regex(@"@import ""(.*)"";");
			for (Match match = importMatcher.Match(css); match.Success; match = match.NextMatch())
			{
				string matchedImport = match.Groups[0].Value;
				string importedFile = match.Groups[1].Value;
				string importedCss = LoadFile(importedFile);
				if (importedCss != null)
					css = css.Replace(matchedImport, importedCss);
			}
			return css;
		}

		private ScriptureView CreateByName(string name)
		{
			string xsltForward = LoadFile(name + ".xslt");
			string xsltReverse = LoadFile(name + "-Reverse.xslt");
			string css = ProcessImports(LoadFile(name + ".css"));
			string settings = LoadFile(name + ".xml");

			// The criteria to not be a usable view
			if (xsltForward == null && css == null && settings == null)
				return null;

			ScriptureViewSettings setting = Memento.FromXmlString<ScriptureViewSettings>(settings);

			// Only when both transforms are missing does the view borrow both from the default
			// view; a view with just one of them keeps it as is.
			if (xsltForward == null && xsltReverse == null)
			{
				if (DefaultView == null)
					return null;
				xsltForward = DefaultView.XsltForward;
				xsltReverse = DefaultView.XsltReverse;
			}

			// The resolver is bound to this source so the view's XSLT can pull in other files
			// through "view" URIs.
			return new ScriptureView(name, xsltForward, xsltReverse, css,  setting)
				{XmlResolver = new ScriptureViewXmlResolver(this), ViewSource = this};
		}

		private List<string> GetFileList()
		{
			var fileList = new List<string>();
			// Resource names are cut down to the part after the matching prefix, while directory
			// entries keep their full paths until GetViewNamesFromFileList strips them.
			foreach (var name in Assembly.GetExecutingAssembly().GetManifestResourceNames())
				foreach (var path in resourcePaths)
					if (name.StartsWith(path, StringComparison.Ordinal))
						fileList.Add(name.Substring(path.Length));
			foreach (var dir in directories.Where(Directory.Exists))
				fileList.AddRange(Directory.GetFiles(dir));
			return fileList;
		}

		private static List<string> GetViewNamesFromFileList(List<string> fileNames)
		{
			var names = new List<string>();
			foreach (string fileName in fileNames)
			{
				// Reverse transforms and template files never name a view, and only .css or .xml
				// files do; for example, Standard.css and Standard.xml together give "Standard"
				// once, while an .xslt file alone lists nothing.
				if (fileName.Contains("-Reverse") || fileName.Contains(".template."))
					continue;
				string name = Path.GetFileNameWithoutExtension(fileName);
				if (names.Contains(name))
					continue;
				if (fileName.EndsWith(".css", StringComparison.Ordinal) || fileName.EndsWith(".xml", StringComparison.Ordinal))
					names.Add(name);
			}
			return names;
		}

		private static Stream GetResourceStream(string path, string name)
		{
			// A resource that does not exist makes GetManifestResourceStream return null; a
			// FileNotFoundException is also turned into null.
			try { return Assembly.GetExecutingAssembly().GetManifestResourceStream(path + name); }
			catch (FileNotFoundException) { return null; }
		}

		/// <summary>
		/// The file is opened read-only, and the caller owns the returned stream and must dispose
		/// it.
		/// </summary>
		private static Stream GetFileStream(string path, string name) => !File.Exists(Path.Combine(path, name))
				? null : new FileStream(Path.Combine(path, name), FileMode.Open, FileAccess.Read);
	}
}
