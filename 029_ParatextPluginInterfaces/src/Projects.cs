using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

namespace Paratext.PluginInterfaces
{
	/// <summary>A project of the program that a plug-in may read</summary>
	public interface IReadOnlyProject
	{
		/// <summary>The project's unique id (hexadecimal)</summary>
		string ID { get; }
	}

	/// <summary>A project of the program</summary>
	public interface IProject : IReadOnlyProject
	{
	}

	/// <summary>A user of the program</summary>
	public interface IUserInfo
	{
		string Name { get; }
	}

	/// <summary>A lock on project data a plug-in holds while it changes them; disposing releases it</summary>
	public interface IWriteLock : IDisposable
	{
		/// <summary>Tells the rest of the program about the changes made so far</summary>
		void SendNotifications();
	}

	/// <summary>The program's list window as plug-ins see it</summary>
	public interface IReferenceListWindow
	{
		event Action ListChanged;
		event Action SelectedItemChanged;
		event ItemDoubleClickedHandler ItemDoubleClicked;
		IProject Project { get; }
		IReadOnlyList<IReferenceListItem> DisplayedListItems { get; }
		IReadOnlyList<IReferenceListItem> AllListItems { get; }
		IReadOnlyList<IReferenceListItem> SelectedItems { get; set; }
		bool IsItemDenied(IReferenceListItem item);
		void Load(IProject project, string description, IReadOnlyList<IReferenceListItem> items, bool allowDeny,
			Action<IProgressInfo> rerun);
	}

	public delegate void ItemDoubleClickedHandler(IReferenceListWindow sender, IReferenceListItem item);

	/// <summary>An item of a reference list: a message at a Scripture selection</summary>
	public interface IReferenceListItem : IScriptureTextSelection
	{
		string Message { get; }
		string MessageId { get; }
		SeverityLevel Severity { get; }
	}

	/// <summary>The program's biblical terms tool as plug-ins see it</summary>
	public interface IBiblicalTermsWindow
	{
		event Action SelectedItemChanged;
		IReadOnlyList<IBiblicalTerm> SelectedItems { get; }
		IProject Project { get; }
		Task Load(IProject project, IBiblicalTerm termToSelect = null, IBiblicalTermList listToShow = null);
		Task LoadFilteredList(IProject project, IReadOnlyList<IBiblicalTerm> termsToInclude, IBiblicalTermList listToShow = null);
	}

	/// <summary>A biblical term</summary>
	public interface IBiblicalTerm : IEquatable<IBiblicalTerm>
	{
		string Lemma { get; }
		IReadOnlyList<IVerseRef> Occurrences { get; }
		string Gloss(string locale = null);
	}

	/// <summary>A list of biblical terms</summary>
	public interface IBiblicalTermList : IEnumerable<IBiblicalTerm>, IEquatable<IBiblicalTermList>
	{
		bool IsAvailable { get; }
		string LocalizedName { get; }
	}

	/// <summary>The renderings of a term in a project (or guesses of them)</summary>
	public interface IBiblicalTermRenderings
	{
		string TermLemma { get; }
		bool IsGuess { get; }
		IReadOnlyList<string> Renderings { get; }
	}

	/// <summary>Annotations a plug-in shows in a project's text</summary>
	public interface IPluginAnnotationSource : IPluginObject
	{
		event EventHandler AnnotationsChanged;
		bool MaintainSelectionsOnWordBoundaries { get; }
		IEnumerable<IPluginAnnotation> GetAnnotations(IVerseRef verseRef, string usfm);
		IEnumerable<IAnnotationStyle> GetStyleInfo(double zoom);
	}

	/// <summary>An annotation: a style (and icon) on a Scripture selection</summary>
	public interface IPluginAnnotation
	{
		IScriptureTextSelection ScriptureSelection { get; }
		string StyleName { get; }
		string Icon { get; }
		string HoverText { get; }

		/// <summary>The annotation was clicked; true when it handled the click</summary>
		bool Click(int button, bool onIcon, Point location);
	}

	/// <summary>A CSS rule of annotations ({...} for the class annot_Name)</summary>
	public interface IAnnotationStyle
	{
		string Name { get; }
		string Css { get; }
	}
}
