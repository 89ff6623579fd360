/*
 * Adapts a plugin-supplied annotation source to the editor's AnnotationSource interface. The
 * Checked state of a menu item serves as the Enabled flag, and toggling it raises
 * AnnotationsChanged with null. Setting Project binds the plugin source for that project and
 * forwards its change events with the project's ScrText. When enabled, the USFM overload of
 * GetAnnotations asks the plugin for annotations and wraps each one, turning those with no
 * selected text and no icon into an error annotation. Project must be set before GetAnnotations,
 * GetCss or MaintainSelectionsOnWordBoundaries are used, since they dereference pluginSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.Plugins;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.PluginInterfaces;

namespace Paratext.Base.Plugins
{
	public class PluginAnnotationSource : AnnotationSource
	{
		// Retrieves plugin annotation source from the project
		private readonly Func<IProject, IPluginAnnotationSource> getSource;

		/// <summary>
		/// Its Checked state is the only storage behind Enabled, so the flag and the menu cannot
		/// disagree.
		/// </summary>
		private readonly ToolStripMenuItem associatedMenuItem;

		// Plugin-specific annotation source
		private IPluginAnnotationSource pluginSource;

		// ScrText retrieved from provided project. Used for notifying consumers of changes
		private ScrText scrText;

		public PluginAnnotationSource(
			Func<IProject, IPluginAnnotationSource> getSource,
			ToolStripMenuItem associatedMenuItem,
			string mementoId)
		{
			this.getSource = getSource;
			this.associatedMenuItem = associatedMenuItem;
			MementoId = mementoId;

			// Toggling the associated menu item toggles whether annotations are shown
			associatedMenuItem.CheckedChanged += (s, a) =>
			{
				Enabled = associatedMenuItem.Checked;
				// Passes null rather than a ScrText, unlike the plugin-driven path in
				// PluginSource_AnnotationsChanged.
				AnnotationsChanged?.Invoke(this, new AnnotationsChangedEventArgs(null));
			};
		}

		public IProject Project
		{
			set
			{
				// Unsubscribing the previous source first stops a reassigned project from leaving
				// the old plugin's events wired to this object.
				if (pluginSource != null)
				{
					pluginSource.AnnotationsChanged -= PluginSource_AnnotationsChanged;
				}
				scrText = value.Convert();
				pluginSource = getSource(value);
				if (pluginSource == null)
				{
					throw new ParatextPluginException(new NullReferenceException(
						$"PluginAnnotationSource from plugin for project {scrText} was null"));
				}
				pluginSource.AnnotationsChanged += PluginSource_AnnotationsChanged;
			}
		}

		public string MementoId { get; }

		public bool Enabled
		{
			get => associatedMenuItem.Checked;
			set => associatedMenuItem.Checked = value;
		}

		public event EventHandler<AnnotationsChangedEventArgs> AnnotationsChanged;

		public void AssignVerses(ScrText scrText, List<SIL.Scripture.VerseRef> verses, object source)
		{
			// Intentionally blank
		}

		public IEnumerable<Annotation> GetAnnotations(ScrText scrText, SIL.Scripture.VerseRef verseRef)
		{
			// Intentionally blank
			return null;
		}

		public IEnumerable<Annotation> GetAnnotations(
			ScrText scrText, SIL.Scripture.VerseRef verseRef, string usfm)
		{
			if (!Enabled)
			{
				return Enumerable.Empty<Annotation>();
			}

			// A null result from the plugin becomes an empty sequence. Because Select is deferred,
			// the exceptions WrapAnnotation throws for a null annotation or selection surface only
			// when the caller enumerates.
			return pluginSource.GetAnnotations(verseRef.Convert(), usfm)
				?.Select(WrapAnnotation) ?? Enumerable.Empty<Annotation>();
		}

		public string GetCss(double zoom)
		{
			var sb = new System.Text.StringBuilder();
			// Each style becomes one rule prefixed with .annot_, and rules are joined by single
			// spaces; for example, name x with css {color:red} gives .annot_x{color:red}.
			foreach (var style in pluginSource.GetStyleInfo(zoom))
			{
				if (sb.Length > 0)
				{
					sb.Append(' ');
				}

				// No checks that CSS is valid is done here. Invalid CSS will result in strange UI displays or
				// may cause annotations not to appear. It may also cause Paratext to hang when running
				// on .NET 4.8.
				sb.Append(".annot_").Append(style.Name).Append(style.Css);
			}

			return sb.ToString();
		}

		public bool MaintainSelectionsOnWordBoundaries
			=> pluginSource.MaintainSelectionsOnWordBoundaries;

		public bool AdjustForDuplicateSpaces => false;
		public bool AllowAtEndOfEditableText => false;

		private void PluginSource_AnnotationsChanged(object sender, EventArgs e)
		{
			AnnotationsChanged?.Invoke(this, new AnnotationsChangedEventArgs(scrText));
		}

		private Annotation WrapAnnotation(IPluginAnnotation annotation)
		{
			if (annotation == null)
			{
				throw new ParatextPluginException(new ArgumentNullException(
					nameof(annotation), "This is caused by implementation of GetAnnotations including a null" +
					                    " annotation object."));
			}

			if (annotation.ScriptureSelection == null)
			{
				throw new ParatextPluginException(new NullReferenceException(
					"An annotation must have a Scripture selection."));
			}

			// An annotation with neither selected text nor an icon is replaced by an error
			// annotation instead of being wrapped.
			if (string.IsNullOrEmpty(annotation.ScriptureSelection.SelectedText) &&
			    string.IsNullOrEmpty(annotation.Icon))
			{
				return new ZeroLengthErrorAnnotation(annotation, pluginSource);
			}

			return new PluginAnnotation(annotation);
		}

		/// <summary>
		/// Shown in place of an annotation that has neither text nor icon. It displays the theme's
		/// missing image with a hover message naming the plugin.
		/// </summary>
		private sealed class ZeroLengthErrorAnnotation : Annotation
		{
			private readonly string pluginName;

			public ZeroLengthErrorAnnotation(IPluginAnnotation annotation, IPluginObject pluginObj)
			{
				ScriptureSelection = annotation.ScriptureSelection.Convert();
				// Falls back to Unknown when the plugin manager finds no plugin owning the source
				// object.
				pluginName = PluginManager.Default.GetPluginForObj(pluginObj)?.Name ?? "Unknown";
			}

			public ScriptureSelection ScriptureSelection { get; }

			public ScriptureSelection RecalculatedScriptureSelection { get; set; }

			public string Style => "";

			public string Icon => PtxUtils.UriHelper.CreateAbsoluteUri(
				Paratext.Data.Themes.Theme.Current.GetImagePath("missing")).ToString();

			public string HoverText =>
				string.Format(NetLoc.Localizer.Str("PluginAnnotationSource_1",
						"ERROR: The plugin '{0}' created a zero-length annotation without an icon."),
					pluginName);

			public bool Click(
				int button, bool onIcon, object control, PtxUtils.Coordinates point)
			{
				// Returns false for every click, so this error annotation handles no button.
				return false;
			}
		}
	}
}
