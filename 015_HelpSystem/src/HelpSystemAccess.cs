using System;
using System.ComponentModel;
using System.Windows.Forms;
using Paratext.SubsystemInterfaces;
using Adaptor;
using HelpSystem.Internal;

namespace HelpSystem
{
    /// <summary>
    /// Provides access to the services of the help system subsystem from client code.
    /// </summary>
    public static class HelpSystemAccess
    {
        #region Public properties
        /// <summary>
        /// Gets the help manager.
        /// </summary>
        public static IHelpManager HelpManager
        {
            get
            {
                // Null until Initialize has run. Clients that cache this value keep the old
                // manager if Initialize is called again, since that call replaces the instance.
                return HelpManagerInternal;
            }
        }

        /// <summary>
        /// Gets the help manager.
        /// </summary>
        internal static HelpManager HelpManagerInternal { get; private set; }

        /// <summary>
        /// Optionally install an application-supplied function that specifies whether or not the link
        /// is safe to navigate to (e.g. that it is within the current PT project). Unfortunately
        /// there are a lot of assumptions and cutting corners of various sorts spread throughout
        /// PT, and in practice it proves rather infeasible to shore this up properly. We chose to
        /// take the view that the user is in control of what data to open, so we got him covered,
        /// but it's obviously still a risk that a user executes a disastrous <i>save changes to
        /// project</i> command on a project she didn't really want to change.
        /// </summary>
        public static void SetSafeLinkResolver(Func<string, bool> accessFunction)
        {
            // The resolver is stored in one static on HelpManagerBase, so it applies process-wide
            // to every manager, and a later call overwrites the earlier function.
            HelpManagerBase.IsLinkSafe = accessFunction;
        }
        #endregion

        #region Factory methods
        /// <summary>
        /// Create a new control instance that will display a help launcher (which looks like a text
        /// box) for help content.
        /// </summary>
        /// <returns>A new IHelpLauncherControl that can be added to any form of the application.</returns>
        public static IHelpLauncherControl CreateHelpLauncherControl()
        {
            return new HelpLauncherControl();
        }

        /// <summary>
        /// Create a new control instance that will display guide items for help content.
        /// </summary>
        /// <returns>A new IHelpBoxControl that can be added to any form of the application.</returns>
        public static IHelpBoxControl CreateHelpBoxControl()
        {
            return new HelpBoxControl();
        }

        /// <summary>
        /// Add an adapter to any button that is used as a guide (this class has an actual
        /// reference to the guide while that reference is live). If the next parameter is true
        /// then the adapter will also toggle the Help->Guide menu item on and off.
        /// </summary>
        /// <param name="adaptedButton">The adapted button or menu item.</param>
        /// <param name="updateStateOnClose">Indicates whether the state of guide (visible or not) should
        /// adapt/update when the guide is hidden.
        /// Currently only the ToolBarButton needs this to be true because the guide being closed
        /// needs to be reflected when the guide toolbar button is radio-checked.</param>
        /// <returns>A new IHelpGuideButtonAdapter that will affect the given button or menu item as a guide.</returns>
        public static IHelpGuideButtonAdapter AdaptGuideButton(IComponent adaptedButton, bool updateStateOnClose = false)
        {
            return new HelpButtonAdapter(adaptedButton, updateStateOnClose);
        }

        /// <summary>
        /// Check if the help guide for the given form is hidden.
        /// </summary>
        /// <param name="parentFormName"></param>
        /// <returns></returns>
        public static bool IsGuideHidden(string parentFormName)
        {
            // This is answered by a static member of HelpBoxControl, so no HelpBoxControl instance
            // has to exist for the check.
            return HelpBoxControl.IsGuideHidden(parentFormName);
        }

        /// <summary>
        /// Adapt a TabControl to serve as a help guide.
        /// </summary>
        /// <param name="control">The tab control to adapt to a help guide.</param>
        /// <param name="helpControl">The help box control that may serve as guide for the given tab control.</param>
        public static void SetupHelpGuideTabControl(TabControl control, IHelpBoxControl helpControl)
        {
            // The adapter is created only for what its constructor does; this method keeps no
            // reference to it and returns nothing the caller could use to undo the adaptation.
            new HelpGuideTabControlAdapter(control, helpControl);
        }

        /// <summary>
        /// Adapt a text box and a component (e.g. a tool bar button) so that if the component is clicked
        /// the text box behaves as a help launcher.
        /// </summary>
        /// <param name="adaptedTextBox">A text box (read only) that should be adapted to serve as a help launcher.</param>
        /// <param name="adaptedIcon">A Tool bar button or menu item that will launch help.</param>
        public static void SetupHelpLauncherAdapter(TextBox adaptedTextBox, System.ComponentModel.Component adaptedIcon)
        {
            // As with the tab control, the adapter instance is discarded here; any lasting link
            // between the text box and the icon has to come from the adapter's own constructor.
            new HelpLauncherAdapter(adaptedTextBox, adaptedIcon);
        }
        #endregion

        #region Overloaded public methods
        /// <summary>
        /// Shows help in a browser window, opening one if necessary.
        /// </summary>
        /// <param name="initialSelectionHelpLink">The help topic to select when the help browser is first
        /// displayed or the help topic that should be shown in the open window.</param>
        /// <param name="initialSearchString">The (optional) contextual search string to show in the help browser's
        /// search tool.</param>
        /// <param name="targetForm">The form from which help is launched.</param>
        /// <param name="targetFormName">Name of the form from which help is launched.</param>
        /// <param name="tags">The tags associated with the user's state</param>
        /// <returns>A new IHelpBrowserWindow representing the newly
        /// opened browser window.</returns>
        public static IHelpBrowserWindow CreateAndShowHelp(string initialSelectionHelpLink, string initialSearchString, Form targetForm, string targetFormName, params string[] tags)
        {
            var help = new HelpBrowserForm(initialSelectionHelpLink, initialSearchString, targetForm, targetFormName, tags);
            // Passing targetForm as owner makes the browser an owned window: it stays in front of
            // that form and is minimized and closed along with it. Every call opens a new browser
            // rather than reusing one already open.
            help.Show(targetForm);

            return help;
        }

        /// <summary>
        /// Shows help that is relevant for the form behind the given form. The form should pass in <c>this</c>
        /// as a parameter and if applicable include terms that would produce satisfactory search hits regardless
        /// of Guide settings.
        /// </summary>
        /// <param name="owningForm">The form to use as a focusing point for where to show the browser.</param>
        /// <param name="initialSelectionHelpLink">The help topic to select when the help browser is first
        /// opened or the help topic that should be shown in the window.</param>
        /// <param name="initialSearchString">If the help topic to show is not known when calling this method, set it to null and specify
        /// a search term with the initialSearchString parameter.</param>
        /// <param name="tags">The tags associated with the user's state</param>
        public static void ShowHelp(Form owningForm, string initialSelectionHelpLink, string initialSearchString, params string[] tags)
        {
            // Unlike CreateAndShowHelp, this goes through HelpBrowserForm's static entry point and
            // returns no window, so the caller cannot close or track the browser it shows.
            HelpBrowserForm.ShowHelp(owningForm, initialSelectionHelpLink, initialSearchString, tags);
        }

        /// <summary>
        /// Given a tag, show help for the tag.
        /// </summary>
        /// <param name="owningForm">The form to use as a focusing point for where to show the browser.</param>
        /// <param name="tag"></param>
        public static void ShowHelp(Form owningForm, string tag)
        {
            HelpBrowserForm.ShowHelp(owningForm, tag);
        }

        /// <summary>
        /// Show the help browser window (regardless of whether the guide is visible or not) containing the given help topic.
        /// </summary>
        /// <param name="owningForm">The form to use as a focusing point for where to show the browser.</param>
        /// <param name="initialSelectionHelpLink">The help topic to select when the help browser is first
        /// opened or the help topic that should be shown in the window.</param>
        /// <returns>The instance of the Help Browser form.</returns>
        public static IHelpBrowserWindow ShowHelpBrowserWindow(IComponent owningForm, string initialSelectionHelpLink)
        {
            // The owner is typed as IComponent, so any component, not only a Form, can be passed
            // here.
            return HelpBrowserForm.ShowStandAloneHelp(owningForm, initialSelectionHelpLink);
        }
        #endregion

        #region Other public methods
        /// <summary>
        /// Gets an IHtmlHelpWindow for the given html that has the help guide displayed. A help guide can be
        /// shown for the IHtmlHelpWindow and it will have the size given. Set the pixel size parameter to
        /// 0 (zero) if no box should be displayed.
        /// To end the help, Dispose() must be called (not Close()).
        /// </summary>
        /// <param name="html"></param>
        /// <param name="pixelSizeOfBlockUnderHelpPanel"></param>
        public static IHtmlHelpWindow ShowHtmlHelpWindow(string html, int pixelSizeOfBlockUnderHelpPanel)
        {
            return new HtmlFormWithHelpGuide(html, pixelSizeOfBlockUnderHelpPanel);
        }

        /// <summary>
        /// Show the canonical "Open in Browser" menu for an HTML editor.
        /// </summary>
        /// <param name="editor">HTML editor</param>
        public static void ShowOpenInBrowserMenu(IHtmlEditorAdaptor editor)
        {
            HelpBrowserForm.ShowOpenInBrowserMenu(editor);
        }

        /// <summary>
        /// Initialize the HelpSystem Subsystem.
        /// </summary>
        /// <param name="application"> </param>
        /// <param name="helpFilePath"> </param>
        public static void Initialize(string application, string helpFilePath)
        {
            // Each call builds a new HelpManager and replaces the previous one; nothing here
            // disposes the old instance or carries its state over.
            HelpManagerInternal = new HelpManager(application, helpFilePath);
        }
        #endregion

    }
}
