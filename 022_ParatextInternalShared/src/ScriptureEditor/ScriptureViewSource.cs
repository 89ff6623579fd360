/*
 * Supplies the application's single source of Scripture views, read from the embedded standard
 * views and a Views folder under the settings directory, and picks which view a project opens
 * with. The static constructor creates Instance only when a settings directory is known, so
 * otherwise Instance stays null. GetDefaultScriptureView looks up five named views on first use,
 * keeps them in fields, and then chooses among them by project kind and book.
 */
using System.Collections.Generic;
using System.IO;
using NetLoc;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.InternalShared.ScriptureEditor
{
	public sealed class ScriptureViewSource : ViewSourceBase
	{
		public static readonly ScriptureViewSource Instance;

		private ScriptureView defaultReadonlyScriptureView;
		private ScriptureView defaultEditableScriptureView;
		private ScriptureView defaultStudyBibleScriptureView;
		private ScriptureView defaultStudyBibleScriptureViewInAttachmentMode;
		private ScriptureView defaultModuleView;

		static ScriptureViewSource()
		{
			// A static constructor runs once, so if the settings directory is empty at that moment
			// Instance stays null for the rest of the process.
			if (string.IsNullOrEmpty(ScrTextCollection.SettingsDirectory))
				return;
			Instance = new ScriptureViewSource(new List<string> { Path.Combine(ScrTextCollection.SettingsDirectory, "Views") });
		}

		/// <summary>
		/// Passing true makes the base class append the standard views' resource prefix to the
		/// otherwise empty resource path list.
		/// </summary>
		private ScriptureViewSource(List<string> directories) : base(true, new List<string>(), directories) { }

		/// <summary>
		/// Name of the default view where StandardView.css is not found.
		/// </summary>
		protected override string DefaultViewName { get { return "Standard"; } }
		public ScriptureView GetDefaultScriptureView(ScrText scrText, VerseRef vref)
		{
			// All five views are fetched together, keyed on whether the editable one is still
			// null, so normally the lookups happen once per instance.
			if (defaultEditableScriptureView == null)
			{
				defaultEditableScriptureView = GetViewByName("Standard");
				defaultReadonlyScriptureView = GetViewByName("Formatted");
				defaultStudyBibleScriptureView = GetViewByName("Study Bible");
				defaultModuleView = GetViewByName("Standard Specification");
				defaultStudyBibleScriptureViewInAttachmentMode = GetViewByName("Study Bible Additions");
			}

			// The order of checks matters: Study Bible and Study Bible additions projects take
			// priority over module association, which takes priority over the editable or
			// read-only choice.
			if (scrText.Settings.IsStudyBible)
				return defaultStudyBibleScriptureView;

			if (scrText.Settings.IsStudyBibleAdditions)
				return defaultStudyBibleScriptureViewInAttachmentMode;

			// A default verse reference skips the module check, even when the project has module
			// associations.
			if (!vref.IsDefault && scrText.Settings.BibleModuleAssociations.GetAssociatedModule(vref.BookNum) != null)
				return defaultModuleView;

			return scrText.Settings.Editable ? defaultEditableScriptureView : defaultReadonlyScriptureView;
		}

		/// <summary>
		/// Finds all scriptureview LocKeys in the views and returns them in a list.
		/// </summary>
		[Localize]
		private static List<LocKey> FindScriptureViewLocKeys()
		{
			List<LocKey> locKeys = new List<LocKey>();
			foreach (ScriptureView view in Instance.GetAllViews())
			{
				// Only localize 'user-selectable' views, otherwise every character of every special view
				// ends up in a localized project file
				if (view.Settings.UserSelectable)
					locKeys.Add(view.NameLocKey);

				// XSLT keys are collected for every view, whether or not it is user-selectable.
				locKeys.AddRange(XsltExtensions.FindXsltLocKeys(view.XsltForward));
			}
			return locKeys;
		}
	}
}
