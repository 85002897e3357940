/*
 * Shows an about window with the running version and lets the user check for a new release or
 * download one. Checking is handed to the supplied UpdateCenter. A private DownloadCenter saves
 * the installer into a folder the user picks and reports back through DownloadProgressChanged and
 * DownloadCompleted. StartDownload stores the target path in appPath, and DownloadCompleted runs
 * that file when the download counts as an update.
 */
using System.Windows.Forms;
using System.IO;
using System;
using System.Diagnostics;
using Lib.Quadatec.Desktop.FindMyPort.Updater;

namespace Quadatec.Desktop.FindMyPorts
{
    public class AboutScene : Form
    {
        /// <summary>
        /// Created per form in the constructor, so its completion and progress callbacks update
        /// this form's controls.
        /// </summary>
        private readonly DownloadCenter downloader;
        private readonly UpdateCenter updater;

        private System.ComponentModel.IContainer components = null;
        private Label lblCurrentVersion;
        private Label lblDownloadPrompt;
        private PictureBox picFacebook;
        private PictureBox picMail;
        private ProgressBar prgDownload;
        private Label lblDownloadStatus;
        /// <summary>
        /// Public so other code can set its text; any non-empty text makes DownloadCompleted treat
        /// the finished file as an update to install.
        /// </summary>
        public Label lblNewRelease;
        public PictureBox picDownload;
        public Button btnCheckUpdates;
        public PictureBox picLoading;
        private FolderBrowserDialog locationChooser;
        private PictureBox picIcon;
        private Label lblCredits;
        /// <summary>
        /// Full installer path, set by StartDownload and read by DownloadCompleted; it stays null
        /// until a download has started.
        /// </summary>
        private string appPath;

        public AboutScene(UpdateCenter updater)
        {
            InitializeComponent();
            this.updater = updater;
            this.downloader = new DownloadCenter
            {
                FileDownloadCompleted = new System.ComponentModel.AsyncCompletedEventHandler(this.DownloadCompleted),
                FileDownloadProgressChanged = new System.Net.DownloadProgressChangedEventHandler(this.DownloadProgressChanged)
            };
            lblCurrentVersion.Text = "Version: " + updater.CurrentVersion;
        }

        private void DownloadCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            lblDownloadStatus.Text = "";
            prgDownload.Visible = false;
            // Re-enabled on both success and failure, undoing the disable StartDownload applied
            // when the download began.
            picDownload.Enabled = true;
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, "Error downloading the application", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            MessageBox.Show("Application downloaded successfully", "Done", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            if (!string.IsNullOrEmpty(lblNewRelease.Text))
            {
                MessageBox.Show("Application will close now to start updating", "Update", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // Runs the downloaded installer, then ends this process at once with exit code 0.
                Process.Start(appPath);
                Environment.Exit(0);
            }
            else
                Process.Start("Explorer", locationChooser.SelectedPath);
        }

        private void DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            // For 2048 of 10240 bytes this shows "2.00 KB / 10.00 KB".
            lblDownloadStatus.Text = (e.BytesReceived / 1024D).ToString("0.00 KB / ") + (e.TotalBytesToReceive / 1024D).ToString("0.00 KB");
            prgDownload.Value = e.ProgressPercentage;
        }

        public void StartDownload()
        {
            if (string.IsNullOrEmpty(updater.AppLink))
            {
                // With no link known yet, StartDownload passes itself to CheckUpdate and returns
                // without prompting; the folder dialog opens only on a call where AppLink is
                // already set.
                updater.CheckUpdate(false, StartDownload);
                return;
            }
            // Cancelling the folder dialog returns before any control or appPath changes.
            if (locationChooser.ShowDialog(this) != DialogResult.OK)
                return;
            lblDownloadStatus.Text = "Preparing for download";
            picDownload.Enabled = false;
            prgDownload.Visible = true;
            prgDownload.Value = 0;
            // The file name is fixed, so repeated downloads into the same folder target the same
            // path.
            appPath = Path.Combine(locationChooser.SelectedPath, "Find My Ports.msi");
            downloader.DownloadTheApp(updater.AppLink, appPath);
        }

        private void BtnCheckUpdates_Click(object sender, EventArgs e)
        {
            ModifyTheScene(true);
            updater.CheckUpdate(false, null);
        }

        public void ModifyTheScene(bool updating)
        {
            btnCheckUpdates.Text = updating ? "Checking for updates..." : "Check for updates";
            // This form only calls it with true, so the button stays disabled and the spinner
            // stays visible until some caller passes false.
            btnCheckUpdates.Enabled = !updating;
            picLoading.Visible = updating;
        }

        private void PicDownload_Click(object sender, EventArgs e)
        {
            StartDownload();
        }

        private void PicFacebook_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(@"http://facebook.com/example.developer");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void PicMail_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(@"mailto:developer@mail.example");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the container's components only on explicit disposal, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutScene));
            this.lblCurrentVersion = new System.Windows.Forms.Label();
            this.lblNewRelease = new System.Windows.Forms.Label();
            this.lblDownloadPrompt = new System.Windows.Forms.Label();
            this.prgDownload = new System.Windows.Forms.ProgressBar();
            this.lblDownloadStatus = new System.Windows.Forms.Label();
            this.btnCheckUpdates = new System.Windows.Forms.Button();
            this.locationChooser = new System.Windows.Forms.FolderBrowserDialog();
            this.picIcon = new System.Windows.Forms.PictureBox();
            this.picLoading = new System.Windows.Forms.PictureBox();
            this.picMail = new System.Windows.Forms.PictureBox();
            this.picFacebook = new System.Windows.Forms.PictureBox();
            this.picDownload = new System.Windows.Forms.PictureBox();
            this.lblCredits = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLoading)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picFacebook)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picDownload)).BeginInit();
            this.SuspendLayout();
            // 
            // lblCurrentVersion
            // 
            this.lblCurrentVersion.Location = new System.Drawing.Point(7, 49);
            this.lblCurrentVersion.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.lblCurrentVersion.Name = "lblCurrentVersion";
            this.lblCurrentVersion.Size = new System.Drawing.Size(222, 14);
            this.lblCurrentVersion.TabIndex = 0;
            this.lblCurrentVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblNewRelease
            // 
            this.lblNewRelease.ForeColor = System.Drawing.Color.Brown;
            this.lblNewRelease.Location = new System.Drawing.Point(7, 67);
            this.lblNewRelease.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.lblNewRelease.Name = "lblNewRelease";
            this.lblNewRelease.Size = new System.Drawing.Size(222, 14);
            this.lblNewRelease.TabIndex = 1;
            this.lblNewRelease.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblDownloadPrompt
            // 
            this.lblDownloadPrompt.Location = new System.Drawing.Point(7, 85);
            this.lblDownloadPrompt.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.lblDownloadPrompt.Name = "lblDownloadPrompt";
            this.lblDownloadPrompt.Size = new System.Drawing.Size(222, 14);
            this.lblDownloadPrompt.TabIndex = 2;
            this.lblDownloadPrompt.Text = "Download Or Update The Application Now:";
            this.lblDownloadPrompt.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // prgDownload
            // 
            this.prgDownload.Location = new System.Drawing.Point(6, 271);
            this.prgDownload.Margin = new System.Windows.Forms.Padding(1);
            this.prgDownload.Name = "prgDownload";
            this.prgDownload.Size = new System.Drawing.Size(222, 12);
            this.prgDownload.TabIndex = 6;
            this.prgDownload.Visible = false;
            // 
            // lblDownloadStatus
            // 
            this.lblDownloadStatus.Location = new System.Drawing.Point(6, 256);
            this.lblDownloadStatus.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.lblDownloadStatus.Name = "lblDownloadStatus";
            this.lblDownloadStatus.Size = new System.Drawing.Size(222, 14);
            this.lblDownloadStatus.TabIndex = 7;
            this.lblDownloadStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnCheckUpdates
            // 
            this.btnCheckUpdates.Location = new System.Drawing.Point(111, 287);
            this.btnCheckUpdates.Margin = new System.Windows.Forms.Padding(1);
            this.btnCheckUpdates.Name = "btnCheckUpdates";
            this.btnCheckUpdates.Size = new System.Drawing.Size(117, 20);
            this.btnCheckUpdates.TabIndex = 9;
            this.btnCheckUpdates.Text = "Check for updates now";
            this.btnCheckUpdates.UseVisualStyleBackColor = true;
            this.btnCheckUpdates.Click += new System.EventHandler(this.BtnCheckUpdates_Click);
            // 
            // picIcon
            // 
            this.picIcon.Image = global::Quadatec.Desktop.FindMyPorts.Properties.Resources.icon;
            this.picIcon.Location = new System.Drawing.Point(98, 6);
            this.picIcon.Name = "picIcon";
            this.picIcon.Size = new System.Drawing.Size(38, 36);
            this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picIcon.TabIndex = 11;
            this.picIcon.TabStop = false;
            // 
            // picLoading
            // 
            this.picLoading.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picLoading.Image = global::Quadatec.Desktop.FindMyPorts.Properties.Resources.loading;
            this.picLoading.Location = new System.Drawing.Point(87, 287);
            this.picLoading.Name = "picLoading";
            this.picLoading.Size = new System.Drawing.Size(24, 20);
            this.picLoading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picLoading.TabIndex = 10;
            this.picLoading.TabStop = false;
            this.picLoading.Visible = false;
            // 
            // picMail
            // 
            this.picMail.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picMail.Image = global::Quadatec.Desktop.FindMyPorts.Properties.Resources.email;
            this.picMail.Location = new System.Drawing.Point(51, 206);
            this.picMail.Margin = new System.Windows.Forms.Padding(1);
            this.picMail.Name = "picMail";
            this.picMail.Size = new System.Drawing.Size(133, 40);
            this.picMail.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picMail.TabIndex = 5;
            this.picMail.TabStop = false;
            this.picMail.Click += new System.EventHandler(this.PicMail_Click);
            // 
            // picFacebook
            // 
            this.picFacebook.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picFacebook.Image = global::Quadatec.Desktop.FindMyPorts.Properties.Resources.facebook;
            this.picFacebook.Location = new System.Drawing.Point(51, 157);
            this.picFacebook.Margin = new System.Windows.Forms.Padding(1);
            this.picFacebook.Name = "picFacebook";
            this.picFacebook.Size = new System.Drawing.Size(133, 40);
            this.picFacebook.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picFacebook.TabIndex = 4;
            this.picFacebook.TabStop = false;
            this.picFacebook.Click += new System.EventHandler(this.PicFacebook_Click);
            // 
            // picDownload
            // 
            this.picDownload.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picDownload.Image = global::Quadatec.Desktop.FindMyPorts.Properties.Resources.getonwindows;
            this.picDownload.Location = new System.Drawing.Point(51, 108);
            this.picDownload.Margin = new System.Windows.Forms.Padding(1);
            this.picDownload.Name = "picDownload";
            this.picDownload.Size = new System.Drawing.Size(133, 40);
            this.picDownload.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picDownload.TabIndex = 3;
            this.picDownload.TabStop = false;
            this.picDownload.Click += new System.EventHandler(this.PicDownload_Click);
            // 
            // lblCredits
            // 
            this.lblCredits.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.lblCredits.AutoSize = true;
            this.lblCredits.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCredits.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.lblCredits.Location = new System.Drawing.Point(67, 311);
            this.lblCredits.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.lblCredits.Name = "lblCredits";
            this.lblCredits.Size = new System.Drawing.Size(100, 12);
            this.lblCredits.TabIndex = 12;
            this.lblCredits.Text = "Made with ❤ by Jordan";
            // 
            // AboutScene
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(235, 324);
            this.Controls.Add(this.lblCredits);
            this.Controls.Add(this.picIcon);
            this.Controls.Add(this.picLoading);
            this.Controls.Add(this.btnCheckUpdates);
            this.Controls.Add(this.lblDownloadStatus);
            this.Controls.Add(this.prgDownload);
            this.Controls.Add(this.picMail);
            this.Controls.Add(this.picFacebook);
            this.Controls.Add(this.picDownload);
            this.Controls.Add(this.lblDownloadPrompt);
            this.Controls.Add(this.lblNewRelease);
            this.Controls.Add(this.lblCurrentVersion);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AboutScene";
            this.Text = "About Find My Ports";
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLoading)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picFacebook)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picDownload)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
