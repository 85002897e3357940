using System.Windows.Forms;
using System.IO;
using System;
using System.Diagnostics;

namespace Quadatec.Desktop.FindMyPorts
{
    public class AboutScene : Form
    {
        private readonly Lib.Quadatec.Desktop.FindMyPort.Updater.DownloadCenter downloader;
        private readonly Lib.Quadatec.Desktop.FindMyPort.Updater.UpdateCenter updater;

        private System.ComponentModel.IContainer components = null;
        private Label lblCrntVrsion;
        private Label label3;
        private PictureBox picFsbk;
        private PictureBox picMail;
        private ProgressBar prgrsBr;
        private Label lblDwnldStts;
        public Label lblNuReles;
        public PictureBox picDwnldWnds;
        public Button btnChckUpdt;
        public PictureBox picLoading;
        private FolderBrowserDialog locationChooser;
        private PictureBox pictureBox1;
        private Label label5;
        private string appPath;

        public AboutScene(Lib.Quadatec.Desktop.FindMyPort.Updater.UpdateCenter updater)
        {
            InitializeComponent();
            this.updater = updater;
            this.downloader = new Lib.Quadatec.Desktop.FindMyPort.Updater.DownloadCenter
            {
                FileDownloadCompleted = new System.ComponentModel.AsyncCompletedEventHandler(this.DownloadCompleted),
                FileDownloadProgressChanged = new System.Net.DownloadProgressChangedEventHandler(this.DownloadProgressChanged)
            };
            lblCrntVrsion.Text = "Version: 1.0";
        }

        private void DownloadCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            lblDwnldStts.Text = "";
            prgrsBr.Visible = false;
            picDwnldWnds.Enabled = true;
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, "Error downloading the application", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            MessageBox.Show("Application downloaded successfully", "Done", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            if (!string.IsNullOrEmpty(lblNuReles.Text))
            {
                MessageBox.Show("Application will close now to start updating", "Update", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Process.Start(appPath);
                Environment.Exit(0);
            }
            else
                Process.Start("Explorer", locationChooser.SelectedPath);
        }

        private void DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            lblDwnldStts.Text = (e.BytesReceived / 1024D).ToString("0.00 KB / ") + (e.TotalBytesToReceive / 1024D).ToString("0.00 KB");
            prgrsBr.Value = e.ProgressPercentage;
        }

        public void StartDownload()
        {
            if (string.IsNullOrEmpty(updater.AppLink))
            {
                updater.CheckUpdate(false, StartDownload);
                return;
            }
            if (locationChooser.ShowDialog(this) != DialogResult.OK)
                return;
            lblDwnldStts.Text = "Preparing for download";
            picDwnldWnds.Enabled = false;
            prgrsBr.Visible = true;
            prgrsBr.Value = 0;
            appPath = Path.Combine(locationChooser.SelectedPath, "Find My Ports.msi");
            downloader.DownloadTheApp(updater.AppLink, appPath);
        }

        private void BtnChckUpdt_Click(object sender, EventArgs e)
        {
            ModifyTheScene(true);
            updater.CheckUpdate(false, null);
        }

        public void ModifyTheScene(bool updating)
        {
            btnChckUpdt.Text = updating ? "Checking for updates..." : "Check for updates";
            btnChckUpdt.Enabled = !updating;
            picLoading.Visible = updating;
        }

        private void PicDwnldWnds_Click(object sender, EventArgs e)
        {
            StartDownload();
        }

        private void PicFsbk_Click(object sender, EventArgs e)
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutScene));
            this.lblCrntVrsion = new System.Windows.Forms.Label();
            this.lblNuReles = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.prgrsBr = new System.Windows.Forms.ProgressBar();
            this.lblDwnldStts = new System.Windows.Forms.Label();
            this.btnChckUpdt = new System.Windows.Forms.Button();
            this.locationChooser = new System.Windows.Forms.FolderBrowserDialog();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.picLoading = new System.Windows.Forms.PictureBox();
            this.picMail = new System.Windows.Forms.PictureBox();
            this.picFsbk = new System.Windows.Forms.PictureBox();
            this.picDwnldWnds = new System.Windows.Forms.PictureBox();
            this.label5 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLoading)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picFsbk)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picDwnldWnds)).BeginInit();
            this.SuspendLayout();
            // 
            // lblCrntVrsion
            // 
            this.lblCrntVrsion.Location = new System.Drawing.Point(7, 49);
            this.lblCrntVrsion.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.lblCrntVrsion.Name = "lblCrntVrsion";
            this.lblCrntVrsion.Size = new System.Drawing.Size(222, 14);
            this.lblCrntVrsion.TabIndex = 0;
            this.lblCrntVrsion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblNuReles
            // 
            this.lblNuReles.ForeColor = System.Drawing.Color.Brown;
            this.lblNuReles.Location = new System.Drawing.Point(7, 67);
            this.lblNuReles.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.lblNuReles.Name = "lblNuReles";
            this.lblNuReles.Size = new System.Drawing.Size(222, 14);
            this.lblNuReles.TabIndex = 1;
            this.lblNuReles.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(7, 85);
            this.label3.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(222, 14);
            this.label3.TabIndex = 2;
            this.label3.Text = "Download Or Update The Application Now:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // prgrsBr
            // 
            this.prgrsBr.Location = new System.Drawing.Point(6, 271);
            this.prgrsBr.Margin = new System.Windows.Forms.Padding(1);
            this.prgrsBr.Name = "prgrsBr";
            this.prgrsBr.Size = new System.Drawing.Size(222, 12);
            this.prgrsBr.TabIndex = 6;
            this.prgrsBr.Visible = false;
            // 
            // lblDwnldStts
            // 
            this.lblDwnldStts.Location = new System.Drawing.Point(6, 256);
            this.lblDwnldStts.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.lblDwnldStts.Name = "lblDwnldStts";
            this.lblDwnldStts.Size = new System.Drawing.Size(222, 14);
            this.lblDwnldStts.TabIndex = 7;
            this.lblDwnldStts.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnChckUpdt
            // 
            this.btnChckUpdt.Location = new System.Drawing.Point(111, 287);
            this.btnChckUpdt.Margin = new System.Windows.Forms.Padding(1);
            this.btnChckUpdt.Name = "btnChckUpdt";
            this.btnChckUpdt.Size = new System.Drawing.Size(117, 20);
            this.btnChckUpdt.TabIndex = 9;
            this.btnChckUpdt.Text = "Check for updates now";
            this.btnChckUpdt.UseVisualStyleBackColor = true;
            this.btnChckUpdt.Click += new System.EventHandler(this.BtnChckUpdt_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Quadatec.Desktop.FindMyPorts.Properties.Resources.icon;
            this.pictureBox1.Location = new System.Drawing.Point(98, 6);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(38, 36);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 11;
            this.pictureBox1.TabStop = false;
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
            // picFsbk
            // 
            this.picFsbk.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picFsbk.Image = global::Quadatec.Desktop.FindMyPorts.Properties.Resources.facebook;
            this.picFsbk.Location = new System.Drawing.Point(51, 157);
            this.picFsbk.Margin = new System.Windows.Forms.Padding(1);
            this.picFsbk.Name = "picFsbk";
            this.picFsbk.Size = new System.Drawing.Size(133, 40);
            this.picFsbk.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picFsbk.TabIndex = 4;
            this.picFsbk.TabStop = false;
            this.picFsbk.Click += new System.EventHandler(this.PicFsbk_Click);
            // 
            // picDwnldWnds
            // 
            this.picDwnldWnds.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picDwnldWnds.Image = global::Quadatec.Desktop.FindMyPorts.Properties.Resources.getonwindows;
            this.picDwnldWnds.Location = new System.Drawing.Point(51, 108);
            this.picDwnldWnds.Margin = new System.Windows.Forms.Padding(1);
            this.picDwnldWnds.Name = "picDwnldWnds";
            this.picDwnldWnds.Size = new System.Drawing.Size(133, 40);
            this.picDwnldWnds.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picDwnldWnds.TabIndex = 3;
            this.picDwnldWnds.TabStop = false;
            this.picDwnldWnds.Click += new System.EventHandler(this.PicDwnldWnds_Click);
            // 
            // label5
            // 
            this.label5.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.label5.Location = new System.Drawing.Point(67, 311);
            this.label5.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(100, 12);
            this.label5.TabIndex = 12;
            this.label5.Text = "Made with ❤ by Jordan";
            // 
            // AboutScene
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(235, 324);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.picLoading);
            this.Controls.Add(this.btnChckUpdt);
            this.Controls.Add(this.lblDwnldStts);
            this.Controls.Add(this.prgrsBr);
            this.Controls.Add(this.picMail);
            this.Controls.Add(this.picFsbk);
            this.Controls.Add(this.picDwnldWnds);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lblNuReles);
            this.Controls.Add(this.lblCrntVrsion);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AboutScene";
            this.Text = "About Find My Ports";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLoading)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picFsbk)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picDwnldWnds)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
