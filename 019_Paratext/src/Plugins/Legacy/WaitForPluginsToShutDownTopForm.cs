/*
 * Shows, over a transparent borderless form, the names of plugins whose processes are still
 * running, and closes when none remain. OnShown fills the list at once and then starts a timer
 * whose ticks repeat the check. An empty list ends the form with DialogResult OK, while the force
 * button ends it with Abort, so the caller can tell a clean shutdown from a forced one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Paratext.Data;
using PtxUtils;

namespace Paratext.Plugins.Legacy
{
    /// ----------------------------------------------------------------------------------------
    public partial class WaitForPluginsToShutDownTopForm : Form
    {
        private readonly Dictionary<int, string> addinProcesses; // process ID mapped to add-in ID.

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="T:WaitForPluginsToShutDownTopForm"/> class.
        /// </summary>
        /// ------------------------------------------------------------------------------------
        private WaitForPluginsToShutDownTopForm()
        {
            InitializeComponent();
            NetLoc.ParatextLocalizer.Ctrl(this);
        }

        /// ------------------------------------------------------------------------------------
        public WaitForPluginsToShutDownTopForm(Dictionary<int, string> addinProcesses)
            : this()
        {
            this.addinProcesses = addinProcesses;
            // Clears the placeholder text set by the designer.
            lblPlugins.Text = "";
        }

        /// ------------------------------------------------------------------------------------
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Checked before the timer starts, so a form shown with no plugins still running
            // closes right away.
            RefreshActiveAddinList();
            timerCheckAddins.Start();
        }

        /// ------------------------------------------------------------------------------------
        private void RefreshActiveAddinList()
        {
            var bldr = new StringBuilder();

            foreach (KeyValuePair<int, string> addIn in addinProcesses)
            {
                // A failed process lookup is ignored, so that plugin is not listed; GetProcessById
                // throws when the process is no longer running, which makes it count as shut down.
                ErrorUtils.IgnoreErrors("Error getting plugin information", () =>
                {
                    var process = System.Diagnostics.Process.GetProcessById(addIn.Key);
                    if (!process.HasExited)
                    {
                        bldr.Append(addIn.Value);
                        bldr.Append(Environment.NewLine);
                    }
                });
            }

            // No listed names means every process has exited or could not be found, so the form
            // closes with OK.
            if (bldr.Length == 0)
            {
                DialogResult = DialogResult.OK;
                Close();
            }

            lblPlugins.Text = bldr.ToString();
        }

        /// ------------------------------------------------------------------------------------
        private void timerCheckAddins_Tick(object sender, EventArgs e)
        {
            RefreshActiveAddinList();
        }

        /// ------------------------------------------------------------------------------------
        private void btnForceShutdown_Click(object sender, EventArgs e)
        {
            // Abort tells the caller that the user stopped waiting while plugins were still
            // running.
            DialogResult = DialogResult.Abort;
            Close();
        }
    }
}
