/*
 * Shows a yes/no warning that lists the clients connected to the local Paratext Live server before
 * it is shut down. The public constructor runs the designer setup first and then stores the server
 * status and the message. When the list control loads, it receives CSS from an embedded resource,
 * a header row and a row count, and it draws each row on demand through RenderItem. The chosen
 * button sets the dialog result to Yes or No.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;

namespace Paratext.PTLive
{
    /// <summary>
    /// A dialog box to inform the user that they are shutting down
    /// the local Paratext Live server while some users are connected..
    /// </summary>
    public class PTLiveLocalServerShutdownForm : Form
    {
        private readonly ServerStatusResponse userStatus;
        private readonly string warningMessage;

        private IContainer components;
        private Label topLabel;
        private HtmlVirtualListControl uiUserList;
        private Label bottomLabel;
        private Button noButton;
        private Button yesButton;

        /// <summary>
        /// Required constructor (for designer)
        /// </summary>
        private PTLiveLocalServerShutdownForm()
        {
            InitializeComponent();

            ParatextLocalizer.Ctrl(this);
        }

        /// <summary>
        /// Create a form to show the user what is happening when the shut down
        /// the server while other users are currently connected to their
        /// projects.
        /// </summary>
        /// <param name="userStatus">Current status received from the server</param>
        /// <param name="warningMessage">Warning message to show the user</param>
        public PTLiveLocalServerShutdownForm(ServerStatusResponse userStatus, string warningMessage)
            : this()
        {
            this.userStatus = userStatus;
            this.warningMessage = warningMessage;
        }

        /// <summary>
        /// Runs at load time, after the constructor has stored userStatus, so the item count and
        /// message are available; the designer's bottom label text is replaced by warningMessage.
        /// </summary>
        private void uiUserList_Load(object sender, EventArgs e)
        {
            var sr = new StreamReader(
                Assembly.GetExecutingAssembly().GetManifestResourceStream("Paratext.PTLive.UserList.css"));
            var css = sr.ReadToEnd();

            uiUserList.MinItemHeight = 12;
            uiUserList.Css = css;
            uiUserList.HeaderHtml = "<th>Project</th><th>User</th><th>Active</th><th>Computer</th><th>Version</th>";
            uiUserList.RenderItem +=
                uiUserList_RenderItem;
            uiUserList.ItemCount = userStatus.Clients.Length;

            bottomLabel.Text = warningMessage;
        }

        /// <summary>
        /// Called by the virtual list for an index from 0 to Clients.Length - 1, building one table
        /// row of five cells in the order of HeaderHtml.
        /// </summary>
        private void uiUserList_RenderItem(object sender, HtmlVirtualListItemRenderEventArgs e)
        {
            e.Html = "";
            e.Html += "<td>" + HtmlText(userStatus.Clients[e.Index].Project) + "</td>";
            e.Html += "<td>" + HtmlText(userStatus.Clients[e.Index].User) + "</td>";
            e.Html += "<td>" + (userStatus.Clients[e.Index].Active ? "Yes" : "No") + "</td>";
            e.Html += "<td>" + HtmlText(userStatus.Clients[e.Index].Computer) + "</td>";
            e.Html += "<td>" + HtmlText(userStatus.Clients[e.Index].PtVersion) + "</td>";
        }

        /// <summary>
        /// Null values become empty cells; everything else is HTML-encoded so names cannot alter
        /// the table markup.
        /// </summary>
        private static string HtmlText(object value)
        {
            return WebUtility.HtmlEncode(value?.ToString() ?? "");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout; No is also the CancelButton, so Escape closes the dialog with
        /// the result No.
        /// </summary>
        private void InitializeComponent()
        {
            topLabel = new Label();
            uiUserList = new HtmlVirtualListControl();
            bottomLabel = new Label();
            noButton = new Button();
            yesButton = new Button();
            SuspendLayout();
            // 
            // topLabel
            // 
            topLabel.AutoSize = true;
            topLabel.Location = new Point(30, 24);
            topLabel.MaximumSize = new Size(580, 0);
            topLabel.Name = "topLabel";
            topLabel.Size = new Size(462, 13);
            topLabel.TabIndex = 1;
            topLabel.Text = "The following users are currently connected to the Paratext Live server running on this computer:";
            // 
            // uiUserList
            // 
            uiUserList.BackColor = Color.White;
            uiUserList.BorderStyle = BorderStyle.FixedSingle;
            uiUserList.HeaderHtml = "";
            uiUserList.Location = new Point(33, 57);
            uiUserList.Margin = new Padding(2);
            uiUserList.Name = "uiUserList";
            uiUserList.Size = new Size(575, 194);
            uiUserList.TabIndex = 2;
            uiUserList.Load += uiUserList_Load;
            // 
            // bottomLabel
            // 
            bottomLabel.AutoSize = true;
            bottomLabel.Location = new Point(30, 281);
            bottomLabel.Name = "bottomLabel";
            bottomLabel.Size = new Size(489, 13);
            bottomLabel.TabIndex = 3;
            bottomLabel.Text = "If you shut down Paratext Live, their sessions will be terminated. Do you wish to do this? (don't localize)";
            // 
            // noButton
            // 
            noButton.DialogResult = DialogResult.No;
            noButton.Location = new Point(521, 327);
            noButton.Name = "noButton";
            noButton.Size = new Size(88, 28);
            noButton.TabIndex = 4;
            noButton.Text = "&No";
            noButton.UseVisualStyleBackColor = true;
            // 
            // yesButton
            // 
            yesButton.DialogResult = DialogResult.Yes;
            yesButton.Location = new Point(401, 327);
            yesButton.Name = "yesButton";
            yesButton.Size = new Size(88, 28);
            yesButton.TabIndex = 5;
            yesButton.Text = "&Yes";
            yesButton.UseVisualStyleBackColor = true;
            // 
            // PTLiveLocalServerShutdownForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = noButton;
            ClientSize = new Size(648, 387);
            Controls.Add(yesButton);
            Controls.Add(noButton);
            Controls.Add(bottomLabel);
            Controls.Add(uiUserList);
            Controls.Add(topLabel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            KeyPreview = true;
            Name = "PTLiveLocalServerShutdownForm";
            Text = "Paratext Live Shutdown Warning";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
