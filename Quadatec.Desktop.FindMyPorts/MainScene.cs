using System.Windows.Forms;
using System;

namespace Quadatec.Desktop.FindMyPorts
{
    public class MainScene : Form
    {
        private readonly Lib.Quadatec.Desktop.FindMyPort.PortsReporter reporter;
        private readonly Lib.Quadatec.Desktop.FindMyPort.TaskListExtractor extractor;
        private readonly Lib.Quadatec.Desktop.FindMyPort.Updater.UpdateCenter updater;
        private readonly AboutScene about;

        private System.ComponentModel.IContainer components = null;
        private DataGridView grdPrts;
        private TextBox txtFltr;
        private Button btnRfrsh;
        private Button btnAbout;

        public MainScene()
        {
            InitializeComponent();
            this.reporter = new Lib.Quadatec.Desktop.FindMyPort.PortsReporter();
            this.reporter.PortsDataRefreshed += this.PortsDataRefreshed;
            this.reporter.PortReportingErrorOccured += (s, e) => ShowError(e.Error);
            this.extractor = new Lib.Quadatec.Desktop.FindMyPort.TaskListExtractor();
            this.extractor.TaskListExtractorErrorOccured += (s, e) => ShowError(e.Error);
            this.updater = new Lib.Quadatec.Desktop.FindMyPort.Updater.UpdateCenter("FindMyPorts") { CurrentVersion = "1.0" };
            this.updater.UpdateCheckedSuccessfull += this.UpdateCheckedSuccessfull;
            this.updater.UpdateCheckedFailed += this.UpdateCheckedFailed;
            this.about = new AboutScene(this.updater);
            this.about.FormClosing += this.About_FormClosing;
        }

        private async void RefreshPorts()
        {
            btnRfrsh.Enabled = txtFltr.Enabled = false;
            reporter.TasksPIDMap = await extractor.GetCurrentTasksAsync();
            // The reporter refills its table on a worker thread: the grid lets go of it until the refresh is done.
            grdPrts.DataSource = null;
            reporter.RefreshPorts();
        }

        private void PortsDataRefreshed(object sender, EventArgs e)
        {
            Invoke(new Action(() =>
            {
                grdPrts.DataSource = reporter.Data.DefaultView;
                btnRfrsh.Enabled = txtFltr.Enabled = true;
            }));
        }

        private void ShowError(string error)
        {
            Invoke(new Action(() => MessageBox.Show(error, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand)));
        }

        private void UpdateCheckedSuccessfull(Lib.Quadatec.Desktop.FindMyPort.Updater.UpdateCenter sender, Lib.Quadatec.Desktop.FindMyPort.Updater.UpdateCheckedEventArgs args)
        {
            about.ModifyTheScene(false);
            about.lblNuReles.Text = args.NewRelease ? "New release: " + sender.NewRelease : "";
            if (args.NewRelease && args.StartUpdatePermisiion &&
                MessageBox.Show("Version " + sender.NewRelease + " is available. Download it now?", "Update", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                about.Show();
                about.StartDownload();
            }
        }

        private void UpdateCheckedFailed(Lib.Quadatec.Desktop.FindMyPort.Updater.UpdateCenter sender, Lib.Quadatec.Desktop.FindMyPort.Updater.UpdateCheckedEventArgs args)
        {
            about.ModifyTheScene(false);
            MessageBox.Show(args.Error, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        private void MainScene_Load(object sender, EventArgs e)
        {
            RefreshPorts();
            updater.CheckUpdate(true);
        }

        private void BtnRfrsh_Click(object sender, EventArgs e)
        {
            RefreshPorts();
        }

        private void BtnAbout_Click(object sender, EventArgs e)
        {
            about.Show();
        }

        private void TxtFltr_TextChanged(object sender, EventArgs e)
        {
            reporter.FilterData(txtFltr.Text);
        }

        private void About_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The one About window is hidden, not disposed, so that it opens again.
            if (e.CloseReason != CloseReason.UserClosing) return;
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
            this.grdPrts = new System.Windows.Forms.DataGridView();
            this.txtFltr = new System.Windows.Forms.TextBox();
            this.btnRfrsh = new System.Windows.Forms.Button();
            this.btnAbout = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.grdPrts)).BeginInit();
            this.SuspendLayout();
            // 
            // grdPrts
            // 
            this.grdPrts.AllowUserToAddRows = false;
            this.grdPrts.AllowUserToDeleteRows = false;
            this.grdPrts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.grdPrts.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.grdPrts.Location = new System.Drawing.Point(7, 34);
            this.grdPrts.Name = "grdPrts";
            this.grdPrts.ReadOnly = true;
            this.grdPrts.Size = new System.Drawing.Size(686, 403);
            this.grdPrts.TabIndex = 3;
            // 
            // txtFltr
            // 
            this.txtFltr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFltr.Location = new System.Drawing.Point(7, 7);
            this.txtFltr.Name = "txtFltr";
            this.txtFltr.Size = new System.Drawing.Size(524, 20);
            this.txtFltr.TabIndex = 0;
            this.txtFltr.TextChanged += new System.EventHandler(this.TxtFltr_TextChanged);
            // 
            // btnRfrsh
            // 
            this.btnRfrsh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRfrsh.Location = new System.Drawing.Point(537, 6);
            this.btnRfrsh.Name = "btnRfrsh";
            this.btnRfrsh.Size = new System.Drawing.Size(75, 22);
            this.btnRfrsh.TabIndex = 1;
            this.btnRfrsh.Text = "Refresh";
            this.btnRfrsh.UseVisualStyleBackColor = true;
            this.btnRfrsh.Click += new System.EventHandler(this.BtnRfrsh_Click);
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
            this.Controls.Add(this.grdPrts);
            this.Controls.Add(this.btnAbout);
            this.Controls.Add(this.btnRfrsh);
            this.Controls.Add(this.txtFltr);
            this.Name = "MainScene";
            this.Text = "Find My Ports";
            this.Load += new System.EventHandler(this.MainScene_Load);
            ((System.ComponentModel.ISupportInitialize)(this.grdPrts)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
