using System.Windows.Forms;
using Paratext.Base.MegaMenu;
using Paratext.Base.Themes;
using quavitra;

namespace Paratext.SourceLanguageTools
{
	partial class SLTInterlinear
	{
		// The controls InitializeComponent (SLTInterlinear.InitializeComponent.cs) builds and lays out
		private StatusStrip StatusStrip1;
		private ToolStripStatusLabel slLemmas;
		private ToolStripStatusLabel slForms;
		private ToolStripStatusLabel slGlosses;
		private MenuStrip MenuMain;
		private ToolStripMenuItem EditToolStripMenuItem;
		private ToolStripMenuItem MenuEditFind;
		private ToolStripMenuItem ViewToolStripMenuItem;
		private BinaryMenuItem MenuViewInterlinearTransliteration;
		private BinaryMenuItem MenuViewInterlinearLemmas;
		private BinaryMenuItem MenuViewInterlinearForms;
		private BinaryMenuItem MenuViewInterlinearGlosses;
		private BinaryMenuItem MenuViewInterlinearGlosses2;
		private BinaryMenuItem MenuViewWordInfo;
		private ToolStripSeparator MenuViewByzantineTextSeparator;
		private BinaryMenuItem MenuViewUseByzantineText;
		private BinaryMenuItem MenuViewShowFullChapter;
		private ToolStripSeparator MenuViewCantillationSeparator;
		private DisplayOptionsMenuItem MenuViewCantillation;
		private ToolStripMenuItem MenuViewCantillationSplitOleYored;
		private ToolStripMenuItem MenuViewCantillationSplitAtnah;
		private ToolStripMenuItem MenuViewCantillationSplitSegoltaAndShalshelet;
		private ToolStripMenuItem MenuViewCantillationSplitZaqefParvum;
		private ToolStripMenuItem MenuViewCantillationSplitZaqefMagnum;
		private ToolStripMenuItem MenuViewCantillationSplitRevia;
		private ToolStripMenuItem MenuViewCantillationSplitTifha;
		private ToolStripSeparator ToolStripSeparator2;
		private ToolStripMenuItem MenuViewCantillationUseTabs;
		private ToolStripMenuItem MenuViewCantillationToolbar;
		private ToolStripMenuItem MenuViewAlternate;
		private ToolStripSeparator MenuViewSettingsSeparator;
		private ToolStripMenuItem MenuViewFontSettings;
		private ToolStripMenuItem MenuViewSettingsWord;
		private ToolStripMenuItem MenuViewSettingsTransliteration;
		private ToolStripMenuItem MenuViewSettingsLemmas;
		private ToolStripMenuItem MenuViewSettingsForms;
		private ToolStripMenuItem MenuViewSettingsGlosses;
		private ToolStripMenuItem MenuViewSettingsGlosses2;
		private ToolStripSeparator ToolStripSeparator1;
		private ToolStripMenuItem MenuViewSettingsHighlighted;
		private ToolStripMenuItem MenuViewSettingsSelected;
		private ToolStripMenuItem MenuViewSettingsSelectedHighlighted;
		private ToolStripMenuItem MenuViewFormElements;
		private ZoomMenuItem MenuViewZoom;
		private ToolStripSeparator MenuViewNotesSeparator;
		private DisplayOptionsMenuItem MenuViewShowConsultantNotes;
		private ToolStrip toolCantillation;
		private ToolStripButton btnOleYored;
		private ToolStripButton btnAtnah;
		private ToolStripButton btnSegolta;
		private ToolStripButton btnZaqefParvum;
		private ToolStripButton btnZaqefMagnum;
		private ToolStripButton btnRevia;
		private ToolStripButton btnTifha;
		private ToolStrip ToolStrip1;
		private ToolStripButton editFindStripButton;
		private SplitContainer SplitAlternate;
		private Panel Panel1;
		private FirefoxHtmlEditorAdaptorWithoutWsPreWrap webINT;
		private TextBox txtFocus;
		private Panel Panel2;
		private FirefoxHtmlEditorAdaptorWithoutWsPreWrap webINTAlternate;
		private ThemeExtender themeExtender;
		private ToolStripMenuItem consultantNoteToolStripMenuItem;
		private MenuItemWithPill downloadThisResourceToolStripMenuItem;
		private ToolStripMenuItem MenuHelpCopyrightInformation;
		private ToolStripSeparator toolStripSeparator3;
	}
}
