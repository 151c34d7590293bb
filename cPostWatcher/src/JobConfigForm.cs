/*
 * Provides the editor for scan jobs: a tree of servers and the newsgroups picked for each, plus
 * attachment and filter settings, saved as "<name>.job" files under config. The constructor puts
 * one root node per server into the tree (Tag holds the cServer) and subscribes to each server's
 * group-update events. load_controls must then be called to load group lists, fill the list of all
 * groups and load the saved jobs into the combo box. Groups move from the list into the tree by
 * double-click or drag-and-drop, and leave it by double-click or by dragging back. Closing the
 * form unsubscribes from the server events.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.IO;

using Internet.NNTP.Client;

namespace cPostWatcher
{
	/// <summary>
	/// Form for editing scan jobs.
	/// </summary>
	public partial class JobConfigForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Left side (groupBox2 and lvAllGroups) lists every known group; right side (groupBox5 and
		/// trvServersGroups) holds the servers and the groups chosen for the current job.
		/// </summary>
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.StatusBarPanel statusBarPanelOperation;
		private System.Windows.Forms.StatusBarPanel statusBarPanelProgress;
		private System.Windows.Forms.StatusBar statusBarJobConfig;
		private System.Windows.Forms.StatusBarPanel statusBarPanelServer;
		/// <summary>
		/// The caller's server list; its values are cServer objects, and null entries are skipped
		/// wherever it is walked.
		/// </summary>
		private System.Collections.SortedList serverList;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.ComboBox cbJobs;
		private System.Windows.Forms.Button btSave;
		private System.Windows.Forms.Button btClose;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox txtSizeMax;
		private System.Windows.Forms.TextBox txtSizeMin;
		private System.Windows.Forms.NumericUpDown nmudPartsMax;
		private System.Windows.Forms.NumericUpDown nmudPartsMin;
		private System.Windows.Forms.TextBox txtKeywords;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnNew;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ListView lvAllGroups;
		private System.Windows.Forms.ColumnHeader nameColumnHeader;
		private System.Windows.Forms.ColumnHeader messagesColumnHeader;
		private System.Windows.Forms.TreeView trvServersGroups;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button btFilter;
		private System.Windows.Forms.Button btUpdateGroups;
		private System.Windows.Forms.TextBox txtFilter;
		private System.Windows.Forms.Label label3;

		/// <summary>
		/// Signature used to refresh the group list view from a server's group table.
		/// </summary>
		public delegate void GroupListUpdate(ListView lv,cServer server);
		/// <summary>
		/// Bound to the static updateGroupList, so it needs the list view and server passed as
		/// arguments rather than using this form's fields.
		/// </summary>
		private GroupListUpdate groupListUpdate=new GroupListUpdate(updateGroupList);

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Owning main form, told to reload its jobs after a save or delete.
		/// </summary>
		private MainForm main_frm;
		/// <summary>
		/// Shared by both drag sources: set on mouse-down, reset to Rectangle.Empty on mouse-up,
		/// and a drag starts only once the pointer leaves it with the left button held.
		/// </summary>
		private Rectangle dragSizeBox;
		/// <summary>
		/// List item pressed last; may be null when the press missed every item, which blocks a
		/// drag.
		/// </summary>
		private ListViewItem listViewItemUnderMouseToDrag=null;
		private CheckBox chkbWithAttachmentOnly;
		private GroupBox groupBox3;
		private RadioButton rbAttCheckSmart;
		private RadioButton rbAttCheckOffline;
		private RadioButton rbAttCheckOnline;
		private CheckBox chkbOnlineAttachmentCheckForOneMessagePosts;
		/// <summary>
		/// Tree node pressed last; null blocks a drag from the tree.
		/// </summary>
		private TreeNode treeNodeUnderMouseToDrag=null;


		public JobConfigForm(MainForm frm, SortedList sl)
		{
			InitializeComponent();

			main_frm=frm;

			serverList=sl;

			System.Windows.Forms.TreeNode tmpTreeNode;
			cServer tmpServer;
			// Tree nodes are Sorted, so their on-screen order follows server names, not the order
			// of serverList.
			for(int i=0; i<serverList.Count; i++)
			{
				tmpServer=(cServer)serverList.GetByIndex(i);
				if(tmpServer!=null)
				{
					// These handlers may be raised from another thread; each handler re-posts
					// itself to the UI thread before touching controls.
					tmpServer._event_start_groups_update+=new eventHandlerStartGroupsUpdate(groupUpdate_Started);
					tmpServer._event_progress_groups_update+=new eventHandlerProgressGroupsUpdate(groupUpdate_Progress);
					tmpServer._event_finish_groups_update+=new eventHandlerFinishGroupsUpdate(groupUpdate_Finish);

					tmpTreeNode=trvServersGroups.Nodes.Add(tmpServer.name);
					tmpTreeNode.Tag=tmpServer;
					tmpTreeNode.ExpandAll();
				}
			}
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

		/// <summary>
		/// Removing a new delegate instance works because delegates compare equal by target and
		/// method; without this, later group updates on these servers would still call into this
		/// closed form.
		/// </summary>
		private void JobConfigForm_Closed(object sender, EventArgs e)
		{
			foreach(cServer srv in serverList.Values)
			{
				srv._event_start_groups_update-=new eventHandlerStartGroupsUpdate(groupUpdate_Started);
				srv._event_progress_groups_update-=new eventHandlerProgressGroupsUpdate(groupUpdate_Progress);
				srv._event_finish_groups_update-=new eventHandlerFinishGroupsUpdate(groupUpdate_Finish);
			}

			this.Dispose(true);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(JobConfigForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.trvServersGroups = new System.Windows.Forms.TreeView();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.txtFilter = new System.Windows.Forms.TextBox();
			this.btUpdateGroups = new System.Windows.Forms.Button();
			this.btFilter = new System.Windows.Forms.Button();
			this.lvAllGroups = new System.Windows.Forms.ListView();
			this.nameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.messagesColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.statusBarJobConfig = new System.Windows.Forms.StatusBar();
			this.statusBarPanelServer = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelOperation = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelProgress = new System.Windows.Forms.StatusBarPanel();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.chkbOnlineAttachmentCheckForOneMessagePosts = new System.Windows.Forms.CheckBox();
			this.rbAttCheckOffline = new System.Windows.Forms.RadioButton();
			this.rbAttCheckSmart = new System.Windows.Forms.RadioButton();
			this.rbAttCheckOnline = new System.Windows.Forms.RadioButton();
			this.chkbWithAttachmentOnly = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.txtSizeMax = new System.Windows.Forms.TextBox();
			this.txtSizeMin = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.nmudPartsMax = new System.Windows.Forms.NumericUpDown();
			this.nmudPartsMin = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.txtKeywords = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cbJobs = new System.Windows.Forms.ComboBox();
			this.btSave = new System.Windows.Forms.Button();
			this.btClose = new System.Windows.Forms.Button();
			this.btnNew = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelServer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelOperation)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelProgress)).BeginInit();
			this.groupBox6.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nmudPartsMax)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nmudPartsMin)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.groupBox5);
			this.panel1.Controls.Add(this.splitter1);
			this.panel1.Controls.Add(this.groupBox2);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(453, 305);
			this.panel1.TabIndex = 11;
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.trvServersGroups);
			this.groupBox5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox5.Location = new System.Drawing.Point(269, 0);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(184, 305);
			this.groupBox5.TabIndex = 2;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "Servers/Groups in Scan";
			// 
			// trvServersGroups
			// 
			this.trvServersGroups.AllowDrop = true;
			this.trvServersGroups.CheckBoxes = true;
			this.trvServersGroups.Dock = System.Windows.Forms.DockStyle.Fill;
			this.trvServersGroups.ImageIndex = -1;
			this.trvServersGroups.ItemHeight = 16;
			this.trvServersGroups.Location = new System.Drawing.Point(3, 16);
			this.trvServersGroups.Name = "trvServersGroups";
			this.trvServersGroups.SelectedImageIndex = -1;
			this.trvServersGroups.Size = new System.Drawing.Size(178, 286);
			this.trvServersGroups.Sorted = true;
			this.trvServersGroups.TabIndex = 1;
			this.trvServersGroups.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trvServersGroups_MouseDown);
			this.trvServersGroups.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trvServersGroups_MouseUp);
			this.trvServersGroups.DragOver += new System.Windows.Forms.DragEventHandler(this.trvServersGroups_DragOver);
			this.trvServersGroups.DoubleClick += new System.EventHandler(this.trvServersGroups_DoubleClick);
			this.trvServersGroups.MouseMove += new System.Windows.Forms.MouseEventHandler(this.trvServersGroups_MouseMove);
			this.trvServersGroups.DragDrop += new System.Windows.Forms.DragEventHandler(this.trvServersGroups_DragDrop);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(267, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(2, 305);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.panel2);
			this.groupBox2.Controls.Add(this.lvAllGroups);
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Left;
			this.groupBox2.Location = new System.Drawing.Point(0, 0);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(267, 305);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "All groups on servers";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.txtFilter);
			this.panel2.Controls.Add(this.btUpdateGroups);
			this.panel2.Controls.Add(this.btFilter);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(3, 268);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(261, 34);
			this.panel2.TabIndex = 3;
			// 
			// txtFilter
			// 
			this.txtFilter.Location = new System.Drawing.Point(187, 7);
			this.txtFilter.Name = "txtFilter";
			this.txtFilter.Size = new System.Drawing.Size(73, 20);
			this.txtFilter.TabIndex = 10;
			this.txtFilter.Text = "filter";
			// 
			// btUpdateGroups
			// 
			this.btUpdateGroups.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btUpdateGroups.Location = new System.Drawing.Point(0, 7);
			this.btUpdateGroups.Name = "btUpdateGroups";
			this.btUpdateGroups.Size = new System.Drawing.Size(87, 21);
			this.btUpdateGroups.TabIndex = 9;
			this.btUpdateGroups.Text = "update groups";
			this.btUpdateGroups.Click += new System.EventHandler(this.btUpdateGroups_Click);
			// 
			// btFilter
			// 
			this.btFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btFilter.Location = new System.Drawing.Point(87, 7);
			this.btFilter.Name = "btFilter";
			this.btFilter.Size = new System.Drawing.Size(100, 21);
			this.btFilter.TabIndex = 8;
			this.btFilter.Text = "Show groups with";
			this.btFilter.Click += new System.EventHandler(this.btFilter_Click);
			// 
			// lvAllGroups
			// 
			this.lvAllGroups.AllowDrop = true;
			this.lvAllGroups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.nameColumnHeader,
																						  this.messagesColumnHeader});
			this.lvAllGroups.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvAllGroups.Location = new System.Drawing.Point(3, 16);
			this.lvAllGroups.MultiSelect = false;
			this.lvAllGroups.Name = "lvAllGroups";
			this.lvAllGroups.Size = new System.Drawing.Size(261, 286);
			this.lvAllGroups.TabIndex = 2;
			this.lvAllGroups.View = System.Windows.Forms.View.Details;
			this.lvAllGroups.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lvAllGroups_MouseDown);
			this.lvAllGroups.DoubleClick += new System.EventHandler(this.lvAllGroups_DoubleClick);
			this.lvAllGroups.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lvAllGroups_MouseUp);
			this.lvAllGroups.DragOver += new System.Windows.Forms.DragEventHandler(this.lvAllGroups_DragOver);
			this.lvAllGroups.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvAllGroups_DragDrop);
			this.lvAllGroups.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lvAllGroups_MouseMove);
			// 
			// nameColumnHeader
			// 
			this.nameColumnHeader.Text = "Name";
			this.nameColumnHeader.Width = 196;
			// 
			// messagesColumnHeader
			// 
			this.messagesColumnHeader.Text = "Messages";
			this.messagesColumnHeader.Width = 93;
			// 
			// statusBarJobConfig
			// 
			this.statusBarJobConfig.Location = new System.Drawing.Point(0, 302);
			this.statusBarJobConfig.Name = "statusBarJobConfig";
			this.statusBarJobConfig.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																								  this.statusBarPanelServer,
																								  this.statusBarPanelOperation,
																								  this.statusBarPanelProgress});
			this.statusBarJobConfig.ShowPanels = true;
			this.statusBarJobConfig.Size = new System.Drawing.Size(681, 20);
			this.statusBarJobConfig.TabIndex = 12;
			this.statusBarJobConfig.Text = "statusBarJobConfig";
			// 
			// statusBarPanelServer
			// 
			this.statusBarPanelServer.Text = "Server";
			this.statusBarPanelServer.Width = 120;
			// 
			// statusBarPanelOperation
			// 
			this.statusBarPanelOperation.MinWidth = 31;
			this.statusBarPanelOperation.Text = "Operation";
			this.statusBarPanelOperation.Width = 120;
			// 
			// statusBarPanelProgress
			// 
			this.statusBarPanelProgress.Text = "Progress";
			this.statusBarPanelProgress.Width = 1000;
			// 
			// groupBox6
			// 
			this.groupBox6.Controls.Add(this.groupBox3);
			this.groupBox6.Controls.Add(this.chkbWithAttachmentOnly);
			this.groupBox6.Controls.Add(this.groupBox1);
			this.groupBox6.Controls.Add(this.label1);
			this.groupBox6.Controls.Add(this.cbJobs);
			this.groupBox6.Location = new System.Drawing.Point(460, 0);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.Size = new System.Drawing.Size(220, 270);
			this.groupBox6.TabIndex = 13;
			this.groupBox6.TabStop = false;
			this.groupBox6.Text = "Scan";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.chkbOnlineAttachmentCheckForOneMessagePosts);
			this.groupBox3.Controls.Add(this.rbAttCheckOffline);
			this.groupBox3.Controls.Add(this.rbAttCheckSmart);
			this.groupBox3.Controls.Add(this.rbAttCheckOnline);
			this.groupBox3.Location = new System.Drawing.Point(0, 69);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(220, 70);
			this.groupBox3.TabIndex = 11;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Attachment Check";
			// 
			// chkbOnlineAttachmentCheckForOneMessagePosts
			// 
			this.chkbOnlineAttachmentCheckForOneMessagePosts.Location = new System.Drawing.Point(7, 42);
			this.chkbOnlineAttachmentCheckForOneMessagePosts.Name = "chkbOnlineAttachmentCheckForOneMessagePosts";
			this.chkbOnlineAttachmentCheckForOneMessagePosts.Size = new System.Drawing.Size(206, 13);
			this.chkbOnlineAttachmentCheckForOneMessagePosts.TabIndex = 3;
			this.chkbOnlineAttachmentCheckForOneMessagePosts.Text = "online check for one message posts";
			// 
			// rbAttCheckOffline
			// 
			this.rbAttCheckOffline.Location = new System.Drawing.Point(153, 21);
			this.rbAttCheckOffline.Name = "rbAttCheckOffline";
			this.rbAttCheckOffline.Size = new System.Drawing.Size(60, 14);
			this.rbAttCheckOffline.TabIndex = 2;
			this.rbAttCheckOffline.Text = "offline";
			// 
			// rbAttCheckSmart
			// 
			this.rbAttCheckSmart.Location = new System.Drawing.Point(80, 21);
			this.rbAttCheckSmart.Name = "rbAttCheckSmart";
			this.rbAttCheckSmart.Size = new System.Drawing.Size(60, 14);
			this.rbAttCheckSmart.TabIndex = 1;
			this.rbAttCheckSmart.Text = "smart";
			// 
			// rbAttCheckOnline
			// 
			this.rbAttCheckOnline.Location = new System.Drawing.Point(7, 21);
			this.rbAttCheckOnline.Name = "rbAttCheckOnline";
			this.rbAttCheckOnline.Size = new System.Drawing.Size(60, 14);
			this.rbAttCheckOnline.TabIndex = 0;
			this.rbAttCheckOnline.Text = "online";
			// 
			// chkbWithAttachmentOnly
			// 
			this.chkbWithAttachmentOnly.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.chkbWithAttachmentOnly.Location = new System.Drawing.Point(13, 49);
			this.chkbWithAttachmentOnly.Name = "chkbWithAttachmentOnly";
			this.chkbWithAttachmentOnly.Size = new System.Drawing.Size(180, 20);
			this.chkbWithAttachmentOnly.TabIndex = 10;
			this.chkbWithAttachmentOnly.Text = "Only messages with attachment";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.txtSizeMax);
			this.groupBox1.Controls.Add(this.txtSizeMin);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.nmudPartsMax);
			this.groupBox1.Controls.Add(this.nmudPartsMin);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.txtKeywords);
			this.groupBox1.Location = new System.Drawing.Point(0, 139);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(220, 131);
			this.groupBox1.TabIndex = 8;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Filter";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(120, 42);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(27, 20);
			this.label3.TabIndex = 18;
			this.label3.Text = "Max";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtSizeMax
			// 
			this.txtSizeMax.Location = new System.Drawing.Point(87, 104);
			this.txtSizeMax.Name = "txtSizeMax";
			this.txtSizeMax.Size = new System.Drawing.Size(73, 20);
			this.txtSizeMax.TabIndex = 17;
			this.txtSizeMax.Text = "0";
			// 
			// txtSizeMin
			// 
			this.txtSizeMin.Location = new System.Drawing.Point(87, 76);
			this.txtSizeMin.Name = "txtSizeMin";
			this.txtSizeMin.Size = new System.Drawing.Size(73, 20);
			this.txtSizeMin.TabIndex = 16;
			this.txtSizeMin.Text = "0";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(13, 104);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(60, 21);
			this.label7.TabIndex = 15;
			this.label7.Text = "Size Max";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(13, 76);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(60, 21);
			this.label6.TabIndex = 14;
			this.label6.Text = "Size Min";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(13, 42);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(60, 20);
			this.label5.TabIndex = 13;
			this.label5.Text = "parts Min";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// nmudPartsMax
			// 
			this.nmudPartsMax.Location = new System.Drawing.Point(160, 42);
			this.nmudPartsMax.Name = "nmudPartsMax";
			this.nmudPartsMax.Size = new System.Drawing.Size(40, 20);
			this.nmudPartsMax.TabIndex = 10;
			// 
			// nmudPartsMin
			// 
			this.nmudPartsMin.Location = new System.Drawing.Point(73, 42);
			this.nmudPartsMin.Name = "nmudPartsMin";
			this.nmudPartsMin.Size = new System.Drawing.Size(40, 20);
			this.nmudPartsMin.TabIndex = 9;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(13, 14);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(60, 21);
			this.label2.TabIndex = 8;
			this.label2.Text = "keywords";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtKeywords
			// 
			this.txtKeywords.Location = new System.Drawing.Point(73, 14);
			this.txtKeywords.Name = "txtKeywords";
			this.txtKeywords.Size = new System.Drawing.Size(127, 20);
			this.txtKeywords.TabIndex = 7;
			this.txtKeywords.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(7, 21);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(53, 14);
			this.label1.TabIndex = 5;
			this.label1.Text = "Name";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbJobs
			// 
			this.cbJobs.Location = new System.Drawing.Point(73, 21);
			this.cbJobs.Name = "cbJobs";
			this.cbJobs.Size = new System.Drawing.Size(127, 21);
			this.cbJobs.TabIndex = 4;
			this.cbJobs.SelectedIndexChanged += new System.EventHandler(this.cbJobs_SelectedIndexChanged);
			// 
			// btSave
			// 
			this.btSave.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btSave.Location = new System.Drawing.Point(573, 277);
			this.btSave.Name = "btSave";
			this.btSave.Size = new System.Drawing.Size(47, 21);
			this.btSave.TabIndex = 14;
			this.btSave.Text = "Save";
			this.btSave.Click += new System.EventHandler(this.btSave_Click);
			// 
			// btClose
			// 
			this.btClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btClose.Location = new System.Drawing.Point(627, 277);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(46, 21);
			this.btClose.TabIndex = 15;
			this.btClose.Text = "Close";
			this.btClose.Click += new System.EventHandler(this.btClose_Click);
			// 
			// btnNew
			// 
			this.btnNew.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnNew.Location = new System.Drawing.Point(460, 277);
			this.btnNew.Name = "btnNew";
			this.btnNew.Size = new System.Drawing.Size(47, 21);
			this.btnNew.TabIndex = 16;
			this.btnNew.Text = "Create";
			this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnDelete.Location = new System.Drawing.Point(513, 277);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(54, 21);
			this.btnDelete.TabIndex = 17;
			this.btnDelete.Text = "Remove";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// JobConfigForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(681, 322);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnNew);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.btSave);
			this.Controls.Add(this.groupBox6);
			this.Controls.Add(this.statusBarJobConfig);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "JobConfigForm";
			this.Text = "Job Config";
			this.Closed += new System.EventHandler(this.JobConfigForm_Closed);
			this.panel1.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelServer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelOperation)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelProgress)).EndInit();
			this.groupBox6.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nmudPartsMax)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nmudPartsMin)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Groups Updating delegates

		/// <summary>
		/// A nonzero e.status reports that the update could not start, and e.message is shown; zero
		/// means it started.
		/// </summary>
		private void groupUpdate_Started(object sender, eventArgsStartGroupsUpdate e)
		{
			// BeginInvoke queues the same handler on the UI thread and returns at once, so the
			// lines below always run on the UI thread.
			if (this.InvokeRequired) { this.BeginInvoke(new eventHandlerStartGroupsUpdate(this.groupUpdate_Started), new object[] { sender, e }); return; }
			statusBarPanelServer.Text=((cServer)sender).name;
			if(e.status!=0)
			{
				statusBarPanelOperation.Text="Groups update";
				statusBarPanelProgress.Text="FAILED - "+e.message;
			}
			else
			{
				statusBarPanelOperation.Text="Groups update";
				statusBarPanelProgress.Text="STARTED";
			}
		}

		/// <summary>
		/// Shows the running count e.groups and the name of the group just read.
		/// </summary>
		private void groupUpdate_Progress(object sender, eventArgsProgressGroupsUpdate e)
		{
			if (this.InvokeRequired) { this.BeginInvoke(new eventHandlerProgressGroupsUpdate(this.groupUpdate_Progress), new object[] { sender, e }); return; }
			statusBarPanelServer.Text=((cServer)sender).name;
			statusBarPanelOperation.Text="Groups update";
			statusBarPanelProgress.Text=e.groups.ToString("d")+" groups readed. Current - "+e.group.name;
		}

		/// <summary>
		/// On success, merges the newly read groups into the server's table, writes that table to
		/// disk, then refreshes the list view.
		/// </summary>
		private void groupUpdate_Finish(object sender, eventArgsFinishGroupsUpdate e)
		{
			if (this.InvokeRequired) { this.BeginInvoke(new eventHandlerFinishGroupsUpdate(this.groupUpdate_Finish), new object[] { sender, e }); return; }
			statusBarPanelServer.Text=((cServer)sender).name;

			// A nonzero e.code ends here: the failure is shown and neither the table nor the file
			// changes.
			if(e.code!=0)
			{
				statusBarPanelProgress.Text="FAILED - "+e.message;
				return;
			}
			
			statusBarPanelProgress.Text="SUCCESS - readed "+e.new_groups.Count.ToString("d")+" groups. Saving list now ...";

			cServer srv=(cServer)sender;
			cGroup tmp_group;
			// Groups already in the table by name are kept as they are; only new names are added,
			// so the table only grows.
			for(int i=0; i<e.new_groups.Count; i++)
			{
				tmp_group=(cGroup)e.new_groups.GetByIndex(i);
				if(!srv.groups_table().ContainsKey(tmp_group.name))
					srv.groups_table().Add(tmp_group.name, tmp_group);
			}

			// The whole merged table is saved, not just e.new_groups, to "config/<server
			// name>.groups.list".
			GroupList gl=new GroupList();
			gl.table=srv.groups_table();
			
			gl.Save("config/"+srv.name+".groups.list");

			statusBarPanelOperation.Text="Updating view";
			statusBarPanelProgress.Text="Groups list in "+e.new_groups.Count.ToString("d")+" groups Saved. Updating view...";
			Object[] controls=new Object[2];
			controls[0]=lvAllGroups;
			controls[1]=srv;
			// This handler already runs on the UI thread, so Invoke here calls updateGroupList
			// synchronously before the "Done" text below.
			lvAllGroups.Invoke(groupListUpdate,controls);


			statusBarPanelOperation.Text="Done";
			statusBarPanelProgress.Text="Groups list in "+e.new_groups.Count.ToString("d")+" groups Complited";
		}

		/// <summary>
		/// Appends to lv one row per group of srv whose name is not already shown; rows are never
		/// removed or updated, so message counts of existing rows stay as they were.
		/// </summary>
		private static void updateGroupList(System.Windows.Forms.ListView lv,cServer srv)
		{
			// Index of names already shown, built first so each group check is a hash lookup
			// instead of a scan of all rows.
			Hashtable lv_groups=new Hashtable();
			String itemName=null;
			for(int i=0; i<lv.Items.Count; i++)
			{
				itemName=lv.Items[i].Text;
				if(itemName!=null && !lv_groups.ContainsKey(itemName))
					lv_groups.Add(itemName,lv.Items[i]);
			}

			// The same array is reused for every row; this works because the ListViewItem
			// constructor takes the string values when each row is built.
			String[] str_items=new String[2];
			lv.BeginUpdate();
			foreach(cGroup gr in srv.groups_table().Values)
			{
				if(!lv_groups.ContainsKey(gr.name))
				{
					str_items[0]=gr.name;
					str_items[1]=gr.server_info.messages_count.ToString();
					lv.Items.Add(new System.Windows.Forms.ListViewItem(str_items));
				}
			}
			lv.Sort();
			lv.EndUpdate();

		}

		/// <summary>
		/// Merges groups of all server nodes, or only of checked ones when checked_server is true,
		/// into one list keyed by group name. On a duplicate name the first server in tree order
		/// wins, so its group object and message count are the ones shown.
		/// </summary>
		private SortedList combine_group_list(bool checked_server)
		{
			SortedList sl=new SortedList();
			cServer tmp_srv;

			foreach(TreeNode node in trvServersGroups.Nodes)
			{
				if(checked_server && !node.Checked)
					continue;

				tmp_srv=(cServer)node.Tag;
				if(tmp_srv!=null)
				{
					foreach(cGroup gr in tmp_srv.groups_table().Values)
					{
						if(!sl.ContainsKey(gr.name))
							sl.Add(gr.name,gr);
					}
				}
			}

			return sl;
		}

		/// <summary>
		/// Replaces the list view with groups of checked servers whose name contains the filter
		/// text. The match is case-sensitive; e.g. filter "comp" keeps "comp.lang" and drops
		/// "alt.comp"? no, both contain it, but drops "Comp.x". An empty filter keeps every group.
		/// </summary>
		private void btFilter_Click(object sender, EventArgs e)
		{
			String find_what=txtFilter.Text;

			statusBarPanelOperation.Text="Filtering";
			statusBarPanelProgress.Text="Looking for groups with '"+find_what+"' in groups's name";

			lvAllGroups.BeginUpdate();

			SortedList found_groups=combine_group_list(true);

			cGroup gr;
			// Runs backwards so RemoveAt does not shift the indices still to be visited.
			for(int i=found_groups.Count-1; i>=0; i--)
			{
				if(((cGroup)found_groups.GetByIndex(i)).name.IndexOf(find_what)<0)
					found_groups.RemoveAt(i);
			}

			lvAllGroups.Items.Clear();
			String[] gp_items=new String[2];

			for(int i=0; i<found_groups.Count; i++)
			{
				gr=(cGroup)found_groups.GetByIndex(i);
				gp_items[0]=gr.name;
				gp_items[1]=gr.server_info.messages_count.ToString();
				lvAllGroups.Items.Add(new System.Windows.Forms.ListViewItem(gp_items));
			}

			lvAllGroups.EndUpdate();

			statusBarPanelOperation.Text="Done";
			statusBarPanelProgress.Text="Found "+lvAllGroups.Items.Count.ToString()+" groups with '"+find_what+"' in groups's name";
		}

		/// <summary>
		/// Starts a group-list update on every checked server; results arrive later through the
		/// groupUpdate_* handlers.
		/// </summary>
		private void btUpdateGroups_Click(object sender, EventArgs e)
		{
			cServer srv=null;
			foreach(TreeNode n in trvServersGroups.Nodes)
			{
				if(n.Checked)
				{
					srv=(cServer)n.Tag;
					if(srv!=null)
						srv.updateGroups();
				}
			}
		}

		#endregion

		/// <summary>
		/// Builds a Scan from the current controls and the tree, writes it to "config/&lt;job
		/// name&gt;.job", and updates the combo box entry of that name or adds a new one.
		/// </summary>
		private void btSave_Click(object sender, EventArgs e)
		{
			Scan job=new Scan();

			job.name=cbJobs.Text;

			job.keep_attachment_only=chkbWithAttachmentOnly.Checked;
			job.online_AttachmentCheck_For_OneMessagePosts = chkbOnlineAttachmentCheckForOneMessagePosts.Checked;
			if (rbAttCheckOnline.Checked) { job.attachment_control = Scan.AttachmentControl.Online; }
			else if (rbAttCheckSmart.Checked) { job.attachment_control = Scan.AttachmentControl.Smart; }
			else if (rbAttCheckOffline.Checked) { job.attachment_control = Scan.AttachmentControl.Offline; }
			job.filter_keywords=txtKeywords.Text;

			job.filter_parts_min=(long)nmudPartsMin.Value;
			job.filter_parts_max=(long)nmudPartsMax.Value;

			// Both sizes start at 0 so a parse failure leaves a defined value: if the minimum
			// fails both stay 0, if only the maximum fails the minimum keeps its parsed value.
			job.filter_size_min=0;
			job.filter_size_max=0;

			try
			{
				job.filter_size_min=Int64.Parse(txtSizeMin.Text);
				job.filter_size_max=Int64.Parse(txtSizeMax.Text);
			}
			catch
			{
			}


			// Stores each server as a root item keyed by its name with its checked state, and each
			// group below it with its own checked state; cbJobs_SelectedIndexChanged reads this
			// shape back.
			for(int i=0; i<trvServersGroups.Nodes.Count; i++)
			{
				BririVik.cSortedTreeNode s_node=new BririVik.cSortedTreeNode(trvServersGroups.Nodes[i].Text,trvServersGroups.Nodes[i].Checked);
				job.root.items().Add(trvServersGroups.Nodes[i].Text,s_node);

				for(int j=0; j<trvServersGroups.Nodes[i].Nodes.Count; j++)
				{
					s_node.items().Add(
						trvServersGroups.Nodes[i].Nodes[j].Text,
						new BririVik.cSortedTreeNode(trvServersGroups.Nodes[i].Nodes[j].Text,trvServersGroups.Nodes[i].Nodes[j].Checked));
				}
			}

			job.Save("config/"+job.name+".job");
			// Matches by the displayed text of the combo items, so saving under an existing name
			// replaces that entry instead of adding a second one.
			int index=cbJobs.FindStringExact(job.name);
			if(index>=0)
				cbJobs.Items[index]=job;
			else
				cbJobs.Items.Add(job);
			main_frm.load_jobs();
		}

		private void btClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void trvAllGroups_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
		{
		 
		}

		/// <summary>
		/// Adds the selected group to every checked server node that does not already list it;
		/// unchecked servers are left alone.
		/// </summary>
		private void lvAllGroups_DoubleClick(object sender, EventArgs e)
		{
			if(lvAllGroups.SelectedItems.Count==0 || lvAllGroups.SelectedItems[0]==null)
				return;

			String sel_grp_name=lvAllGroups.SelectedItems[0].SubItems[0].Text;

			bool ext_flag=true;
			for(int i=0; i<trvServersGroups.Nodes.Count; i++)
			{
				if(trvServersGroups.Nodes[i].Checked)
				{
					// Reset for each server so one server's match does not block adding to the
					// next.
					ext_flag=true;
					for(int j=0; j<trvServersGroups.Nodes[i].Nodes.Count; j++)
					{
						if(trvServersGroups.Nodes[i].Nodes[j].Text.CompareTo(sel_grp_name)==0)
						{
							ext_flag=false;
							break;
						}
					}

					if(ext_flag)
					{
						TreeNode t=new TreeNode(sel_grp_name);
						t.Checked=true;
						trvServersGroups.Nodes[i].Nodes.Add(t);
						trvServersGroups.Nodes[i].Expand();
					}
				}
			}
		}

		/// <summary>
		/// Only group nodes (those with a parent) are removed; double-clicking a server node does
		/// nothing.
		/// </summary>
		private void trvServersGroups_DoubleClick(object sender, EventArgs e)
		{
			if(trvServersGroups.SelectedNode!=null && trvServersGroups.SelectedNode.Parent!=null)
				trvServersGroups.SelectedNode.Remove();
		}

		/// <summary>
		/// Fills the form: loads each server's groups from disk if its table is empty, shows the
		/// merged group list, then loads every job file into the combo box.
		/// </summary>
		public void load_controls()
		{
			txtFilter.Text="";

			cServer srv;
			GroupList gl;

			for(int i=0; i<serverList.Count; i++)
			{
				srv=(cServer)serverList.GetByIndex(i);
				if(srv!=null)
				{
					statusBarPanelServer.Text=srv.name;
					statusBarPanelOperation.Text="Loading groups";
					statusBarPanelProgress.Text="Reading groups list from disk...";
										
					// A server with no saved list gets srv.updateGroups(), whose groups reach the
					// view later through groupUpdate_Finish rather than in this pass.
					if(srv.groups_table().Count <= 0)
					{
						gl=GroupList.Load(srv);
						if(gl!=null)
							srv.groups_table(gl.table);
						else
							srv.updateGroups();

					}
					statusBarPanelProgress.Text="Readed "+srv.groups_table().Count.ToString("d")+" groups";
				}
			}
			
			statusBarPanelProgress.Text="Updating view...";
			SortedList sl=combine_group_list(false);
			
			String[] gp_items=new String[2];

			lvAllGroups.BeginUpdate();
			lvAllGroups.Items.Clear();

			// Rows are built into an array and added with one AddRange call instead of one Add per
			// group.
			ListViewItem[] allItems=new ListViewItem[sl.Count];
			int cnt=0;
			foreach(cGroup gr in sl.Values)
			{
				gp_items[0]=gr.name;
				gp_items[1]=gr.server_info.messages_count.ToString();
				allItems[cnt++]=new System.Windows.Forms.ListViewItem(gp_items);
			}
			lvAllGroups.Items.AddRange(allItems);
			lvAllGroups.EndUpdate();

			statusBarPanelOperation.Text="Done";
			statusBarPanelProgress.Text="Readed "+sl.Count.ToString("d")+" groups";


			String[] files=System.IO.Directory.GetFiles("./config");
			Scan job=null;
			cbJobs.Text="";
			cbJobs.Items.Clear();
			for(int i=0; i<files.Length; i++)
			{
				// Any path containing ".job" is tried; a file for which Scan.Load returns null is
				// skipped.
				if(files[i].IndexOf(".job")<0)
					continue;

				job=Scan.Load(files[i]);
				if(job!=null)
					cbJobs.Items.Add(job);
			}

			// Setting SelectedIndex fires cbJobs_SelectedIndexChanged, which fills the controls
			// from the first job.
			if(cbJobs.Items.Count > 0)
				cbJobs.SelectedIndex=0;	
		}

		/// <summary>
		/// Copies the selected Scan into the controls and rebuilds the tree's group nodes from
		/// job.root, matching servers by node text.
		/// </summary>
		private void cbJobs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(cbJobs.SelectedIndex<0)
				return;

			Scan job=(Scan)cbJobs.Items[cbJobs.SelectedIndex];
			chkbWithAttachmentOnly.Checked=job.keep_attachment_only;
			chkbOnlineAttachmentCheckForOneMessagePosts.Checked = job.online_AttachmentCheck_For_OneMessagePosts;
			switch (job.attachment_control)
			{
				case Scan.AttachmentControl.Online:
					{
						rbAttCheckOnline.Checked = true;
						break;
					}
				case Scan.AttachmentControl.Smart:
					{
						rbAttCheckSmart.Checked = true;
						break;
					}
				case Scan.AttachmentControl.Offline:
					{
						rbAttCheckOffline.Checked = true;
						break;
					}
			}

			txtKeywords.Text=job.filter_keywords;
			txtSizeMin.Text=job.filter_size_min.ToString();
			txtSizeMax.Text=job.filter_size_max.ToString();
			nmudPartsMin.Value=job.filter_parts_min;
			nmudPartsMax.Value=job.filter_parts_max;

			SortedList tree_nodes=job.root.items();
			BririVik.cSortedTreeNode s_node;
			
			for(int i=0; i<trvServersGroups.Nodes.Count; i++)
			{
				if(tree_nodes.ContainsKey(trvServersGroups.Nodes[i].Text))
				{
					s_node=(BririVik.cSortedTreeNode)tree_nodes.GetByIndex(tree_nodes.IndexOfKey(trvServersGroups.Nodes[i].Text));

					// A null tag counts as checked; otherwise the tag holds the stored checked
					// state as a bool.
					trvServersGroups.Nodes[i].Checked=(s_node.tag==null || (bool)s_node.tag);
					trvServersGroups.Nodes[i].Nodes.Clear();

					SortedList si=s_node.items();
					TreeNode node;
					for(int j=0; j<si.Count; j++)
					{
						s_node=(BririVik.cSortedTreeNode)si.GetByIndex(j);
						node=new TreeNode(s_node.key);
						node.Checked=(s_node.tag==null || (bool)s_node.tag);
						trvServersGroups.Nodes[i].Nodes.Add(node);
					}
					trvServersGroups.Nodes[i].ExpandAll();
				}
				else
				{
					// Servers not named in the job are unchecked and emptied; entries in the job
					// for servers not in the tree are ignored.
					trvServersGroups.Nodes[i].Checked=false;
					trvServersGroups.Nodes[i].Nodes.Clear();
					trvServersGroups.Nodes[i].Collapse();
				}
			}
		}

		/// <summary>
		/// Clears the controls for a new job named "New Scan", taking attachment defaults from
		/// Globals.config; the job exists only after Save. Server checks are left as they are.
		/// </summary>
		private void btnNew_Click(object sender, System.EventArgs e)
		{
			cbJobs.Text="New Scan";
			chkbOnlineAttachmentCheckForOneMessagePosts.Checked = Globals.config.verify_one_message_post_online;
			chkbWithAttachmentOnly.Checked = Globals.config.keep_posts_with_attachment_only;
			// Compared as int against the enum values; a value matching none leaves the radio
			// buttons as they were.
			switch (Globals.config.attachment_control)
			{
				case (int)Scan.AttachmentControl.Online:
					{
						rbAttCheckOnline.Checked = true;
						break;
					}
				case (int)Scan.AttachmentControl.Smart:
					{
						rbAttCheckSmart.Checked = true;
						break;
					}
				case (int)Scan.AttachmentControl.Offline:
					{
						rbAttCheckOffline.Checked = true;
						break;
					}
			}
			txtKeywords.Text="";
			nmudPartsMin.Value=0;
			nmudPartsMax.Value=0;
			txtSizeMin.Text="0";
			txtSizeMax.Text="0";

			for(int i=0; i<trvServersGroups.Nodes.Count; i++)
			{
				trvServersGroups.Nodes[i].Nodes.Clear();
			}

			cbJobs.Focus();
		}

		/// <summary>
		/// Removes the selected job from the combo box and deletes its file under config, then
		/// clears the filter controls and the tree's group nodes.
		/// </summary>
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			if(cbJobs.SelectedIndex<0)
				return;

			Scan job=(Scan)cbJobs.Items[cbJobs.SelectedIndex];
			if(job==null)
				return;

			cbJobs.Items.RemoveAt(cbJobs.SelectedIndex);

			if(System.IO.File.Exists("./config/"+job.name+".job"))
				System.IO.File.Delete("./config/"+job.name+".job");

			cbJobs.Text="";
			txtKeywords.Text="";
			nmudPartsMin.Value=0;
			nmudPartsMax.Value=0;
			txtSizeMin.Text="0";
			txtSizeMax.Text="0";

			for(int i=0; i<trvServersGroups.Nodes.Count; i++)
			{
				trvServersGroups.Nodes[i].Nodes.Clear();
			}

			cbJobs.Focus();
			main_frm.load_jobs();
		}

		/// <summary>
		/// Adds the dragged list group to the server under the drop point; dropping on a group node
		/// uses its parent server. Unlike double-click, the target server need not be checked.
		/// </summary>
		private void trvServersGroups_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if(!e.Data.GetDataPresent(typeof(ListViewItem)))
				return;
			
			ListViewItem lvi=(ListViewItem)e.Data.GetData(typeof(ListViewItem));

			Point cp=trvServersGroups.PointToClient(new Point(e.X, e.Y));
			TreeNode d_node=((TreeView)sender).GetNodeAt(cp);

			if(lvi==null || d_node==null)
				return;

			// Tree depth is two levels, so one step up always reaches a server node.
			if(d_node.Parent!=null)
				d_node=d_node.Parent;

			String text=lvi.SubItems[0].Text;

			bool add_flag=true;
			for(int i=0; i<d_node.Nodes.Count; i++)
			{
				if(d_node.Nodes[i].Text.CompareTo(text)==0)
				{
					add_flag=false;
					break;
				}
			}
			
			if(add_flag)
			{
				TreeNode t=new TreeNode(text);
				t.Checked=true;
				d_node.Nodes.Add(t);
				d_node.Expand();
			}
		}

		/// <summary>
		/// Starts a drag of the pressed tree node once the pointer leaves the drag box with the
		/// left button held.
		/// </summary>
		private void trvServersGroups_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if((e.Button & System.Windows.Forms.MouseButtons.Left)==System.Windows.Forms.MouseButtons.Left &&
				dragSizeBox!=Rectangle.Empty && !dragSizeBox.Contains(e.X, e.Y) && treeNodeUnderMouseToDrag!=null)
			{
				trvServersGroups.DoDragDrop(treeNodeUnderMouseToDrag,System.Windows.Forms.DragDropEffects.Copy | System.Windows.Forms.DragDropEffects.Move | System.Windows.Forms.DragDropEffects.Scroll);
			}
		}

		private void lvAllGroups_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if((e.Button & System.Windows.Forms.MouseButtons.Left)==System.Windows.Forms.MouseButtons.Left &&
				dragSizeBox!=Rectangle.Empty && !dragSizeBox.Contains(e.X, e.Y) && listViewItemUnderMouseToDrag!=null)
			{
				lvAllGroups.DoDragDrop(listViewItemUnderMouseToDrag,System.Windows.Forms.DragDropEffects.Copy | System.Windows.Forms.DragDropEffects.Move | System.Windows.Forms.DragDropEffects.Scroll);
			}
		}

		/// <summary>
		/// Dropping a group node back on the list removes it from its server; server nodes have no
		/// parent and are ignored. The list itself does not change.
		/// </summary>
		private void lvAllGroups_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if(!e.Data.GetDataPresent(typeof(TreeNode)))
				return;
			
			TreeNode n=(TreeNode)e.Data.GetData(typeof(TreeNode));
			if(n==null || n.Parent==null)
				return;

			n.Parent.Nodes.Remove(n);
		}

		private void trvServersGroups_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			treeNodeUnderMouseToDrag=trvServersGroups.GetNodeAt(e.X, e.Y);
			// Recomputed on every press so the box belongs to the latest pressed item, even if
			// that item is null.
			dragSizeBox=MainForm.drag_box(treeNodeUnderMouseToDrag, e);
		}

		private void lvAllGroups_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			listViewItemUnderMouseToDrag=lvAllGroups.GetItemAt(e.X, e.Y);
			dragSizeBox=MainForm.drag_box(listViewItemUnderMouseToDrag, e);
		}

		private void trvServersGroups_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// An empty box stops MouseMove from starting a drag until the next press.
			dragSizeBox=Rectangle.Empty;
		}

		private void lvAllGroups_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			dragSizeBox=Rectangle.Empty;
		}

		/// <summary>
		/// The tree only accepts list items, so a tree node cannot be dropped onto the tree itself.
		/// </summary>
		private void trvServersGroups_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if(e.Data.GetDataPresent(typeof(ListViewItem)))
			{
				e.Effect = System.Windows.Forms.DragDropEffects.Copy | System.Windows.Forms.DragDropEffects.Move | System.Windows.Forms.DragDropEffects.Scroll;
			}
			else
			{
				e.Effect = System.Windows.Forms.DragDropEffects.None;
			}
		}

		/// <summary>
		/// The list only accepts tree nodes, which is how dragging a group back removes it from a
		/// server.
		/// </summary>
		private void lvAllGroups_DragOver(object sender, DragEventArgs e)
		{
			if(e.Data.GetDataPresent(typeof(TreeNode)))
			{
				e.Effect = System.Windows.Forms.DragDropEffects.Copy | System.Windows.Forms.DragDropEffects.Move | System.Windows.Forms.DragDropEffects.Scroll;
			}
			else
			{
				e.Effect = System.Windows.Forms.DragDropEffects.None;
			}
		}
	}
}
