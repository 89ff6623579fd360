using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Plugins;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Base.ParatextWindows;
using Paratext.Data;

namespace Paratext.Base {
    public class MissingProjectRibbonMessage : RibbonWarningMessage
    {
        private const string useSendReceive = "use:SendReceive";
        private const string useInstallResources = "use:InstallResources";

        private System.ComponentModel.IContainer components;

        public event EventHandler SendReceiveClicked;
        public event EventHandler InstallResourcesClicked;
        public event EventHandler MessageDismissedClicked;

        public string UseSendReceive => useSendReceive;

        public string UseInstallResources => useInstallResources;

        public MissingProjectRibbonMessage()
        {
        }

        public MissingProjectRibbonMessage(ParatextWindowMemento failedMemento, string windowName, Exception exceptionWhenLoading, List<ReferencedProject> missingResources, List<ReferencedProject> missingProjects, RibbonMessageType messageType, bool isComparativeTextError, bool isTextCollection, bool isInterlinearSetup = false) {
            ParatextLocalizer.Ctrl(this);
            MessageType = messageType;
            Dock = DockStyle.Top;
            ShowDismissButton = messageType == RibbonMessageType.Warning;
            Icon = messageType == RibbonMessageType.Warning ? RibbonIconType.Warning : RibbonIconType.None;
            Visible = true;
            UnderlineLinksWhenHoverOverLabel = true;
            AutoDismissMilliseconds = 0;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            AutoSize = true;
            Location = new System.Drawing.Point(3, 59);
            MessageType = messageType;
            Name = "rbnMissingProjects";
            Size = new System.Drawing.Size(1154, 26);

            LinkClicked += Message_LinkClicked;
            if (ShowDismissButton) {
                MessageDismissed += Message_MessageDismissed;
            }

            string errMsg;
            // If this is a plugin window, use plugin-specific error messaging
            if (failedMemento is PluginWindowMemento && exceptionWhenLoading != null) {
                errMsg = string.Format(Localizer.Str("MissingProjectRibbonMessage_1", "An error occurred when loading plugin {0}:"), windowName);
                SetMessage(new LabelTextSpan(errMsg, overriddenStyle: new TextStyle(bold: true)),
                    new LabelNewLineSpan(),
                    new LabelTextSpan(exceptionWhenLoading.Message)
               );
            } else if (exceptionWhenLoading == null && !isInterlinearSetup && (failedMemento.AllReferencedProjects?.Count ?? 0) == 0) {
                // This should only really happen to prototype saved layouts that were created before
                // "Missing Resources/Project" feature was implemented.
                SetMessage(
                    new LabelTextSpan(string.Format(Localizer.Str("MissingProjectRibbonMessage_2", "There was a problem restoring the {0}."), windowName), overriddenStyle: new TextStyle(bold: true)),
                    new LabelNewLineSpan(),
                    new LabelNewLineSpan(),
                    new LabelTextSpan(Localizer.Str("MissingProjectRibbonMessage_3", "Window layout was created by an early test version of Paratext 9.0 and doesn't contain " +
                        "information needed to give details about missing projects or resources.")));

            } else if (failedMemento != null && failedMemento.ScrTextId != null
                       && ScrTextCollection.IsUnsupportedProjectById(failedMemento.ScrTextId) == UnsupportedReason.UpgradeRequired) {
                var spans = new List<ILabelSpan> {
                    new LabelTextSpan(Localizer.Str("MissingProjectRibbonMessage_4", "The current saved layout includes projects or resources which are not compatible " +
                            "with this version of Paratext: ")),
                    new LabelTextSpan(failedMemento.ScrTextName),
                    new LabelNewLineSpan(),
                    new LabelTextSpan(Localizer.Str("MissingProjectRibbonMessage_5", "To open these projects or resources, you need to install the latest version of Paratext.")),
                    new LabelNewLineSpan(),
                    new LabelTextSpan(Localizer.Str("MissingProjectRibbonMessage_6", "Contact your Paratext supporter if you need help to do this."))
                };
                SetMessage(spans);
            } else if (IsSbaMissingBaseProject(failedMemento)) {
                var spans = new List<ILabelSpan>();
                var sbaScrText = ScrTextCollection.FindById(failedMemento.ScrTextId, failedMemento.ScrTextName, false, false, true);
                spans.Add(new LabelTextSpan(string.Format(Localizer.Str("MissingProjectRibbonMessage_7",
                        "{0} can not be displayed because its base project is currently unavailable: {1}"),
                    sbaScrText.Name, sbaScrText.Settings.TranslationInfo.BaseProjectName)));
                spans.Add(new LabelNewLineSpan());
                string sendReceiveText = Localizer.Str("MissingProjectRibbonMessage_8", "To make projects available, use Send/Receive projects.");
                spans.Add(new LabelLinkSpan(useSendReceive, new LabelTextSpan(sendReceiveText,
                        overriddenStyle: new TextStyle(bold: true))));
                spans.Add(new LabelNewLineSpan());
                spans.Add(new LabelTextSpan(
                    Localizer.Str("MissingProjectRibbonMessage_9", "If these projects are not available via Send/Receive, contact your project administrator.")));
                SetMessage(spans);
            } else if (exceptionWhenLoading != null || (missingProjects.Count == 0 && missingResources.Count == 0)) {
                errMsg = string.Format(Localizer.Str("MissingProjectRibbonMessage_10", "An error occurred when loading {0}:"), windowName);
                if (exceptionWhenLoading == null) {
                    SetMessage(new LabelTextSpan(errMsg, overriddenStyle: new TextStyle(bold: true))
                    );
                }
                else {
                    SetMessage(new LabelTextSpan(errMsg, overriddenStyle: new TextStyle(bold: true)),
                        new LabelNewLineSpan(),
                        new LabelTextSpan(exceptionWhenLoading.Message)
                    );
                }
            } else {
                List<ILabelSpan> messageSpans = new List<ILabelSpan>();
                if (missingProjects.Count > 0) {
                    if (isComparativeTextError) {
                        messageSpans.Add(new LabelTextSpan(Localizer.Str("MissingProjectRibbonMessage_11", "The following projects used as comparative texts could not be found:")));
                        messageSpans.Add(new LabelNewLineSpan());
                        string projectToString = String.Join(", ", missingProjects.Select(p => p.ProjectName));
                        messageSpans.Add(new LabelTextSpan(projectToString));
                        messageSpans.Add(new LabelNewLineSpan());
                        string sendReceiveText = Localizer.Str("MissingProjectRibbonMessage_12", "To make projects available, use Send/Receive projects.");
                        messageSpans.Add(new LabelLinkSpan(useSendReceive, new LabelTextSpan(sendReceiveText,
                                overriddenStyle: new TextStyle(bold: true))));
                        messageSpans.Add(new LabelNewLineSpan());
                        messageSpans.Add(new LabelTextSpan(
                            Localizer.Str("MissingProjectRibbonMessage_13", "If these projects are not available via Send/Receive, contact your project administrator.")));
                    } else {
                        string addText = Localizer.Str("MissingProjectRibbonMessage_14", "This layout includes projects that are currently unavailable: ");
                        if (isTextCollection) {
                            addText = Localizer.Str("MissingProjectRibbonMessage_15", "This text collection includes projects that are currently unavailable: ");
                        } else if (isInterlinearSetup) {
                            addText = Localizer.Str("MissingProjectRibbonMessage_16", "This interlinear setting requires projects that are currently unavailable: ");
                        }
                        messageSpans.Add(new LabelTextSpan(addText));
                        messageSpans.Add(new LabelTextSpan(String.Join(", ", missingProjects.Select(p => p.ProjectName))));
                        messageSpans.Add(new LabelNewLineSpan());
                        string sendReceiveText = Localizer.Str("MissingProjectRibbonMessage_17", "To make projects available, use Send/Receive projects.");
                        messageSpans.Add(new LabelLinkSpan(useSendReceive, new LabelTextSpan(sendReceiveText,
                                overriddenStyle: new TextStyle(bold: true))));
                        messageSpans.Add(new LabelNewLineSpan());
                        messageSpans.Add(new LabelTextSpan(
                            Localizer.Str("MissingProjectRibbonMessage_18", "If these projects are not available via Send/Receive, contact your project administrator.")));
                    }
                }

                if (missingProjects.Count > 0 && missingResources.Count > 0) {
                    messageSpans.Add(new LabelNewLineSpan());
                    messageSpans.Add(new LabelNewLineSpan());
                }

                if (missingResources.Count > 0) {
                    if (isComparativeTextError) {
                        messageSpans.Add(new LabelTextSpan(Localizer.Str("MissingProjectRibbonMessage_19", "The following resources used as comparative texts could not be found:")));
                        messageSpans.Add(new LabelNewLineSpan());
                        string projectToString = String.Join(", ", missingResources.Select(p => p.ProjectName));
                        messageSpans.Add(new LabelTextSpan(projectToString));
                        messageSpans.Add(new LabelNewLineSpan());
                        string resourceDownloadText = Localizer.Str("MissingProjectRibbonMessage_20", "To make resources available, use Download/Install resources.");
                        messageSpans.Add(new LabelLinkSpan(useInstallResources, new LabelTextSpan(resourceDownloadText,
                                overriddenStyle: new TextStyle(bold: true))));
                        messageSpans.Add(new LabelNewLineSpan());
                        messageSpans.Add(new LabelTextSpan(
                            Localizer.Str("MissingProjectRibbonMessage_21", "If these resources are not available, contact your Paratext supporter.")));
                    } else {
                        string addText = Localizer.Str("MissingProjectRibbonMessage_22", "This layout includes resources that are currently unavailable: ");
                        if (isTextCollection) {
                            addText = Localizer.Str("MissingProjectRibbonMessage_23", "This text collection includes resources that are currently unavailable: ");
                        } else if (isInterlinearSetup) {
                            addText = Localizer.Str("MissingProjectRibbonMessage_24", "This interlinear setting requires resources that are currently unavailable: ");
                        }
                        messageSpans.Add(new LabelTextSpan(addText));
                        messageSpans.Add(new LabelTextSpan(String.Join(", ", missingResources.Select(p => p.ProjectName))));
                        messageSpans.Add(new LabelNewLineSpan());
                        string resourceDownloadText = Localizer.Str("MissingProjectRibbonMessage_25", "To make resources available, use Download/Install resources.");
                        messageSpans.Add(new LabelLinkSpan(useInstallResources, new LabelTextSpan(resourceDownloadText,
                                overriddenStyle: new TextStyle(bold: true))));
                        messageSpans.Add(new LabelNewLineSpan());
                        messageSpans.Add(new LabelTextSpan(
                            Localizer.Str("MissingProjectRibbonMessage_26", "If these resources are not available, contact your Paratext supporter.")));
                    }
                }

                SetMessage(messageSpans);
            }
        }

        private bool IsSbaMissingBaseProject(ParatextWindowMemento memento) {
            if (memento == null) {
                return false;
            }

            var scrText = ScrTextCollection.FindById(memento.ScrTextId, memento.ScrTextName, false, false, true);
            return scrText != null && scrText.Settings.IsStudyBibleAdditions && scrText.Settings.TranslationInfo.BaseScrText == null;
        }

        void Message_LinkClicked(string target) {
            if (target == useSendReceive) {
                SendReceiveClicked?.Invoke(this, EventArgs.Empty);
            } else if (target == useInstallResources) {
                InstallResourcesClicked?.Invoke(this, EventArgs.Empty);
            }
        }

        void Message_MessageDismissed(object sender, EventArgs e) {
            MessageDismissedClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
               components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
