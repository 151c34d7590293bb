namespace cPostWatcher
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using ClientEngine;

	public partial class MainForm : System.Windows.Forms.Form
	{
		#region Component designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miPurgeAllRecords = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.miRunUpdate = new System.Windows.Forms.MenuItem();
			this.miFullUpdate = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.miLoadResultOnly = new System.Windows.Forms.MenuItem();
			this.miFullLoad = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.miWatchPost = new System.Windows.Forms.MenuItem();
			this.miUpdatePostMain = new System.Windows.Forms.MenuItem();
			this.miDownloadPostMain = new System.Windows.Forms.MenuItem();
			this.miVerifyPostMain = new System.Windows.Forms.MenuItem();
			this.miCheckAvailabilityMain = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.miStop = new System.Windows.Forms.MenuItem();
			this.miPause = new System.Windows.Forms.MenuItem();
			this.miResume = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.miViewProgress = new System.Windows.Forms.MenuItem();
			this.miViewLog = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.miGeneralMain = new System.Windows.Forms.MenuItem();
			this.miJobs = new System.Windows.Forms.MenuItem();
			this.miPostConfig = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.miServers = new System.Windows.Forms.MenuItem();
			this.miAbout = new System.Windows.Forms.MenuItem();
			this.toolBarMain = new System.Windows.Forms.ToolBar();
			this.tbbUpdate = new System.Windows.Forms.ToolBarButton();
			this.tbbNetReload = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator1 = new System.Windows.Forms.ToolBarButton();
			this.tbbLiteLoad = new System.Windows.Forms.ToolBarButton();
			this.tbbFullLoad = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator2 = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator3 = new System.Windows.Forms.ToolBarButton();
			this.tbbAddPost = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator4 = new System.Windows.Forms.ToolBarButton();
			this.tbbWatchSelectedPost = new System.Windows.Forms.ToolBarButton();
			this.tbbDownloadSelectedPost = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator5 = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator6 = new System.Windows.Forms.ToolBarButton();
			this.tbbStop = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator7 = new System.Windows.Forms.ToolBarButton();
			this.tbbPause = new System.Windows.Forms.ToolBarButton();
			this.tbbResume = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator8 = new System.Windows.Forms.ToolBarButton();
			this.tbbViewProgress = new System.Windows.Forms.ToolBarButton();
			this.tbbSeparator9 = new System.Windows.Forms.ToolBarButton();
			this.tbbViewLog = new System.Windows.Forms.ToolBarButton();
			this.ilMainToolBar = new System.Windows.Forms.ImageList(this.components);
			this.statusBarMain = new System.Windows.Forms.StatusBar();
			this.sbpJob = new System.Windows.Forms.StatusBarPanel();
			this.sbpTElapsed = new System.Windows.Forms.StatusBarPanel();
			this.sbpOps = new System.Windows.Forms.StatusBarPanel();
			this.sbpMessage = new System.Windows.Forms.StatusBarPanel();
			this.sbpBandwidth = new System.Windows.Forms.StatusBarPanel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tabControlResult = new System.Windows.Forms.TabControl();
			this.tpResult = new System.Windows.Forms.TabPage();
			this.panel4 = new System.Windows.Forms.Panel();
			this.listViewJob = new System.Windows.Forms.ListView();
			this.columnSubject = new System.Windows.Forms.ColumnHeader();
			this.columnInAll = new System.Windows.Forms.ColumnHeader();
			this.columnAttachment = new System.Windows.Forms.ColumnHeader();
			this.columnSize = new System.Windows.Forms.ColumnHeader();
			this.columnFrom = new System.Windows.Forms.ColumnHeader();
			this.columnPostTime = new System.Windows.Forms.ColumnHeader();
			this.cmScansList = new System.Windows.Forms.ContextMenu();
			this.cmiScanListDownloadPost = new System.Windows.Forms.MenuItem();
			this.cmiScanListWatchPost = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.cmiViewMessage = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.cmiFilterByWord = new System.Windows.Forms.MenuItem();
			this.cmiShowNewOnly = new System.Windows.Forms.MenuItem();
			this.tpMessage = new System.Windows.Forms.TabPage();
			this.panel8 = new System.Windows.Forms.Panel();
			this.lvMessage = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.cmMessage = new System.Windows.Forms.ContextMenu();
			this.cmiMessageSaveAs = new System.Windows.Forms.MenuItem();
			this.cmiMessageClear = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.cmiMessageClose = new System.Windows.Forms.MenuItem();
			this.tpLog = new System.Windows.Forms.TabPage();
			this.panel5 = new System.Windows.Forms.Panel();
			this.panel7 = new System.Windows.Forms.Panel();
			this.lbLog = new System.Windows.Forms.ListBox();
			this.cmLogView = new System.Windows.Forms.ContextMenu();
			this.cmiLogViewCurrent = new System.Windows.Forms.MenuItem();
			this.cmiLogViewClear = new System.Windows.Forms.MenuItem();
			this.cmiLogViewSaveAs = new System.Windows.Forms.MenuItem();
			this.splitter3 = new System.Windows.Forms.Splitter();
			this.panel6 = new System.Windows.Forms.Panel();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.btnLogClear = new System.Windows.Forms.Button();
			this.btnFolderSelect = new System.Windows.Forms.Button();
			this.txtLogFileName = new System.Windows.Forms.TextBox();
			this.cbxEnableHD = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.cbxGeneralDetails = new System.Windows.Forms.CheckBox();
			this.cbxGeneralErrors = new System.Windows.Forms.CheckBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.cbxNntpDetails = new System.Windows.Forms.CheckBox();
			this.cbxNntpSession = new System.Windows.Forms.CheckBox();
			this.cbxNntpErrors = new System.Windows.Forms.CheckBox();
			this.tpProgress = new System.Windows.Forms.TabPage();
			this.splHorizontal = new System.Windows.Forms.Splitter();
			this.listViewPost = new System.Windows.Forms.ListView();
			this.chSubject = new System.Windows.Forms.ColumnHeader();
			this.chFileName = new System.Windows.Forms.ColumnHeader();
			this.chPartsInAll = new System.Windows.Forms.ColumnHeader();
			this.chSize = new System.Windows.Forms.ColumnHeader();
			this.chFrom = new System.Windows.Forms.ColumnHeader();
			this.chPostTime = new System.Windows.Forms.ColumnHeader();
			this.splVertical = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.tabControlMain = new System.Windows.Forms.TabControl();
			this.tbScans = new System.Windows.Forms.TabPage();
			this.trvScans = new System.Windows.Forms.TreeView();
			this.cmScansPanel = new System.Windows.Forms.ContextMenu();
			this.cmUpdateScans = new System.Windows.Forms.MenuItem();
			this.cmReloadScans = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.cmShowResultsScans = new System.Windows.Forms.MenuItem();
			this.cmReloadOfflineScans = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.cmRemoveScans = new System.Windows.Forms.MenuItem();
			this.tbPost = new System.Windows.Forms.TabPage();
			this.trvPosts = new System.Windows.Forms.TreeView();
			this.cmPostsPanel = new System.Windows.Forms.ContextMenu();
			this.cmiDownloadPost = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.cmiUpdatePost = new System.Windows.Forms.MenuItem();
			this.cmiVerifyFilenames = new System.Windows.Forms.MenuItem();
			this.cmiPost_CheckAvailability = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.cmiConfigurePost = new System.Windows.Forms.MenuItem();
			this.menuItem16 = new System.Windows.Forms.MenuItem();
			this.cmiReset = new System.Windows.Forms.MenuItem();
			this.cmiRemovePost = new System.Windows.Forms.MenuItem();
			this.menuItem18 = new System.Windows.Forms.MenuItem();
			this.cmiRemoveAndCleanPost = new System.Windows.Forms.MenuItem();
			this.tabJobs = new System.Windows.Forms.TabPage();
			this.trvJobs = new System.Windows.Forms.TreeView();
			this.cmJobsPanel = new System.Windows.Forms.ContextMenu();
			this.cmiUpJob = new System.Windows.Forms.MenuItem();
			this.cmiDownJob = new System.Windows.Forms.MenuItem();
			this.cmiRemoveJob = new System.Windows.Forms.MenuItem();
			this.cmiClearList = new System.Windows.Forms.MenuItem();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.splitter4 = new System.Windows.Forms.Splitter();
			this.panel3 = new System.Windows.Forms.Panel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cbxNewUpdated = new System.Windows.Forms.CheckBox();
			this.btnFilter = new System.Windows.Forms.Button();
			this.txtFilterSize = new System.Windows.Forms.TextBox();
			this.rbLess = new System.Windows.Forms.RadioButton();
			this.rbMore = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.nmUDPartsMax = new System.Windows.Forms.NumericUpDown();
			this.nmUDPartsMin = new System.Windows.Forms.NumericUpDown();
			this.cbxJobWordFilter = new System.Windows.Forms.ComboBox();
			this.lblName = new System.Windows.Forms.Label();
			this.lblWhen = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.scanProgressPanel = new ScanProgressPanel();
			this.postDownloadProgressPanel = new PostDownloadProgressPanel();
			this.menuItem19 = new System.Windows.Forms.MenuItem();
			this.menuItem20 = new System.Windows.Forms.MenuItem();
			this.cmi_Post_Open = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.sbpJob)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpTElapsed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpOps)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpMessage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpBandwidth)).BeginInit();
			this.panel1.SuspendLayout();
			this.tabControlResult.SuspendLayout();
			this.tpResult.SuspendLayout();
			this.panel4.SuspendLayout();
			this.tpMessage.SuspendLayout();
			this.panel8.SuspendLayout();
			this.tpLog.SuspendLayout();
			this.panel5.SuspendLayout();
			this.panel7.SuspendLayout();
			this.panel6.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.panel2.SuspendLayout();
			this.tabControlMain.SuspendLayout();
			this.tbScans.SuspendLayout();
			this.tbPost.SuspendLayout();
			this.tabJobs.SuspendLayout();
			this.panel3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nmUDPartsMax)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nmUDPartsMin)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem1,
																					   this.menuItem3,
																					   this.menuItem6,
																					   this.miAbout});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.miPurgeAllRecords,
																					  this.menuItemExit});
			this.menuItem1.Text = "File";
			// 
			// miPurgeAllRecords
			// 
			this.miPurgeAllRecords.Index = 0;
			this.miPurgeAllRecords.Text = "Purge all Cached results";
			this.miPurgeAllRecords.Click += new System.EventHandler(this.miPurgeAllRecords_Click);
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 1;
			this.menuItemExit.Text = "Exit";
			this.menuItemExit.Click += new System.EventHandler(this.miExit_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.miRunUpdate,
																					   this.miFullUpdate,
																					   this.menuItem5,
																					   this.miLoadResultOnly,
																					   this.miFullLoad,
																					   this.menuItem7,
																					   this.miWatchPost,
																					   this.miUpdatePostMain,
																					   this.miDownloadPostMain,
																					   this.miVerifyPostMain,
																					   this.miCheckAvailabilityMain,
																					   this.menuItem2,
																					   this.miStop,
																					   this.miPause,
																					   this.miResume,
																					   this.menuItem4,
																					   this.miViewProgress,
																					   this.miViewLog});
			this.menuItem3.Text = "Command";
			// 
			// miRunUpdate
			// 
			this.miRunUpdate.Index = 0;
			this.miRunUpdate.Text = "New Messages";
			this.miRunUpdate.Click += new System.EventHandler(this.miRunUpdate_Click);
			// 
			// miFullUpdate
			// 
			this.miFullUpdate.Index = 1;
			this.miFullUpdate.Text = "All Messages";
			this.miFullUpdate.Click += new System.EventHandler(this.miFullUpdate_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 2;
			this.menuItem5.Text = "-";
			// 
			// miLoadResultOnly
			// 
			this.miLoadResultOnly.Index = 3;
			this.miLoadResultOnly.Text = "Result only";
			this.miLoadResultOnly.Click += new System.EventHandler(this.miLoadResultOnly_Click);
			// 
			// miFullLoad
			// 
			this.miFullLoad.Index = 4;
			this.miFullLoad.Text = "Cached Messages";
			this.miFullLoad.Click += new System.EventHandler(this.miFullLoad_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 5;
			this.menuItem7.Text = "-";
			// 
			// miWatchPost
			// 
			this.miWatchPost.Index = 6;
			this.miWatchPost.Text = "Watch Post";
			this.miWatchPost.Click += new System.EventHandler(this.miWatchPost_Click);
			// 
			// miUpdatePostMain
			// 
			this.miUpdatePostMain.Index = 7;
			this.miUpdatePostMain.Text = "Update Post";
			this.miUpdatePostMain.Click += new System.EventHandler(this.miUpdatePostMain_Click);
			// 
			// miDownloadPostMain
			// 
			this.miDownloadPostMain.Index = 8;
			this.miDownloadPostMain.Text = "Download Post";
			this.miDownloadPostMain.Click += new System.EventHandler(this.miDownloadPostMain_Click);
			// 
			// miVerifyPostMain
			// 
			this.miVerifyPostMain.Index = 9;
			this.miVerifyPostMain.Text = "Verify Filenames";
			this.miVerifyPostMain.Click += new System.EventHandler(this.miVerifyPostMain_Click);
			// 
			// miCheckAvailabilityMain
			// 
			this.miCheckAvailabilityMain.Index = 10;
			this.miCheckAvailabilityMain.Text = "Check Availability";
			this.miCheckAvailabilityMain.Click += new System.EventHandler(this.miCheckAvailabilityMain_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 11;
			this.menuItem2.Text = "-";
			// 
			// miStop
			// 
			this.miStop.Index = 12;
			this.miStop.Text = "Stop";
			this.miStop.Click += new System.EventHandler(this.miStop_Click);
			// 
			// miPause
			// 
			this.miPause.Index = 13;
			this.miPause.Text = "Pause";
			this.miPause.Click += new System.EventHandler(this.miPause_Click);
			// 
			// miResume
			// 
			this.miResume.Index = 14;
			this.miResume.Text = "Resume";
			this.miResume.Click += new System.EventHandler(this.miResume_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 15;
			this.menuItem4.Text = "-";
			// 
			// miViewProgress
			// 
			this.miViewProgress.Checked = true;
			this.miViewProgress.Index = 16;
			this.miViewProgress.Text = "View Progress Panel";
			this.miViewProgress.Click += new System.EventHandler(this.miViewProgress_Click);
			// 
			// miViewLog
			// 
			this.miViewLog.Checked = true;
			this.miViewLog.Index = 17;
			this.miViewLog.Text = "View Log Panel";
			this.miViewLog.Click += new System.EventHandler(this.miViewLog_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 2;
			this.menuItem6.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.miGeneralMain,
																					   this.miJobs,
																					   this.miPostConfig,
																					   this.menuItem8,
																					   this.miServers});
			this.menuItem6.Text = "Configuration";
			// 
			// miGeneralMain
			// 
			this.miGeneralMain.Index = 0;
			this.miGeneralMain.Text = "General";
			this.miGeneralMain.Click += new System.EventHandler(this.miGeneralMain_Click);
			// 
			// miJobs
			// 
			this.miJobs.Index = 1;
			this.miJobs.Text = "Scans";
			this.miJobs.Click += new System.EventHandler(this.miJobs_Click);
			// 
			// miPostConfig
			// 
			this.miPostConfig.Index = 2;
			this.miPostConfig.Text = "Post";
			this.miPostConfig.Click += new System.EventHandler(this.miPostConfig_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 3;
			this.menuItem8.Text = "-";
			// 
			// miServers
			// 
			this.miServers.Index = 4;
			this.miServers.Text = "Servers";
			this.miServers.Click += new System.EventHandler(this.miServers_Click);
			// 
			// miAbout
			// 
			this.miAbout.Index = 3;
			this.miAbout.Text = "About";
			this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
			// 
			// toolBarMain
			// 
			this.toolBarMain.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																							this.tbbUpdate,
																							this.tbbNetReload,
																							this.tbbSeparator1,
																							this.tbbLiteLoad,
																							this.tbbFullLoad,
																							this.tbbSeparator2,
																							this.tbbSeparator3,
																							this.tbbAddPost,
																							this.tbbSeparator4,
																							this.tbbWatchSelectedPost,
																							this.tbbDownloadSelectedPost,
																							this.tbbSeparator5,
																							this.tbbSeparator6,
																							this.tbbStop,
																							this.tbbSeparator7,
																							this.tbbPause,
																							this.tbbResume,
																							this.tbbSeparator8,
																							this.tbbViewProgress,
																							this.tbbSeparator9,
																							this.tbbViewLog});
			this.toolBarMain.ButtonSize = new System.Drawing.Size(24, 24);
			this.toolBarMain.DropDownArrows = true;
			this.toolBarMain.ImageList = this.ilMainToolBar;
			this.toolBarMain.Location = new System.Drawing.Point(0, 0);
			this.toolBarMain.Name = "toolBarMain";
			this.toolBarMain.ShowToolTips = true;
			this.toolBarMain.Size = new System.Drawing.Size(975, 30);
			this.toolBarMain.TabIndex = 0;
			this.toolBarMain.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarMain_ButtonClick);
			// 
			// tbbUpdate
			// 
			this.tbbUpdate.ImageIndex = 0;
			this.tbbUpdate.Tag = "0";
			this.tbbUpdate.ToolTipText = "New Messages -  load cached messages and read new from net";
			// 
			// tbbNetReload
			// 
			this.tbbNetReload.ImageIndex = 1;
			this.tbbNetReload.Tag = "1";
			this.tbbNetReload.ToolTipText = "All Messages - read all messages from net";
			// 
			// tbbSeparator1
			// 
			this.tbbSeparator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbLiteLoad
			// 
			this.tbbLiteLoad.ImageIndex = 2;
			this.tbbLiteLoad.Tag = "2";
			this.tbbLiteLoad.ToolTipText = "Result only - read cached results only";
			// 
			// tbbFullLoad
			// 
			this.tbbFullLoad.ImageIndex = 3;
			this.tbbFullLoad.Tag = "3";
			this.tbbFullLoad.ToolTipText = "Cached Messages - read all cached messages";
			// 
			// tbbSeparator2
			// 
			this.tbbSeparator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbSeparator3
			// 
			this.tbbSeparator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbAddPost
			// 
			this.tbbAddPost.ImageIndex = 4;
			this.tbbAddPost.Tag = "4";
			this.tbbAddPost.ToolTipText = "Add Post To Watch";
			// 
			// tbbSeparator4
			// 
			this.tbbSeparator4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbWatchSelectedPost
			// 
			this.tbbWatchSelectedPost.ImageIndex = 5;
			this.tbbWatchSelectedPost.Tag = "5";
			this.tbbWatchSelectedPost.ToolTipText = "Watch Selected Post";
			// 
			// tbbDownloadSelectedPost
			// 
			this.tbbDownloadSelectedPost.ImageIndex = 7;
			this.tbbDownloadSelectedPost.Tag = "7";
			this.tbbDownloadSelectedPost.ToolTipText = "Download Selected Post";
			// 
			// tbbSeparator5
			// 
			this.tbbSeparator5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbSeparator6
			// 
			this.tbbSeparator6.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbStop
			// 
			this.tbbStop.ImageIndex = 8;
			this.tbbStop.Tag = "9";
			this.tbbStop.ToolTipText = "Stop Current Operation";
			// 
			// tbbSeparator7
			// 
			this.tbbSeparator7.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbPause
			// 
			this.tbbPause.ImageIndex = 9;
			this.tbbPause.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbbPause.Tag = "10";
			this.tbbPause.ToolTipText = "Suspend Current Operation";
			// 
			// tbbResume
			// 
			this.tbbResume.ImageIndex = 10;
			this.tbbResume.Tag = "11";
			this.tbbResume.ToolTipText = "Resume Current Operation";
			// 
			// tbbSeparator8
			// 
			this.tbbSeparator8.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbViewProgress
			// 
			this.tbbViewProgress.ImageIndex = 12;
			this.tbbViewProgress.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbbViewProgress.ToolTipText = "Show Progress Panel";
			// 
			// tbbSeparator9
			// 
			this.tbbSeparator9.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbViewLog
			// 
			this.tbbViewLog.ImageIndex = 11;
			this.tbbViewLog.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbbViewLog.Tag = "12";
			this.tbbViewLog.ToolTipText = "View Logs";
			// 
			// ilMainToolBar
			// 
			this.ilMainToolBar.ImageSize = new System.Drawing.Size(16, 16);
			this.ilMainToolBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilMainToolBar.ImageStream")));
			this.ilMainToolBar.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// statusBarMain
			// 
			this.statusBarMain.Location = new System.Drawing.Point(0, 309);
			this.statusBarMain.Name = "statusBarMain";
			this.statusBarMain.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																							  this.sbpJob,
																							  this.sbpTElapsed,
																							  this.sbpOps,
																							  this.sbpMessage,
																							  this.sbpBandwidth});
			this.statusBarMain.ShowPanels = true;
			this.statusBarMain.Size = new System.Drawing.Size(975, 24);
			this.statusBarMain.TabIndex = 5;
			this.statusBarMain.Text = "statusBar";
			this.statusBarMain.Resize += new System.EventHandler(this.statusBarMain_Resize);
			// 
			// sbpJob
			// 
			this.sbpJob.Width = 120;
			// 
			// sbpTElapsed
			// 
			this.sbpTElapsed.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.sbpTElapsed.Width = 73;
			// 
			// sbpOps
			// 
			this.sbpOps.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.sbpOps.Width = 173;
			// 
			// sbpMessage
			// 
			this.sbpMessage.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbpMessage.Width = 503;
			// 
			// sbpBandwidth
			// 
			this.sbpBandwidth.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
			this.sbpBandwidth.Width = 90;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Enabled = false;
			this.splitter1.Location = new System.Drawing.Point(0, 308);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(975, 1);
			this.splitter1.TabIndex = 6;
			this.splitter1.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.tabControlResult);
			this.panel1.Controls.Add(this.splHorizontal);
			this.panel1.Controls.Add(this.listViewPost);
			this.panel1.Controls.Add(this.splVertical);
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 30);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(975, 278);
			this.panel1.TabIndex = 7;
			// 
			// tabControlResult
			// 
			this.tabControlResult.Alignment = System.Windows.Forms.TabAlignment.Bottom;
			this.tabControlResult.Controls.Add(this.tpResult);
			this.tabControlResult.Controls.Add(this.tpMessage);
			this.tabControlResult.Controls.Add(this.tpLog);
			this.tabControlResult.Controls.Add(this.tpProgress);
			this.tabControlResult.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControlResult.Location = new System.Drawing.Point(203, 0);
			this.tabControlResult.Name = "tabControlResult";
			this.tabControlResult.SelectedIndex = 0;
			this.tabControlResult.Size = new System.Drawing.Size(772, 157);
			this.tabControlResult.TabIndex = 6;
			// 
			// tpResult
			// 
			this.tpResult.Controls.Add(this.panel4);
			this.tpResult.Location = new System.Drawing.Point(4, 4);
			this.tpResult.Name = "tpResult";
			this.tpResult.Size = new System.Drawing.Size(764, 128);
			this.tpResult.TabIndex = 0;
			this.tpResult.Text = "Result";
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.listViewJob);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel4.Location = new System.Drawing.Point(0, 0);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(764, 128);
			this.panel4.TabIndex = 0;
			// 
			// listViewJob
			// 
			this.listViewJob.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.columnSubject,
																						  this.columnInAll,
																						  this.columnAttachment,
																						  this.columnSize,
																						  this.columnFrom,
																						  this.columnPostTime});
			this.listViewJob.ContextMenu = this.cmScansList;
			this.listViewJob.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewJob.Location = new System.Drawing.Point(0, 0);
			this.listViewJob.Name = "listViewJob";
			this.listViewJob.Size = new System.Drawing.Size(764, 128);
			this.listViewJob.TabIndex = 7;
			this.listViewJob.View = System.Windows.Forms.View.Details;
			this.listViewJob.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listViewJob_MouseDown);
			this.listViewJob.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewJob_MouseUp);
			this.listViewJob.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewJob_ColumnClick);
			this.listViewJob.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listViewJob_MouseMove);
			this.listViewJob.SelectedIndexChanged += new System.EventHandler(this.listViewJob_SelectedIndexChanged);
			// 
			// columnSubject
			// 
			this.columnSubject.Text = "Subject";
			// 
			// columnInAll
			// 
			this.columnInAll.Text = "Parts";
			// 
			// columnAttachment
			// 
			this.columnAttachment.Text = "Attachment";
			// 
			// columnSize
			// 
			this.columnSize.Text = "Size";
			// 
			// columnFrom
			// 
			this.columnFrom.Text = "From";
			// 
			// columnPostTime
			// 
			this.columnPostTime.Text = "Posted";
			// 
			// cmScansList
			// 
			this.cmScansList.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.cmiScanListDownloadPost,
																						this.cmiScanListWatchPost,
																						this.menuItem12,
																						this.cmiViewMessage,
																						this.menuItem13,
																						this.cmiFilterByWord,
																						this.cmiShowNewOnly});
			this.cmScansList.Popup += new System.EventHandler(this.cmScansList_Popup);
			// 
			// cmiScanListDownloadPost
			// 
			this.cmiScanListDownloadPost.Index = 0;
			this.cmiScanListDownloadPost.Text = "Download Post";
			this.cmiScanListDownloadPost.Click += new System.EventHandler(this.cmiScanListDownloadPost_Click);
			// 
			// cmiScanListWatchPost
			// 
			this.cmiScanListWatchPost.Index = 1;
			this.cmiScanListWatchPost.Text = "Watch Post";
			this.cmiScanListWatchPost.Click += new System.EventHandler(this.cmiScanListWatchPost_Click);
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 2;
			this.menuItem12.Text = "-";
			// 
			// cmiViewMessage
			// 
			this.cmiViewMessage.Index = 3;
			this.cmiViewMessage.Text = "View Message";
			this.cmiViewMessage.Click += new System.EventHandler(this.cmiScanListViewMessage_Click);
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 4;
			this.menuItem13.Text = "-";
			// 
			// cmiFilterByWord
			// 
			this.cmiFilterByWord.Checked = true;
			this.cmiFilterByWord.Index = 5;
			this.cmiFilterByWord.Text = "Filter By Word";
			this.cmiFilterByWord.Click += new System.EventHandler(this.cmiFilterByWord_Click);
			// 
			// cmiShowNewOnly
			// 
			this.cmiShowNewOnly.Checked = true;
			this.cmiShowNewOnly.Index = 6;
			this.cmiShowNewOnly.Text = "Show New Only";
			this.cmiShowNewOnly.Click += new System.EventHandler(this.cmiShowNewOnly_Click);
			// 
			// tpMessage
			// 
			this.tpMessage.Controls.Add(this.panel8);
			this.tpMessage.Location = new System.Drawing.Point(4, 4);
			this.tpMessage.Name = "tpMessage";
			this.tpMessage.Size = new System.Drawing.Size(764, 128);
			this.tpMessage.TabIndex = 1;
			this.tpMessage.Text = "Message";
			// 
			// panel8
			// 
			this.panel8.Controls.Add(this.lvMessage);
			this.panel8.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel8.Location = new System.Drawing.Point(0, 0);
			this.panel8.Name = "panel8";
			this.panel8.Size = new System.Drawing.Size(764, 128);
			this.panel8.TabIndex = 0;
			// 
			// lvMessage
			// 
			this.lvMessage.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1});
			this.lvMessage.ContextMenu = this.cmMessage;
			this.lvMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvMessage.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvMessage.Location = new System.Drawing.Point(0, 0);
			this.lvMessage.Name = "lvMessage";
			this.lvMessage.Size = new System.Drawing.Size(764, 128);
			this.lvMessage.TabIndex = 0;
			this.lvMessage.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 2048;
			// 
			// cmMessage
			// 
			this.cmMessage.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.cmiMessageSaveAs,
																					  this.cmiMessageClear,
																					  this.menuItem11,
																					  this.cmiMessageClose});
			// 
			// cmiMessageSaveAs
			// 
			this.cmiMessageSaveAs.Index = 0;
			this.cmiMessageSaveAs.Text = "Save As ...";
			this.cmiMessageSaveAs.Click += new System.EventHandler(this.cmiMessageSaveAs_Click);
			// 
			// cmiMessageClear
			// 
			this.cmiMessageClear.Index = 1;
			this.cmiMessageClear.Text = "Clear";
			this.cmiMessageClear.Click += new System.EventHandler(this.cmiMessageClear_Click);
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 2;
			this.menuItem11.Text = "-";
			// 
			// cmiMessageClose
			// 
			this.cmiMessageClose.Index = 3;
			this.cmiMessageClose.Text = "Close";
			this.cmiMessageClose.Click += new System.EventHandler(this.cmiMessageClose_Click);
			// 
			// tpLog
			// 
			this.tpLog.Controls.Add(this.panel5);
			this.tpLog.Location = new System.Drawing.Point(4, 4);
			this.tpLog.Name = "tpLog";
			this.tpLog.Size = new System.Drawing.Size(764, 128);
			this.tpLog.TabIndex = 2;
			this.tpLog.Text = "Log";
			// 
			// panel5
			// 
			this.panel5.Controls.Add(this.panel7);
			this.panel5.Controls.Add(this.splitter3);
			this.panel5.Controls.Add(this.panel6);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel5.Location = new System.Drawing.Point(0, 0);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(764, 128);
			this.panel5.TabIndex = 0;
			// 
			// panel7
			// 
			this.panel7.Controls.Add(this.lbLog);
			this.panel7.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel7.Location = new System.Drawing.Point(0, 0);
			this.panel7.Name = "panel7";
			this.panel7.Size = new System.Drawing.Size(764, 55);
			this.panel7.TabIndex = 5;
			// 
			// lbLog
			// 
			this.lbLog.ContextMenu = this.cmLogView;
			this.lbLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbLog.HorizontalScrollbar = true;
			this.lbLog.ItemHeight = 16;
			this.lbLog.Location = new System.Drawing.Point(0, 0);
			this.lbLog.Name = "lbLog";
			this.lbLog.Size = new System.Drawing.Size(764, 55);
			this.lbLog.TabIndex = 2;
			// 
			// cmLogView
			// 
			this.cmLogView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.cmiLogViewCurrent,
																					   this.cmiLogViewClear,
																					   this.cmiLogViewSaveAs});
			// 
			// cmiLogViewCurrent
			// 
			this.cmiLogViewCurrent.Index = 0;
			this.cmiLogViewCurrent.Text = "Current";
			this.cmiLogViewCurrent.Click += new System.EventHandler(this.cmiLogViewCurrent_Click);
			// 
			// cmiLogViewClear
			// 
			this.cmiLogViewClear.Index = 1;
			this.cmiLogViewClear.Text = "Clear";
			this.cmiLogViewClear.Click += new System.EventHandler(this.cmiLogViewClear_Click);
			// 
			// cmiLogViewSaveAs
			// 
			this.cmiLogViewSaveAs.Index = 2;
			this.cmiLogViewSaveAs.Text = "Save As...";
			this.cmiLogViewSaveAs.Click += new System.EventHandler(this.cmiLogViewSaveAs_Click);
			// 
			// splitter3
			// 
			this.splitter3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter3.Location = new System.Drawing.Point(0, 55);
			this.splitter3.Name = "splitter3";
			this.splitter3.Size = new System.Drawing.Size(764, 1);
			this.splitter3.TabIndex = 4;
			this.splitter3.TabStop = false;
			// 
			// panel6
			// 
			this.panel6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel6.Controls.Add(this.groupBox3);
			this.panel6.Controls.Add(this.groupBox2);
			this.panel6.Controls.Add(this.groupBox4);
			this.panel6.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel6.Location = new System.Drawing.Point(0, 56);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(764, 72);
			this.panel6.TabIndex = 3;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.btnLogClear);
			this.groupBox3.Controls.Add(this.btnFolderSelect);
			this.groupBox3.Controls.Add(this.txtLogFileName);
			this.groupBox3.Controls.Add(this.cbxEnableHD);
			this.groupBox3.Location = new System.Drawing.Point(368, 8);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(392, 56);
			this.groupBox3.TabIndex = 2;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Log to HD";
			// 
			// btnLogClear
			// 
			this.btnLogClear.Location = new System.Drawing.Point(328, 24);
			this.btnLogClear.Name = "btnLogClear";
			this.btnLogClear.Size = new System.Drawing.Size(56, 24);
			this.btnLogClear.TabIndex = 4;
			this.btnLogClear.Text = "Clear";
			this.btnLogClear.Click += new System.EventHandler(this.btnLogClear_Click);
			// 
			// btnFolderSelect
			// 
			this.btnFolderSelect.Location = new System.Drawing.Point(288, 24);
			this.btnFolderSelect.Name = "btnFolderSelect";
			this.btnFolderSelect.Size = new System.Drawing.Size(24, 24);
			this.btnFolderSelect.TabIndex = 3;
			this.btnFolderSelect.Text = "...";
			this.btnFolderSelect.Click += new System.EventHandler(this.btnLogFolderSelect_Click);
			// 
			// txtLogFileName
			// 
			this.txtLogFileName.Location = new System.Drawing.Point(72, 24);
			this.txtLogFileName.Name = "txtLogFileName";
			this.txtLogFileName.Size = new System.Drawing.Size(208, 22);
			this.txtLogFileName.TabIndex = 2;
			this.txtLogFileName.Text = "txtLogFile";
			// 
			// cbxEnableHD
			// 
			this.cbxEnableHD.Location = new System.Drawing.Point(8, 24);
			this.cbxEnableHD.Name = "cbxEnableHD";
			this.cbxEnableHD.Size = new System.Drawing.Size(72, 22);
			this.cbxEnableHD.TabIndex = 1;
			this.cbxEnableHD.Text = "Enable";
			this.cbxEnableHD.CheckedChanged += new System.EventHandler(this.cbxEnableHD_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.cbxGeneralDetails);
			this.groupBox2.Controls.Add(this.cbxGeneralErrors);
			this.groupBox2.Location = new System.Drawing.Point(232, 8);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(144, 56);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "General Log";
			// 
			// cbxGeneralDetails
			// 
			this.cbxGeneralDetails.Location = new System.Drawing.Point(72, 24);
			this.cbxGeneralDetails.Name = "cbxGeneralDetails";
			this.cbxGeneralDetails.Size = new System.Drawing.Size(80, 22);
			this.cbxGeneralDetails.TabIndex = 3;
			this.cbxGeneralDetails.Text = "Details";
			this.cbxGeneralDetails.CheckedChanged += new System.EventHandler(this.cbxGeneralDetails_CheckedChanged);
			// 
			// cbxGeneralErrors
			// 
			this.cbxGeneralErrors.Location = new System.Drawing.Point(8, 24);
			this.cbxGeneralErrors.Name = "cbxGeneralErrors";
			this.cbxGeneralErrors.Size = new System.Drawing.Size(64, 22);
			this.cbxGeneralErrors.TabIndex = 1;
			this.cbxGeneralErrors.Text = "Errors";
			this.cbxGeneralErrors.CheckedChanged += new System.EventHandler(this.cbxGeneralErrors_CheckedChanged);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.cbxNntpDetails);
			this.groupBox4.Controls.Add(this.cbxNntpSession);
			this.groupBox4.Controls.Add(this.cbxNntpErrors);
			this.groupBox4.Location = new System.Drawing.Point(8, 8);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(232, 56);
			this.groupBox4.TabIndex = 0;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "NNTP Log";
			// 
			// cbxNntpDetails
			// 
			this.cbxNntpDetails.Location = new System.Drawing.Point(160, 24);
			this.cbxNntpDetails.Name = "cbxNntpDetails";
			this.cbxNntpDetails.Size = new System.Drawing.Size(80, 22);
			this.cbxNntpDetails.TabIndex = 2;
			this.cbxNntpDetails.Text = "Details";
			this.cbxNntpDetails.CheckedChanged += new System.EventHandler(this.cbxNntpDetails_CheckedChanged);
			// 
			// cbxNntpSession
			// 
			this.cbxNntpSession.Location = new System.Drawing.Point(80, 24);
			this.cbxNntpSession.Name = "cbxNntpSession";
			this.cbxNntpSession.Size = new System.Drawing.Size(80, 22);
			this.cbxNntpSession.TabIndex = 1;
			this.cbxNntpSession.Text = "Session";
			this.cbxNntpSession.CheckedChanged += new System.EventHandler(this.cbxNntpSession_CheckedChanged);
			// 
			// cbxNntpErrors
			// 
			this.cbxNntpErrors.Location = new System.Drawing.Point(8, 24);
			this.cbxNntpErrors.Name = "cbxNntpErrors";
			this.cbxNntpErrors.Size = new System.Drawing.Size(64, 22);
			this.cbxNntpErrors.TabIndex = 0;
			this.cbxNntpErrors.Text = "Errors";
			this.cbxNntpErrors.CheckedChanged += new System.EventHandler(this.cbxNntpErrors_CheckedChanged);
			// 
			// tpProgress
			// 
			this.tpProgress.Location = new System.Drawing.Point(4, 4);
			this.tpProgress.Name = "tpProgress";
			this.tpProgress.Size = new System.Drawing.Size(764, 128);
			this.tpProgress.TabIndex = 3;
			this.tpProgress.Text = "Progress";
			// 
			// splHorizontal
			// 
			this.splHorizontal.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splHorizontal.Location = new System.Drawing.Point(203, 157);
			this.splHorizontal.Name = "splHorizontal";
			this.splHorizontal.Size = new System.Drawing.Size(772, 1);
			this.splHorizontal.TabIndex = 5;
			this.splHorizontal.TabStop = false;
			// 
			// listViewPost
			// 
			this.listViewPost.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						   this.chSubject,
																						   this.chFileName,
																						   this.chPartsInAll,
																						   this.chSize,
																						   this.chFrom,
																						   this.chPostTime});
			this.listViewPost.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.listViewPost.Location = new System.Drawing.Point(203, 158);
			this.listViewPost.Name = "listViewPost";
			this.listViewPost.Size = new System.Drawing.Size(772, 120);
			this.listViewPost.TabIndex = 4;
			this.listViewPost.View = System.Windows.Forms.View.Details;
			this.listViewPost.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listViewPost_MouseDown);
			this.listViewPost.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewPost_MouseUp);
			this.listViewPost.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewPost_ColumnClick);
			this.listViewPost.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listViewPost_MouseMove);
			// 
			// chSubject
			// 
			this.chSubject.Text = "Subject";
			// 
			// chFileName
			// 
			this.chFileName.Text = "File Name";
			// 
			// chPartsInAll
			// 
			this.chPartsInAll.Text = "Parts In/All";
			// 
			// chSize
			// 
			this.chSize.Text = "Size";
			// 
			// chFrom
			// 
			this.chFrom.Text = "From";
			// 
			// chPostTime
			// 
			this.chPostTime.Text = "Post Time";
			// 
			// splVertical
			// 
			this.splVertical.Location = new System.Drawing.Point(200, 0);
			this.splVertical.Name = "splVertical";
			this.splVertical.Size = new System.Drawing.Size(3, 278);
			this.splVertical.TabIndex = 1;
			this.splVertical.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.tabControlMain);
			this.panel2.Controls.Add(this.splitter4);
			this.panel2.Controls.Add(this.panel3);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(200, 278);
			this.panel2.TabIndex = 0;
			// 
			// tabControlMain
			// 
			this.tabControlMain.Alignment = System.Windows.Forms.TabAlignment.Bottom;
			this.tabControlMain.Controls.Add(this.tbScans);
			this.tabControlMain.Controls.Add(this.tbPost);
			this.tabControlMain.Controls.Add(this.tabJobs);
			this.tabControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControlMain.Location = new System.Drawing.Point(0, 0);
			this.tabControlMain.Name = "tabControlMain";
			this.tabControlMain.SelectedIndex = 0;
			this.tabControlMain.Size = new System.Drawing.Size(200, 77);
			this.tabControlMain.TabIndex = 3;
			// 
			// tbScans
			// 
			this.tbScans.Controls.Add(this.trvScans);
			this.tbScans.Location = new System.Drawing.Point(4, 4);
			this.tbScans.Name = "tbScans";
			this.tbScans.Size = new System.Drawing.Size(192, 48);
			this.tbScans.TabIndex = 0;
			this.tbScans.Text = "Scan";
			// 
			// trvScans
			// 
			this.trvScans.CheckBoxes = true;
			this.trvScans.ContextMenu = this.cmScansPanel;
			this.trvScans.Dock = System.Windows.Forms.DockStyle.Fill;
			this.trvScans.FullRowSelect = true;
			this.trvScans.ImageIndex = -1;
			this.trvScans.Location = new System.Drawing.Point(0, 0);
			this.trvScans.Name = "trvScans";
			this.trvScans.SelectedImageIndex = -1;
			this.trvScans.ShowRootLines = false;
			this.trvScans.Size = new System.Drawing.Size(192, 48);
			this.trvScans.Sorted = true;
			this.trvScans.TabIndex = 0;
			this.trvScans.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.trvScans_AfterCheck);
			this.trvScans.MouseMove += new System.Windows.Forms.MouseEventHandler(this.trvScans_MouseMove);
			// 
			// cmScansPanel
			// 
			this.cmScansPanel.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.cmUpdateScans,
																						 this.cmReloadScans,
																						 this.menuItem9,
																						 this.cmShowResultsScans,
																						 this.cmReloadOfflineScans,
																						 this.menuItem10,
																						 this.menuItem14,
																						 this.cmRemoveScans});
			this.cmScansPanel.Popup += new System.EventHandler(this.cmScansPanel_Popup);
			// 
			// cmUpdateScans
			// 
			this.cmUpdateScans.Index = 0;
			this.cmUpdateScans.Text = "New Messages";
			this.cmUpdateScans.Click += new System.EventHandler(this.cmUpdateScans_Click);
			// 
			// cmReloadScans
			// 
			this.cmReloadScans.Index = 1;
			this.cmReloadScans.Text = "All Messages";
			this.cmReloadScans.Click += new System.EventHandler(this.cmReloadScans_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 2;
			this.menuItem9.Text = "-";
			// 
			// cmShowResultsScans
			// 
			this.cmShowResultsScans.Index = 3;
			this.cmShowResultsScans.Text = "Result only";
			this.cmShowResultsScans.Click += new System.EventHandler(this.cmShowResultsScans_Click);
			// 
			// cmReloadOfflineScans
			// 
			this.cmReloadOfflineScans.Index = 4;
			this.cmReloadOfflineScans.Text = "Cached Messages";
			this.cmReloadOfflineScans.Click += new System.EventHandler(this.cmReloadOfflineScans_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 5;
			this.menuItem10.Text = "-";
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 6;
			this.menuItem14.Text = "-";
			// 
			// cmRemoveScans
			// 
			this.cmRemoveScans.Index = 7;
			this.cmRemoveScans.Text = "Remove";
			this.cmRemoveScans.Click += new System.EventHandler(this.cmRemoveScans_Click);
			// 
			// tbPost
			// 
			this.tbPost.Controls.Add(this.trvPosts);
			this.tbPost.Location = new System.Drawing.Point(4, 4);
			this.tbPost.Name = "tbPost";
			this.tbPost.Size = new System.Drawing.Size(192, 48);
			this.tbPost.TabIndex = 1;
			this.tbPost.Text = "Post";
			// 
			// trvPosts
			// 
			this.trvPosts.AllowDrop = true;
			this.trvPosts.CheckBoxes = true;
			this.trvPosts.ContextMenu = this.cmPostsPanel;
			this.trvPosts.Dock = System.Windows.Forms.DockStyle.Fill;
			this.trvPosts.FullRowSelect = true;
			this.trvPosts.ImageIndex = -1;
			this.trvPosts.Location = new System.Drawing.Point(0, 0);
			this.trvPosts.Name = "trvPosts";
			this.trvPosts.SelectedImageIndex = -1;
			this.trvPosts.ShowLines = false;
			this.trvPosts.ShowPlusMinus = false;
			this.trvPosts.ShowRootLines = false;
			this.trvPosts.Size = new System.Drawing.Size(192, 48);
			this.trvPosts.Sorted = true;
			this.trvPosts.TabIndex = 0;
			this.trvPosts.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.trvPosts_AfterExpand);
			this.trvPosts.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.trvPosts_AfterCheck);
			this.trvPosts.DragOver += new System.Windows.Forms.DragEventHandler(this.trvPosts_DragOver);
			this.trvPosts.MouseMove += new System.Windows.Forms.MouseEventHandler(this.trvPosts_MouseMove);
			this.trvPosts.DragDrop += new System.Windows.Forms.DragEventHandler(this.trvPosts_DragDrop);
			// 
			// cmPostsPanel
			// 
			this.cmPostsPanel.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.cmiDownloadPost,
																						 this.menuItem17,
																						 this.cmiUpdatePost,
																						 this.cmiVerifyFilenames,
																						 this.cmiPost_CheckAvailability,
																						 this.menuItem20,
																						 this.cmi_Post_Open,
																						 this.menuItem15,
																						 this.cmiConfigurePost,
																						 this.menuItem16,
																						 this.cmiReset,
																						 this.cmiRemovePost,
																						 this.menuItem19,
																						 this.menuItem18,
																						 this.cmiRemoveAndCleanPost});
			this.cmPostsPanel.Popup += new System.EventHandler(this.cmPostsPanel_Popup);
			// 
			// cmiDownloadPost
			// 
			this.cmiDownloadPost.Index = 0;
			this.cmiDownloadPost.Text = "Download";
			this.cmiDownloadPost.Click += new System.EventHandler(this.cmiDownloadPost_Click);
			// 
			// menuItem17
			// 
			this.menuItem17.Index = 1;
			this.menuItem17.Text = "-";
			// 
			// cmiUpdatePost
			// 
			this.cmiUpdatePost.Index = 2;
			this.cmiUpdatePost.Text = "Update From Scan";
			this.cmiUpdatePost.Click += new System.EventHandler(this.cmiUpdatePost_Click);
			// 
			// cmiVerifyFilenames
			// 
			this.cmiVerifyFilenames.Index = 3;
			this.cmiVerifyFilenames.Text = "Verify Filenames";
			this.cmiVerifyFilenames.Click += new System.EventHandler(this.cmiVerifyPost_Click);
			// 
			// cmiPost_CheckAvailability
			// 
			this.cmiPost_CheckAvailability.Index = 4;
			this.cmiPost_CheckAvailability.Text = "Check availability";
			this.cmiPost_CheckAvailability.Click += new System.EventHandler(this.cmiPost_CheckAvailability_Click);
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 7;
			this.menuItem15.Text = "-";
			// 
			// cmiConfigurePost
			// 
			this.cmiConfigurePost.Index = 8;
			this.cmiConfigurePost.Text = "Configure";
			this.cmiConfigurePost.Click += new System.EventHandler(this.cmiConfigurePost_Click);
			// 
			// menuItem16
			// 
			this.menuItem16.Index = 9;
			this.menuItem16.Text = "-";
			// 
			// cmiReset
			// 
			this.cmiReset.Index = 10;
			this.cmiReset.Text = "Reset";
			this.cmiReset.Click += new System.EventHandler(this.cmiReset_Click);
			// 
			// cmiRemovePost
			// 
			this.cmiRemovePost.Index = 11;
			this.cmiRemovePost.Text = "Remove";
			this.cmiRemovePost.Click += new System.EventHandler(this.cmiRemovePost_Click);
			// 
			// menuItem18
			// 
			this.menuItem18.Index = 13;
			this.menuItem18.Text = "-";
			// 
			// cmiRemoveAndCleanPost
			// 
			this.cmiRemoveAndCleanPost.Index = 14;
			this.cmiRemoveAndCleanPost.Text = "Remove\'n  Clean";
			this.cmiRemoveAndCleanPost.Click += new System.EventHandler(this.cmiRemoveAndCleanPost_Click);
			// 
			// tabJobs
			// 
			this.tabJobs.Controls.Add(this.trvJobs);
			this.tabJobs.Controls.Add(this.splitter2);
			this.tabJobs.Location = new System.Drawing.Point(4, 4);
			this.tabJobs.Name = "tabJobs";
			this.tabJobs.Size = new System.Drawing.Size(192, 48);
			this.tabJobs.TabIndex = 2;
			this.tabJobs.Text = "Jobs";
			// 
			// trvJobs
			// 
			this.trvJobs.ContextMenu = this.cmJobsPanel;
			this.trvJobs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.trvJobs.FullRowSelect = true;
			this.trvJobs.ImageIndex = -1;
			this.trvJobs.Location = new System.Drawing.Point(0, 0);
			this.trvJobs.Name = "trvJobs";
			this.trvJobs.SelectedImageIndex = -1;
			this.trvJobs.ShowLines = false;
			this.trvJobs.ShowPlusMinus = false;
			this.trvJobs.ShowRootLines = false;
			this.trvJobs.Size = new System.Drawing.Size(192, 45);
			this.trvJobs.TabIndex = 2;
			this.trvJobs.MouseMove += new System.Windows.Forms.MouseEventHandler(this.trvJobs_MouseMove);
			// 
			// cmJobsPanel
			// 
			this.cmJobsPanel.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.cmiUpJob,
																						this.cmiDownJob,
																						this.cmiRemoveJob,
																						this.cmiClearList});
			this.cmJobsPanel.Popup += new System.EventHandler(this.cmJobsPanel_Popup);
			// 
			// cmiUpJob
			// 
			this.cmiUpJob.Index = 0;
			this.cmiUpJob.Text = "move job Up";
			this.cmiUpJob.Click += new System.EventHandler(this.cmiUpJob_Click);
			// 
			// cmiDownJob
			// 
			this.cmiDownJob.Index = 1;
			this.cmiDownJob.Text = "move job Down";
			this.cmiDownJob.Click += new System.EventHandler(this.cmiDownJob_Click);
			// 
			// cmiRemoveJob
			// 
			this.cmiRemoveJob.Index = 2;
			this.cmiRemoveJob.Text = "Remove job";
			this.cmiRemoveJob.Click += new System.EventHandler(this.cmiRemoveJob_Click);
			// 
			// cmiClearList
			// 
			this.cmiClearList.Index = 3;
			this.cmiClearList.Text = "Clear job list";
			this.cmiClearList.Click += new System.EventHandler(this.cmiClearList_Click);
			// 
			// splitter2
			// 
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter2.Location = new System.Drawing.Point(0, 45);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(192, 3);
			this.splitter2.TabIndex = 1;
			this.splitter2.TabStop = false;
			// 
			// splitter4
			// 
			this.splitter4.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter4.Location = new System.Drawing.Point(0, 77);
			this.splitter4.Name = "splitter4";
			this.splitter4.Size = new System.Drawing.Size(200, 1);
			this.splitter4.TabIndex = 1;
			this.splitter4.TabStop = false;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.groupBox1);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel3.Location = new System.Drawing.Point(0, 78);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(200, 200);
			this.panel3.TabIndex = 0;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.groupBox1.Controls.Add(this.cbxNewUpdated);
			this.groupBox1.Controls.Add(this.btnFilter);
			this.groupBox1.Controls.Add(this.txtFilterSize);
			this.groupBox1.Controls.Add(this.rbLess);
			this.groupBox1.Controls.Add(this.rbMore);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.nmUDPartsMax);
			this.groupBox1.Controls.Add(this.nmUDPartsMin);
			this.groupBox1.Controls.Add(this.cbxJobWordFilter);
			this.groupBox1.Controls.Add(this.lblName);
			this.groupBox1.Controls.Add(this.lblWhen);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(200, 200);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Scan Info";
			// 
			// cbxNewUpdated
			// 
			this.cbxNewUpdated.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbxNewUpdated.Location = new System.Drawing.Point(8, 113);
			this.cbxNewUpdated.Name = "cbxNewUpdated";
			this.cbxNewUpdated.Size = new System.Drawing.Size(184, 21);
			this.cbxNewUpdated.TabIndex = 23;
			this.cbxNewUpdated.Text = "show new / updated only";
			this.cbxNewUpdated.CheckedChanged += new System.EventHandler(this.cbxNewUpdated_CheckedChanged);
			// 
			// btnFilter
			// 
			this.btnFilter.Location = new System.Drawing.Point(8, 80);
			this.btnFilter.Name = "btnFilter";
			this.btnFilter.Size = new System.Drawing.Size(80, 24);
			this.btnFilter.TabIndex = 21;
			this.btnFilter.Text = "Filter On";
			this.btnFilter.Click += new System.EventHandler(this.btnFilter_Click);
			// 
			// txtFilterSize
			// 
			this.txtFilterSize.Location = new System.Drawing.Point(80, 166);
			this.txtFilterSize.Name = "txtFilterSize";
			this.txtFilterSize.Size = new System.Drawing.Size(80, 22);
			this.txtFilterSize.TabIndex = 20;
			this.txtFilterSize.Text = "";
			// 
			// rbLess
			// 
			this.rbLess.Location = new System.Drawing.Point(48, 166);
			this.rbLess.Name = "rbLess";
			this.rbLess.Size = new System.Drawing.Size(24, 22);
			this.rbLess.TabIndex = 18;
			this.rbLess.Text = "<  ";
			this.rbLess.Click += new System.EventHandler(this.rbLess_Click);
			// 
			// rbMore
			// 
			this.rbMore.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.rbMore.Location = new System.Drawing.Point(168, 166);
			this.rbMore.Name = "rbMore";
			this.rbMore.Size = new System.Drawing.Size(24, 22);
			this.rbMore.TabIndex = 17;
			this.rbMore.Text = ">";
			this.rbMore.Click += new System.EventHandler(this.rbMore_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 166);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 22);
			this.label2.TabIndex = 16;
			this.label2.Text = "Size";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(120, 140);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(32, 23);
			this.label1.TabIndex = 15;
			this.label1.Text = "max";
			// 
			// nmUDPartsMax
			// 
			this.nmUDPartsMax.Location = new System.Drawing.Point(152, 140);
			this.nmUDPartsMax.Name = "nmUDPartsMax";
			this.nmUDPartsMax.Size = new System.Drawing.Size(40, 22);
			this.nmUDPartsMax.TabIndex = 14;
			// 
			// nmUDPartsMin
			// 
			this.nmUDPartsMin.Location = new System.Drawing.Point(80, 140);
			this.nmUDPartsMin.Name = "nmUDPartsMin";
			this.nmUDPartsMin.Size = new System.Drawing.Size(40, 22);
			this.nmUDPartsMin.TabIndex = 13;
			// 
			// cbxJobWordFilter
			// 
			this.cbxJobWordFilter.Location = new System.Drawing.Point(88, 80);
			this.cbxJobWordFilter.Name = "cbxJobWordFilter";
			this.cbxJobWordFilter.Size = new System.Drawing.Size(104, 24);
			this.cbxJobWordFilter.TabIndex = 12;
			this.cbxJobWordFilter.SelectedIndexChanged += new System.EventHandler(this.cbxJobWordFilter_SelectedIndexChanged);
			// 
			// lblName
			// 
			this.lblName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblName.Location = new System.Drawing.Point(24, 16);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(160, 24);
			this.lblName.TabIndex = 10;
			this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblWhen
			// 
			this.lblWhen.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblWhen.Location = new System.Drawing.Point(24, 48);
			this.lblWhen.Name = "lblWhen";
			this.lblWhen.Size = new System.Drawing.Size(160, 25);
			this.lblWhen.TabIndex = 8;
			this.lblWhen.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 139);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 22);
			this.label3.TabIndex = 2;
			this.label3.Text = "Parts min";
			// 
			// scanProgressPanel
			// 
			this.scanProgressPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scanProgressPanel.Location = new System.Drawing.Point(0, 0);
			this.scanProgressPanel.Name = "scanProgressPanel";
			this.scanProgressPanel.Size = new System.Drawing.Size(636, 94);
			this.scanProgressPanel.TabIndex = 0;
			// 
			// postDownloadProgressPanel
			// 
			this.postDownloadProgressPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.postDownloadProgressPanel.Location = new System.Drawing.Point(0, 0);
			this.postDownloadProgressPanel.Name = "postDownloadProgressPanel";
			this.postDownloadProgressPanel.Size = new System.Drawing.Size(636, 94);
			this.postDownloadProgressPanel.TabIndex = 1;
			// 
			// menuItem19
			// 
			this.menuItem19.Index = 12;
			this.menuItem19.Text = "-";
			// 
			// menuItem20
			// 
			this.menuItem20.Index = 5;
			this.menuItem20.Text = "-";
			// 
			// cmi_Post_Open
			// 
			this.cmi_Post_Open.Index = 6;
			this.cmi_Post_Open.Text = "Open";
			this.cmi_Post_Open.Click += new System.EventHandler(this.cmi_Post_Open_Click);
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(975, 333);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.statusBarMain);
			this.Controls.Add(this.toolBarMain);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "MainForm";
			this.Text = "PostCatcher";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.Closed += new System.EventHandler(this.MainForm_Closed);
			this.VisibleChanged += new System.EventHandler(this.MainForm_VisibleChanged);
			((System.ComponentModel.ISupportInitialize)(this.sbpJob)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpTElapsed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpOps)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpMessage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpBandwidth)).EndInit();
			this.panel1.ResumeLayout(false);
			this.tabControlResult.ResumeLayout(false);
			this.tpResult.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.tpMessage.ResumeLayout(false);
			this.panel8.ResumeLayout(false);
			this.tpLog.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.panel7.ResumeLayout(false);
			this.panel6.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.tabControlMain.ResumeLayout(false);
			this.tbScans.ResumeLayout(false);
			this.tbPost.ResumeLayout(false);
			this.tabJobs.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nmUDPartsMax)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nmUDPartsMin)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
