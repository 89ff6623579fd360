/*
 * Runs a dockable window that checks parallel scripture passages for one project: a virtual HTML
 * list at the top shows the passages that pass the filters, and an XSLT-rendered view below shows
 * the selected passage across an ordered set of comparative texts. Restoring a memento runs
 * SetState, which resolves scrText and comparativeTexts, and LoadMemento, which calls Setup to
 * build the filter adapter. BeginInitialLoad loads the stylesheets and allPassagesSLT.
 * UpdatePassageList then filters these into viewedPassagesList, which backs the list's RenderItem
 * and SelectedIndexChanged handlers. Links in the generated HTML are not followed as pages;
 * HtmlEditor_BeforeNavigate reads each one as a command that approves rows or columns, collapses
 * texts, edits or opens differences. Approval state lives in statusMap, keyed by project Guid, and
 * many refreshes are posted to the UI thread through ProgressUtils.InvokeLaterOnUIThread, so they
 * run after the current call returns.
 */
using Paratext.Base;
using Paratext.Base.CommonForms;
using Paratext.Base.Filters;
using Paratext.Base.Help;
using Paratext.Base.Keyboarding;
using Paratext.Base.MegaMenu;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ScriptureEditor;
using Paratext.Base.Themes;
using Paratext.Base.Themes.DockingTheme;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.ParallelPassages;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Repository;
using Paratext.Data.Themes;
using Paratext.Data.Users;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.ParallelPassages.Filter;
using Paratext.Properties;
using Paratext.SubsystemInterfaces;
using Paratext.ToolsMenu;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using NetLoc;
using SIL.IO;
using SIL.Scripture;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using Adaptor;
using quavitra;

namespace Paratext.ParallelPassages
{
	/// <summary>
	/// The ParallelPassagesTool provides a tool for a person to work with parallel passages in the scripture.
	/// </summary>
	public class ParallelPassagesTool : ParatextWindowWithMenus, ParatextPrintableWindow, IZoomable
	{
		#region Member variables

		/// <summary>
		/// Project whose passages are being approved; every status-bar, permission and ribbon
		/// decision reads it, and Dispose sets it to null.
		/// </summary>
		protected ScrText scrText;
		/// <summary>
		/// Ordered texts shown side by side in the passage view; may contain scrText itself and the
		/// source-language texts matched by IsSourceLanguageText.
		/// </summary>
		private List<ScrText> comparativeTexts;
		/// <summary>
		/// Position of scrText inside comparativeTexts, or -1 when it has none; Setup moves or
		/// inserts scrText so it sits at this slot.
		/// </summary>
		private int comparativeTextProjectIndex;
		/// <summary>
		/// Together with the next flag mirrors sourceToolStripComboBox: index 0 clears both, 1 sets
		/// only this one, 2 sets both.
		/// </summary>
		private bool showSourceLanguageTexts;
		private bool showGlossesOfSourceLanguageTexts;
		/// <summary>
		/// Recreated by each Setup for the current project; its Accept decides which passages
		/// UpdatePassageList keeps, and its FilterChanged event rebuilds the list.
		/// </summary>
		protected PassageFilterSelectionAdapter filterAdapter;
		protected FilterUIManager<SLTParallelPassage> filterUIManager;

		/// <summary>
		/// Referenced projects from the saved memento that could not be found locally; fed to the
		/// missing-project ribbon and its Send/Receive action, and saved back into the memento.
		/// </summary>
		private List<ReferencedProject> missingProjects = new List<ReferencedProject>();
		private List<ReferencedProject> missingResources = new List<ReferencedProject>();

		/// <summary>
		/// True only while the constructor runs, so sourceToolStripComboBox_SelectedIndexChanged
		/// ignores index changes raised before setup finishes.
		/// </summary>
		private readonly bool initializing = true;
		/// <summary>
		/// Every known parallel passage, loaded by BeginInitialLoad; while it is null,
		/// UpdatePassageList and the write-lock listener do nothing.
		/// </summary>
		private List<SLTParallelPassage> allPassagesSLT;
		/// <summary>
		/// Subset of allPassagesSLT accepted by the filters; list item indexes and SelectedPassage
		/// index directly into it.
		/// </summary>
		private List<SLTParallelPassage> viewedPassagesList;
		/// <summary>
		/// Passages whose rows were just approved; IsRecentlySelected keeps them listed even if the
		/// filter would now drop them, until the next filter change clears the set.
		/// </summary>
		private HashSet<SLTParallelPassage> checkedPassagesList = new HashSet<SLTParallelPassage>();
		/// <summary>
		/// Approval statuses per project Guid, refreshed in UpdatePassageList and
		/// BuildParallelPassage; the toggle methods write changes through these objects.
		/// </summary>
		protected readonly Dictionary<HexId, ParallelPassageStatuses> statusMap = new Dictionary<HexId, ParallelPassageStatuses>();
		/// <summary>
		/// Guids of source-language texts the user collapsed in the passage view; saved in the
		/// memento and turned into the Collapsed flag by BuildParallelPassage.
		/// </summary>
		private List<HexId> collapsedResources = new List<HexId>();
		/// <summary>
		/// Flag value combining RowView, ColumnView and Dynamic; in Dynamic mode
		/// BuildParallelPassage rewrites the row/column part for each text it processes.
		/// </summary>
		private ParallelPassageViewType curViewType = ParallelPassageViewType.RowView;
		private readonly HtmlVirtualListControl parallelPassageList;

		private HtmlZoomHelper zoomHelperPrimary;
		private HtmlZoomHelper zoomHelperSecondary;
		/// <summary>
		/// Whichever HTML control last received focusin; the Zoom property reads and writes that
		/// control, defaulting to the list when nothing has had focus.
		/// </summary>
		private UserControl lastActiveEditor;

		/// <summary>
		/// Project Guid set by a toggledynamic link so the next BuildParallelPassage shows that
		/// text in column view; DisplayParallelPassage clears it after one build.
		/// </summary>
		private HexId forcedColumnViewProject;

		/// <summary>
		/// Prefix of ribbon link targets; the book id follows it, e.g. "addbook:" plus the book
		/// code of the current reference.
		/// </summary>
		private const string AddBook = "addbook:";

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton uiComparativeTexts;
		private System.Windows.Forms.ToolStripButton printToolStripButton;
		private System.Windows.Forms.ToolStripButton saveToolStripButton;
		private SaveFileDialogAdapter uiSaveFileDialog;
		private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
		private ZoomMenuItem zoomToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripComboBox sourceToolStripComboBox;
		private XmlDisplayControl xmlParallelPassageDisplay;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.ToolStrip toolStrip2;
		private System.Windows.Forms.ToolStripDropDownButton uiCompoundFilter;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripDropDownButton uiLocationFilter;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripDropDownButton uiFilter;
		private System.Windows.Forms.ToolStripMenuItem allToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem nTNTToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem nTOTToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem oTOTToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem synopticGospelsToolStripMenuItem;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private MissingProjectRibbonMessage ribbonWarningMessage1;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
		protected System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem parallelPassagesProjectToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem noHebrewGreekToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem hebrewGreekTextToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem hebrewGreekGlossToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem approveByRowToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem approveByColumnToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem approveByDynamicToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem setBooksInScopeToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem selectComparativeTextsToolStripMenuItem;
		private ThemeExtender theme;
		private ToolStripGuideToggleButton toolStripGuideToggleButton;

		#endregion

		#region Constructor

		/// <summary>
		/// Builds the controls and wires events only; no project is attached until a memento
		/// restore or Setup supplies one.
		/// </summary>
		public ParallelPassagesTool()
			: base(false)
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			SetProjectMenuText(parallelPassagesProjectToolStripMenuItem.Text);

			// The list control comes from an overridable factory; when one is returned it fills
			// the top panel and sends rendering, selection and HTML events to this window.
			parallelPassageList = CreateListControl();
			if (parallelPassageList != null)
			{
				parallelPassageList.ForceArrowCursor = false;
				parallelPassageList.MinItemHeight = 12;
				splitContainer.Panel1.Controls.Add(parallelPassageList);
				parallelPassageList.Dock = DockStyle.Fill;
				parallelPassageList.SelectionMode = SelectionMode.One;
				parallelPassageList.HeaderHtml = GetPassageListHeaderHtml();
				parallelPassageList.RenderItem += parallelPassageList_RenderItem;
				parallelPassageList.SelectedIndexChanged += parallelPassageList_SelectedIndexChanged;
				parallelPassageList.HtmlEditor.HtmlEvent += parallelPassageList_HtmlEvent;
				parallelPassageList.RightToLeft = Localizer.RightToLeft;
			}

			// The passage view fills the bottom panel; its BeforeNavigate handler turns link
			// clicks into commands instead of page loads.
			xmlParallelPassageDisplay = CreatePassageDisplay();
			xmlParallelPassageDisplay.Dock = DockStyle.Fill;
			xmlParallelPassageDisplay.IsContextMenuEnabled = true;
			xmlParallelPassageDisplay.Location = new Point(0, 0);
			xmlParallelPassageDisplay.Name = "xmlParallelPassageDisplay";
			xmlParallelPassageDisplay.Size = new Size(1066, 398);
			xmlParallelPassageDisplay.TabIndex = 0;
			splitContainer.Panel2.Controls.Add(xmlParallelPassageDisplay);
			xmlParallelPassageDisplay.HtmlEditor.BeforeNavigate += HtmlEditor_BeforeNavigate;
			xmlParallelPassageDisplay.HtmlEditor.HtmlEvent += HtmlEditor_HtmlEvent;

			// Registers the extension object under the name the passage XSLT uses to call it.
			xmlParallelPassageDisplay.AddXslExtension("passageXslExtensions", new ParallelPassageXsltExtensions());

			initializing = false;

			// Each filter menu item carries its filter value in Tag, which
			// uiFilter_DropDownItemClicked casts back into Filter.
			allToolStripMenuItem.Tag = ParallelPassageFilter.All;
			nTNTToolStripMenuItem.Tag = ParallelPassageFilter.NTtoNT;
			oTOTToolStripMenuItem.Tag = ParallelPassageFilter.OTtoOT;
			nTOTToolStripMenuItem.Tag = ParallelPassageFilter.NTtoOT;
			synopticGospelsToolStripMenuItem.Tag = ParallelPassageFilter.Gospels;

			// Listens for write locks on project data so edits made elsewhere refresh the list
			// through ChangeListener.
			WriteLockManager.Default.AddFormChangeListener(this, ChangeListener);

			// The button label follows Filter, whose default value applies until a memento
			// restores a saved one.
			uiFilter.Text = GetUiFilterSelectionText();
		}

		/// <summary>
		/// Takes the stored memento for this window type and points it at the given project's Guid
		/// before restoring, so saved view settings carry over to whichever project is opened.
		/// </summary>
		protected ParallelPassagesTool(ScrText scrText, bool doAsyncLoad)
			: this()
		{
			DoAsyncLoad = doAsyncLoad;
			DialogRestorer.Register(this);
			var memento = MementoUI.Get<ParallelPassageToolsMemento>(this);
			memento.ScrTextId = scrText.Guid;
			RestoreMemento(memento, default(VerseRef));
		}
		#endregion

		/// <summary>
		/// Only one window is kept: the existing ParallelPassagesWindow is activated and switched
		/// to the project, otherwise a new one is created, added and shown.
		/// </summary>
		public static ParallelPassagesTool Display(ScrText scrText, Enum<ScrollGroup> scrollGroup, VerseRef reference = default(VerseRef))
		{

			ParallelPassagesTool ppTool = MainForm.Current.Windows.ParallelPassagesWindow;
			if (ppTool != null)
			{
				ppTool.MakeActive();
				ppTool.Setup(scrText, true);
			}
			else
			{
				ppTool = new ParallelPassagesTool(scrText, true);
				MainForm.Current.Windows.AddWindow(ppTool);
				MainForm.Current.Windows.ShowWindow(ppTool);
			}
			// A default reference leaves the window's current reference unchanged.
			if (!reference.IsDefault)
				ppTool.Reference = reference;

			ppTool.ScrollingGroup = scrollGroup;
			return ppTool;
		}

		#region IParatextWindow Members

		public override WindowCategory WindowCategory { get { return WindowCategory.LocalResource; } }

		protected override bool IncludeProjectClose { get { return true; } }

		public override ScrText ScriptureText { get { return scrText; } }

		public override IEnumerable<ScrText> ProjectsToShowInProjectList
		{
			get { return ScrTextCollection.ScrTexts(IncludeProjects.OnlyEditable); }
		}

		/// <summary>
		/// Texts this window depends on are the comparative texts other than source-language ones,
		/// plus scrText even if it is a source text.
		/// </summary>
		protected override IEnumerable<ScrText> ReferencedTexts
		{
			get { return NonRequiredScrTexts; }
		}

		protected override void OnReferenceChanged(VerseRef oldReference, VerseRef newReference)
		{
			// The adapter learns the new reference before the base class broadcasts the change, so
			// location filters track navigation.
			filterAdapter?.Update(newReference);
			base.OnReferenceChanged(oldReference, newReference);
		}

		public override void ChangeProject(ScrText scrText)
		{
			Setup(scrText, true);
		}

		public override void Save()
		{
		}

		public override bool PrepareToClose() { return true; }

		/// <summary>
		/// Comparative text names and ids are saved only while scrText has a slot in the list; with
		/// an index of -1 they stay unset, and SetState then starts from an empty list that Setup
		/// refills with defaults.
		/// </summary>
		protected override ParatextWindowMemento CreateMementoInternal()
		{
			var memento = new ParallelPassageToolsMemento();
			memento.ComparativeTextProjectIndex = comparativeTextProjectIndex;
			if (comparativeTextProjectIndex > -1)
			{
				memento.ComparativeTextNames = comparativeTexts.Select(ct => ct.Name).ToList();
				memento.ComparativeTextIds = comparativeTexts.Select(ct => ct.Guid).ToList();
			}

			memento.MissingProjects = missingProjects;
			memento.MissingResources = missingResources;
			memento.ScrTextName = scrText.Name;
			memento.ScrTextId = scrText.Guid;
			memento.ScrollingGroup = ScrollingGroup;
			memento.Reference = Reference;
			memento.ShowGloss = showGlossesOfSourceLanguageTexts;
			memento.ShowSource = showSourceLanguageTexts;
			memento.PassageListZoom = parallelPassageList.Zoom;
			memento.PassageDisplayZoom = xmlParallelPassageDisplay.Zoom;
			memento.FilterIndex = (int)Filter;
			memento.ViewType = curViewType;
			memento.CollapsedResources.AddRange(collapsedResources);

			return memento;
		}

		/// <summary>
		/// Rebuilds fields from a saved memento; throws RestoreMementoException when the project no
		/// longer exists, so the window is not restored.
		/// </summary>
		protected override void SetState(ParatextWindowMemento mem)
		{
			var memento = (ParallelPassageToolsMemento)mem;
			scrText = ScrTextCollection.FindById(memento.ScrTextId, memento.ScrTextName);
			if (scrText == null)
				throw new RestoreMementoException();

			comparativeTextProjectIndex = memento.ComparativeTextProjectIndex;
			// Projects and resources recorded as missing that are now installed are appended to
			// the saved lists, so they rejoin the comparison and leave the missing lists.
			if (memento.ComparativeTextNames != null)
			{
				missingProjects = memento.MissingProjects;
				missingResources = memento.MissingResources;
				var restoredProjects = ScrTextCollection.ScrTexts(IncludeProjects.ProjectTextsOnly).
					Where(x => missingProjects.Exists(m => m.ProjectId == x.Guid)).ToList();
				var restoredResources = ScrTextCollection.ScrTexts(IncludeProjects.ProjectTextsOnly).
					Where(x => missingResources.Exists(m => m.ProjectId == x.Guid)).ToList();
				if (restoredProjects.Any())
				{
					memento.ComparativeTextNames.AddRange(restoredProjects.Select(x => x.Name));
					memento.ComparativeTextIds.AddRange(restoredProjects.Select(x => x.Guid));
					missingProjects.RemoveAll(x => restoredProjects.Exists(r => r.Guid == x.ProjectId));
				}
				if (restoredResources.Any())
				{
					memento.ComparativeTextNames.AddRange(restoredResources.Select(x => x.Name));
					memento.ComparativeTextIds.AddRange(restoredResources.Select(x => x.Guid));
					missingResources.RemoveAll(x => restoredResources.Exists(r => r.Guid == x.ProjectId));
				}

				// Resolves each saved entry by Guid when ids exist, else by name; an entry that
				// cannot be found is recorded as missing and the saved index of scrText shifts to
				// match. Example: saved [A, B, P] with index 2 and A missing gives index 1; if P
				// itself is missing the index becomes -1.
				for (int i = 0; i < memento.ComparativeTextNames.Count; i++)
				{
					var projectName = memento.ComparativeTextNames[i];
					var projectGuid = memento.ComparativeTextIds?.Count > 0
						? memento.ComparativeTextIds[i]
						: null;
					var projectOrResource =
						ScrTextCollection.FindById(projectGuid, projectName);
					if (projectOrResource == null)
					{
						var reference =
							projectGuid == null
								? memento.AllReferencedProjects.FirstOrDefault(y => y.ProjectName == projectName)
								: memento.AllReferencedProjects.FirstOrDefault(y => y.ProjectId == projectGuid);
						if (reference != null)
						{
							if (reference.IsResource)
								missingResources.Add(reference);
							else
								missingProjects.Add(reference);
						}
						if (i < comparativeTextProjectIndex)
							comparativeTextProjectIndex--;
						else if (i == comparativeTextProjectIndex)
							comparativeTextProjectIndex = -1;
					}
				}

				// Ids take precedence over names when building the final list, and entries that
				// still do not resolve are dropped.
				if (memento.ComparativeTextIds != null && memento.ComparativeTextIds.Count > 0)
				{
					comparativeTexts = memento.ComparativeTextIds.Select(id => ScrTextCollection.FindById(id)).Where(p => p != null).ToList();
				}
				else
				{
					comparativeTexts =
						memento.ComparativeTextNames.Select(p => ScrTextCollection.Find(p)).Where(p => p != null).
							ToList();
				}
			}
			else
			{
				comparativeTexts = new List<ScrText>();
			}
			showGlossesOfSourceLanguageTexts = memento.ShowGloss;
			showSourceLanguageTexts = memento.ShowSource;
			// The source-language selector is disabled and forced to index 0 unless both HEB and
			// GRK texts exist; otherwise the index is chosen from the saved flags, gloss mode
			// taking priority.
			bool isGreekAndHebrewProjectsAvailable = ScrTextCollection.Find("HEB") != null &&
				ScrTextCollection.Find("GRK") != null;
			if (!isGreekAndHebrewProjectsAvailable)
			{
				sourceToolStripComboBox.SelectedIndex = 0;
				sourceToolStripComboBox.Enabled = false;
			}
			else if (showGlossesOfSourceLanguageTexts)
			{
				sourceToolStripComboBox.SelectedIndex = 2;
			}
			else if (showSourceLanguageTexts)
			{
				sourceToolStripComboBox.SelectedIndex = 1;
			}
			else
			{
				sourceToolStripComboBox.SelectedIndex = 0;
			}
			collapsedResources.Clear();
			collapsedResources.AddRange(memento.CollapsedResources);
			Filter = (ParallelPassageFilter)memento.FilterIndex;
			uiFilter.Text = GetUiFilterSelectionText();

			// A saved zoom of 0 means none was stored, so 1 is used instead.
			xmlParallelPassageDisplay.Zoom = memento.PassageDisplayZoom != 0 ? memento.PassageDisplayZoom : 1;
			parallelPassageList.Zoom = memento.PassageListZoom != 0 ? memento.PassageListZoom : 1;
			curViewType = memento.ViewType;

			// The missing-project ribbon is added only when projects are missing; missing
			// resources alone do not trigger it.
			if (missingProjects.Count > 0)
			{
				var msg = new MissingProjectRibbonMessage(memento, memento.LocalizedName, null, missingResources, missingProjects, RibbonMessageType.Warning, false, false);
				tableLayoutPanel1.Controls.Add(msg, 0, 0);
				msg.SendReceiveClicked += (o, e) =>
				{
					// Send/Receive all projects that were either required by this comparison or already chosen for it
					MainForm.Current.Windows.DoSendReceive(missingProjects, true);
				};
				msg.InstallResourcesClicked += (o, e) =>
				{
					// Send/Receive all resources that were either required by this resource or already chosen for it
					MainForm.Current.Windows.DoInstallResources(missingResources, true);
				};
				msg.MessageDismissedClicked += (o, e) =>
				{
					// Dismissing the ribbon forgets the missing entries, so they are not saved
					// again.
					ResetMissingProjectsAndResources();
				};
			}
		}

		/// <summary>
		/// Loads the embedded XSLT and CSS, replaces the BASEPATH token with the file URI of the
		/// DerivedTranslation folder, applies theme tokens, and appends per-font language CSS
		/// before configuring the passage view.
		/// </summary>
		protected override void BeginInitialLoad()
		{
			var transform = new XslCompiledTransform();
			transform.Load(XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "ParallelPassageView.xslt")));
			string viewCss = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "ParallelPassagesCss.css")).ReadToEnd();

			string basePath = UriHelper.CreateUri(Path.Combine(ParatextInfo.BaseFolder, "DerivedTranslation")).ToString();
			viewCss = viewCss.Replace("BASEPATH", basePath);
			viewCss = Theme.Current.ReplaceTokens(viewCss);
			viewCss += CSSCreator.CreateLanguagesCss(
				FontFamily.Families.Select(x => x.Name));

			xmlParallelPassageDisplay.Setup(viewCss, transform);

			// Load the initial passages into the passage manager
			allPassagesSLT = ParallelPassageAccessor.GetAllPassages();

			// The list's stylesheet is assigned on the UI thread because this method may run in
			// the background.
			var css = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "ParallelPassagesUpper.css")).ReadToEnd();
			css = css.Replace("BASEPATH", basePath);

			ProgressUtils.InvokeLaterOnUIThread(() =>
							parallelPassageList.Css = Theme.Current.ReplaceTokens(css));
		}

		/// <summary>
		/// The passage list is filled once the passages have loaded (BeginInitialLoad may run in the
		/// background, after LoadMemento's refresh found none).
		/// </summary>
		protected override void FinalizeInitialLoad()
		{
			UpdatePassageList();
		}

		/// <summary>
		/// Passing true when projects are missing stops Setup from replacing the missing-project
		/// ribbon that SetState just added.
		/// </summary>
		protected override void LoadMemento(ParatextWindowMemento memento)
		{
			Setup(scrText, true, missingProjects.Count > 0);
		}

		/// <summary>
		/// Status bar reads the project name, then the adapter's filter description, then the
		/// passage count, e.g. "ABC: &lt;filter text&gt;; 12 sets of parallels"; the count part is
		/// left out when nothing is listed.
		/// </summary>
		public override void UpdateWindowTitle()
		{
			if (scrText == null)
				return;

			string windowTitle = Localizer.Str("Parallel Passages: {0}");
			var name = scrText.Name + (scrText.IsResourceProject ? " " + Localizer.Str("(Resource)") : "");
			Text = string.Format(windowTitle, name);
			DockHandler.ToolTipText = string.Format("{0}\n{1}", Localizer.Str("Parallel Passages"), scrText);

			var sbCount = new StringBuilder();
			if (viewedPassagesList?.Count > 0)
			{
				sbCount.Append("; ");
				sbCount.Append(string.Format(Localizer.Str("{0} sets of parallels"), viewedPassagesList.Count));
			}
			toolStripStatusLabel1.Text = name + ": " + filterAdapter?.GetStatusBarDescription() + sbCount;
		}

		#endregion

		#region ParatextPrintableWindow Members

		public void Print()
		{
			printToolStripButton_Click(null, null);
		}

		#endregion

		#region Menu status

		/// <summary>
		/// Dynamic mode checks only its own item even though curViewType also holds a row or column
		/// flag at that point, so the row and column items stay unchecked.
		/// </summary>
		public override void UpdateMenuStatus()
		{
			noHebrewGreekToolStripMenuItem.Checked = sourceToolStripComboBox.SelectedIndex == 0;
			hebrewGreekTextToolStripMenuItem.Checked = sourceToolStripComboBox.SelectedIndex == 1;
			hebrewGreekGlossToolStripMenuItem.Checked = sourceToolStripComboBox.SelectedIndex == 2;
			bool isDynamic = (curViewType & ParallelPassageViewType.Dynamic) == ParallelPassageViewType.Dynamic;
			approveByColumnToolStripMenuItem.Checked =
				(curViewType & ParallelPassageViewType.ColumnView) == ParallelPassageViewType.ColumnView && !isDynamic;
			approveByRowToolStripMenuItem.Checked =
				(curViewType & ParallelPassageViewType.RowView) == ParallelPassageViewType.RowView && !isDynamic;
			approveByDynamicToolStripMenuItem.Checked = isDynamic;
			// Choosing books needs Passages edit permission; with no project the item is disabled.
			setBooksInScopeToolStripMenuItem.Enabled = scrText?.Permissions.CanEdit(PermissionType.Passages) ?? false;
			base.UpdateMenuStatus();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Deferred until loading finishes because filterAdapter and scrText are set up only then.
		/// A book portion wins; otherwise chapter 0 selects the whole book, and any other chapter
		/// selects that chapter from verse 0 to its last verse, e.g. chapter 5 of book 40 gives
		/// 40:5:0 through 40:5:last.
		/// </summary>
		public void SetFilter(PassageFilterType factoryFilterType, VerseRef currentRef, BookPriority bookPortion)
		{
			RunAfterLoadFinished(() =>
			{
				filterAdapter.FactoryFilterType = factoryFilterType;
				if (bookPortion != null)
				{
					filterAdapter.UpdateBookPortionFilter(bookPortion, scrText.Settings.Versification);
					return;
				}

				if (currentRef.ChapterNum == 0)
				{
					filterAdapter.UpdateBookFilter(new BookSet(currentRef.BookNum));
					return;
				}

				var minRef = new VerseRef(currentRef.BookNum, currentRef.ChapterNum, 0,
					scrText.Settings.Versification);
				filterAdapter.UpdateVerseRangeFilter(minRef, new VerseRef(
					currentRef.BookNum, currentRef.ChapterNum, minRef.LastVerse, scrText.Settings.Versification));
			});
		}

		/// <summary>
		/// Both the visible list and the recently approved set are cleared first, so passages kept
		/// only by IsRecentlySelected drop out under the new filter; the rebuild is posted to the
		/// UI thread.
		/// </summary>
		private void filterAdapter_FilterChanged()
		{
			viewedPassagesList?.Clear();
			checkedPassagesList.Clear();
			ProgressUtils.InvokeLaterOnUIThread(() =>
				parallelPassageList.HtmlEditor.Perform(UpdatePassageList)
			);
		}

		/// <summary>
		/// Handled later on the UI thread. A write covering a whole project closes the window when
		/// scrText has been removed, or drops comparative texts that disappeared; writes to the
		/// progress file or to any shown text rebuild the list.
		/// </summary>
		private void ChangeListener(WriteLock writeLock, WriteScope writeScope)
		{
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				if (scrText == null || allPassagesSLT == null)
					return;

				if (writeScope.ContainsEntireProject())
				{
					if (!ScrTextCollection.IsPresent(scrText))
					{
						Close();
						return;
					}

					var allPresentTexts = comparativeTexts.Where(ScrTextCollection.IsPresent).ToList();
					if (allPresentTexts.Count != comparativeTexts.Count)
					{
						comparativeTexts = allPresentTexts;
						UpdatePassageList();
						return;
					}
				}

				if (writeScope.Contains(WriteScope.ProjectFile(scrText, "ProjectProgress.xml")))
				{
					UpdatePassageList();
				}
				else if (WriteScope.ProjectText(scrText).Contains(writeScope) ||
						comparativeTexts.Any(ct => WriteScope.ProjectText(ct).Contains(writeScope)))
				{
					// May need to refresh display for highlighting compared verses in new text.
					UpdatePassageList();
				}
			});
		}

		#endregion

		#region Control event handlers

		/// <summary>
		/// Candidates are every project except scrText and the source-language texts; the second
		/// list passed to the form is built from scrText and, when shown, the source texts.
		/// </summary>
		private void uiComparativeTexts_Click(object sender, EventArgs e)
		{
			IEnumerable<ScrText> allScrTexts = ScrTextCollection.ScrTexts(IncludeProjects.ProjectTextsOnly)
				.Where(otherText => otherText.Guid != scrText.Guid && !IsSourceLanguageText(otherText));

			var selectedList = new List<ScrText>();
			var sourceList = ScrTextCollection.ScrTexts(IncludeProjects.ScriptureOnly)
				.Where(IsSourceLanguageText).ToList();
			// When every installed source text is already in the comparison and shown, the second
			// list is the required texts plus scrText in reverse order.
			if (RequiredScrTexts.Any() && RequiredScrTexts.Count == sourceList.Count && showSourceLanguageTexts)
			{
				selectedList = RequiredAndProjectScrTexts.AsEnumerable().Reverse().ToList();
			}
			else
			{
				if (!IsSourceLanguageText(scrText) || !showSourceLanguageTexts)
					selectedList.Add(scrText);
				if (showSourceLanguageTexts)
					selectedList.AddRange(sourceList);
			}

			using (var selectForm = new ScrTextListSelectionForm("", allScrTexts, comparativeTexts, selectedList
				, true))
			{
				if (selectForm.ShowDialog() == DialogResult.OK)
				{
					// After OK the slot of scrText is looked up again (-1 if it was left out),
					// missing projects are forgotten, and the new choice is stored at once in the
					// memento.
					comparativeTexts = selectForm.AllSelections;
					comparativeTextProjectIndex = comparativeTexts.FindIndex(s => s == scrText);
					missingProjects = new List<ReferencedProject>();
					UpdatePassageList();
					DisplayParallelPassage();
					MementoUI.Set(this, (ParallelPassageToolsMemento)CreateMemento());
				}
			}
		}

		/// <summary>
		/// Builds the HTML for every listed passage and hands it to an auto-printing report form;
		/// an empty result, such as after cancelling the export progress, prints nothing.
		/// </summary>
		private void printToolStripButton_Click(object sender, EventArgs e)
		{
			var finalHtml = GetPassageListHtml();
			if (string.IsNullOrEmpty(finalHtml))
				return;

			using (var htmlReportForm = new HtmlReportForm())
			{
				htmlReportForm.PerformAutoPrint = true;
				htmlReportForm.Text = Localizer.Str("Print") + " " + Text;
				htmlReportForm.Setup(finalHtml, xmlParallelPassageDisplay.Css, null);
				htmlReportForm.ShowDialog(this);
			}
		}

		/// <summary>
		/// The HTML is built only after a file name is chosen, and nothing is written when the
		/// result is empty.
		/// </summary>
		private void saveToolStripButton_Click(object sender, EventArgs e)
		{
			KeyboardHelper.ActivateDefaultKeyboard(scrText);
			if (uiSaveFileDialog.ShowDialog() == DialogResult.OK)
			{
				var html = GetPassageListHtml();
				if (!string.IsNullOrEmpty(html))
				{
					RobustFile.WriteAllText(uiSaveFileDialog.FileName, html, Encoding.UTF8);
				}
			}
		}

		/// <summary>
		/// Shift with the context menu opens the browser menu for the passage view; focusin makes
		/// this view the Zoom target.
		/// </summary>
		private void HtmlEditor_HtmlEvent(object s, HtmlEventArgs e)
		{
			if (e.Event.EventType == @"contextmenu" && e.Event.ShiftKey)
			{
				HelpSystem.HelpSystemAccess.ShowOpenInBrowserMenu(xmlParallelPassageDisplay.HtmlEditor);
			}
			else if (e.Event.EventType == @"focusin")
			{
				lastActiveEditor = xmlParallelPassageDisplay;
			}
		}

		/// <summary>
		/// focusin makes the list the Zoom target; the space bar toggles approval of the selected
		/// row for scrText, but only for an editable non-resource project with Passages edit
		/// permission.
		/// </summary>
		private void parallelPassageList_HtmlEvent(object s, HtmlEventArgs e)
		{
			if (e.Event.EventType == @"focusin")
			{
				lastActiveEditor = parallelPassageList;
			}
			else if (e.Event.EventType == @"keydown")
			{
				// The space bar approves or unapproves the whole row for the project.
				if (e.Event.keyCode == (int)Keys.Space && scrText != null && !scrText.IsResourceProject &&
					scrText.Permissions.CanEdit(PermissionType.Passages))
				{
					ToggleRow(scrText);
				}
			}
		}

		/// <summary>
		/// Every navigation is cancelled; targets are read as "command:arguments" with arguments
		/// separated by '|', and the Substring offsets equal each prefix's length.
		/// </summary>
		private void HtmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			e.Cancel = true;
			if (e.Target.StartsWith("edit:", StringComparison.Ordinal))
			{
				// Target "edit:<project id>|<reference>" opens a modal editor; auto-hide is
				// switched off while it is open, and the list is rebuilt when the editor returns
				// OK.
				var parts = e.Target.Substring(5).Split(new[] { '|' });
				var vref = parts[1];
				var ptEdit = ScrTextCollection.GetById(HexId.FromStr(parts[0]));

				var autoHideWindow = AutoHideWindow;
				{
					if (autoHideWindow != null)
						autoHideWindow.HideWhenMouseLeaves = false;
					using (
						var frm = new EditScrTextForm(ptEdit, MakeVerseRef(vref, ptEdit), true,
							Settings.Default.TextForm_AutoSaveChanges))
					{
						if (frm.ShowDialog() == DialogResult.OK)
							UpdatePassageList();
					}
					if (autoHideWindow != null)
						autoHideWindow.HideWhenMouseLeaves = true;
				}
			}
			else if (e.Target.StartsWith("goto:", StringComparison.Ordinal))
			{
				// The reference is read in Original versification and converted to scrText's
				// versification before navigating.
				var verse = MakeVerseRef(e.Target.Substring(5), scrText);
				MainForm.Current.Windows.GotoReference(verse, null, true);
			}
			else if (e.Target.StartsWith("disabled:", StringComparison.Ordinal))
			{
				//ignore
			}
			else if (e.Target.StartsWith("togglerow:", StringComparison.Ordinal))
			{
				ToggleRow(ScrTextCollection.GetById(HexId.FromStr(e.Target.Substring(10).Trim())));
			}
			else if (e.Target.StartsWith("collapserow:", StringComparison.Ordinal))
			{
				ToggleCollapsedState(ScrTextCollection.GetById(HexId.FromStr(e.Target.Substring(12).Trim())), true);
			}
			else if (e.Target.StartsWith("expandrow:", StringComparison.Ordinal))
			{
				ToggleCollapsedState(ScrTextCollection.GetById(HexId.FromStr(e.Target.Substring(10).Trim())), false);
			}
			else if (e.Target.StartsWith("togglecolumn:", StringComparison.Ordinal))
			{
				// Target "togglecolumn:<project id>|<reference>" needs exactly two parts; spaces
				// arrive encoded as %20 and the reference is in Original versification.
				var parts = e.Target.Substring(13).Trim().Split(new[] { '|' });
				if (parts.Length != 2)
					return;
				var passage = SelectedPassage;
				var scrText = ScrTextCollection.GetById(HexId.FromStr(parts[0]));
				var head = new VerseRef(parts[1].Replace("%20", " "), ScrVers.Original);
				ToggleColumn(scrText, head, passage);
			}
			else if (e.Target.StartsWith("toggledynamic:") && (curViewType & ParallelPassageViewType.Dynamic) != 0)
			{
				forcedColumnViewProject = HexId.FromStr(e.Target.Substring(14).Trim());
				DisplayParallelPassage();
			}
			else if (e.Target.StartsWith("viewdiffs:", StringComparison.Ordinal))
			{
				// Target "viewdiffs:<project id>|<reference>" compares the current text with the
				// version stored when the passage was approved; it stops when the id does not
				// parse or nothing is selected.
				var parts = e.Target.Substring(10).Split(new[] { '|' });
				var scrTextId = HexId.FromStr(parts[0]);
				if (scrTextId == null)
					return;
				var vref = new VerseRef(parts[1].Replace("%20", " "), ScrVers.Original);
				var passage = SelectedPassage;
				if (passage == null)
					return;

				var scrText = ScrTextCollection.GetById(scrTextId);
				var window = (DifferencesToolForm)MainForm.Current.Windows.FindOrCreateDifferenceToolWindow(scrText, false);
				var diffConfigInfo = DiffToolConfigurationInfo.ForGetPutTexts(scrText, Localizer.Str("Current"),
					new ParallelPassageCurrentVersion(scrText, vref), null,
					Localizer.Str("Version when passage finished"),
					GetPreviousPassageVersion(scrTextId, vref, passage.Verses), null,
					vref, DiffToolDisplayOptions.ShowToolbar);
				window.Setup(diffConfigInfo, false, new[] { WriteScope.ProjectFile(scrText, "ParallelPassageStatus.xml") });
				MainForm.Current.Windows.ShowWindow(window);
			}
		}

		/// <summary>
		/// Update whether all verses are ticked (all that can be for this scripture text).
		/// </summary>
		private bool UpdateCheckedPassages(SLTParallelPassage passage, ScrText scrText)
		{
			var allTicked = AreAllVersesTicked(passage, scrText);

			var prescribedPassages = viewedPassagesList.Where(p => passage.Verses.Contains(p.FullHeadReference));
			foreach (SLTParallelPassage pass in prescribedPassages)
			{
				if (allTicked)
					checkedPassagesList.Remove(pass);
				else
					checkedPassagesList.Add(pass);
			}

			return allTicked;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Applies the chosen mode, stores it in the memento and redraws; the focus goes back to
		/// the passage view.
		/// </summary>
		private void sourceToolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (initializing)
				return;
			if (sourceToolStripComboBox.SelectedIndex == 0)
				NoHebrewGreek();
			else if (sourceToolStripComboBox.SelectedIndex == 1)
				HebrewGreekText();
			else
				HebrewGreekGloss();

			MementoUI.Set(this, (ParallelPassageToolsMemento)CreateMemento());
			DisplayParallelPassage();
			xmlParallelPassageDisplay.Focus();
		}

		private void ParallelPassagesTool_KeyDown(object sender, KeyEventArgs e)
		{
			xmlParallelPassageDisplay.Zoom = FormZoomer.KeyDown(e, xmlParallelPassageDisplay.Zoom);
		}

		/// <summary>
		/// Saves the memento on close unless the window is already disposed or has no project.
		/// </summary>
		private void ParallelPassagesTool_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (IsDisposed || scrText == null)
				return;
			MementoUI.Set(this, (ParallelPassageToolsMemento)CreateMemento());
		}

		/// <summary>
		/// Indexes outside viewedPassagesList leave the item without HTML.
		/// </summary>
		private void parallelPassageList_RenderItem(object sender,
			HtmlVirtualListItemRenderEventArgs e)
		{
			if (viewedPassagesList.Count == 0 || e.Index < 0 || e.Index >= viewedPassagesList.Count)
				return;

			e.Html = GetItemHtml(viewedPassagesList[e.Index]);
		}

		private void parallelPassageList_SelectedIndexChanged(object sender, SelectedIndexChangedEventArgs e)
		{
			DisplayParallelPassage();
		}

		private void uiFilter_DropDownOpening(object sender, EventArgs e)
		{
			SetSelectedUiFilter();
		}

		/// <summary>
		/// Changing the passage type clears the recently approved set, so kept passages do not
		/// outlive the filter that showed them.
		/// </summary>
		private void uiFilter_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			Filter = (ParallelPassageFilter)e.ClickedItem.Tag;
			uiFilter.Text = GetUiFilterSelectionText();
			checkedPassagesList.Clear();
			SetSelectedUiFilter();
			UpdatePassageList();
		}

		private void NoHebrewGreekToolStripMenuItem_Click(object sender, EventArgs e)
		{
			NoHebrewGreek();
		}

		private void HebrewGreekTextToolStripMenuItem_Click(object sender, EventArgs e)
		{
			HebrewGreekText();
		}

		private void HebrewGreekGlossToolStripMenuItem_Click(object sender, EventArgs e)
		{
			HebrewGreekGloss();
		}


		/// <summary>
		/// ItemCount is reassigned together with the mode because GetItemHtml output depends on
		/// curViewType.
		/// </summary>
		private void approveByRowToolStripMenuItem_Click(object sender, EventArgs e)
		{
			curViewType = ParallelPassageViewType.RowView;
			parallelPassageList.ItemCount = viewedPassagesList.Count;
			DisplayParallelPassage();
		}

		private void approveByColumnToolStripMenuItem_Click(object sender, EventArgs e)
		{
			curViewType = ParallelPassageViewType.ColumnView;
			parallelPassageList.ItemCount = viewedPassagesList.Count;
			DisplayParallelPassage();
		}

		private void approveByDynamicToolStripMenuItem_Click(object sender, EventArgs e)
		{
			curViewType = ParallelPassageViewType.Dynamic;
			parallelPassageList.ItemCount = viewedPassagesList.Count;
			DisplayParallelPassage();
		}

		private void setBooksInScopeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			UpdateBooksInScope(scrText.Settings.ParallelPassagesBooks);
		}

		/// <summary>
		/// An "addbook:" link adds the book to the planned books if absent, saving progress under
		/// its update lock; if the statuses mark the book ignored it is also added to
		/// ParallelPassagesBooks. The list is then rebuilt and the ribbon hidden.
		/// </summary>
		private void ribbonWarningMessage1_LinkClicked(string link)
		{
			if (string.IsNullOrEmpty(link)) return;

			if (link.StartsWith(AddBook, StringComparison.Ordinal))
			{
				var stringBookId = link.Substring(AddBook.Length);
				// Add to planned books if not already included.
				var progress = scrText.Progress;
				var plannedBooks = progress.PlannedBooks;
				var bookNum = Canon.BookIdToNumber(stringBookId, true);
				if (!plannedBooks.IsSelected(bookNum))
				{
					using (progress.UpdateLock())
					{
						progress.PlannedBooks.Add(stringBookId);
					}
					progress.Save();
				}
				// Add to checked books if not already included.
				if (CurrentBookNotSelected)
				{
					var checkedBooks = new BookSet(scrText.Settings.ParallelPassagesBooks);
					checkedBooks.Add(link.Substring(AddBook.Length));
					scrText.Settings.ParallelPassagesBooks = checkedBooks;
					scrText.Settings.Save(true);
				}
				UpdatePassageList();
				ribbonWarningMessage1.Visible = false;
			}
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Overridable factory; the default list is built with WhiteSpacePreWrap off.
		/// </summary>
		protected virtual HtmlVirtualListControl CreateListControl()
		{
			return new HtmlVirtualListControl(new FirefoxHtmlEditorOptions
			{
				WhiteSpacePreWrap = false
			});
		}

		protected virtual XmlDisplayControl CreatePassageDisplay()
		{
			return new XmlDisplayControl(null);
		}

		/// <param name="selectedBooks">BookSet of books already selected.</param>
		/// <returns>true if new selection made, false if  cancelled</returns>
		private bool UpdateBooksInScope(BookSet selectedBooks)
		{
			var plannedBooks = scrText.Progress.PlannedBooks;
			if (plannedBooks.Count == 0)
			{
				plannedBooks = scrText.Settings.BooksPresentSet;
			}
			using (var bookSetForm = new BookChooserForm(Localizer.Str("Select books to check"), plannedBooks, selectedBooks, null, true,
				scrText.Permissions.AmAdministrator))
			{
				bookSetForm.BookHelpText = Localizer.Str("Choose the books that should be in project scope when checking parallel passages.");
				bookSetForm.PriorityHelpText = Localizer.Str("Choose the priorities that should be in project scope when checking parallel passages.");

				if (bookSetForm.ShowDialog(this) != DialogResult.OK)
					return false;
				scrText.Settings.ParallelPassagesBooks = (BookSet)bookSetForm.SelectedPassages;
				scrText.Settings.Save(true);
				UpdatePassageList();
				return true;
			}
		}

		/// <summary>
		/// Attaches the window to a project and resets per-project state; must run before
		/// UpdatePassageList can produce anything, since that method needs filterAdapter.
		/// </summary>
		private void Setup(ScrText newScrText, bool updatePassageList, bool warningMessageAlreadyDisplayed = false)
		{
			scrText = newScrText;
			// Removing first avoids a second subscription on repeated Setup calls; resource
			// projects get no link handling in the list at all.
			parallelPassageList.HtmlEditor.BeforeNavigate -= HtmlEditor_BeforeNavigate;
			if(!scrText.IsResourceProject)
				parallelPassageList.HtmlEditor.BeforeNavigate += HtmlEditor_BeforeNavigate;
			viewedPassagesList?.Clear();
			// An empty comparison defaults to every source-language text plus scrText, leaving
			// scrText out only when it is itself a source text being shown.
			if (!comparativeTexts.Any())
			{
				comparativeTexts =
					ScrTextCollection.ScrTexts(IncludeProjects.ScriptureOnly).Where(IsSourceLanguageText).ToList();

				if (!IsSourceLanguageText(scrText) || !showSourceLanguageTexts)
					comparativeTexts.Add(scrText);
				comparativeTextProjectIndex = comparativeTexts.FindIndex(text => text.Guid == scrText.Guid);
			}
			else if (comparativeTextProjectIndex >= comparativeTexts.Count)
			{
				comparativeTextProjectIndex = -1;
			}

			// Set this text as the default selection for comparison texts
			if (comparativeTextProjectIndex > -1 && comparativeTextProjectIndex < comparativeTexts.Count)
			{
				int index = comparativeTexts.FindIndex(text => text.Guid == scrText.Guid);
				if (index == -1)
				{
					comparativeTexts.RemoveAt(comparativeTextProjectIndex);
					comparativeTexts.Insert(comparativeTextProjectIndex, scrText);
				}
				else if (index != comparativeTextProjectIndex)
				{
					// Swap to fix the ordering.
					ListUtils.Swap(comparativeTexts, index, comparativeTextProjectIndex);
				}
			}
			else if (comparativeTexts.All(text => text != scrText))
			{
				comparativeTexts.Insert(0, scrText);
				comparativeTextProjectIndex = 0;
			}
			else if (comparativeTextProjectIndex == -1 || comparativeTexts[comparativeTextProjectIndex] != scrText)
			{
				comparativeTextProjectIndex = comparativeTexts.IndexOf(scrText);
			}

			// The old filter UI is disposed before the new adapter is made; the replacement UI
			// manager is built later on the UI thread.
			filterUIManager?.Dispose();

			filterAdapter = new PassageFilterSelectionAdapter(scrText);
			if (!Reference.IsDefault)
			{
				filterAdapter.Update(Reference);
			}

			filterAdapter.FilterChanged += filterAdapter_FilterChanged;

			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				if (IsDisposed)
					return;

				// A protected text shows a warning asking the user to start from an editable
				// project; otherwise the ribbon is hidden, unless the missing-project ribbon must
				// stay.
				if (!warningMessageAlreadyDisplayed)
				{
					if (scrText.IsProtectedText)
					{
						ribbonWarningMessage1.SetMessage(new LabelTextSpan
							(Localizer.Str("The current active window is a resource text. To check an editable project, click on that project window and \u200Bre-launch this tool.")));
						ribbonWarningMessage1.Visible = true;
					}
					else
					{
						ribbonWarningMessage1.Visible = false;
					}
				}

				filterUIManager = new FilterUIManager<SLTParallelPassage>(
					filterAdapter,
					uiCompoundFilter,
					uiLocationFilter);

				// Clearing the selection lets UpdatePassageList choose a passage afresh for this
				// project.
				parallelPassageList.SelectedIndex = -1;
				HtmlZoomHelper.SetZoomHelper(parallelPassageList.HtmlEditor, ref zoomHelperPrimary);
				HtmlZoomHelper.SetZoomHelper(xmlParallelPassageDisplay.HtmlEditor, ref zoomHelperSecondary);
			});

			if (updatePassageList)
			{
				UpdatePassageList();
			}
		}

		/// <summary>
		/// Exact name match, so other texts whose names merely contain these strings do not count.
		/// </summary>
		private static bool IsSourceLanguageText(ScrText text)
		{
			return text.Name == "HEB/GRK" || text.Name == "LXX/GRK";
		}

		private static bool IsLxxSourceLanguageText(string textName)
		{
			return textName == "LXX/GRK";
		}

		/// <summary>
		/// A passage stays listed while it is selected or was just approved, even if the filter
		/// would reject it.
		/// </summary>
		private bool IsRecentlySelected(SLTParallelPassage passage)
		{
			return ParallelPassageAccessor.IsSamePassage(passage, SelectedPassage) ||
				checkedPassagesList.Contains(passage);
		}

		/// <summary>
		/// Refreshes statuses for the shown texts, filters allPassagesSLT, picks a selection and
		/// updates the controls on the UI thread.
		/// </summary>
		private void UpdatePassageList()
		{
			if (IsDisposed || allPassagesSLT == null || filterAdapter == null)
				return;

			foreach (var text in ScrTexts)
			{
				statusMap[text.Guid] = ParallelPassageStatuses.Get(text);
			}

			var selectedPassage = SelectedPassage;

			var passageFilter = filterAdapter;
			passageFilter.Initialize();

			// A passage is kept when the adapter accepts it or it was recently selected, and in
			// both cases it must also match the passage-type Filter.
			viewedPassagesList = allPassagesSLT.FindAll(p =>
				(passageFilter.Accept(p) || IsRecentlySelected(p)) && ParallelPassageAccessor.AcceptPassage(p, Filter));
			int newIndex = -1;
			if (selectedPassage != null)
			{
				newIndex = viewedPassagesList.IndexOf(selectedPassage);
			}

			// Without a surviving selection, the first passage overlapping the current reference
			// is chosen; the reference copy is moved to Original versification because passage
			// references use it.
			if (newIndex < 0 && !Reference.IsDefault)
			{
				var refIgnoringVersification = Reference;
				refIgnoringVersification.ChangeVersification(ScrVers.Original);
				for (var i = 0; i < viewedPassagesList.Count; i++)
				{
					if (VerseRef.AreOverlappingVersesRanges(refIgnoringVersification, viewedPassagesList[i].Reference))
					{
						newIndex = i;
						break;
					}
				}
			}

			// Falls back to the first passage; newIndex stays -1 only when the list is empty.
			if (newIndex < 0 && viewedPassagesList.Count > 0)
			{
				newIndex = 0;
			}

			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				parallelPassageList.ItemCount = viewedPassagesList.Count;
				// When the index does not change, or the list is empty, no SelectedIndexChanged
				// event will redisplay the passage, so it is displayed directly.
				if (newIndex == parallelPassageList.SelectedIndex || viewedPassagesList.Count == 0)
					DisplayParallelPassage();
				else
					parallelPassageList.SelectedIndex = newIndex;

				if (IsDisposed || allPassagesSLT == null || filterAdapter == null)
					return;

				UpdateWindowTitle();
				UpdateRibbonMessages();
			});
		}

		/// <summary>
		/// True when the project has a passage-check task but the current book is not planned;
		/// resources and a default reference give false.
		/// </summary>
		protected bool CurrentBookNotInScope
		{
			get
			{
				if (scrText.IsResourceProject)
					return false;
				return !Reference.IsDefault && HasParallelPassagesCheck &&
					   !(scrText.Progress.PlannedBooks.IsSelected(Reference.BookNum));
			}
		}

		/// <summary>
		/// True when the project's statuses mark the current book as ignored; resources, a default
		/// reference or no statuses give false.
		/// </summary>
		protected bool CurrentBookNotSelected
		{
			get
			{
				if (scrText.IsResourceProject)
					return false;
				return !Reference.IsDefault && statusMap.TryGetValue(scrText.Guid, out var statuses)
					   && statuses.IsIgnoredBook(Reference.BookNum);
			}
		}

		protected bool HasParallelPassagesCheck
		{
			get
			{
				return scrText.Progress.Stages.Any(st => st.Checks.Any(ch => ch.Type == TaskType.PassageCheck));
			}
		}

		/// <summary>
		/// Ribbon messages in order of priority: non-canonical book hides it, then "not selected",
		/// then "not in project scope", else hidden. Administrators get an addbook link, whose text
		/// also mentions project scope when the book is not planned.
		/// </summary>
		private void UpdateRibbonMessages()
		{
			if (!Canon.IsCanonical(Reference.BookNum))
			{
				ribbonWarningMessage1.Visible = false;
			}
			else if (CurrentBookNotSelected)
			{
				if (scrText.Permissions.AmAdministrator)
				{
					string title = Localizer.Str("{0} has not been selected for Parallel passage checking.");
					if (!scrText.Progress.PlannedBooks.IsSelected(Reference.BookNum))
						ribbonWarningMessage1.SetMessage(
							new LabelTextSpan(string.Format(title, Reference.Book)),
							new LabelLinkSpan(AddBook + Reference.Book,
								new LabelTextSpan(" " + string.Format(Localizer.Str("Add {0} to selected books and to project scope"), Reference.Book),
									null, new TextStyle(true, false, false))));
					else
						ribbonWarningMessage1.SetMessage(new LabelTextSpan(string.Format(title, Reference.Book)),
							new LabelLinkSpan(AddBook + Reference.Book,
								new LabelTextSpan(" " + string.Format(Localizer.Str("Add {0} to selected books"), Reference.Book), null, new TextStyle(true, false, false))));
				}
				else
				{
					ribbonWarningMessage1.SetMessage(new LabelTextSpan(string.Format(Localizer.Str("{0} has not been selected for Parallel passage checking. Contact your system administrator to select {0} for checking"), Reference.Book),
						null, new TextStyle(true, false, false)));
				}
				ribbonWarningMessage1.Visible = true;
			}
			else if (CurrentBookNotInScope)
			{
				if (scrText.Permissions.AmAdministrator)
				{
					ribbonWarningMessage1.SetMessage(new LabelTextSpan(Localizer.Str("Current book is not in project scope.")),
						new LabelLinkSpan(AddBook + Reference.Book,
							new LabelTextSpan(" " + string.Format(Localizer.Str("Add {0} to project scope"), Reference.Book),
								null, new TextStyle(true, false, false))));
				}
				else
				{
					ribbonWarningMessage1.SetMessage(new LabelTextSpan(string.Format(Localizer.Str("Current book is not in project scope. Contact your system administrator to add {0} to project scope"), Reference.Book),
						null, new TextStyle(true, false, false)));
				}
				ribbonWarningMessage1.Visible = true;
			}
			else
			{
				ribbonWarningMessage1.Visible = false;
			}
		}

		private string BookNotInScope
		{
			get { return Localizer.Str("Book not in project scope"); }
		}

		private string BookNotSelected
		{
			get { return Localizer.Str("Book not selected for checking"); }
		}

		/// <summary>
		/// With no selection shows a message that the filter matches nothing; otherwise builds the
		/// passage XML for the shown texts and lets the XSLT render it.
		/// </summary>
		private void DisplayParallelPassage()
		{
			if (IsDisposed)
				return;

			var passage = SelectedPassage;
			if (passage == null)
			{
				xmlParallelPassageDisplay.Xml = string.Format("<message>{0}</message>",
					Localizer.Str("Current filter in this window does not match any parallel passages. Choose less restrictive filtering options if you wish to "
					+ "see parallel passages."));
			}
			else
			{
				var texts = ScrTexts;
				// Source texts are inserted in the order of comparativeTexts.
				AddGrkHebLxxTextIfNeeded(passage, texts, comparativeTexts);
				var parallelPassage = BuildParallelPassage(passage, texts);
				// Cleared after the build so a toggledynamic request forces column view for one
				// rendering only.
				forcedColumnViewProject = null;
				xmlParallelPassageDisplay.XslParams["isDynamic"] = (curViewType & ParallelPassageViewType.Dynamic) != 0;
				xmlParallelPassageDisplay.Xml = parallelPassage.ToXml();
			}
		}

		/// <summary>
		/// Link references use Original versification with %20 for spaces; the reference is
		/// simplified, then converted to the target project's versification.
		/// </summary>
		private static VerseRef MakeVerseRef(string vref, ScrText scrTextEdit)
		{
			vref = vref.Replace("%20", " ");
			var verseRef = new VerseRef(vref, ScrVers.Original);
			verseRef.Simplify();
			verseRef.ChangeVersification(scrTextEdit.Settings.Versification);
			return verseRef;
		}

		/// <summary>
		/// Fills per-text display flags read by the XSLT. In Dynamic mode each text sets
		/// curViewType: the text named by forcedColumnViewProject gets column view, a text whose
		/// verses are all ticked, all unfinished or all changed gets row view, and a mixed one gets
		/// column view; the last text processed leaves its value in the field.
		/// </summary>
		private ParallelPassage BuildParallelPassage(SLTParallelPassage passage, List<ScrText> scrTexts)
		{
			var parallelPassage = new ParallelPassage(passage, scrTexts);
			foreach (var parallelText in parallelPassage.Texts)
			{
				var text = parallelText.ScrText;
				var editable = text.Permissions.CanEdit(PermissionType.Passages);
				parallelText.ProjectApprovable = editable;

				if (text.IsSourceLanguageText || text.Name == "HEB" || text.Name == "GRK" || text.Name == "LXX")
				{
					// The XSLT reads these as strings: "true" or "false" for source texts that can
					// be collapsed, "NA" for all others.
					parallelText.Collapsed = collapsedResources.Contains(text.Guid) ? "true" : "false";
				}
				else
				{
					parallelText.Collapsed = "NA";
				}
				statusMap[parallelText.ScrTextId] = ParallelPassageStatuses.Get(parallelText.ScrText);
				parallelText.AllIgnored = AreAllVersesIgnored(passage, parallelText.ScrText);
				parallelText.AllChecked = AreAllVersesTicked(passage, parallelText.ScrText);
				parallelText.AnyOutdated = AreAnyVersesOutdated(passage, parallelText.ScrText);

				if ((curViewType & ParallelPassageViewType.Dynamic) == ParallelPassageViewType.Dynamic)
				{
					if (parallelText.ScrTextId == forcedColumnViewProject)
						curViewType =
							ParallelPassageViewType.ColumnView | ParallelPassageViewType.Dynamic;
					else if (AreAllVersesTicked(passage, parallelText.ScrText) ||
						AllUnfinished(passage, parallelText.ScrText) || AllChanged(passage, parallelText.ScrText))
						curViewType =
							ParallelPassageViewType.RowView | ParallelPassageViewType.Dynamic;
					else
						curViewType = ParallelPassageViewType.ColumnView |
							ParallelPassageViewType.Dynamic;
				}

				parallelText.CanApproveRow = ((curViewType & ParallelPassageViewType.RowView) ==
					ParallelPassageViewType.RowView) && editable;

				// Slot 0 of ParallelVerses is the head reference; the loop below fills slots 1
				// onward with the remaining verses in order. Example: verses [Mrk 1:2, Mat 3:1,
				// Luk 3:3] with head Mat 3:1 give slots Mat 3:1, Mrk 1:2, Luk 3:3.
				var reference = passage.FullHeadReference.ToString();
				parallelText.TextViewType = (curViewType & ParallelPassageViewType.RowView) !=
					0 ? "row" : "column";
				parallelText.ParallelVerses[0].Verse = reference;
				parallelText.ParallelVerses[0].CanApproveColumn =
					((curViewType & ParallelPassageViewType.ColumnView) ==
					ParallelPassageViewType.ColumnView) && editable;

				foreach (VerseRef verseRef in passage.Verses)
				{
					for (int j = 0; j < parallelPassage.Verses.Count; j++)
					{
						if (parallelPassage.Verses[j].Verse == verseRef.Text)
						{
							// A verse is editable only when the user may edit that chapter and the
							// text has words for it.
							parallelText.ParallelVerses[j].VerseEditable
								= text.Permissions.CanEdit(verseRef.BookNum, verseRef.ChapterNum, null, Paratext.Data.Users.PermissionSet.Editable)
									&& (parallelText.ParallelVerses[j].Words.Count > 0);
						}
					}
				}

				for (int i = 0, j = 1; i < parallelPassage.Verses.Count; i++)
				{
					if (parallelPassage.Verses[i].Verse != reference)
					{
						parallelText.ParallelVerses[j].Verse = parallelPassage.Verses[i].Verse;
						parallelText.ParallelVerses[j].CanApproveColumn =
							((curViewType & ParallelPassageViewType.ColumnView) ==
							ParallelPassageViewType.ColumnView) && editable;
						j++;
					}
				}
			}
			SetCellEditability(parallelPassage);

			// Glosses are stripped from every word unless gloss mode is on.
			if (!showGlossesOfSourceLanguageTexts)
			{
				// Get rid of the glosses for all texts
				RemoveGlosses(parallelPassage);
			}

			return parallelPassage;
		}

		private static void RemoveGlosses(ParallelPassage pp)
		{
			foreach (var t in pp.Texts)
			{
				foreach (var pv in t.ParallelVerses)
				{
					foreach(var p in pv.Words)
					{
						p.Gloss = null;
					}
				}
			}
		}

		/// <summary>
		/// Sets the tool tip and editability of the verse.
		/// </summary>
		private void SetCellEditability(ParallelPassage pp)
		{
			// Captured before the loop, whose local variable of the same name hides the field.
			var progress = scrText?.Progress;
			foreach (var text in pp.Texts)
			{
				if (String.IsNullOrEmpty(text.ScrTextName)) continue;
				var scrText = text.ScrText;
				if (scrText == null || !scrText.Settings.Editable) continue;

				foreach (var pv in text.ParallelVerses)
				{
					// An empty verse is traced with the first non-empty verse of the same text and
					// skipped.
					if (String.IsNullOrEmpty(pv.Verse))
					{
						var nextVerse = text.ParallelVerses.FirstOrDefault(pv1 => !String.IsNullOrEmpty(pv1.Verse))?.Verse;
						Trace.TraceWarning("Parallel for " + nextVerse +
							" has a null verse");
						continue;
					}

					VerseRef verseRef = new VerseRef(pv.Verse);
					if (progress != null && !progress.PlannedBooks.IsSelected(verseRef.BookNum))
					{
						pv.Tooltip = BookNotInScope;
					}
					else if (pv.SourceStatus == PassageStates.IgnoredText)
					{
						pv.Tooltip = BookNotSelected;
					}

					if (!text.ProjectApprovable)
					{
						pv.Tooltip = null;
					}

					if (scrText.Permissions.CanEdit(verseRef.BookNum, verseRef.ChapterNum, null, Paratext.Data.Users.PermissionSet.Editable) &&
						scrText.Settings.BooksPresentSet.IsSelected(verseRef.BookNum))
					{
						pv.EditLink = Localizer.Str("Edit");
					}
				}
			}
		}

		/// <summary>
		/// Runs under a cancellable progress task; each listed passage is rebuilt with the
		/// non-source texts plus the needed source texts. Cancelling returns before the result is
		/// set, so the caller receives an empty string.
		/// </summary>
		private string GetPassageListHtml()
		{
			string finalHtml = "";
			ProgressUtils.Execute(Localizer.Str("Exporting HTML for parallel passages..."), CancelModes.NoUndo, () =>
			{
				var nonRequiredTexts = NonRequiredScrTexts;
				var passageTexts =
					new List<ScrText>(nonRequiredTexts);
				// Make sure we don't include the same text twice in case the user has selected it as a comparative
				// text or something.
				AddScrTextNameIfNotAlreadyThere(passageTexts, ScrTextCollection.Find("LXX/GRK"));
				AddScrTextNameIfNotAlreadyThere(passageTexts, ScrTextCollection.Find("HEB"));
				AddScrTextNameIfNotAlreadyThere(passageTexts, ScrTextCollection.Find("HEB/GRK"));

				var bibles = passageTexts.Select(scr => scr.Parser).ToList();
				using (var bar = Progress.Mgr.StartTask(0, viewedPassagesList.Count))
				{
					var parallelPassages = new ParallelPassages();
					foreach (var passage in viewedPassagesList)
					{
						if (bar.Cancelled) return;
						var texts = new List<ScrText>(nonRequiredTexts);
						AddGrkHebLxxTextIfNeeded(passage, texts);
						parallelPassages.Passages.Add(BuildParallelPassage(passage, texts));
						bar.Incr();
					}
					bibles.Clear(); // Release file lock before existing this using loop.
					finalHtml = FormattedEditorControl.EditorBaseHtml;
					// The editor's base page supplies the frame: {$CSS} becomes the view
					// stylesheet and the body comment becomes the transformed XML.
					finalHtml = finalHtml.Replace("{$CSS}",
						xmlParallelPassageDisplay.Css);
					finalHtml = finalHtml.Replace("<!-- body -->",
						xmlParallelPassageDisplay.ConvertXmlToHtml(parallelPassages.ToXml()));
				}

			});
			return finalHtml;
		}

		/// <summary>
		/// Three header cells matching the status, selected passage and parallels cells that
		/// GetItemHtml writes for each row.
		/// </summary>
		private string GetPassageListHeaderHtml()
		{
			var bldr = new StringBuilder();
			bldr.Append("<th scope='row' class='ColumnHeader'>");
			bldr.Append(Localizer.Str("Status"));
			bldr.Append("</th><td class=ColumnHeader>");
			bldr.Append(Localizer.Str("Selected passage"));
			bldr.Append("</td><td class=ColumnHeader>");
			bldr.Append(Localizer.Str("Parallels"));
			bldr.Append("</td>");
			return bldr.ToString();
		}

		/// <summary>
		/// Inserts source-language texts into scrTexts when they are shown: NT-to-OT passages take
		/// LXX/GRK and HEB, OT-to-OT take HEB and LXX, and other types take GRK only if no source
		/// text is present yet. Texts not installed are skipped.
		/// </summary>
		private void AddGrkHebLxxTextIfNeeded(SLTParallelPassage passage, List<ScrText> scrTexts, List<ScrText> orderingList = null)
		{
			if (!showSourceLanguageTexts)
				return;
			var hebGrkLxxList = new List<string>();
			switch (passage.PassageType)
			{
				case ParallelPassageFilter.NTtoOT:
					// LXX inserted just before HEB
					hebGrkLxxList.Add("LXX/GRK");
					hebGrkLxxList.Add("HEB");
					break;
				case ParallelPassageFilter.OTtoOT:
					// LXX inserted just after HEB
					hebGrkLxxList.Add("HEB");
					hebGrkLxxList.Add("LXX");
					break;
				default:
					if (scrTexts.All(scrText => !IsSourceLanguageText(scrText)))
						hebGrkLxxList.Add("GRK");
					break;
			}

			var orderedTexts = orderingList ?? RequiredAndProjectScrTexts;
			var definedOrder = AllSLTProjectsAtBeginning(orderedTexts);
			var maxIndex = MaxInsertIndex(orderedTexts, scrTexts);
			var finalInsertList = new List<KeyValuePair<int, ScrText>>(); // Insert pairs
			foreach (var hebGrkLxx in hebGrkLxxList)
			{
				var addScrText = ScrTextCollection.Find(hebGrkLxx);
				if (addScrText == null)
					continue;
				// When the ordering list already has its source texts first (or none), everything
				// goes to index 0. Otherwise the position is that of the first ordering entry
				// whose name contains the added name, moved back over preceding source texts and
				// capped by MaxInsertIndex; with no match the insert goes to the count of entries
				// already queued.
				int insertIndex;
				if (definedOrder)
					insertIndex = 0;
				else
				{
					insertIndex = orderedTexts.FindIndex(scr => scr.Name.Contains(addScrText.Name));
					if (insertIndex == -1) // No GRK or HEB ScrText in order list
					{
						insertIndex = finalInsertList.Count; // Prepend if possible
					}
					else
					{
						while (insertIndex > 0 && orderedTexts[insertIndex - 1].IsSourceLanguageText)
							insertIndex--; // Back up to 0 index if needed
						insertIndex = Math.Min(maxIndex, insertIndex);
					}
				}

				if (hebGrkLxx == "HEB" || hebGrkLxx == "LXX")
				{
					addScrText = addScrText.GetJoinedText(1);
				}
				finalInsertList.Add(new KeyValuePair<int, ScrText>(insertIndex, addScrText));
			}
			// Inserting from the highest index down keeps earlier positions valid; an index beyond
			// the list appends.
			foreach (var insertionValue in finalInsertList.OrderByDescending(text => text.Key))
			{// Insert out of order to preserve order
				var index = insertionValue.Key;
				scrTexts.Insert(index >= 0 && index <= scrTexts.Count ? index : scrTexts.Count, insertionValue.Value);
			}
		}

		/// <summary>
		/// True when no source texts exist or every entry before the last source text is also one.
		/// Example: [HEB/GRK, LXX/GRK, A] gives true; [A, HEB/GRK] gives false.
		/// </summary>
		private bool AllSLTProjectsAtBeginning(List<ScrText> searchTexts)
		{
			var indexLastSlt = searchTexts.FindLastIndex(scr => scr.IsSourceLanguageText);
			if (indexLastSlt == -1)
				return true;
			for (int i = 0; i < indexLastSlt; i++)
			{
				if (!searchTexts[i].IsSourceLanguageText)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Starts at the target list's count and subtracts one for each trailing non-source entry
		/// of the ordering list, stopping at the first source text or at 0. Example: target count 3
		/// and ordering [HEB/GRK, A, B] give 1.
		/// </summary>
		private int MaxInsertIndex(List<ScrText> searchTexts, List<ScrText> initialTexts)
		{
			var maxIndex = initialTexts.Count;
			var searchIndex = searchTexts.Count - 1;
			while (maxIndex > 0 && searchIndex >= 0 && !searchTexts[searchIndex--].IsSourceLanguageText)
			{
				--maxIndex;
			}
			return maxIndex;
		}

		private static void AddScrTextNameIfNotAlreadyThere(List<ScrText> list, ScrText scrText)
		{
			if (scrText == null || list.Contains(scrText)) return;
			list.Add(scrText);
		}

		/// <summary>
		/// Prefix match, so classes with Disabled or Inactive suffixes still get a title; the
		/// result is an attribute string with a leading space, or empty.
		/// </summary>
		private string GetTitleIfNeeded(string toggleClass)
		{
			if (toggleClass.StartsWith("Outdated", StringComparison.OrdinalIgnoreCase))
				return string.Format(" title='{0}'", Localizer.Str("Changed since approved"));

			if (toggleClass.StartsWith("Finished", StringComparison.OrdinalIgnoreCase))
				return string.Format(" title='{0}'", Localizer.Str("Approved"));

			if (toggleClass.StartsWith("Unfinished", StringComparison.OrdinalIgnoreCase))
				return string.Format(" title='{0}'", Localizer.Str("Unapproved"));

			return "";
		}

		/// <summary>
		/// Row markup: a status cell that becomes a togglerow link only in row mode for an editable
		/// project with settable verses, then the head reference with its state class, then a list
		/// of the other verses.
		/// </summary>
		private string GetItemHtml(SLTParallelPassage passage)
		{
			var bldr = new StringBuilder();

			bool allIgnored, allChecked, anyChanged;
			string passageHtml = GetVersePassageHtml(passage, out allChecked, out anyChanged, out allIgnored);

			var currentState = GetPassageState(scrText, passage);
			bldr.Append("<th scope='row'>");
			var canEdit = scrText.Permissions.CanEdit(PermissionType.Passages);
			if ((!allIgnored && (curViewType & ParallelPassageViewType.RowView) == ParallelPassageViewType.RowView) && canEdit)
			{
				string toggleClass = GetToggleClass(false, allChecked, anyChanged, true);
				var title = GetTitleIfNeeded(toggleClass);
				bldr.Append(string.Format("<a class='{0}'{1} href='togglerow:{2}'>&nbsp;</a>", toggleClass, title, scrText.Guid));
			}
			else
			{
				var toggleClass = GetToggleClass(allIgnored, allChecked, anyChanged, canEdit);
				var title = GetTitleIfNeeded(toggleClass);
				bldr.Append("<span class='" + toggleClass + "'" + title + ">&nbsp;</span>");
			}

			bldr.Append("</th>");

			var outdated = currentState == PassageStates.OutdatedText;
			var approved = currentState == PassageStates.CheckedText;
			bldr.AppendFormat("<td class='{0}' title='{1}'>", GetClassFromPassageState(passage, currentState), GetTitleFromPassageState(currentState, passage.FullHeadReference));
			bldr.Append(passage.FullHeadReference);
			// Outdated heads get a link to the differences view; approved heads get the approved
			// marker.
			if (outdated)
			{
				AddViewDiffs(bldr, passage.FullHeadReference);
			}
			else if (approved)
			{
				AddApprovedIndicator(bldr);
			}
			bldr.Append("</td>");

			bldr.Append("<td><ol>");
			bldr.Append(passageHtml);
			bldr.Append("</ol></td>");

			return bldr.ToString();
		}

		private void AddViewDiffs(StringBuilder bldr, VerseRef verseRef)
		{
			bldr.AppendFormat(
				"<a title='{0}' href='{1}'>&nbsp;</a>",
				Localizer.Str("Show differences since verse was approved"),
				"viewDiffs:" + scrText.Guid + "|" + verseRef);
		}

		/// <summary>
		/// Compares for exact equality, so the marker is omitted only in plain row view and still
		/// appears in Dynamic mode.
		/// </summary>
		private void AddApprovedIndicator(StringBuilder bldr)
		{
			if (curViewType == ParallelPassageViewType.RowView)
				return;
			bldr.Append("<div class='approvedpassage'>&nbsp;</div>");
		}

		/// <summary>
		/// Builds the state class plus a suffix: "Disabled" without edit rights, "Inactive" outside
		/// row view. Example: outdated and editable in row view gives "Outdated"; ticked in column
		/// view gives "FinishedInactive". All ignored gives "", a resource gives
		/// "UnfinishedDisabled".
		/// </summary>
		string GetToggleClass(bool allIgnored, bool isChecked, bool isOutdated, bool enabled)
		{
			if (allIgnored)
				return "";
			if (scrText.IsResourceProject)
				return "UnfinishedDisabled";
			var disability = !enabled ? "Disabled" : (curViewType & ParallelPassageViewType.RowView) == 0 ? "Inactive" : "";
			if (isOutdated)
				return "Outdated" + disability;
			if (isChecked)
				return "Finished" + disability;
			return "Unfinished" + disability;
		}

		/// <summary>
		/// A project without loaded statuses reports every verse as unchecked; the head reference
		/// is used when no verse is given.
		/// </summary>
		private PassageStates GetPassageState(ScrText stateScrText, SLTParallelPassage passage, VerseRef verse = default(VerseRef))
		{
			if (statusMap.TryGetValue(stateScrText.Guid, out ParallelPassageStatuses status))
			{
				return status.GetPassageState(
					!verse.IsDefault ? verse : passage.FullHeadReference,
					passage.Verses);
			}
			return PassageStates.UncheckedText;
		}

		private PassageStates GetPassageState(ScrText stateScrText, VerseRef indexRef, List<VerseRef> verses)
		{
			if (statusMap.TryGetValue(stateScrText.Guid, out ParallelPassageStatuses status))
			{
				return status.GetPassageState(indexRef, verses);
			}
			return PassageStates.UncheckedText;
		}

		/// <summary>
		/// Without statuses an empty previous version is returned so the differences view still
		/// opens.
		/// </summary>
		private IGetText GetPreviousPassageVersion(HexId scrTextId, VerseRef indexRef, List<VerseRef> verses)
		{
			if (statusMap.TryGetValue(scrTextId, out var status))
			{
				return status.GetPreviousPassageVersion(indexRef, verses);
			}
			return new ParallelPassageStatuses.ParallelPassagePreviousVersion(null);
		}

		/// <summary>
		/// Aggregates only settable states, so allIgnored stays true when none are settable, and
		/// allFinished stays true if nothing counted. Verses other than the passage's own reference
		/// become list items with a state class, an "approved" class when ticked, and a diff link
		/// or approved marker.
		/// </summary>
		private string GetVersePassageHtml(SLTParallelPassage passage, out bool allFinished, out bool anyOutdated, out bool allIgnored)
		{
			allFinished = true;
			anyOutdated = false;
			allIgnored = true;
			var bldr = new StringBuilder();
			foreach (var verse in passage.Verses)
			{
				var state = GetPassageState(scrText, passage, verse);

				if (ParallelPassageStatuses.IsSettableState(state))
				{
					allFinished &= (state == PassageStates.CheckedText);
					anyOutdated |= (state == PassageStates.OutdatedText);
					allIgnored = false;
				}

				if (verse.BBBCCCVVV != passage.Reference.BBBCCCVVV)
				{
					bldr.AppendFormat("<li class='{0}{1}' title='{2}'>{3}",
						GetClassFromPassageState(null, state),
						(state & PassageStates.CheckedText) != 0 ? " approved" : "",
						GetTitleFromPassageState(state, verse), verse);
					if (state == PassageStates.OutdatedText)
					{
						AddViewDiffs(bldr, verse);
					}
					else if ((state & PassageStates.CheckedText) != 0)
					{
						AddApprovedIndicator(bldr);
					}
					bldr.Append("</li>");
				}
			}
			return bldr.ToString();
		}

		/// <summary>
		/// The doesNotMatchFilter suffix marks a passage listed only because it was recently
		/// selected; a null passage, as used for list entries, never gets it.
		/// </summary>
		private string GetClassFromPassageState(SLTParallelPassage passage, PassageStates state)
		{
			var suffix = passage != null && !filterAdapter.Accept(passage)
				? " doesNotMatchFilter" : "";
			switch (state)
			{
				case PassageStates.MissingText: return "MissingText" + suffix;
				case PassageStates.IgnoredText: return "IgnoredText" + suffix;
				case PassageStates.OutdatedText: return "OutdatedText" + suffix;
				default: return "FoundText" + suffix;
			}
		}

		private string GetTitleFromPassageState(PassageStates state, VerseRef verseRef)
		{
			switch (state)
			{
				case PassageStates.OutdatedText: return Localizer.Str("Changed since approved");
				case PassageStates.CheckedText: return Localizer.Str("Approved reference");
				case PassageStates.MissingText: return Localizer.Str("Not yet drafted");
				// An ignored verse in a planned book was left out of checking; in an unplanned
				// book it is outside project scope.
				case PassageStates.IgnoredText: return scrText.Progress.PlannedBooks.IsSelected(verseRef.BookNum) ? BookNotSelected : BookNotInScope;
			}
			return Localizer.Str("Unapproved reference");
		}

		private string GetUiFilterSelectionText()
		{
			switch (Filter)
			{
				case ParallelPassageFilter.All:
					return allToolStripMenuItem.Text;
				case ParallelPassageFilter.NTtoNT:
					return nTNTToolStripMenuItem.Text;
				case ParallelPassageFilter.NTtoOT:
					return nTOTToolStripMenuItem.Text;
				case ParallelPassageFilter.OTtoOT:
					return oTOTToolStripMenuItem.Text;
				case ParallelPassageFilter.Gospels:
					return synopticGospelsToolStripMenuItem.Text;
			}
			return "";
		}

		/// <summary>
		/// Passage-type filter chosen in uiFilter; saved in the memento as its integer value.
		/// </summary>
		private ParallelPassageFilter Filter { get; set; }
		private SLTParallelPassage SelectedPassage { get {
				// Returns null when nothing valid is selected, e.g. after the list shrank below
				// the old index.
				if (parallelPassageList.SelectedIndex < 0 || parallelPassageList.SelectedIndex >= viewedPassagesList.Count)
					return null;
				return viewedPassagesList[parallelPassageList.SelectedIndex];
			} }

		/// <summary>
		/// Normally the non-source texts plus scrText; when scrText is itself a source text and
		/// source texts are shown, scrText is left out.
		/// </summary>
		private List<ScrText> ScrTexts
		{
			get
			{
				var texts = new List<ScrText>();
				if (!IsSourceLanguageText(scrText) || !showSourceLanguageTexts)
					texts.AddRange(NonRequiredScrTexts);
				else
					texts.AddRange(AdditionalScrTexts);
				return texts;
			}
		}

		/// <summary>
		/// The four lists split comparativeTexts by source-language status and by being scrText.
		/// Example: [HEB/GRK, A, P] with scrText P gives Required [HEB/GRK], RequiredAndProject
		/// [HEB/GRK, P], NonRequired [A, P], Additional [A].
		/// </summary>
		private List<ScrText> RequiredScrTexts
		{
			get { return comparativeTexts.Where(text => IsSourceLanguageText(text) && text != scrText).ToList(); }
		}

		private List<ScrText> RequiredAndProjectScrTexts
		{
			get { return comparativeTexts.Where(text => IsSourceLanguageText(text) || text == scrText).ToList(); }
		}

		private List<ScrText> NonRequiredScrTexts
		{
			get { return comparativeTexts.Where(text => !IsSourceLanguageText(text) || text == scrText).ToList(); }
		}

		private List<ScrText> AdditionalScrTexts
		{
			get { return comparativeTexts.Where(text => !IsSourceLanguageText(text) && text != scrText).ToList(); }
		}

		/// <summary>
		/// Clears every item, then checks the one that matches Filter; an unknown value leaves all
		/// unchecked.
		/// </summary>
		private void SetSelectedUiFilter()
		{
			allToolStripMenuItem.Checked = nTNTToolStripMenuItem.Checked = nTOTToolStripMenuItem.Checked = oTOTToolStripMenuItem.Checked = synopticGospelsToolStripMenuItem.Checked = false;
			switch (Filter)
			{
				case ParallelPassageFilter.All:
					allToolStripMenuItem.Checked = true;
					break;
				case ParallelPassageFilter.NTtoNT:
					nTNTToolStripMenuItem.Checked = true;
					break;
				case ParallelPassageFilter.NTtoOT:
					nTOTToolStripMenuItem.Checked = true;
					break;
				case ParallelPassageFilter.OTtoOT:
					oTOTToolStripMenuItem.Checked = true;
					break;
				case ParallelPassageFilter.Gospels:
					synopticGospelsToolStripMenuItem.Checked = true;
					break;
			}
		}

		/// <summary>
		/// Determine if all verses in the passage are not settable states
		/// </summary>
		private bool AreAllVersesIgnored(SLTParallelPassage passage, ScrText scrText)
		{
			foreach (var verse in passage.Verses)
			{
				var state = GetPassageState(scrText, verse, passage.Verses);
				if (ParallelPassageStatuses.IsSettableState(state))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Determine if all verses are ticked (and not changed)
		/// </summary>
		private bool AreAllVersesTicked(SLTParallelPassage passage, ScrText scrText)
		{
			foreach (var verse in passage.Verses)
			{
				var state = GetPassageState(scrText, verse, passage.Verses);
				if (state == PassageStates.UncheckedText || state == PassageStates.OutdatedText)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Determines if any verses are outdated
		/// </summary>
		private bool AreAnyVersesOutdated(SLTParallelPassage passage, ScrText scrText)
		{
			foreach (var verse in passage.Verses)
			{
				var state = GetPassageState(scrText, verse, passage.Verses);
				if (state == PassageStates.OutdatedText)
					return true;
			}
			return false;
		}

		/// <summary>
		/// True when no verse is Unchecked or Checked; together with AllUnfinished it drives the
		/// Dynamic row/column choice.
		/// </summary>
		private bool AllChanged(SLTParallelPassage passage, ScrText scrText)
		{
			foreach (var verse in passage.Verses)
			{
				var state = GetPassageState(scrText, verse, passage.Verses);
				if (state == PassageStates.UncheckedText || state == PassageStates.CheckedText)
					return false;
			}
			return true;
		}

		private bool AllUnfinished(SLTParallelPassage passage, ScrText scrText)
		{
			foreach (var verse in passage.Verses)
			{
				var state = GetPassageState(scrText, verse, passage.Verses);
				if (state == PassageStates.CheckedText || state == PassageStates.OutdatedText)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Walks up the parent chain and returns the nearest auto-hide host, or null when docked
		/// elsewhere.
		/// </summary>
		private ParatextAutoHideWindow AutoHideWindow
		{
			get
			{
				Control cur = Parent;
				while (cur != null && !(cur is ParatextAutoHideWindow))
				{
					cur = cur.Parent;
				}
				return (ParatextAutoHideWindow)cur;
			}
		}

		private bool DisplayTopMost
		{
			set
			{
				Owner = value ? MainForm.Current : null;
			}
		}

		private void ResetMissingProjectsAndResources()
		{
			missingProjects = new List<ReferencedProject>();
			missingResources = new List<ReferencedProject>();
		}

		/// <summary>
		/// Zooms whichever HTML control was focused last, falling back to the list.
		/// </summary>
		public double Zoom
		{
			get
			{
				if (lastActiveEditor == null || ReferenceEquals(parallelPassageList, lastActiveEditor))
					return parallelPassageList.Zoom;
				return xmlParallelPassageDisplay.HtmlEditor.Zoom;
			}
			set
			{
				if (lastActiveEditor == null || ReferenceEquals(parallelPassageList, lastActiveEditor))
					parallelPassageList.Zoom = value;
				else
					xmlParallelPassageDisplay.HtmlEditor.Zoom = value;
			}
		}

		/// <summary>
		/// When called from a menu item, the index change raises the combo handler, which calls
		/// this again (no further change), sets the flags, saves the memento and redraws; the flags
		/// are then set once more here.
		/// </summary>
		private void NoHebrewGreek()
		{
			sourceToolStripComboBox.SelectedIndex = 0;
			showSourceLanguageTexts = false;
			showGlossesOfSourceLanguageTexts = false;
		}

		private void HebrewGreekText()
		{
			sourceToolStripComboBox.SelectedIndex = 1;
			showSourceLanguageTexts = true;
			showGlossesOfSourceLanguageTexts = false;
		}

		private void HebrewGreekGloss()
		{
			sourceToolStripComboBox.SelectedIndex = 2;
			showSourceLanguageTexts = true;
			showGlossesOfSourceLanguageTexts = true;
		}

		/// <summary>
		/// Adds or removes the Guid for the resource, stores the memento and redraws; collapsing an
		/// already collapsed resource adds no duplicate.
		/// </summary>
		private void ToggleCollapsedState(ScrText scrText, bool toCollapsed)
		{
			if (toCollapsed && !collapsedResources.Contains(scrText.Guid))
			{
				collapsedResources.Add(scrText.Guid);
			}
			else if (!toCollapsed)
			{
				collapsedResources.Remove(scrText.Guid);
			}
			MementoUI.Set(this, (ParallelPassageToolsMemento)CreateMemento());
			DisplayParallelPassage();
		}

		/// <summary>
		/// Update parallel passage status showing if it has been checked or not
		/// </summary>
		private void ToggleRow(ScrText scrText)
		{
			var passage = SelectedPassage;
			if (passage == null)
				return;
			var toggledOn = UpdateCheckedPassages(passage, scrText);

			var destState = toggledOn
				? PassageStates.UncheckedText
				: PassageStates.CheckedText;
			ToggleRowPassage(scrText, passage, destState);

			if (passage.PassageType == ParallelPassageFilter.NTtoOT)
			{
				var related = ParallelPassageAccessor.FindRelatedPassage(passage, ParallelPassageFilter.OTtoOT);
				if (related != null)
				{
					ToggleRowPassage(scrText, related, destState);
				}
				related = ParallelPassageAccessor.FindRelatedPassage(passage, ParallelPassageFilter.NTtoNT);
				if (related != null)
				{
					ToggleRowPassage(scrText, related, destState);
				}
			}
			UpdatePassageList();
		}

		/// <summary>
		/// Skips projects without loaded statuses and verses whose state cannot be set.
		/// </summary>
		private void ToggleRowPassage(ScrText scrText, SLTParallelPassage passage, PassageStates destState)
		{
			if (!statusMap.ContainsKey(scrText.Guid))
				return;
			foreach (var verse in passage.Verses)
			{
				var state = GetPassageState(scrText, verse, passage.Verses);
				if (ParallelPassageStatuses.IsSettableState(state))
					statusMap[scrText.Guid].SetPassageState(verse, passage.Verses,
						destState);
			}
		}

		/// <summary>
		/// Flips only the head verse, checked to unchecked and anything settable to checked. A
		/// related passage is updated too: for NT-to-OT, the OT-to-OT one when the head verse is in
		/// the OT, otherwise the NT-to-NT one; for other types, the NT-to-OT one.
		/// </summary>
		private void ToggleColumn(ScrText scrText, VerseRef headVerse, SLTParallelPassage passage)
		{
			var state = GetPassageState(scrText, headVerse, passage.Verses);
			var destState = state == PassageStates.CheckedText ? PassageStates.UncheckedText : PassageStates.CheckedText;
			if (!ParallelPassageStatuses.IsSettableState(state))
				return;

			ToggleColumnPassage(scrText, passage, headVerse, destState);
			if (passage.PassageType == ParallelPassageFilter.NTtoOT)
			{
				var related =
					ParallelPassageAccessor.FindRelatedPassage(passage,
						Canon.IsBookOT(headVerse.BookNum)
							? ParallelPassageFilter.OTtoOT
							: ParallelPassageFilter.NTtoNT);
				if (related != null)
				{
					ToggleColumnPassage(scrText, related, headVerse, destState);
				}
			}
			else
			{
				var related = ParallelPassageAccessor.FindRelatedPassage(passage, ParallelPassageFilter.NTtoOT);
				if (related != null)
				{
					ToggleColumnPassage(scrText, related, headVerse, destState);
				}
			}
			UpdatePassageList();
		}

		/// <summary>
		/// Sets the head verse's state and updates the recently approved set for this passage.
		/// </summary>
		private void ToggleColumnPassage(ScrText scrText, SLTParallelPassage passage, VerseRef headVerse, PassageStates destState)
		{
			if (!statusMap.ContainsKey(scrText.Guid))
				return;
			var state = GetPassageState(scrText, headVerse, passage.Verses);
			if (!ParallelPassageStatuses.IsSettableState(state))
				return;
			statusMap[scrText.Guid].SetPassageState(headVerse, passage.Verses, destState);
			UpdateCheckedPassages(passage, scrText);
		}
		#endregion

		#region Dispose method
		/// <summary>
		/// Disposes the designer components and the passage view and drops the project reference
		/// before the base dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
					components = null;
				}
				if (xmlParallelPassageDisplay != null)
				{
					xmlParallelPassageDisplay.Dispose();
					xmlParallelPassageDisplay = null;
				}
			}
			scrText = null; // To make sure we're not holding on to an unused RTF til GC

			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Layout: tableLayoutPanel1 stacks the ribbon, the main tool strip, the filter tool strip,
		/// the split view and the status strip in rows 0 to 4; menuStrip1 stays hidden and its
		/// items merge into the host menus at their MergeIndex.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParallelPassagesTool));
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.parallelPassagesProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.setBooksInScopeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectComparativeTextsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.noHebrewGreekToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.hebrewGreekTextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.hebrewGreekGlossToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.approveByRowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.approveByColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.approveByDynamicToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip2 = new System.Windows.Forms.ToolStrip();
			this.uiCompoundFilter = new System.Windows.Forms.ToolStripDropDownButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.uiLocationFilter = new System.Windows.Forms.ToolStripDropDownButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.uiFilter = new System.Windows.Forms.ToolStripDropDownButton();
			this.allToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.nTNTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.nTOTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.oTOTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.synopticGospelsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.printToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.sourceToolStripComboBox = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.uiComparativeTexts = new System.Windows.Forms.ToolStripButton();
			this.uiSaveFileDialog = new PtxUtils.UI.SaveFileDialogAdapter();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripGuideToggleButton = new Paratext.Base.Help.ToolStripGuideToggleButton();
			this.ribbonWarningMessage1 = new Paratext.Base.MissingProjectRibbonMessage();
			this.zoomToolStripMenuItem = new Paratext.Base.MegaMenu.ZoomMenuItem();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
			this.splitContainer.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.toolStrip2.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// splitContainer
			// 
			this.splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.splitContainer.Location = new System.Drawing.Point(3, 79);
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.theme.SetThemeForeColor(this.splitContainer.Panel1, "text_normal");
			this.theme.SetThemeForeColor(this.splitContainer.Panel2, "text_normal");
			this.splitContainer.Size = new System.Drawing.Size(1126, 579);
			this.splitContainer.SplitterDistance = 164;
			this.splitContainer.TabIndex = 3;
			this.theme.SetThemeForeColor(this.splitContainer, "text_normal");
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.parallelPassagesProjectToolStripMenuItem,
			this.viewToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(1132, 27);
			this.menuStrip1.TabIndex = 0;
			this.menuStrip1.Text = "menuStrip1";
			this.theme.SetThemeForeColor(this.menuStrip1, "text_normal");
			this.menuStrip1.Visible = false;
			// 
			// parallelPassagesProjectToolStripMenuItem
			// 
			this.parallelPassagesProjectToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.setBooksInScopeToolStripMenuItem,
			this.selectComparativeTextsToolStripMenuItem,
			this.saveToolStripMenuItem});
			this.parallelPassagesProjectToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
			this.parallelPassagesProjectToolStripMenuItem.Name = "parallelPassagesProjectToolStripMenuItem";
			this.parallelPassagesProjectToolStripMenuItem.Size = new System.Drawing.Size(107, 23);
			this.parallelPassagesProjectToolStripMenuItem.Text = "Parallel passages";
			this.theme.SetThemeForeColor(this.parallelPassagesProjectToolStripMenuItem, "text_normal");
			// 
			// setBooksInScopeToolStripMenuItem
			// 
			this.setBooksInScopeToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.setBooksInScopeToolStripMenuItem.MergeIndex = 14;
			this.setBooksInScopeToolStripMenuItem.Name = "setBooksInScopeToolStripMenuItem";
			this.setBooksInScopeToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
			this.setBooksInScopeToolStripMenuItem.Text = "Select books to check...";
			this.theme.SetThemeForeColor(this.setBooksInScopeToolStripMenuItem, "text_normal");
			this.setBooksInScopeToolStripMenuItem.Click += new System.EventHandler(this.setBooksInScopeToolStripMenuItem_Click);
			// 
			// selectComparativeTextsToolStripMenuItem
			// 
			this.selectComparativeTextsToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.selectComparativeTextsToolStripMenuItem.MergeIndex = 15;
			this.selectComparativeTextsToolStripMenuItem.Name = "selectComparativeTextsToolStripMenuItem";
			this.selectComparativeTextsToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
			this.selectComparativeTextsToolStripMenuItem.Text = "Select comparative texts";
			this.theme.SetThemeForeColor(this.selectComparativeTextsToolStripMenuItem, "text_normal");
			this.selectComparativeTextsToolStripMenuItem.Click += new System.EventHandler(this.uiComparativeTexts_Click);
			// 
			// saveToolStripMenuItem
			// 
			this.saveToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.saveToolStripMenuItem.MergeIndex = 24;
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			this.saveToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
			this.saveToolStripMenuItem.Text = "Export to HTML";
			this.theme.SetThemeForeColor(this.saveToolStripMenuItem, "text_normal");
			this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripButton_Click);
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.zoomToolStripMenuItem,
			this.toolStripSeparator1,
			this.noHebrewGreekToolStripMenuItem,
			this.hebrewGreekTextToolStripMenuItem,
			this.hebrewGreekGlossToolStripMenuItem,
			this.toolStripSeparator7,
			this.approveByRowToolStripMenuItem,
			this.approveByColumnToolStripMenuItem,
			this.approveByDynamicToolStripMenuItem});
			this.viewToolStripMenuItem.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 19);
			this.viewToolStripMenuItem.Text = "&View";
			this.theme.SetThemeForeColor(this.viewToolStripMenuItem, "text_normal");
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(232, 6);
			// 
			// noHebrewGreekToolStripMenuItem
			// 
			this.noHebrewGreekToolStripMenuItem.Name = "noHebrewGreekToolStripMenuItem";
			this.noHebrewGreekToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.noHebrewGreekToolStripMenuItem.Text = "No Hebrew/Greek text";
			this.theme.SetThemeForeColor(this.noHebrewGreekToolStripMenuItem, "text_normal");
			this.noHebrewGreekToolStripMenuItem.Click += new System.EventHandler(this.NoHebrewGreekToolStripMenuItem_Click);
			// 
			// hebrewGreekTextToolStripMenuItem
			// 
			this.hebrewGreekTextToolStripMenuItem.Name = "hebrewGreekTextToolStripMenuItem";
			this.hebrewGreekTextToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.hebrewGreekTextToolStripMenuItem.Text = "Hebrew/Greek text";
			this.theme.SetThemeForeColor(this.hebrewGreekTextToolStripMenuItem, "text_normal");
			this.hebrewGreekTextToolStripMenuItem.Click += new System.EventHandler(this.HebrewGreekTextToolStripMenuItem_Click);
			// 
			// hebrewGreekGlossToolStripMenuItem
			// 
			this.hebrewGreekGlossToolStripMenuItem.Name = "hebrewGreekGlossToolStripMenuItem";
			this.hebrewGreekGlossToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.hebrewGreekGlossToolStripMenuItem.Text = "Hebrew/Greek text and gloss";
			this.theme.SetThemeForeColor(this.hebrewGreekGlossToolStripMenuItem, "text_normal");
			this.hebrewGreekGlossToolStripMenuItem.Click += new System.EventHandler(this.HebrewGreekGlossToolStripMenuItem_Click);
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			this.toolStripSeparator7.Size = new System.Drawing.Size(232, 6);
			// 
			// approveByRowToolStripMenuItem
			// 
			this.approveByRowToolStripMenuItem.Name = "approveByRowToolStripMenuItem";
			this.approveByRowToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.approveByRowToolStripMenuItem.Text = "Approve sets of parallels";
			this.theme.SetThemeForeColor(this.approveByRowToolStripMenuItem, "text_normal");
			this.approveByRowToolStripMenuItem.Click += new System.EventHandler(this.approveByRowToolStripMenuItem_Click);
			// 
			// approveByColumnToolStripMenuItem
			// 
			this.approveByColumnToolStripMenuItem.Name = "approveByColumnToolStripMenuItem";
			this.approveByColumnToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.approveByColumnToolStripMenuItem.Text = "Approve passages individually";
			this.theme.SetThemeForeColor(this.approveByColumnToolStripMenuItem, "text_normal");
			this.approveByColumnToolStripMenuItem.Click += new System.EventHandler(this.approveByColumnToolStripMenuItem_Click);
			// 
			// approveByDynamicToolStripMenuItem
			// 
			this.approveByDynamicToolStripMenuItem.Name = "approveByDynamicToolStripMenuItem";
			this.approveByDynamicToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.approveByDynamicToolStripMenuItem.Text = "Approve by set or individually";
			this.theme.SetThemeForeColor(this.approveByDynamicToolStripMenuItem, "text_normal");
			this.approveByDynamicToolStripMenuItem.Click += new System.EventHandler(this.approveByDynamicToolStripMenuItem_Click);
			// 
			// toolStrip2
			// 
			this.toolStrip2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.toolStrip2.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.uiCompoundFilter,
			this.toolStripSeparator3,
			this.uiLocationFilter,
			this.toolStripSeparator2,
			this.uiFilter});
			this.toolStrip2.Location = new System.Drawing.Point(0, 51);
			this.toolStrip2.Name = "toolStrip2";
			this.toolStrip2.Size = new System.Drawing.Size(1132, 25);
			this.toolStrip2.TabIndex = 1;
			this.theme.SetThemeForeColor(this.toolStrip2, "text_normal");
			// 
			// uiCompoundFilter
			// 
			this.uiCompoundFilter.AutoSize = false;
			this.uiCompoundFilter.AutoToolTip = false;
			this.uiCompoundFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.uiCompoundFilter.Image = ((System.Drawing.Image)(resources.GetObject("uiCompoundFilter.Image")));
			this.uiCompoundFilter.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.uiCompoundFilter.Name = "uiCompoundFilter";
			this.uiCompoundFilter.Size = new System.Drawing.Size(170, 22);
			this.uiCompoundFilter.Text = "#Replace Me (Don't localize)";
			this.theme.SetThemeForeColor(this.uiCompoundFilter, "text_normal");
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
			// 
			// uiLocationFilter
			// 
			this.uiLocationFilter.AutoSize = false;
			this.uiLocationFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.uiLocationFilter.Image = ((System.Drawing.Image)(resources.GetObject("uiLocationFilter.Image")));
			this.uiLocationFilter.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.uiLocationFilter.Name = "uiLocationFilter";
			this.uiLocationFilter.Size = new System.Drawing.Size(170, 22);
			this.uiLocationFilter.Text = "#Replace Me (Don't localize)";
			this.theme.SetThemeForeColor(this.uiLocationFilter, "text_normal");
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// uiFilter
			// 
			this.uiFilter.AutoSize = false;
			this.uiFilter.AutoToolTip = false;
			this.uiFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.uiFilter.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.allToolStripMenuItem,
			this.nTNTToolStripMenuItem,
			this.nTOTToolStripMenuItem,
			this.oTOTToolStripMenuItem,
			this.synopticGospelsToolStripMenuItem});
			this.uiFilter.Name = "uiFilter";
			this.uiFilter.Size = new System.Drawing.Size(130, 22);
			this.uiFilter.Text = "#Replace Me (Don't localize)";
			this.uiFilter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.theme.SetThemeForeColor(this.uiFilter, "text_normal");
			this.uiFilter.ToolTipText = "Type of Parallel Passage";
			this.uiFilter.DropDownOpening += new System.EventHandler(this.uiFilter_DropDownOpening);
			this.uiFilter.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.uiFilter_DropDownItemClicked);
			// 
			// allToolStripMenuItem
			// 
			this.allToolStripMenuItem.Name = "allToolStripMenuItem";
			this.allToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
			this.allToolStripMenuItem.Text = "All parallels";
			this.theme.SetThemeForeColor(this.allToolStripMenuItem, "text_normal");
			// 
			// nTNTToolStripMenuItem
			// 
			this.nTNTToolStripMenuItem.Name = "nTNTToolStripMenuItem";
			this.nTNTToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
			this.nTNTToolStripMenuItem.Text = "NT/NT";
			this.theme.SetThemeForeColor(this.nTNTToolStripMenuItem, "text_normal");
			// 
			// nTOTToolStripMenuItem
			// 
			this.nTOTToolStripMenuItem.Name = "nTOTToolStripMenuItem";
			this.nTOTToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
			this.nTOTToolStripMenuItem.Text = "NT/OT";
			this.theme.SetThemeForeColor(this.nTOTToolStripMenuItem, "text_normal");
			// 
			// oTOTToolStripMenuItem
			// 
			this.oTOTToolStripMenuItem.Name = "oTOTToolStripMenuItem";
			this.oTOTToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
			this.oTOTToolStripMenuItem.Text = "OT/OT";
			this.theme.SetThemeForeColor(this.oTOTToolStripMenuItem, "text_normal");
			// 
			// synopticGospelsToolStripMenuItem
			// 
			this.synopticGospelsToolStripMenuItem.Name = "synopticGospelsToolStripMenuItem";
			this.synopticGospelsToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
			this.synopticGospelsToolStripMenuItem.Text = "Synoptic Gospels";
			this.theme.SetThemeForeColor(this.synopticGospelsToolStripMenuItem, "text_normal");
			// 
			// toolStrip1
			// 
			this.toolStrip1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.saveToolStripButton,
			this.printToolStripButton,
			this.toolStripSeparator4,
			this.sourceToolStripComboBox,
			this.toolStripSeparator6,
			this.uiComparativeTexts,
			this.toolStripGuideToggleButton});
			this.toolStrip1.Location = new System.Drawing.Point(0, 26);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(1132, 25);
			this.toolStrip1.TabIndex = 0;
			this.theme.SetThemeForeColor(this.toolStrip1, "text_normal");
			// 
			// saveToolStripButton
			// 
			this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.saveToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("saveToolStripButton.Image")));
			this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.saveToolStripButton.Name = "saveToolStripButton";
			this.saveToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.saveToolStripButton.Text = "Export to HTML";
			this.theme.SetThemeForeColor(this.saveToolStripButton, "text_normal");
			this.saveToolStripButton.Click += new System.EventHandler(this.saveToolStripButton_Click);
			// 
			// printToolStripButton
			// 
			this.printToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.printToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("printToolStripButton.Image")));
			this.printToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.printToolStripButton.Name = "printToolStripButton";
			this.printToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.printToolStripButton.Text = "&Print";
			this.theme.SetThemeForeColor(this.printToolStripButton, "text_normal");
			this.printToolStripButton.Click += new System.EventHandler(this.printToolStripButton_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
			// 
			// sourceToolStripComboBox
			// 
			this.sourceToolStripComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.sourceToolStripComboBox.DropDownWidth = 220;
			this.sourceToolStripComboBox.Items.AddRange(new object[] {
			"No Hebrew/Greek Text",
			"Hebrew/Greek Text",
			"Hebrew/Greek Text and Gloss"});
			this.sourceToolStripComboBox.Name = "sourceToolStripComboBox";
			this.sourceToolStripComboBox.Size = new System.Drawing.Size(180, 25);
			this.sourceToolStripComboBox.ToolTipText = "Hide/show Hebrew/Greek source text and English glosses";
			this.sourceToolStripComboBox.SelectedIndexChanged += new System.EventHandler(this.sourceToolStripComboBox_SelectedIndexChanged);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
			// 
			// uiComparativeTexts
			// 
			this.uiComparativeTexts.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.uiComparativeTexts.Image = ((System.Drawing.Image)(resources.GetObject("uiComparativeTexts.Image")));
			this.uiComparativeTexts.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.uiComparativeTexts.Name = "uiComparativeTexts";
			this.uiComparativeTexts.Size = new System.Drawing.Size(117, 22);
			this.uiComparativeTexts.Text = "Comparative Texts...";
			this.theme.SetThemeForeColor(this.uiComparativeTexts, "text_normal");
			this.uiComparativeTexts.ToolTipText = "Choose texts to compare";
			this.uiComparativeTexts.Click += new System.EventHandler(this.uiComparativeTexts_Click);
			// 
			// uiSaveFileDialog
			// 
			this.uiSaveFileDialog.AddExtension = true;
			this.uiSaveFileDialog.CheckFileExists = false;
			this.uiSaveFileDialog.CheckPathExists = true;
			this.uiSaveFileDialog.DefaultExt = "html";
			this.uiSaveFileDialog.DereferenceLinks = true;
			this.uiSaveFileDialog.FileName = "";
			this.uiSaveFileDialog.Filter = "HTML Files|*.html|All files|*.*";
			this.uiSaveFileDialog.FilterIndex = 1;
			this.uiSaveFileDialog.InitialDirectory = "";
			this.uiSaveFileDialog.Location = new System.Drawing.Point(0, 0);
			this.uiSaveFileDialog.Name = "uiSaveFileDialog";
			this.uiSaveFileDialog.OverwritePrompt = true;
			this.uiSaveFileDialog.ReadOnlyChecked = false;
			this.uiSaveFileDialog.RestoreDirectory = false;
			this.uiSaveFileDialog.ShowHelp = false;
			this.uiSaveFileDialog.ShowReadOnly = false;
			this.uiSaveFileDialog.Size = new System.Drawing.Size(0, 0);
			this.uiSaveFileDialog.SupportMultiDottedExtensions = false;
			this.uiSaveFileDialog.TabIndex = 0;
			this.uiSaveFileDialog.Title = "";
			this.uiSaveFileDialog.ValidateNames = true;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.statusStrip1, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.toolStrip2, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.toolStrip1, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.splitContainer, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.ribbonWarningMessage1, 0, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 5;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(1132, 681);
			this.tableLayoutPanel1.TabIndex = 3;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripStatusLabel1});
			this.statusStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.statusStrip1.Location = new System.Drawing.Point(0, 661);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(1132, 20);
			this.statusStrip1.TabIndex = 6;
			this.statusStrip1.Text = "statusStrip1";
			this.theme.SetThemeForeColor(this.statusStrip1, "text_normal");
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new System.Drawing.Size(118, 15);
			this.toolStripStatusLabel1.Text = "";
			// 
			// toolStripGuideToggleButton
			// 
			this.toolStripGuideToggleButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripGuideToggleButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripGuideToggleButton.Image = ((System.Drawing.Image)(resources.GetObject("toolStripGuideToggleButton2.Image")));
			this.toolStripGuideToggleButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripGuideToggleButton.Name = "ToolStripGuideToggleButton";
			this.toolStripGuideToggleButton.Size = new System.Drawing.Size(23, 22);
			this.toolStripGuideToggleButton.Text = "toolStripGuideToggleButton";
			this.theme.SetThemeForeColor(this.toolStripGuideToggleButton, "text_normal");
			this.toolStripGuideToggleButton.ToolTipText = "Show guide";
			// 
			// ribbonWarningMessage1
			// 
			this.ribbonWarningMessage1.AutoDismissMilliseconds = 0;
			this.ribbonWarningMessage1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ribbonWarningMessage1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ribbonWarningMessage1.Icon = Paratext.Base.RibbonIconType.Warning;
			this.ribbonWarningMessage1.Location = new System.Drawing.Point(0, 0);
			this.ribbonWarningMessage1.MessageType = Paratext.Base.RibbonMessageType.Warning;
			this.ribbonWarningMessage1.Name = "ribbonWarningMessage1";
			this.ribbonWarningMessage1.Size = new System.Drawing.Size(1132, 26);
			this.ribbonWarningMessage1.TabIndex = 4;
			this.ribbonWarningMessage1.Visible = false;
			this.ribbonWarningMessage1.LinkClicked += new System.Action<string>(this.ribbonWarningMessage1_LinkClicked);
			// 
			// zoomToolStripMenuItem
			// 
			this.zoomToolStripMenuItem.Name = "zoomToolStripMenuItem";
			this.zoomToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl + Plus/Minus/Zero";
			this.zoomToolStripMenuItem.Size = new System.Drawing.Size(235, 22);
			this.zoomToolStripMenuItem.Text = "Zoom";
			this.theme.SetThemeForeColor(this.zoomToolStripMenuItem, "text_normal");
			// 
			// ParallelPassagesTool
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1132, 681);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.menuStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "ParallelPassagesTool";
			this.Text = "Parallel Passages";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ParallelPassagesTool_FormClosing);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ParallelPassagesTool_KeyDown);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
			this.splitContainer.ResumeLayout(false);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.toolStrip2.ResumeLayout(false);
			this.toolStrip2.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
