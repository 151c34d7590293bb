/*
 * Holds the main window's program entry, its startup and shutdown, and its menu, toolbar and
 * context-menu commands. Startup runs the first time the window becomes visible. It creates
 * ./config and ./pool, loads the global settings, loads the group lists on a background thread,
 * routes log events to the form, starts every server, and then fills the scan and post trees from
 * the .job and .post files. The command handlers read tree nodes whose Tag holds a Scan, a
 * PostWatch or a cFullMessage. They queue work through add_job with a requested state, then call
 * start_next_job. Removal handlers delete files only when is_inside_folder places them under the
 * watch's store path.
 */
namespace cPostWatcher {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Threading;
	using System.Diagnostics;
	using System.IO;

	using Internet.NNTP.Client;
	using BririVik;



	public partial class MainForm : System.Windows.Forms.Form
	{

		/// <summary>
		/// The message loop runs in a single-threaded apartment, as Windows Forms needs for its
		/// COM-based features such as the clipboard and drag and drop.
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			try
			{
				System.Windows.Forms.Application.Run(new MainForm(args));
			}
			catch(Exception e)
			{
				// An exception that escapes Application.Run ends the program after only a trace
				// line; nothing is shown to the user.
				Trace.WriteLine("Exception in Main : " + e.Message + "\nStack : " + e.StackTrace.ToString());
			}
		}

		/// <summary>
		/// Sets and then clears bits in _log_level, maps the resulting GUI levels onto cServer
		/// log-mask bits, and gives that mask to every server's log. The global log gets the mapped
		/// bits OR'd with the raw level bits. Example: with NntpError and GeneralError set, each
		/// server's mask is NNTP_ERROR | QUERY_ERROR.
		/// </summary>
		public void setLogLevel(int set_flag, int clear_flag) {
			_log_level |= set_flag;
			// Clearing happens after setting, so a flag passed in both arguments ends up cleared.
			_log_level &= ~clear_flag;
			int flags=0; 
			if( (_log_level & (int)Globals.LogLevel.NntpError) > 0)
				flags |= (int)cServer.LOG_MASK.NNTP_ERROR;
			if( (_log_level & (int)Globals.LogLevel.NntpSession) > 0)
				flags |= (int)cServer.LOG_MASK.NNTP_SESSION;
			if( (_log_level & (int)Globals.LogLevel.NntpDetails) > 0)
				flags |= (int)cServer.LOG_MASK.NNTP_DETAIL;
			if( (_log_level & (int)Globals.LogLevel.GeneralError) > 0)
				flags |= (int)cServer.LOG_MASK.QUERY_ERROR;
			if( (_log_level & (int)Globals.LogLevel.GeneralDetails) > 0)
				flags |= (int)cServer.LOG_MASK.QUERY_DETAIL;

			// Only the servers present at the time of the call receive the mask.
			for(int i=0; i<Globals.servers.Count; i++) {
				((cServer)Globals.servers.GetByIndex(i)).log().mask = (uint)flags;			
			}
			// The global mask also carries the raw _log_level bits on top of the mapped cServer
			// bits.
			Globals.log.mask=(uint)(flags | _log_level);	
		}

		/// <summary>
		/// Rebuilds the scan tree from every file in ./config whose path contains ".job". Files for
		/// which Scan.Load returns null are skipped. Each scan becomes a root node tagged with its
		/// Scan, and show_scan_tree builds the node's children.
		/// </summary>
		public void load_jobs() {
			Scan s;

			string[] files = Directory.GetFiles( "./config" );			

			trvScans.Nodes.Clear();
			trvScans.BeginUpdate();
			// Sorting is turned off while nodes are added and back on at the end, so the tree
			// sorts once.
			trvScans.Sorted=false;
			
			for(int i=0; i<files.Length; i++) {
				
				if( files[i].IndexOf(".job")<0 )
					continue;

				s = Scan.Load(files[i]);
				if(s==null)
					continue;

				TreeNode tn = new TreeNode(s.name);
				tn.Tag = s;
				trvScans.Nodes.Add(tn);
				show_scan_tree(s, tn, true);
			}		
				

			trvScans.Sorted=true;
			trvScans.EndUpdate();
		}

		/// <summary>
		/// Rebuilds the post tree from every ./config file whose path contains ".post". Each watch
		/// that loads becomes a checked or unchecked root node, tagged with its PostWatch.
		/// </summary>
		private void load_posts() {
			PostWatch pw;

			string[] files = Directory.GetFiles( "./config" );

			trvPosts.BeginUpdate();
			trvPosts.Sorted=false;
			trvPosts.Nodes.Clear();

			for(int i=0; i<files.Length; i++) {
				
				if( files[i].IndexOf(".post")<0 )
					continue;

				pw = PostWatch.Load(files[i]);
				if(pw==null) 
					continue;
			
				// Every loaded watch shares the single global server table.
				pw.servers=Globals.servers;
				
				TreeNode tn=new TreeNode( pw.name );
				tn.Tag=pw;
				// The placeholder child gives the node an expand box before any file nodes exist.
				tn.Nodes.Add("Dummy Node");

				trvPosts.Nodes.Add(tn);
				tn.Checked = pw.download;

				// The node is highlighted when the post's time is later than the watch's previous
				// update time.
				if( pw.previous_update_time.Ticks < pw.post.post_time.Ticks )
					tn.BackColor=Color.LightBlue;
				tn.Text=pw.name;
			}

			trvPosts.Sorted=true;
			trvPosts.EndUpdate();			
		}

		/// <summary>
		/// Subscribes the form to the global log, then loads the GUI settings. When cGUICfg.Load
		/// returns null, a default cGUICfg is used instead, and the settings are applied before the
		/// window is shown.
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e) {
			Globals.log._event_log += new eventHandlerLog(this.formLogEventHandler);
			this.config = cGUICfg.Load();

			if(this.config==null)
				this.config = new cGUICfg();

			restore_gui_config();

			this.listViewPost.Hide();
		}

		/// <summary>
		/// Runs on _loading_thread. It loads every server's group list, then compares each pair of
		/// servers (i &lt; j). When the later server has a group under an earlier server's group
		/// name, it assigns the earlier name string to it, so both groups hold the same string
		/// instance.
		/// </summary>
		private void threadrun_startup_load() {

			foreach(cServer server in Globals.servers.Values)
				GroupList.Load(server);

			for(int i=0; i<Globals.servers.Count; i++) {
				cServer s= (cServer)Globals.servers.GetByIndex(i);
				for(int j=i+1; j<Globals.servers.Count; j++) {
					cServer n= (cServer)Globals.servers.GetByIndex(j);
					foreach(cGroup ng in s.groups_table().Values) {
						cGroup no;

						no= (cGroup)n.groups_table()[ng.name];
						if(no!=null)
							no.name=ng.name;
					}
				}
			}
			// The field is cleared when loading ends, and it is written from this background
			// thread.
			_loading_thread = null;
		}

		private void MainForm_VisibleChanged(object sender, System.EventArgs e) {
			// The body runs only once; later show and hide events return here.
			if(!visible_first_time)
				return;

			visible_first_time=false;
			// Directory.GetFiles in load_jobs and load_posts throws when ./config is missing, so
			// the folder is created first.
			if(!Directory.Exists("./config"))
				Directory.CreateDirectory("./config");

			if(!Directory.Exists("./pool"))
				Directory.CreateDirectory("./pool");

			Globals.Load();
			Globals.config = this.config; // one copy of the settings: the dialogs edit and save the same
			// The group lists load in the background, and the rest of this method does not wait
			// for that thread.
			_loading_thread = new Thread(new ThreadStart(this.threadrun_startup_load));
			_loading_thread.Start();

			this.txtLogFileName.Text = _logfile_name;
			
			this.cbxNntpErrors.Checked=true;
			this.cbxGeneralErrors.Checked=true;

			// The log, progress and message tabs start removed; the View menu and the toolbar add
			// the first two back.
			this.miViewLog.Checked=false;
			this.tbbViewLog.Pushed=false;
			tabControlResult.TabPages.Remove(this.tpLog);

			this.miViewProgress.Checked=false;
			this.tbbViewProgress.Pushed=false;
			tabControlResult.TabPages.Remove(this.tpProgress);

			tabControlResult.TabPages.Remove(this.tpMessage);

			// Error-level logging is on at startup for NNTP and general messages, matching the two
			// check boxes above.
			setLogLevel((int)MessageLevelNames.NNTP_error, 0);
			setLogLevel((int)MessageLevelNames.General_error, 0);
			
			// Both progress bars are placed inside the status bar, and statusBarMain_Resize is
			// called directly below to position them.
			pBarExOpsProgress.Parent = statusBarMain;
			pBarExOpsProgress.Name = "OpsProgressBar";
			pBarExOpsProgress.ShowProgressText = false;
			pBarExOpsProgress.Smooth = true;
			pBarExOpsProgress.Enable3DBorder = true;
			pBarExOpsProgress.Border3D = Border3DStyle.SunkenOuter;
			pBarExOpsProgress.Value=0;
			pBarExOpsProgress.BorderColor = SystemColors.Control;
			pBarExOpsProgress.BackgroundColor = SystemColors.Control;
			pBarExOpsProgress.ForegroundColor = Color.LightBlue;

			pBarExJobProgress.Parent = statusBarMain;
			pBarExJobProgress.Name = "JobProgressBar";
			pBarExJobProgress.ShowProgressText = false;
			pBarExJobProgress.Smooth = true;
			pBarExJobProgress.Enable3DBorder = true;
			pBarExJobProgress.Border3D = Border3DStyle.SunkenOuter;
			pBarExJobProgress.Value=0;
			pBarExJobProgress.BorderColor = SystemColors.Control;
			pBarExJobProgress.BackgroundColor = SystemColors.Control;
			pBarExJobProgress.ForegroundColor = Color.LightBlue;

			statusBarMain_Resize(null,null);

			// Each server's log is routed to the form, and its pool path is set, before start is
			// called on it.
			for(int i=0; i<Globals.servers.Count; i++) {
				cServer server = (cServer)Globals.servers.GetByIndex(i);
				server.log()._event_log += new eventHandlerLog(this.formLogEventHandler);
				server.pool_path="./pool/";

				show_progress_job(server.name, 0);
				sbpOps.Text="Loading Groups...";
				server.start();				
			}
			show_progress_job("", 0);
			// Scans and posts are read only after every server has been started.
			sbpOps.Text="Loading Scans...";
			load_jobs();
			sbpOps.Text="Loading Posts...";
			load_posts();
			sbpOps.Text="";


			// Calls bandwidth_update every second, starting one second from now, on a thread-pool
			// thread rather than the UI thread.
			bandwidth_timer = new System.Threading.Timer( new TimerCallback(bandwidth_update), this, 1000, 1000);
		}

		private void MainForm_Closed(object sender, System.EventArgs e) {

			Dispose(true);
			Application.Exit();
		}

		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Settings are saved first, then the running job and every server are stopped, and
			// last the bandwidth timer is disposed so that no more callbacks are queued.
			save_gui_config();

			if(current_job!=null)
				current_job.job.abort();

			// log lines of the stopping threads must not reach the closing window
			Globals.log._event_log -= new eventHandlerLog(this.formLogEventHandler);
			// Unsubscribing with a new delegate works because delegate equality compares the
			// target and the method.
			for(int i=0; i<Globals.servers.Count; i++) {
				((cServer)Globals.servers.GetByIndex(i)).log()._event_log -= new eventHandlerLog(this.formLogEventHandler);
				((cServer)Globals.servers.GetByIndex(i)).abort(true,0);
			}

			bandwidth_timer.Dispose();
			bandwidth_timer = null;
		}


		#region framework generated code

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

		#endregion

		/// <summary>
		/// Wraps a post in a new PostWatch. Every message is marked wanted, and both timestamps are
		/// set to now. The watch stores to the default download path, with "/" plus the watch name
		/// appended when the config asks for it.
		/// </summary>
		private PostWatch create_postwatch(cPost post) {
			PostWatch pw = new PostWatch(post);
			pw.servers = Globals.servers;

			foreach(cFullMessage fm in pw.post.message_table.Values)
				fm.setWanted(true);

			pw.updated_time = System.DateTime.Now;
			// With equal timestamps, load_posts highlights this watch only if the post time is
			// later than its creation time.
			pw.previous_update_time = pw.updated_time;

			pw.store_path = config.default_download_path;
			if(this.config.add_postname_to_download_path)
				pw.store_path += "/" + pw.name;

			// Backslashes become slashes, then one pass collapses doubled slashes. Example:
			// "D:\dl\" + "/x" becomes "D:/dl//x", which becomes "D:/dl/x".
			pw.store_path = pw.store_path.Replace('\\','/').Replace("//","/");

			make_wanted_list(pw.post.message_table);

			return pw;			
		}

		private void toolBarMain_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e) {
			// Dispatches on the button's image index, so reordering the toolbar images changes
			// which command each button runs. Index 6 does nothing.
			switch(e.Button.ImageIndex) {
				case 0: 
					miRunUpdate_Click(null, null);
					break;
				case 1: 
					miFullUpdate_Click(null, null);
					break;
				case 2: 
					miLoadResultOnly_Click(null, null);
					break;
				case 3:
					miFullLoad_Click(null, null);
					break;
				case 4: 
					miWatchPost_Click(null, null);
					break;
				case 5: 
					miUpdatePostMain_Click(null, null);
					break;
				case 6:
					break;
				case 7: 
					miDownloadPostMain_Click(null, null);
					break;
				case 8: 
					miStop_Click(null, null);
					break;
				case 9: 
					// For a toggle button, Pushed already holds the new state: pushed means pause
					// and released means resume.
					if(e.Button.Pushed)
						miPause_Click(null, null);
					else 
						miResume_Click(null, null);
					break;
				case 10: 
					// Resume also releases the pause button, so its look matches the state.
					if(this.tbbPause.Pushed)
						this.tbbPause.Pushed=false;
					miResume_Click(null, null);
					break;
				case 11: 
					// The menu check is set opposite to the button because miViewLog_Click flips
					// it. A pushed button gives Checked false, and the handler then shows the tab
					// and sets both the check and the button on.
					if(e.Button.Pushed)
						miViewLog.Checked=false;
					else
						miViewLog.Checked=true;

					miViewLog_Click(null, null);
					break;
				case 12:
				{
					if(e.Button.Pushed)
						miViewProgress.Checked=false;
					else
						miViewProgress.Checked=true;
	
					miViewProgress_Click(null, null);
					break;
				}

			}
		}
#region menu shits		
		private void miExit_Click(object sender, System.EventArgs e) {
			this.Close();
		}

		/// <summary>
		/// Deletes a file in ./pool when the first ".result" in its path sits at its very end.
		/// Paths without ".result" give -1 and are kept.
		/// </summary>
		private void miPurgeAllRecords_Click(object sender, System.EventArgs e) {
			string[] files = Directory.GetFiles( "./pool" );
			
			for(int i=0; i<files.Length; i++) {
				if(files[i].IndexOf(".result") != files[i].Length-".result".Length)
					continue;

				File.Delete( files[i] );
			}
		}

		/// <summary>
		/// Queues a network update for every checked scan that is not already in jobs_list, then
		/// starts the next job. The Contains test and add_job happen under the jobs_list lock
		/// together.
		/// </summary>
		private void miRunUpdate_Click(object sender, System.EventArgs e) {
			Scan s;
				
			lock(this.trvScans.Nodes) {
				for(int i=0; i<trvScans.Nodes.Count; i++) {
					if(!trvScans.Nodes[i].Checked)
						continue;

					s=(Scan)this.trvScans.Nodes[i].Tag;
					lock(jobs_list) {
						if(jobs_list.Contains(s))
							continue;

						add_job(s, (int)Scan.State.RequestNetUpdate);
					}
				}
			}	
			this.start_next_job();
		}

		/// <summary>
		/// Works like miRunUpdate_Click but requests a full network reload.
		/// </summary>
		private void miFullUpdate_Click(object sender, System.EventArgs e) {
			Scan s;
				
			lock(this.trvScans.Nodes) {
				for(int i=0; i<trvScans.Nodes.Count; i++) {
					if(!trvScans.Nodes[i].Checked)
						continue;

					s=(Scan)this.trvScans.Nodes[i].Tag;

					lock(jobs_list) {
						if(jobs_list.Contains(s))
							continue;

						add_job(s, (int)Scan.State.RequestNetReload);
					}
				}
			}		
			this.start_next_job();
		}

		/// <summary>
		/// Shows the stored results of the selected scan. When no tagged node is selected, it uses
		/// the first checked root scan instead. It calls lite_load directly and updates the filter
		/// button and the result view only when that call succeeds.
		/// </summary>
		private void miLoadResultOnly_Click(object sender, System.EventArgs e) {
			TreeNode tn=trvScans.SelectedNode;

			if(tn==null || tn.Tag==null) {
				for(int i=0; i<trvScans.Nodes.Count; i++) {
					if(!trvScans.Nodes[i].Checked)
						continue;

					tn = trvScans.Nodes[i];
					break;
				}
			}

			if(tn==null || tn.Tag==null)
				return;

			Scan s=(Scan)tn.Tag;

			if(s.lite_load()) {
				this.btnFilter.Text="Filter On";
				show_job_result(s, false);				
			}			
		}

		/// <summary>
		/// Queues a full load for the selected scan unless it is already queued; start_next_job
		/// runs even when nothing was added.
		/// </summary>
		private void miFullLoad_Click(object sender, System.EventArgs e) {

			if(this.trvScans.SelectedNode==null || this.trvScans.SelectedNode.Tag==null)
				return;

			Scan s = (Scan)this.trvScans.SelectedNode.Tag;
			if(s==null)
				return;
			
			lock(jobs_list) {
				if(!jobs_list.Contains(s))
					add_job(s, (int)Scan.State.RequestFullLoad);
			}		
			this.start_next_job();
		}

		/// <summary>
		/// Builds a new watch from the job-list selection. With nothing selected, it uses the post
		/// shown in listViewPost. The new root node is selected, and the settings dialog opens for
		/// it.
		/// </summary>
		private void miWatchPost_Click(object sender, System.EventArgs e) {

			cPost lp=null;
			cPostItem pi=null;

			if(this.listViewJob.SelectedItems.Count>0) {
				pi = (cPostItem)this.listViewJob.SelectedItems[0].Tag;
				if(pi!=null)
					lp = pi.post;
			} else {
				lp = (cPost)this.listViewPost.Tag;
			}

			if(lp==null)
				return;

			cPost p = new cPost(lp);

			// Starts at 1 because item 0 built p; a message id that is already present keeps the
			// first post's message.
			for(int j=1; j<listViewJob.SelectedItems.Count; j++) {
				lp = ((cPostItem)this.listViewJob.SelectedItems[j].Tag).post;
				if(lp==null)
					continue;

				foreach(cFullMessage fm in lp.message_table.Values)
					if(!p.message_table.ContainsKey(fm.id))
						p.message_table.Add(fm.id, fm);
			}			

			PostWatch pw = create_postwatch(p);

			TreeNode tn = new TreeNode( pw.name );
			tn.Tag = pw;
			trvPosts.Nodes.Add(tn);
			this.trvPosts.SelectedNode = tn;

			// miPostConfig_Click acts on the selected node, which is the one just added.
			miPostConfig_Click(null, null);
		}

		private void cmiUpdatePost_Click(object sender, System.EventArgs e) {

			// Only root nodes carry a PostWatch, so child nodes are rejected by the Parent check.
			if( this.trvPosts.SelectedNode==null
				|| trvPosts.SelectedNode.Tag==null
				|| trvPosts.SelectedNode.Parent!=null )
				return;

			add_job((PostWatch)this.trvPosts.SelectedNode.Tag, (int)PostWatch.State.RequestWatch);
			start_next_job();
		}

		/// <summary>
		/// Queues a download for every checked root post. Only when none is checked does it fall
		/// back to the selected root node. The count includes checked nodes without a Tag, so such
		/// a node still suppresses the fallback.
		/// </summary>
		private void miDownloadPostMain_Click(object sender, System.EventArgs e) {

			int count=0;

			for(int i=0; i<this.trvPosts.Nodes.Count; i++) {
				if(!this.trvPosts.Nodes[i].Checked)
					continue;

				count++;

				if(this.trvPosts.Nodes[i].Tag==null)
					continue;

				PostWatch pw = (PostWatch)this.trvPosts.Nodes[i].Tag;
				add_job(pw, (int)PostWatch.State.RequestDownload);
			}

			if(count<=0) {
				if( this.trvPosts.SelectedNode==null
					|| trvPosts.SelectedNode.Tag==null
					|| trvPosts.SelectedNode.Parent!=null )
					return;

				PostWatch pw = (PostWatch)this.trvPosts.SelectedNode.Tag;
				add_job(pw, (int)PostWatch.State.RequestDownload);
			}

			start_next_job();		
		}

		private void miStop_Click(object sender, System.EventArgs e) {
			if(current_job!=null) 
				current_job.job.abort();
			this.tbbPause.Pushed=false;
		}

		private void miPause_Click(object sender, System.EventArgs e) {
			if(current_job!=null) 
				current_job.job.pause();
		}

		private void miResume_Click(object sender, System.EventArgs e) {
			if(current_job!=null) 
				current_job.job.resume();
		}

		/// <summary>
		/// Uses the same checked-or-selected rule as miDownloadPostMain_Click, but requests a watch
		/// update.
		/// </summary>
		private void miUpdatePostMain_Click(object sender, System.EventArgs e) {

			
			int count=0;

			for(int i=0; i<this.trvPosts.Nodes.Count; i++) {
				if(!this.trvPosts.Nodes[i].Checked)
					continue;

				count++;

				if(this.trvPosts.Nodes[i].Tag==null)
					continue;

				PostWatch pw = (PostWatch)this.trvPosts.Nodes[i].Tag;
				add_job(pw, (int)PostWatch.State.RequestWatch);
			}

			if(count<=0) {
				if( this.trvPosts.SelectedNode==null
					|| trvPosts.SelectedNode.Tag==null
					|| trvPosts.SelectedNode.Parent!=null )
					return;

				PostWatch pw = (PostWatch)this.trvPosts.SelectedNode.Tag;
				add_job(pw, (int)PostWatch.State.RequestWatch);

			}
			start_next_job();			
		}

		/// <summary>
		/// Uses the same checked-or-selected rule, but requests a file-name check.
		/// </summary>
		private void miVerifyPostMain_Click(object sender, System.EventArgs e) {

			int count=0;

			for(int i=0; i<this.trvPosts.Nodes.Count; i++) {
				if(!this.trvPosts.Nodes[i].Checked)
					continue;

				count++;

				if(this.trvPosts.Nodes[i].Tag==null)
					continue;

				PostWatch pw = (PostWatch)this.trvPosts.Nodes[i].Tag;
				add_job(pw, (int)PostWatch.State.RequestFilenameCheck);
			}

			if(count<=0) {
				if( this.trvPosts.SelectedNode==null
					|| trvPosts.SelectedNode.Tag==null
					|| trvPosts.SelectedNode.Parent!=null )
					return;

				PostWatch pw = (PostWatch)this.trvPosts.SelectedNode.Tag;
				add_job(pw, (int)PostWatch.State.RequestFilenameCheck);
			}

			start_next_job();			
		}

		/// <summary>
		/// Uses the same checked-or-selected rule, but requests an availability check.
		/// </summary>
		private void miCheckAvailabilityMain_Click(object sender, System.EventArgs e) {

			int count=0;

			for(int i=0; i<this.trvPosts.Nodes.Count; i++) {
				if(!this.trvPosts.Nodes[i].Checked)
					continue;

				count++;

				if(this.trvPosts.Nodes[i].Tag==null)
					continue;

				PostWatch pw = (PostWatch)this.trvPosts.Nodes[i].Tag;
				add_job(pw, (int)PostWatch.State.RequestVerification);
			}

			if(count<=0) {
				if( this.trvPosts.SelectedNode==null
					|| trvPosts.SelectedNode.Tag==null
					|| trvPosts.SelectedNode.Parent!=null )
					return;

				PostWatch pw = (PostWatch)this.trvPosts.SelectedNode.Tag;
				add_job(pw, (int)PostWatch.State.RequestVerification);
			}

			start_next_job();			
		}

		/// <summary>
		/// Toggles the log tab and keeps the menu check and the toolbar button in step; exceptions
		/// from the tab collection are only traced.
		/// </summary>
		private void miViewLog_Click(object sender, System.EventArgs e) {


			try {
				if(this.miViewLog.Checked) {
					this.miViewLog.Checked=false;
					this.tbbViewLog.Pushed=false;
					this.tabControlResult.TabPages.Remove(this.tpLog);
				} else {
					this.miViewLog.Checked=true;
					this.tbbViewLog.Pushed=true;
					this.tabControlResult.TabPages.Add(this.tpLog);
					this.tabControlResult.SelectedTab = this.tpLog;
				}
			} catch(Exception ex) {
				Trace.WriteLine("Exception : " + ex.Message + " : " + ex.StackTrace.ToString());
			}
		}

		private void miViewProgress_Click(object sender, System.EventArgs e) {
			if(this.miViewProgress.Checked) {
				this.miViewProgress.Checked=false;
				this.tbbViewProgress.Pushed=false;
				// TabPages.Contains guards both directions, so the tab is never added twice or
				// removed when absent.
				if(this.tabControlResult.TabPages.Contains(this.tpProgress)) {
					this.tabControlResult.TabPages.Remove(this.tpProgress);
					return;
				}
			} else {
				this.miViewProgress.Checked=true;
				this.tbbViewProgress.Pushed=true;
				if(!this.tabControlResult.TabPages.Contains(this.tpProgress))
					this.tabControlResult.TabPages.Add(this.tpProgress);

				this.tabControlResult.SelectedTab = this.tpProgress;
				// drawn now: a paused job sends no updates
				if(current_job!=null && current_job.job is Scan)
					this.scanProgressPanel.ScanUpdatedDataHandler(current_job.job, EventArgs.Empty);
			}
		}

		private void miServers_Click(object sender, System.EventArgs e) {
			frmServers f = new frmServers();
			f.ShowDialog(this);
			f.Dispose();
			// Once the modal servers dialog returns, show_scan_tree rebuilds every scan's subtree.
			foreach(TreeNode tn in this.trvScans.Nodes) {
				show_scan_tree((Scan)tn.Tag, tn, true);
			}
		}

		private void miJobs_Click(object sender, System.EventArgs e) {
			JobConfigForm jcf = new JobConfigForm(this, Globals.servers);
			
			// The job editor is modeless, and load_controls runs only after the editor is shown
			// and painted.
			jcf.Show(); jcf.Refresh();
			jcf.load_controls();
		}

		private void miPostConfig_Click(object sender, System.EventArgs e) {
			if( this.trvPosts.SelectedNode==null
				|| trvPosts.SelectedNode.Tag==null
				|| trvPosts.SelectedNode.Parent!=null )
				return;

			PostWatch pw = (PostWatch)this.trvPosts.SelectedNode.Tag;

			frmPostConfig f= new frmPostConfig(pw);
			f.servers=Globals.servers;

			f.ShowDialog();
			f.Dispose();

			// Once the modal dialog closes, the watch's node is redrawn.
			show_post_watch(pw, false);							
		}

		private void miGeneralMain_Click(object sender, System.EventArgs e) {
			frmGeneralConfig f;

			f = new frmGeneralConfig(this.config);
			f.ShowDialog();
			f.Dispose();
			// The settings are saved whatever the dialog result was.
			this.config.Save();										

		}

		private void miAbout_Click(object sender, System.EventArgs e) {
			AboutDialog f = new AboutDialog();
			f.ShowDialog(this);
			f.Dispose();
		}
#endregion		
		/// <summary>
		/// Selects the node under the mouse when the menu opens, so the menu commands act on that
		/// node. The update, reload and show-results items are enabled only for root nodes.
		/// </summary>
		private void cmScansPanel_Popup(object sender, System.EventArgs e) {
			if(this.cmScansPanel==null)
				return;

			TreeNode a = this.trvScans.GetNodeAt(this.trvScans.PointToClient(Control.MousePosition));

			if(a==null)
				return;

			this.trvScans.SelectedNode = a;

			if(a.Parent!=null) {
				this.cmUpdateScans.Enabled=false;
				this.cmReloadScans.Enabled=false;
				this.cmReloadOfflineScans.Enabled=false;
				this.cmShowResultsScans.Enabled=false;
			} else {
				this.cmUpdateScans.Enabled=true;
				this.cmReloadScans.Enabled=true;
				this.cmReloadOfflineScans.Enabled=true;
				this.cmShowResultsScans.Enabled=true;
			}
		}

		private void cmUpdateScans_Click(object sender, System.EventArgs e) {
			if(this.trvScans.SelectedNode==null
				|| this.trvScans.SelectedNode.Tag==null)
				return;

			// The popup enables this command only on root nodes, whose Tag is the Scan.
			add_job((Scan)this.trvScans.SelectedNode.Tag, (int)Scan.State.RequestNetUpdate);
			this.start_next_job();
		}

		private void cmReloadScans_Click(object sender, System.EventArgs e) {
			if(this.trvScans.SelectedNode==null
				|| this.trvScans.SelectedNode.Tag==null)
				return;

			add_job((Scan)this.trvScans.SelectedNode.Tag, (int)Scan.State.RequestNetReload);
			this.start_next_job();		
		}

		private void cmShowResultsScans_Click(object sender, System.EventArgs e) {
			this.miLoadResultOnly_Click(null, null);
		}

		private void cmReloadOfflineScans_Click(object sender, System.EventArgs e) {
			if(this.trvScans.SelectedNode==null
				|| this.trvScans.SelectedNode.Tag==null)
				return;

			add_job((Scan)this.trvScans.SelectedNode.Tag, (int)Scan.State.RequestFullLoad);
			this.start_next_job();
		}

		/// <summary>
		/// What is removed depends on depth. A root removes the node and deletes the scan's .job
		/// file. A child removes its key from the scan's root items, and a grandchild removes its
		/// key from its parent's items; both of these then save the scan. Deeper nodes are left
		/// alone.
		/// </summary>
		private void cmRemoveScans_Click(object sender, System.EventArgs e) {			

			if(this.trvScans.SelectedNode==null
				|| this.trvScans.SelectedNode.Tag==null)
				return;

			Scan s;
			TreeNode tn = trvScans.SelectedNode;

			if(tn.Parent==null) {
				trvScans.Nodes.Remove(tn);
				s=(Scan)tn.Tag;
				if(s!=null && File.Exists("./config/" + s.name + ".job"))
					File.Delete("./config/" + s.name + ".job");

				return;
			} 

			if(tn.Parent.Parent==null) {
				s = (Scan)(tn.Parent.Tag);
				s.root.items().Remove(((cSortedTreeNode)(tn.Tag)).key);
				tn.Parent.Nodes.Remove(tn);
				s.Save();
				return;
			}

			if(tn.Parent.Parent.Parent==null) {
				s = (Scan)(tn.Parent.Parent.Tag);
				((cSortedTreeNode)(tn.Parent.Tag)).items().Remove(((cSortedTreeNode)(tn.Tag)).key);
				tn.Parent.Nodes.Remove(tn);
				s.Save();
				return;
			}
		}

		private void cmiDownloadPost_Click(object sender, System.EventArgs e) {
			
			if( this.trvPosts.SelectedNode==null
				|| trvPosts.SelectedNode.Tag==null
				|| trvPosts.SelectedNode.Parent!=null )
				return;

			add_job((PostWatch)this.trvPosts.SelectedNode.Tag, (int)PostWatch.State.RequestDownload);
			start_next_job();		
		}

		private void cmiVerifyPost_Click(object sender, System.EventArgs e) {
			
			if( this.trvPosts.SelectedNode==null
				|| trvPosts.SelectedNode.Parent!=null
				|| (PostWatch)this.trvPosts.SelectedNode.Tag==null )
				return;

			add_job((PostWatch)this.trvPosts.SelectedNode.Tag, (int)PostWatch.State.RequestFilenameCheck);
			start_next_job();		
		}

		private void cmiPost_CheckAvailability_Click(object sender, System.EventArgs e) {
			
			if( this.trvPosts.SelectedNode==null
				|| trvPosts.SelectedNode.Parent!=null
				|| (PostWatch)this.trvPosts.SelectedNode.Tag==null )
				return;

			add_job((PostWatch)this.trvPosts.SelectedNode.Tag, (int)PostWatch.State.RequestVerification);
			start_next_job();		
		}

		private void cmiConfigurePost_Click(object sender, System.EventArgs e) {

			this.miPostConfig_Click(null, null);
		}

		/// <summary>
		/// A root node deletes the watch's .post file and ignores any failure. A file node hides
		/// its message in the parent watch and saves the watch. Downloaded files stay on disk.
		/// </summary>
		private void cmiRemovePost_Click(object sender, System.EventArgs e) {

			if(this.trvPosts.SelectedNode==null) {
				return;
			}

			PostWatch pw;
			cFullMessage file_watch = null;

			if(this.trvPosts.SelectedNode.Parent==null)
				pw = (PostWatch)this.trvPosts.SelectedNode.Tag;
			else {
				pw = (PostWatch)this.trvPosts.SelectedNode.Parent.Tag;
				file_watch = (cFullMessage)this.trvPosts.SelectedNode.Tag;
			}

			if(file_watch==null)
				try {
					File.Delete("./config/" + pw.name + ".post");
				} catch {
				}
			else {
				pw.hide_message(file_watch.id);
				pw.Save();
			}

			this.trvPosts.SelectedNode.Remove();
		}

		/// <summary>
		/// Works like cmiRemovePost_Click but also deletes downloaded data, counting every failure
		/// in fail. A watch whose store path differs from the default download path has its whole
		/// folder deleted recursively. Otherwise only each message's attachment and .temp folder
		/// are removed.
		/// </summary>
		private void cmiRemoveAndCleanPost_Click(object sender, System.EventArgs e) {

			if(this.trvPosts.SelectedNode==null) {
				return;
			}

			PostWatch pw;
			cFullMessage file_watch = null;

			if(this.trvPosts.SelectedNode.Parent==null)
				pw = (PostWatch)this.trvPosts.SelectedNode.Tag;
			else {
				pw = (PostWatch)this.trvPosts.SelectedNode.Parent.Tag;
				file_watch = (cFullMessage)this.trvPosts.SelectedNode.Tag;
			}

			int fail=0;

			if(file_watch==null) {
				try {
					File.Delete("./config/" + pw.name + ".post");
				} catch {
				}

				if(pw.store_path.CompareTo(config.default_download_path)!=0) {
					try {
						if(Directory.Exists(pw.store_path))
							Directory.Delete(pw.store_path, true);
					} catch {
						fail++;
					}
				} else {				
					foreach(cFullMessage fm in pw.post.message_table.Values) {
					    string s=pw.store_path + "/" + fm.attachment_name;
						// An attachment name that resolves outside the store path fails
						// is_inside_folder, and the file is not deleted.
						if(File.Exists(s) && s.CompareTo(config.default_download_path)!=0 && is_inside_folder(pw.store_path, s)) {
							try {
								File.Delete(s);
							} catch {								
								fail++;
							}
						}

						s=pw.store_path + "/" + fm.GetIdString() + ".temp/";
						if(Directory.Exists(s) && is_inside_folder(pw.store_path, s)) {
							try {
								Directory.Delete(s,true);
							} catch {
								fail++;
							}
							// This runs after the recursive delete, so .enc files are still
							// present only if that delete failed; they are then removed one by
							// one.
							foreach(cMessageID mi in fm.message_table().Values) {
								s=pw.store_path + "/" + fm.GetIdString() + ".temp/" + mi.id + ".enc";
								if(File.Exists(s) && is_inside_folder(pw.store_path, s)) {
									try {
										File.Delete(s);
									} catch {								
										fail++;
									}
								}
								
							}
						}
					}
				}
			} else {
				pw.hide_message(file_watch.id);
				pw.Save();
				string s;

				// A path outside the store path counts as a failure instead of being deleted.
				s=pw.store_path + "/" + file_watch.attachment_name;
				if(is_inside_folder(pw.store_path, s)) {
					try {
						File.Delete(s);
					} catch {								
						fail++;
					}
				} else
					fail++;

				s=pw.store_path + "/" + file_watch.id + ".temp";
				if(is_inside_folder(pw.store_path, s)) {
					try {
						if(Directory.Exists(s)) Directory.Delete(s,true);
					} catch {								
						fail++;
					}
				} else
					fail++;
									
			}

			this.trvPosts.SelectedNode.Remove();

			show_progress_job(pw.name, 0);
			this.sbpOps.Text="Remove & Clean";
			
			// This overwrites the text set just above, so only the final result is shown.
			this.sbpOps.Text = (fail>0)? "Error happend while cleaning files" : "Done";
		}

		/// <summary>
		/// A root node resets the whole watch and redraws it. A file node resets only that message
		/// in its parent watch and redraws the file's node.
		/// </summary>
		private void cmiReset_Click(object sender, System.EventArgs e) {
			if(this.trvPosts.SelectedNode==null) {
				return;
			}

			PostWatch pw;

			if(this.trvPosts.SelectedNode.Parent==null) {
				pw = (PostWatch)this.trvPosts.SelectedNode.Tag;
				pw.reset();
				show_post_watch(pw, true);
				return;
			}

			pw = (PostWatch)this.trvPosts.SelectedNode.Parent.Tag;
			pw.reset((cFullMessage)this.trvPosts.SelectedNode.Tag);
			show_file_watch((cFullMessage)this.trvPosts.SelectedNode.Tag, pw, false);
		}

		/// <summary>
		/// Resolves both paths to full form and tests a case-insensitive prefix against the folder
		/// plus one separator. The separator stops "D:\dl" from matching "D:\dl2\x". An empty or
		/// null folder means the current directory. Example: folder "D:/dl" and path "D:/dl/../x"
		/// give the root "D:\dl\" and the full path "D:\x", so the result is false. The folder
		/// itself also gives false. Any exception yields false.
		/// </summary>
		private static bool is_inside_folder(string folder, string path) {
			try {
				string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
				return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
			} catch {
				return false;
			}
		}

		/// <summary>
		/// A root node opens its store folder in Explorer. A file node launches the assembled
		/// attachment with its associated program if the file exists inside the store path.
		/// Anything else beeps, and exceptions are only traced.
		/// </summary>
		private void cmi_Post_Open_Click(object sender, System.EventArgs e) {

			if(this.trvPosts.SelectedNode==null
				|| this.trvPosts.SelectedNode.Tag==null) {
				System.Media.SystemSounds.Beep.Play();
				return;
			}

			try {
				PostWatch pw;

				if(this.trvPosts.SelectedNode.Parent==null) {
					pw=(PostWatch)this.trvPosts.SelectedNode.Tag;
				} else {
					pw=(PostWatch)this.trvPosts.SelectedNode.Parent.Tag;
				}

				// Slashes become backslashes for Explorer's command line and for the file path
				// built below.
				string path = pw.store_path.Replace("/","\\");
				if(this.trvPosts.SelectedNode.Tag is PostWatch && Directory.Exists(path)) {
					Process.Start("explorer", "\"" + path + "\"");
				} else if(this.trvPosts.SelectedNode.Tag is cFullMessage) {
					cFullMessage fm = (cFullMessage)(this.trvPosts.SelectedNode.Tag);
					path = path + "\\" + fm.attachment_name;
					if(fm.IsAssembled() && File.Exists(path) && is_inside_folder(pw.store_path, path)) {
						Process myProcess = new Process();
						myProcess.StartInfo.FileName = path;
						myProcess.Start();
					} else
						System.Media.SystemSounds.Beep.Play();
				} else
					System.Media.SystemSounds.Beep.Play();

			} catch(Exception e1) {
				Trace.WriteLine("Exception : " + e1.Message + "\nStack: " + e1.StackTrace.ToString());
			}
		}
	}
}
