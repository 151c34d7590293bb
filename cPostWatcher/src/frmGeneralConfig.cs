/*
 * Dialog that edits the general defaults held in a cGUICfg passed in by the caller. The
 * constructor copies the fields into the controls, and only the OK handler copies them back,
 * writing straight into the caller's instance. Cancel or closing the window leaves that object
 * untouched, and nothing here writes the configuration to disk.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace cPostWatcher
{
	/// <summary>
	/// Form for the general defaults of cGUICfg: the download path of new posts and the settings a
	/// new scan starts with. The caller saves the configuration.
	/// </summary>
	public class frmGeneralConfig : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtDownloadPath;
		private System.Windows.Forms.CheckBox chkbAddPostName;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox chkbWithAttachmentOnly;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.RadioButton rbAttCheckOnline;
		private System.Windows.Forms.RadioButton rbAttCheckSmart;
		private System.Windows.Forms.RadioButton rbAttCheckOffline;
		private System.Windows.Forms.CheckBox chkbOnlineAttachmentCheckForOneMessagePosts;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The caller's object itself, so changes made on OK are visible to the caller at once.
		/// </summary>
		private cGUICfg config;

		public frmGeneralConfig(cGUICfg config)
		{
			InitializeComponent();

			this.config = config;

			txtDownloadPath.Text = config.default_download_path;
			chkbAddPostName.Checked = config.add_postname_to_download_path;
			chkbWithAttachmentOnly.Checked = config.keep_posts_with_attachment_only;
			chkbOnlineAttachmentCheckForOneMessagePosts.Checked = config.verify_one_message_post_online;
			// At most one radio button ends up checked. If attachment_control matches none of the
			// three values, all three stay unchecked.
			rbAttCheckOnline.Checked = (config.attachment_control == (int)Scan.AttachmentControl.Online);
			rbAttCheckSmart.Checked = (config.attachment_control == (int)Scan.AttachmentControl.Smart);
			rbAttCheckOffline.Checked = (config.attachment_control == (int)Scan.AttachmentControl.Offline);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtDownloadPath = new System.Windows.Forms.TextBox();
			this.chkbAddPostName = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.chkbWithAttachmentOnly = new System.Windows.Forms.CheckBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.rbAttCheckOnline = new System.Windows.Forms.RadioButton();
			this.rbAttCheckSmart = new System.Windows.Forms.RadioButton();
			this.rbAttCheckOffline = new System.Windows.Forms.RadioButton();
			this.chkbOnlineAttachmentCheckForOneMessagePosts = new System.Windows.Forms.CheckBox();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.txtDownloadPath);
			this.groupBox1.Controls.Add(this.chkbAddPostName);
			this.groupBox1.Location = new System.Drawing.Point(5, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(330, 75);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "New posts";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(90, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Download path";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtDownloadPath
			// 
			this.txtDownloadPath.Location = new System.Drawing.Point(100, 20);
			this.txtDownloadPath.Name = "txtDownloadPath";
			this.txtDownloadPath.Size = new System.Drawing.Size(220, 20);
			this.txtDownloadPath.TabIndex = 1;
			// 
			// chkbAddPostName
			// 
			this.chkbAddPostName.Location = new System.Drawing.Point(8, 46);
			this.chkbAddPostName.Name = "chkbAddPostName";
			this.chkbAddPostName.Size = new System.Drawing.Size(312, 20);
			this.chkbAddPostName.TabIndex = 2;
			this.chkbAddPostName.Text = "Add the post's name to the download path";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.chkbWithAttachmentOnly);
			this.groupBox2.Controls.Add(this.groupBox3);
			this.groupBox2.Location = new System.Drawing.Point(5, 80);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(330, 120);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "New scans";
			// 
			// chkbWithAttachmentOnly
			// 
			this.chkbWithAttachmentOnly.Location = new System.Drawing.Point(8, 18);
			this.chkbWithAttachmentOnly.Name = "chkbWithAttachmentOnly";
			this.chkbWithAttachmentOnly.Size = new System.Drawing.Size(312, 20);
			this.chkbWithAttachmentOnly.TabIndex = 0;
			this.chkbWithAttachmentOnly.Text = "Only messages with attachment";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.rbAttCheckOnline);
			this.groupBox3.Controls.Add(this.rbAttCheckSmart);
			this.groupBox3.Controls.Add(this.rbAttCheckOffline);
			this.groupBox3.Controls.Add(this.chkbOnlineAttachmentCheckForOneMessagePosts);
			this.groupBox3.Location = new System.Drawing.Point(8, 42);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(312, 70);
			this.groupBox3.TabIndex = 1;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Attachment Check";
			// 
			// rbAttCheckOnline
			// 
			this.rbAttCheckOnline.Location = new System.Drawing.Point(7, 18);
			this.rbAttCheckOnline.Name = "rbAttCheckOnline";
			this.rbAttCheckOnline.Size = new System.Drawing.Size(80, 20);
			this.rbAttCheckOnline.TabIndex = 0;
			this.rbAttCheckOnline.Text = "online";
			// 
			// rbAttCheckSmart
			// 
			this.rbAttCheckSmart.Location = new System.Drawing.Point(100, 18);
			this.rbAttCheckSmart.Name = "rbAttCheckSmart";
			this.rbAttCheckSmart.Size = new System.Drawing.Size(80, 20);
			this.rbAttCheckSmart.TabIndex = 1;
			this.rbAttCheckSmart.Text = "smart";
			// 
			// rbAttCheckOffline
			// 
			this.rbAttCheckOffline.Location = new System.Drawing.Point(193, 18);
			this.rbAttCheckOffline.Name = "rbAttCheckOffline";
			this.rbAttCheckOffline.Size = new System.Drawing.Size(80, 20);
			this.rbAttCheckOffline.TabIndex = 2;
			this.rbAttCheckOffline.Text = "offline";
			// 
			// chkbOnlineAttachmentCheckForOneMessagePosts
			// 
			this.chkbOnlineAttachmentCheckForOneMessagePosts.Location = new System.Drawing.Point(7, 42);
			this.chkbOnlineAttachmentCheckForOneMessagePosts.Name = "chkbOnlineAttachmentCheckForOneMessagePosts";
			this.chkbOnlineAttachmentCheckForOneMessagePosts.Size = new System.Drawing.Size(298, 20);
			this.chkbOnlineAttachmentCheckForOneMessagePosts.TabIndex = 3;
			this.chkbOnlineAttachmentCheckForOneMessagePosts.Text = "online check for one message posts";
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(185, 207);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(70, 23);
			this.btOK.TabIndex = 2;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(265, 207);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(70, 23);
			this.btCancel.TabIndex = 3;
			this.btCancel.Text = "Cancel";
			// 
			// frmGeneralConfig
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(340, 237);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmGeneralConfig";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "General Configuration";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void btOK_Click(object sender, System.EventArgs e)
		{
			// The path is stored exactly as typed, including an empty string, and nothing here
			// checks it.
			config.default_download_path = txtDownloadPath.Text;
			config.add_postname_to_download_path = chkbAddPostName.Checked;
			config.keep_posts_with_attachment_only = chkbWithAttachmentOnly.Checked;
			config.verify_one_message_post_online = chkbOnlineAttachmentCheckForOneMessagePosts.Checked;
			// When no radio button is checked, as after a loaded value that matched none, no
			// branch runs and attachment_control keeps its old value.
			if (rbAttCheckOnline.Checked) { config.attachment_control = (int)Scan.AttachmentControl.Online; }
			else if (rbAttCheckSmart.Checked) { config.attachment_control = (int)Scan.AttachmentControl.Smart; }
			else if (rbAttCheckOffline.Checked) { config.attachment_control = (int)Scan.AttachmentControl.Offline; }
			// Setting DialogResult closes a modally shown form and makes ShowDialog return OK.
			this.DialogResult = DialogResult.OK;
		}
	}
}
