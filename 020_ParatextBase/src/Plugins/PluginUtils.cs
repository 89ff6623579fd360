using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Paratext.Data;
using Paratext.Data.Feedback;
using Paratext.Data.Find;
using Paratext.Data.ProblemReporter;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Terms;
using Paratext.Data.Users;
using Paratext.PluginInterfaces;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using JetBrains.Annotations;
using SIL.Scripture;

namespace Paratext.Base.Plugins
{
	public static class PluginUtils
	{
		public const string pluginMenuNamePrefix = @"pluginMenuItem";

		internal static IKeyboardHelper KeyboardHelper { get; private set; }
		internal static IPluginInfoProvider PluginInfoProvider { get; private set; }
		internal static Func<ScrText, Paratext.Data.Plugins.ICommentManager> GetCommentManager { get; private set; }
		internal static Func<ScrText, IRenderingsGuesser> RenderingsGuesserFactory { get; private set; }
		internal static Func<ScrStylesheet, List<IMarkerInfo>> GetMarkerInfo { get; private set; }

		/// <summary>
		/// Gives the plug-in system what it takes from the program: keyboards, the installed plug-ins, the notes of a
		/// project, the guesser of term renderings (null: none) and the marker information of a stylesheet.
		/// </summary>
		public static void InitializePluginSystem(IKeyboardHelper keyboardHelper, IPluginInfoProvider pluginInfoProvider,
			Func<ScrText, Paratext.Data.Plugins.ICommentManager> getCommentManager,
			Func<ScrText, IRenderingsGuesser> renderingsGuesserFactory,
			Func<ScrStylesheet, List<IMarkerInfo>> getMarkerInfo)
		{
			KeyboardHelper = keyboardHelper;
			PluginInfoProvider = pluginInfoProvider;
			GetCommentManager = getCommentManager;
			RenderingsGuesserFactory = renderingsGuesserFactory;
			GetMarkerInfo = getMarkerInfo;
		}

		/// <summary>The project as plug-ins see it (null for no project)</summary>
		public static IProject Convert(this ScrText scrText)
		{
			return scrText == null ? null : new ProjectWrapper(scrText);
		}

		/// <summary>The reference as plug-ins see it</summary>
		public static IVerseRef Convert(this VerseRef verseRef)
		{
			return new VerseRefWrapper(verseRef);
		}

		/// <summary>The selection as plug-ins see it</summary>
		public static IScriptureTextSelection Convert(this ScriptureSelection selection)
		{
			return new ScriptureSelectionWrapper(selection);
		}

		/// <summary>The term as plug-ins see it</summary>
		public static IBiblicalTerm Convert(this Term term)
		{
			return new BiblicalTermWrapper(term);
		}

		/// <summary>
		/// Gets the full path of the dll containing a plugin
		/// </summary>
		public static string GetPluginPath(this IPluginObject pluginObj)
		{
			return pluginObj.GetType().Assembly.Location;
		}

		/// <summary>
		/// Gets the name of the plugins folder.
		/// </summary>
		public const string pluginFolderName = @"plugins";

		/// <summary>
		/// Gets the full path of the folder containing a plugin
		/// </summary>
		public static string GetPluginFolder(this IPluginObject pluginObj)
		{
			return Path.GetDirectoryName(pluginObj.GetPluginPath());
		}

		/// <summary>
		/// Gets the name of the plugin, guarding against exceptions.
		/// </summary>
		[CanBeNull]
		public static string GetBestUiName(this IParatextPlugin plugin)
		{
			// A plugin whose Name getter throws or returns null falls back to the CLR type name.
			// Because of that fallback the result is not actually null in practice.
			return IgnorePluginCallbackErrors(() => plugin.Name) ?? plugin.GetType().Name;
		}

		/// <summary>
		/// Gets the version of the plugin, guarding against exceptions.
		/// </summary>
		public static string GetBestUiVersion(this IParatextPlugin plugin)
		{
			// Fallbacks are tried in order: the VersionString property, then the Version property,
			// then the assembly version. If plugin.Version is null, the second call throws inside
			// the guard, gets reported, and falls through to the assembly version.
			return IgnorePluginCallbackErrors(() => plugin.VersionString) ??
				IgnorePluginCallbackErrors(() => plugin.Version.ToString()) ??
				plugin.GetType().Assembly.GetName().Version.ToString();
		}

		/// <summary>
		/// Gets a description of the plugins, guarding against exceptions.
		/// </summary>
		[NotNull]
		public static string GetBestDescription(this IParatextPlugin plugin)
		{
			// The description is always requested in "en". The assembly description attribute and
			// then an empty string are the fallbacks, so this method never returns null.
			return IgnorePluginCallbackErrors(() => plugin.GetDescription("en")) ??
				plugin.GetType().Assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute)).OfType<AssemblyDescriptionAttribute>().FirstOrDefault()?.Description ??
				"";
		}

		/// <summary>
		/// Invokes a function that uses a plugin, and ignoring any errors if they are thrown from plugin code.
		/// If an error is ignored it is still reported to Paratext for debugging.
		/// </summary>
		[CanBeNull]
		public static T IgnorePluginCallbackErrors<T>(Func<T> function)
		{
			try
			{
				// Any exception is caught, even ones that did not come from plugin code. The
				// caller gets default(T) instead, which is null for reference types and zero or
				// false for value types.
				return function();
			}
			catch (Exception e)
			{
				Trace.TraceWarning("### Reported plugin call-back error:\n{0}\n", e);
				ErrorReporter.Default.ReportException(e);
			}
			return default(T);
		}

		/// <summary>
		/// Invokes an action that uses a plugin, and ignores any errors if they are thrown from plugin code.
		/// If an error is ignored it is still reported to Paratext for debugging.
		/// </summary>
		public static void IgnorePluginCallbackErrors(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Trace.TraceWarning("### Reported plugin call-back error:\n{0}\n", e);
				ErrorReporter.Default.ReportException(e);
			}
		}

		/// <summary>
		/// Determines whether the exception is from a plugin, and if so returns the handler associated
		/// with the plugin (which may be <c>null</c>).
		/// </summary>
		/// <param name="exception">The exception.</param>
		/// <param name="errorHandler">The handler for the exception. If there is none this is <c>null</c></param>
		/// <returns><c>true</c> if the exception is from a plugin; otherwise <c>false</c></returns>
		public static bool IsPluginException(Exception exception, out IPluginErrorHandler errorHandler)
		{
			bool pluginException = exception is ParatextPluginException;
			errorHandler = null;
			if (PluginManager.Default == null)
				return false;
			// The exception's own stack trace is walked, not the current one, so the frames show
			// where the error was thrown rather than where it is being handled.
			var stackTrace = new StackTrace(exception);
			var frames = stackTrace.GetFrames();
			if (frames == null)
				return false;
			// The folders are copied into a list once, so the check inside the loop does not
			// enumerate the source again for every frame.
			var pluginFolders = PluginManager.Default.FoldersWithPlugins.ToList();
			foreach (var frame in frames)
			{
				var assembly = frame.GetMethod().DeclaringType?.Assembly;
				if (assembly == null)
					continue;
				// When the exception is not a ParatextPluginException, the first frame that
				// belongs to a Paratext assembly settles it as a host error. Frames are innermost
				// first, so an error thrown inside Paratext code that a plugin called is not
				// blamed on the plugin.
				if (!pluginException)
				{
					string assemblyName = assembly.GetName().Name;
					if (assemblyName == "Paratext" || assemblyName == "ParatextBase" || assemblyName == "ParatextData")
						return false; // Not a plugin exception if this came from Paratext code
				}
				// Reading Location can throw for dynamic assemblies, and it can be empty for them.
				// An empty string then matches no plugin folder, so the frame is skipped.
				string assemblyLoc = ErrorUtils.IgnoreErrors("Dynamic assemblies can fail", () => assembly.Location) ?? "";
				// The match is a case-insensitive substring test on the assembly path, so an
				// assembly in any subfolder of a plugin folder also counts.
				if (pluginFolders.Any(f => assemblyLoc.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0))
				{
					errorHandler = PluginManager.Default.GetPluginErrorHandler(assemblyLoc);
					return true;
				}
			}
			// If no frame matched, the exception type alone decides the result, and errorHandler
			// stays null.
			return pluginException;
		}

		/// <summary>
		/// Walks the stacktrace to find the first assembly that is somewhere in a plugin folder,
		/// and returns the corresponding plugin. If no such assembly is found, returns <c>null</c>.
		/// </summary>
		[CanBeNull]
		public static IParatextPlugin GetPluginFromStacktrace()
		{
			if (PluginManager.Default == null)
				return null;
			// This stack trace belongs to the current call, so the result depends on who is
			// calling now and not on an exception.
			var stackTrace = new StackTrace();
			var frames = stackTrace.GetFrames();
			if (frames == null)
				return null;
			var pluginFolders = PluginManager.Default.FoldersWithPlugins.ToList();
			foreach (var frame in frames)
			{
				var assembly = frame.GetMethod().DeclaringType?.Assembly;
				if (assembly == null)
					continue;
				string assemblyName = assembly.GetName().Name;
				// Skip current assembly, and also Paratext or ParatextData, in case a plugin somehow takes recursive control, but the plugin may be a wrapper around Paratext somehow.
				if (assemblyName == "Paratext" || assemblyName == "ParatextBase" || assemblyName == "ParatextData")
					continue;
				string assemblyLoc = ErrorUtils.IgnoreErrors("Dynamic assemblies can fail", () => assembly.Location) ?? "";
				if (pluginFolders.Any(f => assemblyLoc.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0))
				{
					var plugin = PluginManager.Default.GetPluginFromAssembly(assemblyLoc);
					// An assembly inside a plugin folder that the manager does not map to a plugin
					// is passed over, and the walk goes on to outer frames.
					if (plugin != null)
						return plugin;
				}
			}
			return null;
		}

		/// <summary>
		/// If a path is fully rooted (starts with a drive letter or UNC path), then it is returned unmodified.
		/// Otherwise, the returned path is the path relative to the plugin folder of the specified plugin.
		/// Returns null if the path provided is empty or not valid.</summary>
		[CanBeNull]
		public static string GetRootedPath(this IPluginObject pluginObj, string path)
		{
			if (String.IsNullOrEmpty(path))
				return null;

			// The call is guarded because Path.Combine and Path.IsPathRooted throw on invalid path
			// characters, which makes the result null. For example, "data\x.txt" becomes "<plugin
			// folder>\data\x.txt".
			return IgnorePluginCallbackErrors(() => Path.IsPathRooted(path) ? path : Path.Combine(pluginObj.GetPluginFolder(), path));
		}

		/// <summary>
		/// Generates a unique ID for a plugin menu.
		/// </summary>
		/// <returns>A string unique to this run of Paratext</returns>
		public static string GenerateMenuName()
		{
			// Appending a new Guid keeps the name unique, and the fixed prefix lets
			// IsPluginMenuItem recognise the item later.
			return pluginMenuNamePrefix + Guid.NewGuid();
		}

		/// <summary>
		/// Return whether the item is a plugin menu item generated by <see cref="GenerateMenuName"/>
		/// </summary>
		public static bool IsPluginMenuItem(this ToolStripItem item)
		{
			// The ordinal prefix test treats items with a null Name as not belonging to a plugin.
			return item.Name?.StartsWith(pluginMenuNamePrefix, StringComparison.Ordinal) ?? false;
		}

		public static StandardScrVersType Convert(this ScrVersType type)
		{
			switch (type)
			{
				case ScrVersType.Unknown:
					return StandardScrVersType.Unknown;
				case ScrVersType.Original:
					return StandardScrVersType.Original;
				case ScrVersType.Septuagint:
					return StandardScrVersType.Septuagint;
				case ScrVersType.Vulgate:
					return StandardScrVersType.Vulgate;
				case ScrVersType.English:
					return StandardScrVersType.English;
				case ScrVersType.RussianProtestant:
					return StandardScrVersType.RussianProtestant;
				case ScrVersType.RussianOrthodox:
					return StandardScrVersType.RussianOrthodox;
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		public static ScrVersType Convert(this StandardScrVersType type)
		{
			switch (type)
			{
				case StandardScrVersType.Unknown:
					return ScrVersType.Unknown;
				case StandardScrVersType.Original:
					return ScrVersType.Original;
				case StandardScrVersType.Septuagint:
					return ScrVersType.Septuagint;
				case StandardScrVersType.Vulgate:
					return ScrVersType.Vulgate;
				case StandardScrVersType.English:
					return ScrVersType.English;
				case StandardScrVersType.RussianProtestant:
					return ScrVersType.RussianProtestant;
				case StandardScrVersType.RussianOrthodox:
					return ScrVersType.RussianOrthodox;
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		public static DataType Convert(this Enum<PermissionType> permission)
		{
			// Enum<PermissionType> is compared value by value instead of switched on. Any
			// unmatched permission maps to Renderings, so a round trip
			// through the DataType conversion below is not always lossless.
			if (permission == PermissionType.Spellings)
				return DataType.Spelling;
			if (permission == PermissionType.TermsList)
				return DataType.BiblicalTerms;
			if (permission == PermissionType.Progress)
				return DataType.Progress;
			if (permission == PermissionType.Renderings)
				return DataType.Renderings;
			if (permission == PermissionType.Passages)
				return DataType.Passages;
			return DataType.Renderings;
		}

		public static Enum<PermissionType> Convert(this DataType type)
		{
			switch (type)
			{
				case DataType.Spelling:
					return PermissionType.Spellings;
				case DataType.Renderings:
					return PermissionType.Renderings;
				case DataType.BiblicalTerms:
					return PermissionType.TermsList;
				case DataType.Passages:
					return PermissionType.Passages;
				case DataType.Progress:
					return PermissionType.Progress;
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		public static SyncReferenceGroup Convert(this Enum<ScrollGroup> group)
		{
			// Unmatched groups map to None instead of throwing, unlike the reverse conversion.
			if (group == ScrollGroup.A)
				return SyncReferenceGroup.A;
			if (group == ScrollGroup.B)
				return SyncReferenceGroup.B;
			if (group == ScrollGroup.C)
				return SyncReferenceGroup.C;
			if (group == ScrollGroup.D)
				return SyncReferenceGroup.D;
			if (group == ScrollGroup.E)
				return SyncReferenceGroup.E;
			return SyncReferenceGroup.None;
		}

		public static Enum<ScrollGroup> Convert(this SyncReferenceGroup group)
		{
			switch (group)
			{
				case SyncReferenceGroup.A:
					return ScrollGroup.A;
				case SyncReferenceGroup.B:
					return ScrollGroup.B;
				case SyncReferenceGroup.C:
					return ScrollGroup.C;
				case SyncReferenceGroup.D:
					return ScrollGroup.D;
				case SyncReferenceGroup.E:
					return ScrollGroup.E;
				case SyncReferenceGroup.None:
					return ScrollGroup.None;
				default:
					// The error is wrapped in ParatextPluginException, which IsPluginException
					// treats as a plugin error regardless of the stack.
					throw new ParatextPluginException(new ArgumentOutOfRangeException(nameof(group), group, null));
			}
		}

		public static BookNameSource Convert(this BookNameType nameType)
		{
			switch (nameType)
			{
				case BookNameType.Custom:
					return BookNameSource.Custom;
				case BookNameType.Standard:
					return BookNameSource.Standard;
				case BookNameType.Long:
					return BookNameSource.Long;
				default:
					throw new ArgumentOutOfRangeException(nameof(nameType), nameType, null);
			}
		}

		public static BookNameType Convert(this BookNameSource nameSource)
		{
			switch (nameSource)
			{
				case BookNameSource.Custom:
					return BookNameType.Custom;
				case BookNameSource.Standard:
					return BookNameType.Standard;
				case BookNameSource.Long:
					return BookNameType.Long;
				default:
					throw new ArgumentOutOfRangeException(nameof(nameSource), nameSource, null);
			}
		}

		public static BiblicalTermsListType Convert(this BiblicalTermListType type)
		{
			switch (type)
			{
				case BiblicalTermListType.Major:
					return BiblicalTermsListType.Major;
				case BiblicalTermListType.All:
					return BiblicalTermsListType.All;
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		/// <summary>
		/// Converts a plugin render selection into an actual selection.
		/// </summary>
		public static ScriptureSelection Convert(this IScriptureTextSelection selection)
		{
			var start = selection.VerseRefStart.Convert();
			var end = selection.VerseRefEnd.Convert();
			return new ScriptureSelection(start, end, selection.SelectedText, selection.Offset, selection.BeforeContext, selection.AfterContext);
		}

		public static ScrVers Convert(this IVersification versification)
		{
			// A wrapper hands back the exact ScrVers it holds, including any customization.
			if (versification is VersificationWrapper versificationWrapper)
				return versificationWrapper.Versification;

			// For plugin-supplied versifications, only non-customized ones are rebuilt, by
			// matching the enum name. Customized or unmatched versifications give null.
			if (!versification.IsCustomized)
			{
				if (Enum.TryParse(versification.Type.ToString(), out ScrVersType scrVersType))
					return new ScrVers(scrVersType);
			}
			return null;
		}

		/// <summary>
		/// Converts from one Pt verse ref representation to an internal Pt verse ref.
		/// </summary>
		/// <exception cref="ParatextPluginException">If the reference is invalid either due to an exception or to a status of being invalid</exception>
		public static SIL.Scripture.VerseRef Convert(this IVerseRef reference)
		{
			if (reference == null)
				throw new ParatextPluginException(new ArgumentNullException(nameof(reference)));
			SIL.Scripture.VerseRef verseRef;
			if (reference is VerseRefWrapper rwr)
			{
				verseRef = rwr.Reference;
			}
			else
			{
				// A null result from the versification conversion falls back to English, so the
				// BBBCCCVVV number is read under English versification.
				var versification = reference.Versification.Convert() ?? ScrVers.English;
				verseRef = new SIL.Scripture.VerseRef(reference.BBBCCCVVV, versification);
			}

			switch (verseRef.ValidStatus)
			{
				case SIL.Scripture.VerseRef.ValidStatusType.Valid:
					break;
				// A reference that is out of range for the versification is still accepted as long
				// as the book number is a real canon book (1 to Canon.LastBook). Only other
				// invalid statuses throw.
				case SIL.Scripture.VerseRef.ValidStatusType.OutOfRange when verseRef.BookNum > 0 && verseRef.BookNum <= Canon.LastBook:
					break;
				default:
					throw new ParatextPluginException(new ArgumentException($"Reference is invalid: {verseRef}"));
			}
			return verseRef;
		}

		/// <summary>
		/// Converts from a plugin projects to an internal ScrText.
		/// </summary>
		/// <exception cref="ParatextPluginException">If the project is from a plugin datasource, is invalid or null.</exception>
		public static ScrText Convert(this IReadOnlyProject project)
		{
			if (project == null)
				throw new ParatextPluginException(new ArgumentNullException(nameof(project)));
			// Only projects created by the host, as ProjectWrapper, can be converted. A plugin's
			// own IReadOnlyProject implementation is rejected.
			if (!(project is ProjectWrapper pw))
				throw new ParatextPluginException(new ArgumentException("Unexpected type of project " + project.GetType()));
			return pw.ScrText;
		}

		/// <summary>
		/// Converts from a plugin Biblical Term list to internal structure
		/// </summary>
		/// <exception cref="ParatextPluginException">If the list is invalid or null.</exception>
		public static BiblicalTerms Convert(this IBiblicalTermList btList)
		{
			if (btList == null)
				throw new ParatextPluginException(new ArgumentNullException(nameof(btList)));
			if (!(btList is BiblicalTermListWrapper pw))
				throw new ParatextPluginException(new ArgumentException("Unexpected type of Biblical Term list " + btList.GetType()));
			return pw.TermsList;
		}

		/// <summary>
		/// Converts from a plugin Biblical Term to internal structure
		/// </summary>
		/// <exception cref="ParatextPluginException">If the term is invalid or null.</exception>
		public static Term Convert(this IBiblicalTerm term)
		{
			if (term == null)
				throw new ParatextPluginException(new ArgumentNullException(nameof(term)));
			if (!(term is BiblicalTermWrapper pw))
				throw new ParatextPluginException(new ArgumentException("Unexpected type of Biblical Term " + term.GetType()));
			return pw.Term;
		}

		internal static WriteLockWrapper Convert(this IWriteLock writeLock)
		{
			if (writeLock == null)
				throw new ParatextPluginException(new ArgumentNullException(nameof(writeLock)));
			if (!(writeLock is WriteLockWrapper wlw))
				throw new ParatextPluginException(new ArgumentException("Unexpected type of writeLock " + writeLock.GetType()));
			// The lock must still be active before it is handed back. The check is left to
			// VerifyActive.
			wlw.VerifyActive();
			return wlw;
		}

		public static VerseListItemType Convert(this SeverityLevel severity)
		{
			switch (severity)
			{
				case SeverityLevel.Warning:
					return VerseListItemType.Warning;
				case SeverityLevel.Error:
					return VerseListItemType.Error;
				case SeverityLevel.Comment:
					return VerseListItemType.Note;
				default:
					throw new ArgumentOutOfRangeException(nameof(severity), severity, null);
			}
		}

		public static SeverityLevel Convert(this VerseListItemType severity)
		{
			switch (severity)
			{
				case VerseListItemType.Warning:
					return SeverityLevel.Warning;
				case VerseListItemType.Error:
					return SeverityLevel.Error;
				case VerseListItemType.Note:
					return SeverityLevel.Comment;
				case VerseListItemType.Verse:
					// A Verse item has no severity of its own and is reported as a Comment.
					return SeverityLevel.Comment; // Should not happen
				default:
					throw new ArgumentOutOfRangeException(nameof(severity), severity, null);
			}
		}

		public static MarkerType Convert(this UsfmTokenType type)
		{
			switch (type)
			{
				case UsfmTokenType.Book:
					return MarkerType.Book;
				case UsfmTokenType.Chapter:
					return MarkerType.Chapter;
				case UsfmTokenType.Verse:
					return MarkerType.Verse;
				case UsfmTokenType.Character:
					return MarkerType.Character;
				case UsfmTokenType.End:
					return MarkerType.End;
				case UsfmTokenType.Milestone:
					return MarkerType.Milestone;
				case UsfmTokenType.MilestoneEnd:
					return MarkerType.MilestoneEnd;
				case UsfmTokenType.Note:
					return MarkerType.Note;
				case UsfmTokenType.Paragraph:
					return MarkerType.Paragraph;
				case UsfmTokenType.Unknown:
					return MarkerType.Unknown;
				default:
					throw new NotImplementedException("Unknown or unsupported token type " + type);
			}
		}

		public static Justification Convert(this ScrJustificationType type)
		{
			switch (type)
			{
				case ScrJustificationType.scjLeft:
					return Justification.Left;
				case ScrJustificationType.scjRight:
					return Justification.Right;
				case ScrJustificationType.scjCenter:
					return Justification.Center;
				case ScrJustificationType.scjBoth:
					return Justification.Both;
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		public static UsfmTokenType Convert(this MarkerType type)
		{
			switch (type)
			{
				case MarkerType.Book:
					return UsfmTokenType.Book;
				case MarkerType.Chapter:
					return UsfmTokenType.Chapter;
				case MarkerType.Verse:
					return UsfmTokenType.Verse;
				case MarkerType.Character:
					return UsfmTokenType.Character;
				case MarkerType.End:
					return UsfmTokenType.End;
				case MarkerType.Milestone:
					return UsfmTokenType.Milestone;
				case MarkerType.MilestoneEnd:
					return UsfmTokenType.MilestoneEnd;
				case MarkerType.Note:
					return UsfmTokenType.Note;
				case MarkerType.Paragraph:
					return UsfmTokenType.Paragraph;
				case MarkerType.Unknown:
					return UsfmTokenType.Unknown;
				default:
					throw new NotImplementedException("Unknown token type " + type);
			}
		}

		public static Base.ParatextWindows.OpenWindowBehavior Convert(this OpenWindowBehavior openBehavior)
		{
			switch (openBehavior)
			{
				case OpenWindowBehavior.UseExisting:
					return Base.ParatextWindows.OpenWindowBehavior.UseExisting;
				case OpenWindowBehavior.ForceNew:
					return Base.ParatextWindows.OpenWindowBehavior.ForceNew;
				case OpenWindowBehavior.QuickReference:
					return Base.ParatextWindows.OpenWindowBehavior.QuickReference;
				default:
					throw new ArgumentOutOfRangeException(nameof(openBehavior), openBehavior, null);
			}
		}

		public static ScrText Convert(this SLTProject sltProject)
		{
			switch (sltProject)
			{
				case SLTProject.HebGrk:
					// These are fixed project short names. Get may return null or throw if the
					// project is not installed, depending on ScrTextCollection.
					return ScrTextCollection.Get("HEB/GRK");
				case SLTProject.LXXGrk:
					return ScrTextCollection.Get("LXX/GRK");
				case SLTProject.Syriac:
					return ScrTextCollection.Get("SYR");
				default:
					throw new ArgumentOutOfRangeException(nameof(sltProject), sltProject, null);
			}
		}

		public static ProjectNormalization Convert(this NormalizationType normalizationType)
		{
			switch (normalizationType)
			{
				case NormalizationType.Form_C:
					return ProjectNormalization.Form_C;
				case NormalizationType.Form_D:
					return ProjectNormalization.Form_D;
				case NormalizationType.Form_Unspecified:
					return ProjectNormalization.Form_Unspecified;
				default:
					throw new ArgumentOutOfRangeException(nameof(normalizationType), normalizationType, null);
			}
		}

		public static Enum<ProjectType> Convert(this NewProjectType type)
		{
			switch (type)
			{
				case NewProjectType.XmlResource:
					return ProjectType.XmlResource;
				case NewProjectType.XmlDictionary:
					return ProjectType.XmlDictionary;
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		/// <summary>
		/// Dynamically creates an xml data tree from an array of Comment or Rendering paragraphs
		/// </summary>
		public static XmlElement CreateXMLDocumentFromParagraphs(this IReadOnlyList<CommentParagraph> contentParagraphs)
		{
			// Create the XML data that holds the rendering or comment.
			var docXML = new XmlDocument();
			// The writer must be disposed before DocumentElement is read, because the appended
			// nodes are only committed to the document when the writer closes.
			using (var xmlWriter = docXML.CreateNavigator().AppendChild())
			{
				xmlWriter.WriteStartElement("Contents");
				foreach (var paragraph in contentParagraphs)
				{
					// A single paragraph is written straight under Contents with no p wrapper. Two
					// or more paragraphs each get their own p element.
					if (contentParagraphs.Count > 1)
						xmlWriter.WriteStartElement("p");

					foreach (var span in paragraph.Spans)
					{
						// Null spans are rejected as a plugin error rather than skipped. Any spans
						// already written stay in the partly built document when this throws.
						if (span == null)
							throw new ParatextPluginException(new NullReferenceException("Paragraph span cannot be null."));
						if (span.Language != null)
						{
							xmlWriter.WriteStartElement("language");
							xmlWriter.WriteAttributeString("name", span.Language.Id);
						}
						// The elements nest as language, then bold, then italic, and the end tags
						// below close them in reverse order. Changing either order would produce
						// badly formed XML.
						if ((span.Style & TextStyle.Bold) == TextStyle.Bold)
							xmlWriter.WriteStartElement("bold");
						if ((span.Style & TextStyle.Italic) == TextStyle.Italic)
							xmlWriter.WriteStartElement("italic");
						xmlWriter.WriteString(span.Text);
						if ((span.Style & TextStyle.Italic) == TextStyle.Italic)
							xmlWriter.WriteEndElement();
						if ((span.Style & TextStyle.Bold) == TextStyle.Bold)
							xmlWriter.WriteEndElement();
						if (span.Language != null)
							xmlWriter.WriteEndElement();
					}
					if (contentParagraphs.Count > 1)
						xmlWriter.WriteEndElement();
				}
				xmlWriter.WriteEndElement();
			}
			// An empty paragraph list still produces an empty Contents element.
			return docXML.DocumentElement;
		}
	}
}
