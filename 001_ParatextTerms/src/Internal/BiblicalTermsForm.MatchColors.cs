/*
 * Holds two theme-derived background colors as static fields of the form class, shared by all its
 * instances.
 */
using System.Drawing;
using System.Windows.Forms;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.Themes;
using Paratext.Data.Terms;
using Paratext.Data.Repository;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;
using PtxUtils;
using PtxUtils.UI;
using Paratext.Base.ParatextWindows;

namespace Paratext.Terms.Internal
{
	partial class BiblicalTermsForm : ParatextWindowWithMenus, IZoomable, IBiblicalTermsWindow
	{
		/// <summary>
		/// Looked up once at class initialization, so a later change to Theme.Current leaves this
		/// value as it was.
		/// </summary>
		internal static readonly Color noTermsMatchColor = Theme.Current.GetColor("background_orange");
		/// <summary>
		/// Same one-time lookup, taking the theme's green background entry.
		/// </summary>
		internal static readonly Color termsMatchColor = Theme.Current.GetColor("background_green");
	}
}
