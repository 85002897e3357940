using System.Windows.Forms;
using System;
using Lib.Quadatec.Desktop.FindMyPort;
using Lib.Quadatec.Desktop.FindMyPort.Updater;

namespace Quadatec.Desktop.FindMyPorts
{
    /// <summary>
    /// Lists ports in a grid and owns the one UpdateCenter and AboutScene that are shared by both
    /// windows.
    /// </summary>
    public class MainScene : Form
    {
        private readonly PortsReporter reporter;
        private readonly TaskListExtractor extractor;
        private readonly UpdateCenter updater;
        private readonly AboutScene about;

        private System.ComponentModel.IContainer components = null;
        private DataGridView grdPorts;
        private TextBox txtFilter;
        private Button btnRefresh;
        private Button btnAbout;

        public MainScene()
        {
            InitializeComponent();
            this.reporter = new PortsReporter();
            this.reporter.PortsDataRefreshed += this.PortsDataRefreshed;
            this.reporter.PortReportingErrorOccurred += (s, e) => ShowError(e.Error);
            this.extractor = new TaskListExtractor();
            this.extractor.TaskListExtractorErrorOccurred += (s, e) => ShowError(e.Error);
            // CurrentVersion must match the text in versions.json exactly, or every check reports
            // a new release.
            this.updater = new UpdateCenter("FindMyPorts") { CurrentVersion = "1.0" };
            this.updater.UpdateCheckedSuccessful += this.UpdateCheckedSuccessful;
            this.updater.UpdateCheckedFailed += this.UpdateCheckedFailed;
            // The About window is built once and reused, so check results can reach its labels
            // even while it is hidden.
            this.about = new AboutScene(this.updater);
            this.about.FormClosing += this.About_FormClosing;
        }

        private async void RefreshPorts()
        {
            // PortsDataRefreshed enables these again; until then a second refresh cannot be
            // started from the UI.
            btnRefresh.Enabled = txtFilter.Enabled = false;
            // The map must be set before RefreshPorts; a process missing from it gets an empty
            // App/Service.
            reporter.TasksPIDMap = await extractor.GetCurrentTasksAsync();
            // The reporter refills its table on a worker thread: the grid lets go of it until the refresh is done.
            grdPorts.DataSource = null;
            reporter.RefreshPorts();
        }

        private void PortsDataRefreshed(object sender, EventArgs e)
        {
            // The event comes from the worker thread, so the grid is only touched through Invoke.
            Invoke(new Action(() =>
            {
                grdPorts.DataSource = reporter.Data.DefaultView;
                btnRefresh.Enabled = txtFilter.Enabled = true;
            }));
        }

        private void ShowError(string error)
        {
            // Invoke blocks the calling thread until the box is closed.
            Invoke(new Action(() => MessageBox.Show(error, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand)));
        }

        private void UpdateCheckedSuccessful(UpdateCenter sender, UpdateCheckedEventArgs args)
        {
            about.ModifyTheScene(false);
            // Clearing the label tells AboutScene.DownloadCompleted to only open the folder, not
            // run the installer.
            about.lblNewRelease.Text = args.NewRelease ? "New release: " + sender.NewRelease : "";
            // The question is asked only when the check had no finish action. A check started by
            // StartDownload already leads to a download.
            if (args.NewRelease && args.StartUpdatePermission &&
                MessageBox.Show("Version " + sender.NewRelease + " is available. Download it now?", "Update", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                about.Show();
                about.StartDownload();
            }
        }

        private void UpdateCheckedFailed(UpdateCenter sender, UpdateCheckedEventArgs args)
        {
            about.ModifyTheScene(false);
            MessageBox.Show(args.Error, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        private void MainScene_Load(object sender, EventArgs e)
        {
            RefreshPorts();
            // The check at start is silent on failure.
            updater.CheckUpdate(true);
        }

        private void BtnRefresh_Click(object sender, EventArgs e)
        {
            RefreshPorts();
        }

        private void BtnAbout_Click(object sender, EventArgs e)
        {
            about.Show();
        }

        private void TxtFilter_TextChanged(object sender, EventArgs e)
        {
            reporter.FilterData(txtFilter.Text);
        }

        private void About_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The one About window is hidden, not disposed, so that it opens again.
            if (e.CloseReason != CloseReason.UserClosing) return;
            // Cancelling keeps the form alive; other close reasons, such as the application
            // exiting, go ahead.
            e.Cancel = true;
            about.Hide();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.grdPorts = new System.Windows.Forms.DataGridView();
            this.txtFilter = new System.Windows.Forms.TextBox();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.btnAbout = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.grdPorts)).BeginInit();
            this.SuspendLayout();
            // 
            // grdPorts
            // 
            this.grdPorts.AllowUserToAddRows = false;
            this.grdPorts.AllowUserToDeleteRows = false;
            this.grdPorts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.grdPorts.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.grdPorts.Location = new System.Drawing.Point(7, 34);
            this.grdPorts.Name = "grdPorts";
            this.grdPorts.ReadOnly = true;
            this.grdPorts.Size = new System.Drawing.Size(686, 403);
            this.grdPorts.TabIndex = 3;
            // 
            // txtFilter
            // 
            this.txtFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFilter.Location = new System.Drawing.Point(7, 7);
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.Size = new System.Drawing.Size(524, 20);
            this.txtFilter.TabIndex = 0;
            this.txtFilter.TextChanged += new System.EventHandler(this.TxtFilter_TextChanged);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRefresh.Location = new System.Drawing.Point(537, 6);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(75, 22);
            this.btnRefresh.TabIndex = 1;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.BtnRefresh_Click);
            // 
            // btnAbout
            // 
            this.btnAbout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAbout.Location = new System.Drawing.Point(618, 6);
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.Size = new System.Drawing.Size(75, 22);
            this.btnAbout.TabIndex = 2;
            this.btnAbout.Text = "About";
            this.btnAbout.UseVisualStyleBackColor = true;
            this.btnAbout.Click += new System.EventHandler(this.BtnAbout_Click);
            // 
            // MainScene
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(700, 444);
            this.Controls.Add(this.grdPorts);
            this.Controls.Add(this.btnAbout);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.txtFilter);
            this.Name = "MainScene";
            this.Text = "Find My Ports";
            this.Load += new System.EventHandler(this.MainScene_Load);
            ((System.ComponentModel.ISupportInitialize)(this.grdPorts)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
