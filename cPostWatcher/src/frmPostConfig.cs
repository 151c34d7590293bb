/*
 * Edits one PostWatch's settings in a dialog. The constructor copies the store path, update
 * keyword and assemble-incomplete flag into the fields. The Load handler then fills the server
 * list from the servers field, so that field must be set between construction and showing. Each
 * row keeps its cServer in Tag, its priority as text in the second column and its enabled state in
 * the check box. OK writes all of these back onto the same PostWatch object and saves it, while
 * Cancel closes without changing the post.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Internet.NNTP.Client;

namespace cPostWatcher
{
	/// <summary>
	/// Form for a watched post's settings: where it is stored, how it is updated, and which servers
	/// download it at which priority. OK saves the post to its .post file.
	/// </summary>
	public class frmPostConfig : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtStorePath;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtUpdateKeyword;
		private System.Windows.Forms.CheckBox chkbAssembleIncomplete;
		private System.Windows.Forms.GroupBox groupBox2;
		private ServerPriorityListView lvServers;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The servers to choose from; the caller sets it before the form is shown.
		/// </summary>
		public SortedList servers;

		private PostWatch post_watch;

		public frmPostConfig(PostWatch pw)
		{
			InitializeComponent();

			post_watch = pw;

			this.Text = "Post Configuration - " + pw.name;
			txtStorePath.Text = pw.store_path;
			txtUpdateKeyword.Text = pw.update_keyword;
			chkbAssembleIncomplete.Checked = pw.assemble_incomplete;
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
			this.txtStorePath = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtUpdateKeyword = new System.Windows.Forms.TextBox();
			this.chkbAssembleIncomplete = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lvServers = new ServerPriorityListView();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.txtStorePath);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.txtUpdateKeyword);
			this.groupBox1.Controls.Add(this.chkbAssembleIncomplete);
			this.groupBox1.Location = new System.Drawing.Point(5, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(330, 100);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Post";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(90, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Store path";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtStorePath
			// 
			this.txtStorePath.Location = new System.Drawing.Point(100, 20);
			this.txtStorePath.Name = "txtStorePath";
			this.txtStorePath.Size = new System.Drawing.Size(220, 20);
			this.txtStorePath.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 46);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(90, 20);
			this.label2.TabIndex = 2;
			this.label2.Text = "Update keyword";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtUpdateKeyword
			// 
			this.txtUpdateKeyword.Location = new System.Drawing.Point(100, 46);
			this.txtUpdateKeyword.Name = "txtUpdateKeyword";
			this.txtUpdateKeyword.Size = new System.Drawing.Size(220, 20);
			this.txtUpdateKeyword.TabIndex = 3;
			// 
			// chkbAssembleIncomplete
			// 
			this.chkbAssembleIncomplete.Location = new System.Drawing.Point(8, 72);
			this.chkbAssembleIncomplete.Name = "chkbAssembleIncomplete";
			this.chkbAssembleIncomplete.Size = new System.Drawing.Size(312, 20);
			this.chkbAssembleIncomplete.TabIndex = 4;
			this.chkbAssembleIncomplete.Text = "Assemble incomplete files";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.lvServers);
			this.groupBox2.Location = new System.Drawing.Point(5, 105);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(330, 150);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Servers (double-click a priority to change it)";
			// 
			// lvServers
			// 
			this.lvServers.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvServers.FullRowSelect = true;
			this.lvServers.MultiSelect = false;
			this.lvServers.Name = "lvServers";
			this.lvServers.TabIndex = 0;
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(185, 262);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(70, 23);
			this.btOK.TabIndex = 2;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(265, 262);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(70, 23);
			this.btCancel.TabIndex = 3;
			this.btCancel.Text = "Cancel";
			// 
			// frmPostConfig
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(340, 292);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmPostConfig";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Post Configuration";
			this.Load += new System.EventHandler(this.frmPostConfig_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Lists the servers here, not in the constructor, because the caller sets servers after it.
		/// A server the post has no entry for yet shows with its own priority and active state.
		/// </summary>
		private void frmPostConfig_Load(object sender, System.EventArgs e)
		{
			// servers must be non-null by now, or reading Values throws a NullReferenceException
			// while the form loads.
			foreach(cServer server in servers.Values)
			{
				cVirtualServerItem vi = post_watch.VirtualServer.GetVirtualServer(server.name);
				if(vi == null)
					vi = new cVirtualServerItem(server);

				// The priority is kept only as column text, and OK later reads it back with
				// uint.Parse, so this column must always hold a whole number of zero or more.
				ListViewItem li = new ListViewItem(new string[] {server.name, vi.Priority.ToString()});
				li.Tag = server;
				li.Checked = vi.Enabled;
				lvServers.Items.Add(li);
			}
			lvServers.SetColumnSize();
		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			post_watch.store_path = txtStorePath.Text;
			post_watch.update_keyword = txtUpdateKeyword.Text;
			post_watch.assemble_incomplete = chkbAssembleIncomplete.Checked;

			foreach(ListViewItem li in lvServers.Items)
			{
				// A fresh item is built for every row, checked or not, so every listed server is
				// passed to SetVirtualServer.
				cVirtualServerItem vi = new cVirtualServerItem((cServer)li.Tag);
				// uint.Parse throws on text such as "-1" or an empty cell. The store path, keyword
				// and flag were already assigned above, and earlier rows were already set, so
				// those changes stay in memory unsaved.
				vi.Priority = uint.Parse(li.SubItems[1].Text);
				vi.Enabled = li.Checked;
				post_watch.VirtualServer.SetVirtualServer(vi);
			}

			post_watch.Save();
			// Save runs before this, so if it throws the dialog stays open; once DialogResult is
			// set, a form shown with ShowDialog closes.
			this.DialogResult = DialogResult.OK;
		}
	}
}
