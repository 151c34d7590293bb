/*
 * Displays the live progress of a Scan: a tree of active servers with their connections and
 * groups, an overall message progress bar, elapsed time, and attachment counters. The radio
 * buttons and checkbox write attachment settings back to the scan. Scan events reach
 * ScanUpdatedDataHandler, which throttles them and queues GuiUpdateStatic on the UI thread. That
 * method takes the panel's monitor and runs GuiUpdate. GuiUpdate finds or creates tree nodes by
 * matching each node's Tag by reference against servers, connections and groups, so nodes persist
 * from one update to the next and are only removed when a new scan clears the tree.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Net.Sockets;


namespace cPostWatcher
{
	/// <summary>
	/// The header row holds the scan name, the overall progress bar and the elapsed time. The tree
	/// fills the middle, and the attachment group box sits at the bottom.
	/// </summary>
	public class ScanProgressPanel : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Splitter splitter4;
		private System.Windows.Forms.Panel panel5;
		private ApprenticeControls.ProgressTreeView treeView;
		public delegate void GuiUpdateDelegate(ScanProgressPanel panel);
		/// <summary>
		/// One delegate instance points at the static method and is reused for every BeginInvoke.
		/// The panel itself travels as the argument.
		/// </summary>
		GuiUpdateDelegate guiUpdate = new GuiUpdateDelegate(GuiUpdateStatic);
		private System.Windows.Forms.GroupBox gbAttachmentVerification;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Splitter splitter3;
		private System.Windows.Forms.Label lblElapsed;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Splitter splitter5;
		private System.Windows.Forms.Label lblScanName;
		private System.Windows.Forms.Panel panel9;
		private System.Windows.Forms.CheckBox chkbKeepAttachmentOnly;
		private System.Windows.Forms.RadioButton rbAttVerSmart;
		private System.Windows.Forms.RadioButton rbAttVerOnline;
		private System.Windows.Forms.RadioButton rbAttVerNone;
		private System.Windows.Forms.Splitter splitter6;
		private System.Windows.Forms.Panel panel6;
		private ApprenticeControls.ProgressBarPanel panelProgressAttachments;
		private System.Windows.Forms.Splitter splitter8;
		private System.Windows.Forms.Splitter splitter7;
		private System.Windows.Forms.Panel panel8;
		private System.Windows.Forms.Label lbAllAttachmentsCount;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Panel panel7;
		private System.Windows.Forms.Label lbAcceptedAttachmentsCount;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lbCheckedAttachmentsCount;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private ApprenticeControls.ProgressBarPanel panelProgressGroupsUpdate;
		private System.TimeSpan elapsed_time = new TimeSpan();
		/// <summary>
		/// Starts at construction time, so a busy scan's event within the first second after the
		/// panel is created is dropped.
		/// </summary>
		private DateTime _GuiUpdateTime = DateTime.Now;
		private bool Scan_Completed = false;
		/// <summary>
		/// This is the scan most recently reported by an event. It stays null until the first
		/// accepted event.
		/// </summary>
		private Scan scan = null;
		/// <summary>
		/// These are working references rebuilt on every GuiUpdate pass. They are fields rather
		/// than locals, but each pass resets them before use.
		/// </summary>
		private ApprenticeControls.ProgressTreeNode s_node = null;
		private ApprenticeControls.ProgressTreeNode node = null;


		public ScanProgressPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// These values replace the ones set in the designer code.
			treeView.MaxDepth = 3;
			treeView.AutoResize = true;
			treeView.EqualNodes = true;
			treeView.NodeHeight = 20;
			treeView.ItemHeight = 20;
			treeView.ProgressBarHeight = 17;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panelProgressGroupsUpdate = new ApprenticeControls.ProgressBarPanel();
			this.splitter5 = new System.Windows.Forms.Splitter();
			this.panel4 = new System.Windows.Forms.Panel();
			this.lblScanName = new System.Windows.Forms.Label();
			this.splitter3 = new System.Windows.Forms.Splitter();
			this.panel3 = new System.Windows.Forms.Panel();
			this.lblElapsed = new System.Windows.Forms.Label();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.gbAttachmentVerification = new System.Windows.Forms.GroupBox();
			this.panel6 = new System.Windows.Forms.Panel();
			this.panelProgressAttachments = new ApprenticeControls.ProgressBarPanel();
			this.splitter8 = new System.Windows.Forms.Splitter();
			this.splitter7 = new System.Windows.Forms.Splitter();
			this.panel8 = new System.Windows.Forms.Panel();
			this.lbAllAttachmentsCount = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.panel7 = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.lbAcceptedAttachmentsCount = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lbCheckedAttachmentsCount = new System.Windows.Forms.Label();
			this.splitter6 = new System.Windows.Forms.Splitter();
			this.panel9 = new System.Windows.Forms.Panel();
			this.chkbKeepAttachmentOnly = new System.Windows.Forms.CheckBox();
			this.rbAttVerSmart = new System.Windows.Forms.RadioButton();
			this.rbAttVerOnline = new System.Windows.Forms.RadioButton();
			this.rbAttVerNone = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.splitter4 = new System.Windows.Forms.Splitter();
			this.panel5 = new System.Windows.Forms.Panel();
			this.treeView = new ApprenticeControls.ProgressTreeView(this.components);
			this.panel1.SuspendLayout();
			this.panel4.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel2.SuspendLayout();
			this.gbAttachmentVerification.SuspendLayout();
			this.panel6.SuspendLayout();
			this.panel8.SuspendLayout();
			this.panel7.SuspendLayout();
			this.panel9.SuspendLayout();
			this.panel5.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.Add(this.panelProgressGroupsUpdate);
			this.panel1.Controls.Add(this.splitter5);
			this.panel1.Controls.Add(this.panel4);
			this.panel1.Controls.Add(this.splitter3);
			this.panel1.Controls.Add(this.panel3);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(496, 24);
			this.panel1.TabIndex = 0;
			// 
			// panelProgressGroupsUpdate
			// 
			this.panelProgressGroupsUpdate.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelProgressGroupsUpdate.Location = new System.Drawing.Point(161, 0);
			this.panelProgressGroupsUpdate.Name = "panelProgressGroupsUpdate";
			this.panelProgressGroupsUpdate.Size = new System.Drawing.Size(254, 24);
			this.panelProgressGroupsUpdate.TabIndex = 10;
			this.panelProgressGroupsUpdate.Value = 0;
			// 
			// splitter5
			// 
			this.splitter5.Location = new System.Drawing.Point(160, 0);
			this.splitter5.Name = "splitter5";
			this.splitter5.Size = new System.Drawing.Size(1, 24);
			this.splitter5.TabIndex = 9;
			this.splitter5.TabStop = false;
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.lblScanName);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel4.Location = new System.Drawing.Point(0, 0);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(160, 24);
			this.panel4.TabIndex = 8;
			// 
			// lblScanName
			// 
			this.lblScanName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblScanName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblScanName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblScanName.ForeColor = System.Drawing.Color.MediumBlue;
			this.lblScanName.Location = new System.Drawing.Point(0, 0);
			this.lblScanName.Name = "lblScanName";
			this.lblScanName.Size = new System.Drawing.Size(160, 24);
			this.lblScanName.TabIndex = 2;
			this.lblScanName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// splitter3
			// 
			this.splitter3.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter3.Location = new System.Drawing.Point(415, 0);
			this.splitter3.Name = "splitter3";
			this.splitter3.Size = new System.Drawing.Size(1, 24);
			this.splitter3.TabIndex = 7;
			this.splitter3.TabStop = false;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.lblElapsed);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel3.Location = new System.Drawing.Point(416, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(80, 24);
			this.panel3.TabIndex = 6;
			// 
			// lblElapsed
			// 
			this.lblElapsed.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblElapsed.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblElapsed.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblElapsed.Location = new System.Drawing.Point(0, 0);
			this.lblElapsed.Name = "lblElapsed";
			this.lblElapsed.Size = new System.Drawing.Size(80, 24);
			this.lblElapsed.TabIndex = 6;
			this.lblElapsed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 24);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(496, 1);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.gbAttachmentVerification);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 208);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(496, 72);
			this.panel2.TabIndex = 2;
			// 
			// gbAttachmentVerification
			// 
			this.gbAttachmentVerification.Controls.Add(this.panel6);
			this.gbAttachmentVerification.Controls.Add(this.splitter6);
			this.gbAttachmentVerification.Controls.Add(this.panel9);
			this.gbAttachmentVerification.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbAttachmentVerification.Location = new System.Drawing.Point(0, 0);
			this.gbAttachmentVerification.Name = "gbAttachmentVerification";
			this.gbAttachmentVerification.Size = new System.Drawing.Size(496, 72);
			this.gbAttachmentVerification.TabIndex = 0;
			this.gbAttachmentVerification.TabStop = false;
			this.gbAttachmentVerification.Text = "Attachment";
			// 
			// panel6
			// 
			this.panel6.Controls.Add(this.panelProgressAttachments);
			this.panel6.Controls.Add(this.splitter8);
			this.panel6.Controls.Add(this.splitter7);
			this.panel6.Controls.Add(this.panel8);
			this.panel6.Controls.Add(this.panel7);
			this.panel6.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel6.Location = new System.Drawing.Point(217, 18);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(276, 51);
			this.panel6.TabIndex = 8;
			// 
			// panelProgressAttachments
			// 
			this.panelProgressAttachments.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelProgressAttachments.Location = new System.Drawing.Point(0, 17);
			this.panelProgressAttachments.Name = "panelProgressAttachments";
			this.panelProgressAttachments.Size = new System.Drawing.Size(276, 17);
			this.panelProgressAttachments.TabIndex = 10;
			this.panelProgressAttachments.Value = 0;
			// 
			// splitter8
			// 
			this.splitter8.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter8.Location = new System.Drawing.Point(0, 16);
			this.splitter8.Name = "splitter8";
			this.splitter8.Size = new System.Drawing.Size(276, 1);
			this.splitter8.TabIndex = 9;
			this.splitter8.TabStop = false;
			// 
			// splitter7
			// 
			this.splitter7.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter7.Location = new System.Drawing.Point(0, 34);
			this.splitter7.Name = "splitter7";
			this.splitter7.Size = new System.Drawing.Size(276, 1);
			this.splitter7.TabIndex = 8;
			this.splitter7.TabStop = false;
			// 
			// panel8
			// 
			this.panel8.Controls.Add(this.lbAllAttachmentsCount);
			this.panel8.Controls.Add(this.label8);
			this.panel8.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel8.Location = new System.Drawing.Point(0, 35);
			this.panel8.Name = "panel8";
			this.panel8.Size = new System.Drawing.Size(276, 16);
			this.panel8.TabIndex = 7;
			// 
			// lbAllAttachmentsCount
			// 
			this.lbAllAttachmentsCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lbAllAttachmentsCount.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbAllAttachmentsCount.Location = new System.Drawing.Point(219, 0);
			this.lbAllAttachmentsCount.Name = "lbAllAttachmentsCount";
			this.lbAllAttachmentsCount.Size = new System.Drawing.Size(56, 16);
			this.lbAllAttachmentsCount.TabIndex = 7;
			this.lbAllAttachmentsCount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label8
			// 
			this.label8.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label8.Location = new System.Drawing.Point(163, 0);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(56, 16);
			this.label8.TabIndex = 6;
			this.label8.Text = "All Files";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// panel7
			// 
			this.panel7.Controls.Add(this.label2);
			this.panel7.Controls.Add(this.lbAcceptedAttachmentsCount);
			this.panel7.Controls.Add(this.label4);
			this.panel7.Controls.Add(this.lbCheckedAttachmentsCount);
			this.panel7.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel7.Location = new System.Drawing.Point(0, 0);
			this.panel7.Name = "panel7";
			this.panel7.Size = new System.Drawing.Size(276, 16);
			this.panel7.TabIndex = 6;
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label2.Location = new System.Drawing.Point(35, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(61, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "Checked";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbAcceptedAttachmentsCount
			// 
			this.lbAcceptedAttachmentsCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lbAcceptedAttachmentsCount.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbAcceptedAttachmentsCount.Location = new System.Drawing.Point(224, 0);
			this.lbAcceptedAttachmentsCount.Name = "lbAcceptedAttachmentsCount";
			this.lbAcceptedAttachmentsCount.Size = new System.Drawing.Size(48, 16);
			this.lbAcceptedAttachmentsCount.TabIndex = 5;
			this.lbAcceptedAttachmentsCount.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label4.Location = new System.Drawing.Point(163, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(61, 16);
			this.label4.TabIndex = 4;
			this.label4.Text = "Accepted";
			this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lbCheckedAttachmentsCount
			// 
			this.lbCheckedAttachmentsCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lbCheckedAttachmentsCount.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbCheckedAttachmentsCount.Location = new System.Drawing.Point(99, 0);
			this.lbCheckedAttachmentsCount.Name = "lbCheckedAttachmentsCount";
			this.lbCheckedAttachmentsCount.Size = new System.Drawing.Size(56, 16);
			this.lbCheckedAttachmentsCount.TabIndex = 3;
			this.lbCheckedAttachmentsCount.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// splitter6
			// 
			this.splitter6.Location = new System.Drawing.Point(216, 18);
			this.splitter6.Name = "splitter6";
			this.splitter6.Size = new System.Drawing.Size(1, 51);
			this.splitter6.TabIndex = 7;
			this.splitter6.TabStop = false;
			this.splitter6.Visible = false;
			// 
			// panel9
			// 
			this.panel9.Controls.Add(this.chkbKeepAttachmentOnly);
			this.panel9.Controls.Add(this.rbAttVerSmart);
			this.panel9.Controls.Add(this.rbAttVerOnline);
			this.panel9.Controls.Add(this.rbAttVerNone);
			this.panel9.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel9.Location = new System.Drawing.Point(3, 18);
			this.panel9.Name = "panel9";
			this.panel9.Size = new System.Drawing.Size(213, 51);
			this.panel9.TabIndex = 6;
			// 
			// chkbKeepAttachmentOnly
			// 
			this.chkbKeepAttachmentOnly.Location = new System.Drawing.Point(16, 8);
			this.chkbKeepAttachmentOnly.Name = "chkbKeepAttachmentOnly";
			this.chkbKeepAttachmentOnly.Size = new System.Drawing.Size(160, 16);
			this.chkbKeepAttachmentOnly.TabIndex = 7;
			this.chkbKeepAttachmentOnly.Text = "With Attachments Only";
			this.chkbKeepAttachmentOnly.Click += new System.EventHandler(this.chkbKeepAttachmentOnly_Click);
			// 
			// rbAttVerSmart
			// 
			this.rbAttVerSmart.Location = new System.Drawing.Point(72, 32);
			this.rbAttVerSmart.Name = "rbAttVerSmart";
			this.rbAttVerSmart.Size = new System.Drawing.Size(72, 16);
			this.rbAttVerSmart.TabIndex = 6;
			this.rbAttVerSmart.Text = "Smart";
			this.rbAttVerSmart.Click += new System.EventHandler(this.rbAttVerSmart_Click);
			// 
			// rbAttVerOnline
			// 
			this.rbAttVerOnline.Location = new System.Drawing.Point(144, 32);
			this.rbAttVerOnline.Name = "rbAttVerOnline";
			this.rbAttVerOnline.Size = new System.Drawing.Size(64, 16);
			this.rbAttVerOnline.TabIndex = 5;
			this.rbAttVerOnline.Text = "Online";
			this.rbAttVerOnline.Click += new System.EventHandler(this.rbAttVerOnline_Click);
			// 
			// rbAttVerNone
			// 
			this.rbAttVerNone.Location = new System.Drawing.Point(8, 32);
			this.rbAttVerNone.Name = "rbAttVerNone";
			this.rbAttVerNone.Size = new System.Drawing.Size(56, 16);
			this.rbAttVerNone.TabIndex = 4;
			this.rbAttVerNone.Text = "None";
			this.rbAttVerNone.Click += new System.EventHandler(this.rbAttVerNone_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.TabIndex = 0;
			// 
			// splitter2
			// 
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter2.Location = new System.Drawing.Point(0, 207);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(496, 1);
			this.splitter2.TabIndex = 3;
			this.splitter2.TabStop = false;
			// 
			// splitter4
			// 
			this.splitter4.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter4.Location = new System.Drawing.Point(495, 25);
			this.splitter4.Name = "splitter4";
			this.splitter4.Size = new System.Drawing.Size(1, 182);
			this.splitter4.TabIndex = 7;
			this.splitter4.TabStop = false;
			// 
			// panel5
			// 
			this.panel5.Controls.Add(this.treeView);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel5.Location = new System.Drawing.Point(0, 25);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(495, 182);
			this.panel5.TabIndex = 8;
			// 
			// treeView
			// 
			this.treeView.AutoResize = true;
			this.treeView.BackColor = System.Drawing.SystemColors.Control;
			this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView.EqualNodes = true;
			this.treeView.ImageIndex = -1;
			this.treeView.ItemHeight = 18;
			this.treeView.ItemWidth = 450;
			this.treeView.Location = new System.Drawing.Point(0, 0);
			this.treeView.MaxDepth = 3;
			this.treeView.Name = "treeView";
			this.treeView.NodeHeight = 24;
			this.treeView.ProgressBarHeight = 20;
			this.treeView.SelectedImageIndex = -1;
			this.treeView.ShowPlusMinus = false;
			this.treeView.ShowRootLines = false;
			this.treeView.Size = new System.Drawing.Size(495, 182);
			this.treeView.TabIndex = 0;
			// 
			// ScanProgressPanel
			// 
			this.Controls.Add(this.panel5);
			this.Controls.Add(this.splitter4);
			this.Controls.Add(this.splitter2);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.Name = "ScanProgressPanel";
			this.Size = new System.Drawing.Size(496, 280);
			this.panel1.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.gbAttachmentVerification.ResumeLayout(false);
			this.panel6.ResumeLayout(false);
			this.panel8.ResumeLayout(false);
			this.panel7.ResumeLayout(false);
			this.panel9.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// The type check is exact equality, so an object of a class derived from Scan is ignored
		/// too. While the panel is hidden, events are dropped and nothing redraws until an event
		/// arrives after it becomes visible.
		/// </summary>
		public void ScanUpdatedDataHandler(object sender, EventArgs args)
		{
			// BeginInvoke below needs a window handle. The sender must be a Scan because it is
			// cast and stored.
			if( !Visible || sender.GetType()!= typeof(Scan) || !IsHandleCreated )
				return;

			// Ticks divided by 10,000,000 gives whole seconds, so updates closer than one second
			// apart are dropped while the scan is busy. Once the scan is no longer busy every
			// event passes, so the final state is always drawn.
			if( (DateTime.Now.Ticks - _GuiUpdateTime.Ticks)/10000000 <= 0 && ((Scan) sender).IsBusy())
				return;

			// This records when an event was accepted, not when it was drawn. The queued update
			// runs later.
			_GuiUpdateTime = DateTime.Now;

			// This field is written on the raising thread and read by GuiUpdate on the UI thread.
			// If another event arrives first, the queued update draws whichever scan is current
			// when it runs.
			scan = (Scan) sender;
			// The handler can be raised off the UI thread, so the update is queued to the UI
			// thread instead of touching controls here. The method returns before the update runs.
			BeginInvoke(guiUpdate,new object[]{this});
		}
		private static void GuiUpdateStatic(ScanProgressPanel panel)
		{
			// If another update already holds the panel's lock, this one is dropped rather than
			// waiting. A later event will redraw anyway.
			if(!Monitor.TryEnter(panel))
				return;
			panel.GuiUpdate();
			// GuiUpdate catches every exception itself, so control returns here and the lock is
			// released.
			Monitor.Exit(panel);
		}
		/// <summary>
		/// Runs only when Tag differs from scan. It empties the tree, counters and both progress
		/// panels, then loads the scan's name and attachment mode.
		/// </summary>
		private void InitializeScanGui()
		{
			Globals.log.write( (uint)Globals.LogLevel.GeneralDetails,
				"ScanProgressPanel: New Scan - "+scan.name);

			treeView.Nodes.Clear();
			this.lbAcceptedAttachmentsCount.Text = "";
			this.lbCheckedAttachmentsCount.Text = "";
			this.lbAllAttachmentsCount.Text = "";
			panelProgressAttachments.Text = "";
			panelProgressAttachments.Value = 0;
			panelProgressGroupsUpdate.Text = "";
			panelProgressGroupsUpdate.Value = 0;

			// Setting Checked in code does not raise Click. So loading the scan's setting here
			// does not write it back to the scan.
			Tag = scan;
			// A value outside these three cases leaves the radio buttons as they were.
			switch(scan.attachment_control)
			{
				case Scan.AttachmentControl.Offline:
					rbAttVerNone.Checked = true;
					break;
				case Scan.AttachmentControl.Smart:
					rbAttVerSmart.Checked = true;
					break;
				case Scan.AttachmentControl.Online:
					rbAttVerOnline.Checked = true;
					break;
			}
			this.lblScanName.Text = scan.name;
		}
		private void GuiUpdate()
		{
			try
			{
				// Tag records which scan the tree and counters were built for. A different scan
				// clears the tree and reloads its settings first.
				if( Tag != scan )
					InitializeScanGui();

				elapsed_time = DateTime.Now - scan.time_started;

				// The hour part is the truncated TotalHours with no padding, and it is shown only
				// from one hour up. For example, 3907 seconds gives "1:05:07", and 307 seconds
				// gives "05:07".
				lblElapsed.Text = ( elapsed_time.TotalHours>=1 ? ((int)elapsed_time.TotalHours).ToString("##:") : "")
					+ elapsed_time.Minutes.ToString("00:")
					+ elapsed_time.Seconds.ToString("00");

				s_node = null;
				node = null;

				// ps sums messages stored in every group of every active server. ms sums the
				// message counts those groups' servers report.
				long ps = 0, ms = 0;

				foreach( Internet.NNTP.Client.cServer server_info in scan.servers.Values)
				{
					// An inactive server's nodes, if already in the tree, stay as last drawn.
					if(!server_info.active) continue;

					// A server node is always a root, and the depth-first search checks it before
					// its Connections child. So this search over the whole tree finds the server
					// node and not the child that carries the same Tag.
					s_node = findNodeByTag(server_info, treeView.Nodes );
					if( s_node == null )
					{
						s_node = new ApprenticeControls.ProgressTreeNode();
						s_node.Tag = server_info;
						treeView.Nodes.Add(s_node);
						SetServerNode(s_node);
					}
					// The Connections node carries the same server object as its parent server
					// node. The search is limited to the server node's children so it finds the
					// child and not the server node itself.
					node = findNodeByTag( server_info, s_node.Nodes );
					if( node == null )
					{
						node = new ApprenticeControls.ProgressTreeNode();
						node.Tag = server_info;
						node.Text = "Connections";
						node.percent = 0;
						node.ForegroundColor = Color.SkyBlue;
						node.BackgroundColor = Color.LightSteelBlue;
						s_node.Nodes.Add(node);
						s_node.ExpandAll();
					}

					for(int i=0;i < server_info.Connections().Count; i++)
						ShowConnectionNode((Internet.NNTP.Client.cConnection)server_info.Connections()[i], node );

					// Group nodes are children of the server node, siblings of the Connections
					// node. That is why ShowGroupNode receives s_node.
					Hashtable groups = server_info.sub_groups_table();
					foreach( Internet.NNTP.Client.cGroup group in groups.Values)
					{
						ShowGroupNode( group, s_node );
						ps += group.message_table().Count;
						ms += group.server_info.messages_count;
					}
				}
				// This is overall progress: stored messages over messages the servers report. For
				// example, 250 of 1000 gives 25. Zero reported gives 0, and the result is capped
				// at 100.
				int percent = ms != 0 ? (int) Math.Min(100,ps*100/ms) : 0;
				// The text puts the percent sign first, so 25 shows as "%25".
				panelProgressGroupsUpdate.Show("%"+percent.ToString(),percent);
				{
					// With an empty or null pool, the attachment labels and bar keep whatever they
					// last showed.
					if(scan.message_pool != null && scan.message_pool.Count > 0 )
					{
						int attachments_count = 0;
						int verified_attachments_count = 0;
						int accepted_attachments_count = 0;
						foreach(Internet.NNTP.Client.cFullMessage full_message in scan.message_pool)
						{
							// Messages with no attachment, or whose check failed, are left out of
							// all three counts.
							if(!full_message.IsNoAttachment() && !full_message.IsAttachmentCheckFailed())
							{	
								attachments_count ++;
								// A verified message is counted once, as verified, even if its
								// name was also accepted. So verified plus accepted never exceeds
								// attachments_count.
								if(full_message.IsAttachmentVerified())
									verified_attachments_count++;
								else
									if(full_message.IsAttachmentNameAccepted())
									accepted_attachments_count++;
							}
						}
						if(attachments_count > 0)
						{
							// Verified and name-accepted attachments are counted separately, and
							// both count as done. For example, 3 verified plus 2 accepted of 10
							// gives 50.
							percent = Math.Min(100,(verified_attachments_count + accepted_attachments_count)*100/attachments_count);

							this.lbAllAttachmentsCount.Text = attachments_count.ToString(); 
							this.lbCheckedAttachmentsCount.Text = verified_attachments_count.ToString(); 
							this.lbAcceptedAttachmentsCount.Text = accepted_attachments_count.ToString(); 

							panelProgressAttachments.Show("%"+percent.ToString(),percent);
						}
						else
							panelProgressAttachments.Show("",0);
					}
					// Clearing Tag after completion means the next update rebuilds the whole view,
					// even for the same scan object.
					if(scan.IsCompleted())
						Tag = null;
				}
			}
			catch(Exception exc)
			{
				// The exception is only traced. Controls already updated in this pass keep their
				// new values, and the rest keep their old ones.
				System.Diagnostics.Trace.WriteLine("Exception : "+exc.Message+"\nStack : "+exc.StackTrace.ToString());
			}
		}
		/// <summary>
		/// Fills a new root node from the cServer in its Tag. A failed cast is swallowed, which
		/// leaves the node without text.
		/// </summary>
		private void SetServerNode(ApprenticeControls.ProgressTreeNode node)
		{
			try
			{
				Internet.NNTP.Client.cServer server = (Internet.NNTP.Client.cServer)node.Tag;
				node.Text = server.name;
				node.percent = 0;
				node.ForegroundColor = Color.SkyBlue;
				node.BackgroundColor = Color.LightYellow;
			}
			catch{};
		}
		private void ShowGroupNode( Internet.NNTP.Client.cGroup group, ApprenticeControls.ProgressTreeNode parent )
		{
			try
			{
				// The search covers only this server's children, so the same group object under
				// another server does not match here.
				ApprenticeControls.ProgressTreeNode node = findNodeByTag( group, parent.Nodes );
				if( node == null )
				{
					node = new ApprenticeControls.ProgressTreeNode();
					node.Tag = group;
					parent.Nodes.Add( node );
					parent.ExpandAll();
				}
				// This percent is not capped, so the text can show over 100 while the bar is
				// capped on the next line.
				int percent = group.server_info.messages_count > 0 ? (int) (group.message_table().Count*100/group.server_info.messages_count) : 0;
				// For example, 1500 stored against 1000 reported reads "name - 150% of 1000",
				// while the bar stops at 100.
				node.Text = group.name + " - " + percent + "% of " + group.server_info.messages_count; 
				node.percent = Math.Min(percent,100);
				node.BackgroundColor = SystemColors.Window;
				// Light green marks a group for which IsNetLoaded is true. Sky blue marks the
				// rest.
				if( group.IsNetLoaded() )
					node.ForegroundColor = Color.LightGreen;
				else
					node.ForegroundColor = Color.SkyBlue;
			}
			catch(Exception exc)
			{
				System.Diagnostics.Trace.WriteLine("Exception : "+exc.Message+"\nStack : "+exc.StackTrace.ToString());
			}
		}
		private void ShowConnectionNode(global::Internet.NNTP.Client.cConnection con, ApprenticeControls.ProgressTreeNode parent)
		{
			try
			{
				// The search covers only the Connections node's children.
				ApprenticeControls.ProgressTreeNode node = findNodeByTag(con, parent.Nodes);
				if( node == null )
				{
					node = new ApprenticeControls.ProgressTreeNode();
					node.Tag = con;
					parent.Nodes.Add( node);
					parent.ExpandAll();
				}
				// Position is 1-based within the owning server's connection list. For example, the
				// second connection shows "# 2".
				int i=1;
				// If con is not in its creator's list, i ends at the list's count plus one.
				foreach(Internet.NNTP.Client.cConnection c in con.get_creator().Connections())
				{
					if(c==con) break;
					i++;
				}
				string txt = "# "+i;

				// The begin/end pair batches the colour, percent and text changes into one node
				// update.
				node.BeginUpdate();
				// A connection shows as idle when it is disconnected or when the whole scan is not
				// busy.
				if((!con.IsConnected()) || !scan.IsBusy())
				{
					node.percent = 0;
					node.Text = txt+" Idle";
					node.BackgroundColor=Color.White;
				}
				else
				{
					node.ForegroundColor = Color.LightSkyBlue;
					node.BackgroundColor = Color.Gainsboro;
					node.percent = 0;
					
					// Only a message-list query gives a nonzero percent. Any other query, or none,
					// shows just "# n" with an empty bar.
					Internet.NNTP.Client.cQuery query = con.current_query();
					if(query != null && query.GetType() == typeof(Internet.NNTP.Client.cSubQueryMessagesList))
					{
						Internet.NNTP.Client.cSubQueryMessagesList mess_list = (Internet.NNTP.Client.cSubQueryMessagesList)query;
						// The message range is inclusive, so start 100 and stop 199 is 100
						// messages, and 50 read gives 50. An empty or reversed range gives 0.
						int percent = mess_list.stop_message-mess_list.start_message +1 > 0 ? mess_list.message_table.Count*100/(mess_list.stop_message-mess_list.start_message +1) : 0;
						// Clamped to 0..100, because the stored count can exceed the range or the
						// range can be reversed.
						node.percent = Math.Min(100,Math.Max(0,percent));
						txt += " Reading : "+mess_list.group_name+"  "+mess_list.start_message+" - "+mess_list.stop_message;
					}
					node.Text = txt;
				}
				node.EndUpdate();
			}
			catch(Exception exc)
			{
				System.Diagnostics.Trace.WriteLine("Exception : "+exc.Message+"\nStack : "+exc.StackTrace.ToString());
			}
		}
		/// <summary>
		/// This overload searches the whole tree from the roots.
		/// </summary>
		private ApprenticeControls.ProgressTreeNode findNodeByTag(object obj)
		{
			return findNodeByTag(obj, treeView.Nodes);
		}
		/// <summary>
		/// The search is depth-first, matches on reference equality and returns the first match.
		/// The caller depends on this order when the same object tags several nodes.
		/// </summary>
		private ApprenticeControls.ProgressTreeNode findNodeByTag(object obj, System.Windows.Forms.TreeNodeCollection nodes)
		{
			if( nodes == null) return null;

			TreeNode result = null;
			foreach(TreeNode node in nodes )
			{
				if(node.Tag == obj)
					result = node;
				else
					result = findNodeByTag( obj, node.Nodes);

				if( result != null ) break;
			}
			// The cast assumes every node in the tree is a ProgressTreeNode. Any other matched
			// TreeNode throws InvalidCastException here.
			return (ApprenticeControls.ProgressTreeNode) result;
		}
		#region Properties
		/// <summary>
		/// Each handler writes to the scan most recently reported, and does nothing before the
		/// first update.
		/// </summary>
		private void rbAttVerNone_Click(object sender, System.EventArgs e)
		{
			if(scan!=null)
				scan.attachment_control = Scan.AttachmentControl.Offline;
		}

		private void rbAttVerSmart_Click(object sender, System.EventArgs e)
		{
			if(scan!=null)
				scan.attachment_control = Scan.AttachmentControl.Smart;
		}

		private void rbAttVerOnline_Click(object sender, System.EventArgs e)
		{
			if(scan!=null)
				scan.attachment_control = Scan.AttachmentControl.Online;
		}

		/// <summary>
		/// For a CheckBox, WinForms toggles Checked before raising Click, so this reads the new
		/// state.
		/// </summary>
		private void chkbKeepAttachmentOnly_Click(object sender, System.EventArgs e)
		{
			if(scan!=null)
				scan.keep_attachment_only = chkbKeepAttachmentOnly.Checked;
		}
		#endregion

	}
}
