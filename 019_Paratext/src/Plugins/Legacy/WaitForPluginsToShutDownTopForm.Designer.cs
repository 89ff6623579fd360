namespace Paratext.Plugins.Legacy
{
    partial class WaitForPluginsToShutDownTopForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label lblPlugins;
        private System.Windows.Forms.Button btnForceShutdown;
        private System.Windows.Forms.Timer timerCheckAddins;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelFillMainWindow;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblPlugins = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.btnForceShutdown = new System.Windows.Forms.Button();
            this.timerCheckAddins = new System.Windows.Forms.Timer(this.components);
            this.tableLayoutPanelFillMainWindow = new System.Windows.Forms.TableLayoutPanel();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanelFillMainWindow.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            label1.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(label1, 2);
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label1.ForeColor = System.Drawing.Color.FromArgb(192, 255, 192);
            label1.Location = new System.Drawing.Point(10, 10);
            label1.Margin = new System.Windows.Forms.Padding(5);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(359, 20);
            label1.TabIndex = 0;
            label1.Text = "Waiting for plugins to shut down:";
            // 
            // lblPlugins
            // 
            this.lblPlugins.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lblPlugins.BackColor = System.Drawing.Color.Black;
            this.lblPlugins.ForeColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.lblPlugins.Location = new System.Drawing.Point(25, 40);
            this.lblPlugins.Margin = new System.Windows.Forms.Padding(5);
            this.lblPlugins.Name = "lblPlugins";
            this.lblPlugins.Size = new System.Drawing.Size(344, 113);
            this.lblPlugins.TabIndex = 1;
            this.lblPlugins.Text = "#";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Black;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblPlugins, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnForceShutdown, 0, 2);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(59, 30);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(5);
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(379, 194);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // btnForceShutdown
            // 
            this.btnForceShutdown.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnForceShutdown.AutoSize = true;
            this.btnForceShutdown.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnForceShutdown.BackColor = System.Drawing.Color.Black;
            this.tableLayoutPanel1.SetColumnSpan(this.btnForceShutdown, 2);
            this.btnForceShutdown.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.btnForceShutdown.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.btnForceShutdown.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Gray;
            this.btnForceShutdown.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.btnForceShutdown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnForceShutdown.ForeColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.btnForceShutdown.Location = new System.Drawing.Point(138, 161);
            this.btnForceShutdown.Name = "btnForceShutdown";
            this.btnForceShutdown.Size = new System.Drawing.Size(102, 25);
            this.btnForceShutdown.TabIndex = 2;
            this.btnForceShutdown.TabStop = false;
            this.btnForceShutdown.Text = "&Force Shut Down";
            this.btnForceShutdown.UseVisualStyleBackColor = false;
            this.btnForceShutdown.Click += new System.EventHandler(this.btnForceShutdown_Click);
            // 
            // timerCheckAddins
            // 
            this.timerCheckAddins.Interval = 250;
            this.timerCheckAddins.Tick += new System.EventHandler(this.timerCheckAddins_Tick);
            // 
            // tableLayoutPanelFillMainWindow
            // 
            this.tableLayoutPanelFillMainWindow.ColumnCount = 1;
            this.tableLayoutPanelFillMainWindow.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelFillMainWindow.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelFillMainWindow.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanelFillMainWindow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelFillMainWindow.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelFillMainWindow.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelFillMainWindow.Name = "tableLayoutPanelFillMainWindow";
            this.tableLayoutPanelFillMainWindow.RowCount = 1;
            this.tableLayoutPanelFillMainWindow.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelFillMainWindow.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelFillMainWindow.Size = new System.Drawing.Size(497, 254);
            this.tableLayoutPanelFillMainWindow.TabIndex = 3;
            // 
            // WaitForPluginsToShutDownTopForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Magenta;
            this.ClientSize = new System.Drawing.Size(497, 254);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanelFillMainWindow);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaitForPluginsToShutDownTopForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Plugins Shutting Down";
            this.TransparencyKey = System.Drawing.Color.Magenta;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanelFillMainWindow.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
