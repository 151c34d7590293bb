/*
 * Declares the main window's state and builds it in a fixed order: the field initializers run
 * first, then InitializeComponent, then init. The fields cover the menus, toolbar, tree views,
 * list views, status bar panels, log file and queue, job list, bandwidth samples, drag and tooltip
 * tracking, and the comparer-driven sorters for the two list views. Both constructors build the
 * form the same way. The one taking arguments also stores the command line after init has run.
 * init sets the log defaults, creates the shared job list and log queue, and wires a sorter to
 * each list view.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ClientEngine;

namespace cPostWatcher
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ToolBar toolBarMain;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Splitter splitter4;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.MenuItem miServers;
		private System.Windows.Forms.MenuItem menuItemExit;

		/// <summary>
		/// The standard designer container for components that need disposing together with the
		/// form.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuItem miJobs;
		private System.Windows.Forms.MenuItem miRunUpdate;

		#region other stuff not to bel disturbed
		private int _log_level;
		/// <summary>
		/// A plain pass-through to _log_level with no range check, so any int is accepted and kept
		/// as given.
		/// </summary>
		public int log_level
		{
			get { return _log_level; }
			set { _log_level = value; }
		}

		/// <summary>
		/// Created in init as a synchronized wrapper, so each single call locks the list; a foreach
		/// over it is still not protected by that wrapper.
		/// </summary>
		private System.Collections.ArrayList jobs_list;
		
		/// <summary>
		/// Both progress bars are created as field initializers, so they exist before
		/// InitializeComponent and init run.
		/// </summary>
		UtilityLibrary.WinControls.ProgressBarEx pBarExJobProgress = new UtilityLibrary.WinControls.ProgressBarEx();
		UtilityLibrary.WinControls.ProgressBarEx pBarExOpsProgress = new UtilityLibrary.WinControls.ProgressBarEx();

		private System.Windows.Forms.StatusBar statusBarMain;
		private System.Windows.Forms.StatusBarPanel sbpJob;
		private System.Windows.Forms.StatusBarPanel sbpMessage;
		private System.Windows.Forms.MenuItem miViewLog;
		private System.Windows.Forms.ListView listViewPost;
		private System.Windows.Forms.ColumnHeader chSubject;
		private System.Windows.Forms.ColumnHeader chFileName;
		private System.Windows.Forms.ColumnHeader chPartsInAll;
		private System.Windows.Forms.ColumnHeader chSize;
		private System.Windows.Forms.ColumnHeader chFrom;
		private System.Windows.Forms.ColumnHeader chPostTime;
		private System.Windows.Forms.Label lblWhen;
		private System.Windows.Forms.ToolBarButton tbbUpdate;
		private System.Windows.Forms.ToolBarButton tbbNetReload;
		private System.Windows.Forms.ToolBarButton tbbLiteLoad;
		private System.Windows.Forms.ToolBarButton tbbFullLoad;
		private System.Windows.Forms.ImageList ilMainToolBar;
		private System.Windows.Forms.MenuItem miLoadResultOnly;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.RadioButton rbLess;
		private System.Windows.Forms.ComboBox cbxJobWordFilter;
		private System.Windows.Forms.RadioButton rbMore;
		private System.Windows.Forms.TextBox txtFilterSize;
		private System.Windows.Forms.NumericUpDown nmUDPartsMax;
		private System.Windows.Forms.NumericUpDown nmUDPartsMin;
		private CP.Windows.Forms.ShellFolderBrowser folderBrowserLogPath;
		private System.Windows.Forms.MenuItem miFullLoad;
		private System.Windows.Forms.MenuItem miPurgeAllRecords;
		private System.Windows.Forms.Button btnFilter;
		private System.Windows.Forms.ToolBarButton tbbSeparator1;
		private System.Windows.Forms.ToolBarButton tbbSeparator2;
		private System.Windows.Forms.MenuItem miAbout;
		private System.Windows.Forms.Splitter splHorizontal;
		private System.Windows.Forms.Splitter splVertical;
		private System.Windows.Forms.CheckBox cbxNewUpdated;
		private System.Windows.Forms.TabPage tbScans;
		private System.Windows.Forms.TabPage tbPost;
		private System.Windows.Forms.MenuItem miWatchPost;
		private System.Windows.Forms.MenuItem miPostConfig;
		private System.Windows.Forms.TreeView trvPosts;
		private System.Windows.Forms.MenuItem cmiDownloadPost;
		private System.Windows.Forms.MenuItem miDownloadPostMain;
		private System.Windows.Forms.ToolBarButton tbbAddPost;
		private System.Windows.Forms.ToolBarButton tbbSeparator3;
		private System.Windows.Forms.ToolBarButton tbbWatchSelectedPost;
		private System.Windows.Forms.ToolBarButton tbbSeparator5;
		private System.Windows.Forms.ToolBarButton tbbDownloadSelectedPost;
		private System.Windows.Forms.ToolBarButton tbbStop;
		private System.Windows.Forms.ToolBarButton tbbSeparator6;
		private System.Windows.Forms.ToolBarButton tbbSeparator7;
		private System.Windows.Forms.ToolBarButton tbbPause;
		private System.Windows.Forms.ToolBarButton tbbResume;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem miStop;
		private System.Windows.Forms.MenuItem miPause;
		private System.Windows.Forms.MenuItem miResume;
		private System.Windows.Forms.ToolBarButton tbbSeparator8;
		private System.Windows.Forms.ToolBarButton tbbSeparator4;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem miUpdatePostMain;
		private System.Windows.Forms.TabPage tabJobs;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.TreeView trvJobs;
		private System.Windows.Forms.ContextMenu cmJobsPanel;
		private System.Windows.Forms.MenuItem cmiUpJob;
		private System.Windows.Forms.MenuItem cmiDownJob;
		private System.Windows.Forms.MenuItem cmiRemoveJob;
		private System.Windows.Forms.MenuItem cmiClearList;
		private System.Windows.Forms.TreeView trvScans;
		private System.Windows.Forms.ContextMenu cmScansPanel;
		private System.Windows.Forms.MenuItem cmUpdateScans;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem cmReloadScans;
		private System.Windows.Forms.MenuItem cmShowResultsScans;
		private System.Windows.Forms.MenuItem cmReloadOfflineScans;
		private System.Windows.Forms.MenuItem cmRemoveScans;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem miGeneralMain;
		private System.Windows.Forms.ContextMenu cmScansList;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem cmiFilterByWord;
		private System.Windows.Forms.MenuItem cmiShowNewOnly;
		private System.Windows.Forms.MenuItem miFullUpdate;
		private System.Windows.Forms.MenuItem miVerifyPostMain;

		/// <summary>
		/// Starts as an empty list at construction, before any constructor body runs.
		/// </summary>
		private System.Collections.ArrayList average_bandwidth = new System.Collections.ArrayList();
		private System.Windows.Forms.StatusBarPanel sbpTElapsed;
		private System.Windows.Forms.TabControl tabControlMain;
		private System.Windows.Forms.TabControl tabControlResult;
		private System.Windows.Forms.TabPage tpResult;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.ListView listViewJob;
		private System.Windows.Forms.ColumnHeader columnSubject;
		private System.Windows.Forms.ColumnHeader columnInAll;
		private System.Windows.Forms.ColumnHeader columnAttachment;
		private System.Windows.Forms.ColumnHeader columnSize;
		private System.Windows.Forms.ColumnHeader columnFrom;
		private System.Windows.Forms.ColumnHeader columnPostTime;
		private System.Windows.Forms.TabPage tpMessage;
		private System.Windows.Forms.TabPage tpLog;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Button btnLogClear;
		private System.Windows.Forms.Button btnFolderSelect;
		private System.Windows.Forms.TextBox txtLogFileName;
		private System.Windows.Forms.CheckBox cbxEnableHD;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox cbxGeneralDetails;
		private System.Windows.Forms.CheckBox cbxGeneralErrors;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.CheckBox cbxNntpDetails;
		private System.Windows.Forms.CheckBox cbxNntpSession;
		private System.Windows.Forms.CheckBox cbxNntpErrors;
		private System.Windows.Forms.Splitter splitter3;
		private System.Windows.Forms.Panel panel7;
		private System.Windows.Forms.ListBox lbLog;
		private System.Windows.Forms.Panel panel8;
		private System.Windows.Forms.StatusBarPanel sbpBandwidth;
		/// <summary>
		/// A System.Threading.Timer raises its callback on a thread-pool thread, not on the form's
		/// UI thread.
		/// </summary>
		private System.Threading.Timer bandwidth_timer;
		private System.Windows.Forms.ToolBarButton tbbViewLog;
		private System.Windows.Forms.MenuItem cmiViewMessage;
		private System.Windows.Forms.ListView lvMessage;
		private System.Windows.Forms.ContextMenu cmMessage;
		private System.Windows.Forms.MenuItem cmiMessageSaveAs;
		private System.Windows.Forms.MenuItem cmiMessageClear;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem cmiMessageClose;
		private System.Windows.Forms.ContextMenu cmLogView;
		private System.Windows.Forms.MenuItem cmiLogViewClear;
		private System.Windows.Forms.MenuItem cmiLogViewSaveAs;
		private System.Windows.Forms.StatusBarPanel sbpOps;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ContextMenu cmPostsPanel;
		private System.Windows.Forms.MenuItem cmiUpdatePost;
		private System.Windows.Forms.MenuItem cmiConfigurePost;
		private System.Windows.Forms.MenuItem cmiReset;
		private System.Windows.Forms.MenuItem cmiRemovePost;
		private System.Windows.Forms.MenuItem cmiRemoveAndCleanPost;
		private System.Windows.Forms.MenuItem cmiScanListDownloadPost;
		private System.Windows.Forms.MenuItem cmiScanListWatchPost;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem menuItem16;
		private System.Windows.Forms.ToolBarButton tbbSeparator9;
		private System.Windows.Forms.MenuItem miViewProgress;
		private System.Windows.Forms.TabPage tpProgress;
		private System.Windows.Forms.ToolBarButton tbbViewProgress;
		private ScanProgressPanel scanProgressPanel;
		private PostDownloadProgressPanel postDownloadProgressPanel;
		private System.Windows.Forms.MenuItem cmiLogViewCurrent;
		/// <summary>
		/// Starts as null, meaning no list item is currently marked as the drag source.
		/// </summary>
		private System.Windows.Forms.ListViewItem listViewItemUnderMouseToDrag = null;
		private System.Windows.Forms.MenuItem cmiVerifyFilenames;
		private System.Windows.Forms.MenuItem cmiPost_CheckAvailability;
		private System.Windows.Forms.MenuItem menuItem18;
		private System.Windows.Forms.MenuItem miCheckAvailabilityMain;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.MenuItem menuItem19;
		private System.Windows.Forms.MenuItem menuItem20;
		private System.Windows.Forms.MenuItem cmi_Post_Open;
		/// <summary>
		/// Assigned in init; each one holds the listview it sorts together with one comparer type
		/// per position.
		/// </summary>
		private ListViewSort sort_listViewJob;
		private ListViewSort sort_listViewPost;
		/// <summary>
		/// A bool field already defaults to false, so init sets it to true explicitly.
		/// </summary>
		private bool visible_first_time;
		/// <summary>
		/// A Rectangle field defaults to an empty rectangle at the origin until code assigns it.
		/// </summary>
		private Rectangle dragSizeBox;
		/// <summary>
		/// Only a bare file name with no folder, set in init.
		/// </summary>
		private string _logfile_name;
		/// <summary>
		/// The stream and writer both start as null in init; nothing shown here opens them.
		/// </summary>
		private FileStream _log_filestream;
		private StreamWriter _log_textwriter;
		/// <summary>
		/// Set to 2048 in init.
		/// </summary>
		private int _log_max_size;

		/// <summary>
		/// Explicitly null at construction.
		/// </summary>
		private cPostItem ensure_visible_scan_post_top = null;
		Thread _loading_thread;
		/// <summary>
		/// Starts as null.
		/// </summary>
		private JobRequest current_job = null;
		/// <summary>
		/// Created in init with an initial capacity of 1024; a Queue grows past that as items are
		/// added and does not drop the oldest.
		/// </summary>
		Queue log_queue;
		/// <summary>
		/// Set only by the constructor that takes args, so it stays null when the parameterless
		/// constructor is used.
		/// </summary>
		string[] _command_line;
		#endregion
		/// <summary>
		/// Each ToolTip is declared beside a ListViewItem or TreeNode field for the list or tree it
		/// belongs to.
		/// </summary>
		private System.Windows.Forms.ToolTip jobListToolTip;
		private System.Windows.Forms.ListViewItem jobListTipsItem;
		private System.Windows.Forms.ToolTip postListToolTip;
		private System.Windows.Forms.ListViewItem postListTipsItem;
		private System.Windows.Forms.ToolTip postwatchToolTip;
		private System.Windows.Forms.TreeNode postwatchTipsNode;
		private System.Windows.Forms.ToolTip scansToolTip;
		private System.Windows.Forms.TreeNode scansTipsNode;
		private System.Windows.Forms.ToolTip jobsToolTip;
		private System.Windows.Forms.TreeNode jobsTipsNode;

		/// <summary>
		/// Public, and not assigned anywhere in the code shown here.
		/// </summary>
		public cGUICfg config;

		/// <summary>
		/// InitializeComponent must come before init, because init passes listViewJob and
		/// listViewPost to ListViewSort and the designer method is what creates those controls.
		/// </summary>
		public MainForm(string[] args)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			init();
			// Stored after init, so nothing that init does can read the arguments.
			_command_line = args;
		}

		/// <summary>
		/// Builds the form in the same order as the other constructor but leaves _command_line
		/// unset, so it stays null.
		/// </summary>
		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			init();
		}

		/// <summary>
		/// Called by both constructors once the controls exist; it resets the log settings and
		/// creates the shared collections and the list sorters.
		/// </summary>
		private void init()
		{
			_logfile_name = "postcatcher.log";
			_log_filestream = null;
			_log_textwriter = null;
			// Only this value is set here.
			_log_max_size = 2048;
			// Setting it to true marks the form as not yet shown.
			visible_first_time = true;

			// The list is wrapped so that callers on different threads can add or remove jobs one
			// call at a time; the wrapper and the inner list are the same data.
			jobs_list = ArrayList.Synchronized(new ArrayList());
			log_queue = new Queue(1024);

			// The sorter is handed the job listview itself, so this must run after
			// InitializeComponent has created it.
			sort_listViewJob = new ListViewSort(listViewJob);
			// Six comparer types, read by position. Positions 1 and 3 compare as integers and
			// position 5 as a date; 0, 2 and 4 compare as text.
			sort_listViewJob.comparers = new Type[] {
														typeof(ListViewTextSort), 
														typeof(ListViewIntegerSort),
														typeof(ListViewTextSort),
														typeof(ListViewIntegerSort),
														typeof(ListViewTextSort),
														typeof(ListViewDateSort),
													};

			sort_listViewPost = new ListViewSort(listViewPost);
			// Also six entries, read by position. Here only position 3 is an integer comparer and
			// position 5 a date; positions 0, 1, 2 and 4 compare as text.
			sort_listViewPost.comparers = new Type[] {
														typeof(ListViewTextSort), 
														typeof(ListViewTextSort),
														typeof(ListViewTextSort),
														typeof(ListViewIntegerSort),
														typeof(ListViewTextSort),
														typeof(ListViewDateSort),
													};

		}

		/// <summary>
		/// A field initializer cannot refer to instance members, so show_post_watch_static must be
		/// static. The instance is built before any constructor body runs, and there is one per
		/// form.
		/// </summary>
		private ShowPostWatch showPostWatch = new ShowPostWatch(show_post_watch_static);
	}
}
