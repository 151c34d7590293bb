/*
 * Shows live progress of a PostWatch download job inside a WinForms control.
 * PostUpdatedDataHandler receives update events and throttles them. It stores the sender in
 * watcher and queues GuiUpdate onto the UI thread. GuiUpdate brings two ProgressTreeViews in line
 * with the job: a server tree (server, then "Connections", then one node per connection) and an
 * alphabetical list of wanted files. It then totals the file bytes to fill the done/total label,
 * the remaining-time label and the overall bar. Nodes are tied to model objects by reference
 * through their Tag, so repeated updates adjust existing nodes instead of adding copies.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

using ApprenticeControls;
using ApprenticeLibrary.General;
using Internet.NNTP.Client;
using UtilityLibrary.WinControls;


namespace cPostWatcher
{
	public class PostDownloadProgressPanel : UserControl
	{
		/// <summary>
		/// Takes the panel as an argument so the static GuiUpdateStatic can be the target and reach
		/// the instance.
		/// </summary>
		public delegate void GuiUpdateDelegate( PostDownloadProgressPanel panel );

		private System.Windows.Forms.Panel mainPanel;
		private System.Windows.Forms.Panel panelWantedList;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panelPostMain;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Panel panelServers;
		private ProgressTreeView treeViewServer;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Splitter splitter6;
		private ProgressTreeView treeViewFiles;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter3;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Splitter splitter4;
		private System.Windows.Forms.Label lbFinishTime;
		private System.Windows.Forms.Label lblPostName;
		private System.Windows.Forms.Panel pnlFilesView;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panelDownloadProgressBar;
		/// <summary>
		/// Created here rather than in InitializeComponent; the constructor gives it a parent, and
		/// only panelDownloadProgressBar_Resize sets its bounds.
		/// </summary>
		ProgressBarEx pBarExDownloadProgress = new ProgressBarEx();
		private System.Windows.Forms.Label lbBytesDoneDo;
		/// <summary>
		/// Built once and reused by every BeginInvoke call.
		/// </summary>
		GuiUpdateDelegate guiUpdate = new GuiUpdateDelegate(GuiUpdateStatic);
		/// <summary>
		/// Time of the last accepted update; the throttle measures from here, starting at
		/// construction.
		/// </summary>
		DateTime _GuiUpdateTime = DateTime.Now;
		/// <summary>
		/// Last PostWatch that raised an accepted update; set on the event's thread and read by
		/// GuiUpdate on the UI thread.
		/// </summary>
		PostWatch watcher = null;

		public PostDownloadProgressPanel()
		{
			InitializeComponent();

			// Must follow InitializeComponent, because panelDownloadProgressBar does not exist
			// before it.
			pBarExDownloadProgress.Parent = panelDownloadProgressBar;
			pBarExDownloadProgress.Name = "DownloadProgressBar";
			pBarExDownloadProgress.ShowProgressText = false;
			pBarExDownloadProgress.Smooth = true;
			pBarExDownloadProgress.Enable3DBorder = true;
			pBarExDownloadProgress.Border3D = Border3DStyle.SunkenOuter;
			pBarExDownloadProgress.Value = 0;
			pBarExDownloadProgress.BorderColor = SystemColors.Control;
			pBarExDownloadProgress.BackgroundColor = SystemColors.Control;
			pBarExDownloadProgress.ForegroundColor = Color.SkyBlue;
		}

		/// <summary>
		/// Disposes the designer container before the base control is torn down.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if(components != null)
					components.Dispose();
			base.Dispose( disposing );

		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainPanel = new System.Windows.Forms.Panel();
			this.panelServers = new System.Windows.Forms.Panel();
			this.treeViewServer = new ApprenticeControls.ProgressTreeView( components );
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.panelPostMain = new System.Windows.Forms.Panel();
			this.panelDownloadProgressBar = new System.Windows.Forms.Panel();
			this.splitter4 = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lbFinishTime = new System.Windows.Forms.Label();
			this.splitter3 = new System.Windows.Forms.Splitter();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lbBytesDoneDo = new System.Windows.Forms.Label();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panelWantedList = new System.Windows.Forms.Panel();
			this.pnlFilesView = new System.Windows.Forms.Panel();
			this.treeViewFiles = new ApprenticeControls.ProgressTreeView( components );
			this.splitter6 = new System.Windows.Forms.Splitter();
			this.panel4 = new System.Windows.Forms.Panel();
			this.lblPostName = new System.Windows.Forms.Label();
			this.mainPanel.SuspendLayout();
			this.panelServers.SuspendLayout();
			this.panelPostMain.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panelWantedList.SuspendLayout();
			this.pnlFilesView.SuspendLayout();
			this.panel4.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			this.mainPanel.Controls.Add( this.panelServers );
			this.mainPanel.Controls.Add( this.splitter2 );
			this.mainPanel.Controls.Add( this.panelPostMain );
			this.mainPanel.Controls.Add( this.splitter1 );
			this.mainPanel.Controls.Add( this.panelWantedList );
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.Location = new System.Drawing.Point( 0, 0 );
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.Size = new System.Drawing.Size( 552, 312 );
			this.mainPanel.TabIndex = 0;
			// 
			// panelServers
			// 
			this.panelServers.Controls.Add( this.treeViewServer );
			this.panelServers.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelServers.Location = new System.Drawing.Point( 147, 25 );
			this.panelServers.Name = "panelServers";
			this.panelServers.Size = new System.Drawing.Size( 405, 287 );
			this.panelServers.TabIndex = 4;
			// 
			// treeViewServer
			// 
			this.treeViewServer.AutoResize = true;
			this.treeViewServer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeViewServer.EqualNodes = true;
			this.treeViewServer.ImageIndex = -1;
			this.treeViewServer.ItemHeight = 18;
			this.treeViewServer.ItemWidth = 303;
			this.treeViewServer.Location = new System.Drawing.Point( 0, 0 );
			this.treeViewServer.MaxDepth = 4;
			this.treeViewServer.Name = "treeViewServer";
			this.treeViewServer.NodeHeight = 20;
			this.treeViewServer.ProgressBarHeight = 19;
			this.treeViewServer.SelectedImageIndex = -1;
			this.treeViewServer.Size = new System.Drawing.Size( 405, 287 );
			this.treeViewServer.TabIndex = 1;
			// 
			// splitter2
			// 
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter2.Location = new System.Drawing.Point( 147, 24 );
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size( 405, 1 );
			this.splitter2.TabIndex = 3;
			this.splitter2.TabStop = false;
			this.splitter2.Visible = false;
			// 
			// panelPostMain
			// 
			this.panelPostMain.Controls.Add( this.panelDownloadProgressBar );
			this.panelPostMain.Controls.Add( this.splitter4 );
			this.panelPostMain.Controls.Add( this.panel2 );
			this.panelPostMain.Controls.Add( this.splitter3 );
			this.panelPostMain.Controls.Add( this.panel1 );
			this.panelPostMain.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelPostMain.Location = new System.Drawing.Point( 147, 0 );
			this.panelPostMain.Name = "panelPostMain";
			this.panelPostMain.Size = new System.Drawing.Size( 405, 24 );
			this.panelPostMain.TabIndex = 2;
			// 
			// panelDownloadProgressBar
			// 
			this.panelDownloadProgressBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelDownloadProgressBar.Location = new System.Drawing.Point( 145, 0 );
			this.panelDownloadProgressBar.Name = "panelDownloadProgressBar";
			this.panelDownloadProgressBar.Size = new System.Drawing.Size( 187, 24 );
			this.panelDownloadProgressBar.TabIndex = 4;
			this.panelDownloadProgressBar.Resize += new System.EventHandler( this.panelDownloadProgressBar_Resize );
			// 
			// splitter4
			// 
			this.splitter4.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter4.Location = new System.Drawing.Point( 332, 0 );
			this.splitter4.Name = "splitter4";
			this.splitter4.Size = new System.Drawing.Size( 1, 24 );
			this.splitter4.TabIndex = 3;
			this.splitter4.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add( this.lbFinishTime );
			this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel2.Location = new System.Drawing.Point( 333, 0 );
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size( 72, 24 );
			this.panel2.TabIndex = 2;
			// 
			// lbFinishTime
			// 
			this.lbFinishTime.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbFinishTime.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbFinishTime.Location = new System.Drawing.Point( 0, 0 );
			this.lbFinishTime.Name = "lbFinishTime";
			this.lbFinishTime.Size = new System.Drawing.Size( 72, 24 );
			this.lbFinishTime.TabIndex = 1;
			this.lbFinishTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// splitter3
			// 
			this.splitter3.Location = new System.Drawing.Point( 144, 0 );
			this.splitter3.Name = "splitter3";
			this.splitter3.Size = new System.Drawing.Size( 1, 24 );
			this.splitter3.TabIndex = 1;
			this.splitter3.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add( this.lbBytesDoneDo );
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point( 0, 0 );
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size( 144, 24 );
			this.panel1.TabIndex = 0;
			// 
			// lbBytesDoneDo
			// 
			this.lbBytesDoneDo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbBytesDoneDo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbBytesDoneDo.Location = new System.Drawing.Point( 0, 0 );
			this.lbBytesDoneDo.Name = "lbBytesDoneDo";
			this.lbBytesDoneDo.Size = new System.Drawing.Size( 144, 24 );
			this.lbBytesDoneDo.TabIndex = 1;
			this.lbBytesDoneDo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point( 144, 0 );
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size( 3, 312 );
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// panelWantedList
			// 
			this.panelWantedList.Controls.Add( this.pnlFilesView );
			this.panelWantedList.Controls.Add( this.splitter6 );
			this.panelWantedList.Controls.Add( this.panel4 );
			this.panelWantedList.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelWantedList.Location = new System.Drawing.Point( 0, 0 );
			this.panelWantedList.Name = "panelWantedList";
			this.panelWantedList.Size = new System.Drawing.Size( 144, 312 );
			this.panelWantedList.TabIndex = 0;
			// 
			// pnlFilesView
			// 
			this.pnlFilesView.Controls.Add( this.treeViewFiles );
			this.pnlFilesView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlFilesView.Location = new System.Drawing.Point( 0, 25 );
			this.pnlFilesView.Name = "pnlFilesView";
			this.pnlFilesView.Size = new System.Drawing.Size( 144, 287 );
			this.pnlFilesView.TabIndex = 4;
			// 
			// treeViewFiles
			// 
			this.treeViewFiles.AutoResize = true;
			this.treeViewFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeViewFiles.EqualNodes = true;
			this.treeViewFiles.ImageIndex = -1;
			this.treeViewFiles.ItemHeight = 18;
			this.treeViewFiles.ItemWidth = 99;
			this.treeViewFiles.Location = new System.Drawing.Point( 0, 0 );
			this.treeViewFiles.MaxDepth = 1;
			this.treeViewFiles.Name = "treeViewFiles";
			this.treeViewFiles.NodeHeight = 17;
			this.treeViewFiles.ProgressBarHeight = 16;
			this.treeViewFiles.SelectedImageIndex = -1;
			this.treeViewFiles.Size = new System.Drawing.Size( 144, 287 );
			this.treeViewFiles.TabIndex = 2;
			// 
			// splitter6
			// 
			this.splitter6.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter6.Location = new System.Drawing.Point( 0, 24 );
			this.splitter6.Name = "splitter6";
			this.splitter6.Size = new System.Drawing.Size( 144, 1 );
			this.splitter6.TabIndex = 3;
			this.splitter6.TabStop = false;
			this.splitter6.Visible = false;
			// 
			// panel4
			// 
			this.panel4.Controls.Add( this.lblPostName );
			this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel4.Location = new System.Drawing.Point( 0, 0 );
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size( 144, 24 );
			this.panel4.TabIndex = 2;
			// 
			// lblPostName
			// 
			this.lblPostName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblPostName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblPostName.Font = new System.Drawing.Font( "Microsoft Sans Serif", 12F, ( System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic ), System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.lblPostName.ForeColor = System.Drawing.Color.MediumBlue;
			this.lblPostName.Location = new System.Drawing.Point( 0, 0 );
			this.lblPostName.Name = "lblPostName";
			this.lblPostName.Size = new System.Drawing.Size( 144, 24 );
			this.lblPostName.TabIndex = 0;
			this.lblPostName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// PostDownloadProgressPanel
			// 
			this.Controls.Add( this.mainPanel );
			this.Name = "PostDownloadProgressPanel";
			this.Size = new System.Drawing.Size( 552, 312 );
			this.mainPanel.ResumeLayout( false );
			this.panelServers.ResumeLayout( false );
			this.panelPostMain.ResumeLayout( false );
			this.panel2.ResumeLayout( false );
			this.panel1.ResumeLayout( false );
			this.panelWantedList.ResumeLayout( false );
			this.pnlFilesView.ResumeLayout( false );
			this.panel4.ResumeLayout( false );
			this.ResumeLayout( false );

		}

		/// <summary>
		/// Ignores events while the panel is hidden and from any sender whose exact runtime type is
		/// not PostWatch. A hidden panel therefore skips even the final update.
		/// </summary>
		public void PostUpdatedDataHandler( object sender, System.EventArgs args )
		{
			if( !this.Visible || sender.GetType() != typeof( PostWatch ) )
				return;
			// Throttles redraws to at most one per 273 ms (ticks are 100 ns, so dividing by 10000
			// gives milliseconds), but an update from a job that is no longer busy always passes
			// so the final state is drawn.
			if( ( DateTime.Now.Ticks - _GuiUpdateTime.Ticks ) / 10000L < 273L && ( (Job) sender ).IsBusy() )
				return;

			// Stamped when the redraw is queued, not when it runs, so the throttle counts from
			// scheduling.
			_GuiUpdateTime = DateTime.Now;
			// If updates from two watchers alternate, each switch makes GuiUpdate see a Tag
			// mismatch and rebuild both trees.
			watcher = (PostWatch) sender;
			// Events arrive on the download thread; BeginInvoke marshals the redraw onto the UI
			// thread without blocking the caller.
			BeginInvoke( guiUpdate, new object[] { this } );
		}

		/// <summary>
		/// Matches the delegate signature and forwards to the instance method.
		/// </summary>
		static private void GuiUpdateStatic( PostDownloadProgressPanel panel )
		{
			panel.GuiUpdate();
		}


		/// <summary>
		/// Runs on the UI thread. The servers are handled first, then the file list, then the
		/// totals; the totals read treeViewFiles, so the file list must be up to date before them.
		/// </summary>
		private void GuiUpdate()
		{
			// The panel's Tag records which watcher the trees belong to; a different watcher wipes
			// both trees and restarts the elapsed-time clock kept in the progress bar panel's Tag.
			if( this.Tag != watcher )
			{
				clean();
				this.Tag = watcher;
				this.lblPostName.Text = watcher.name;
				this.panelDownloadProgressBar.Tag = DateTime.Now;
			}

			// Only available servers get or update nodes; nodes already added for a server that
			// becomes unavailable stay in the tree.
			foreach( cVirtualServerItem nntp in watcher.VirtualServer.GetServerList().Values )
			{
				if( nntp.IsAvailable() )
				{
					//server
					cServer server = nntp.Server;
					// findNodeByTag tests a node before its children, so this finds the server's
					// root node rather than its "Connections" child, which carries the same Tag.
					ProgressTreeNode nsrv = findNodeByTag( server, treeViewServer.Nodes );
					if( nsrv == null )
					{
						nsrv = new ProgressTreeNode();
						nsrv.Tag = server;
						treeViewServer.Nodes.Add( nsrv );
						SetServerNode( nsrv );
					}

					//connections
					ProgressTreeNode nconns = findNodeByTag( server, nsrv.Nodes );
					if( nconns == null )
					{
						nconns = new ProgressTreeNode();
						nconns.Tag = server;
						nconns.Text = "Connections";
						nconns.percent = 0;
						nconns.ForegroundColor = Color.SkyBlue;
						nconns.BackgroundColor = Color.SteelBlue;
						nsrv.Nodes.Add( nconns );
						nsrv.ExpandAll();
					}

					// One ShowConnectionNode call per connection, in the server's list order.
					for( int cIndex = 0; cIndex < server.Connections().Count; cIndex++ )
						ShowConnectionNode( (cConnection) server.Connections()[cIndex], nconns );
				}
			}

			// Adds or refreshes wanted files first. The removal loop after it runs backward so
			// RemoveAt does not shift indices it has yet to visit.
			foreach( cFullMessage msg in watcher.post.message_table.Values )
				if( msg.IsWanted() )
					ShowMessageNode( msg );
			//remove the one which are no more wanted
			for( int i = treeViewFiles.Nodes.Count - 1; i >= 0; i-- )
				if( !((cFullMessage) treeViewFiles.Nodes[i].Tag).IsWanted() )
					treeViewFiles.Nodes.RemoveAt( i );

			//let's compute speed
			try
			{
				cFullMessage message;
				// Sums only files still shown in treeViewFiles, which after the pass above are the
				// wanted ones.
				ulong byte_count_done = 0, byte_count_wanted = 0;

				// An assembled file counts wholly as done and adds nothing to wanted.
				foreach( System.Windows.Forms.TreeNode node in treeViewFiles.Nodes )
				{
					message = (cFullMessage) node.Tag;
					if( message.IsAssembled() )
						byte_count_done += message.byte_count;
					else
					{
						// Without a known part count a file adds nothing to the done bytes.
						// Example: 10 MB with 3 of 4 parts decoded adds 7.5 MB done and 2.5 MB
						// still wanted.
						byte_count_done += message.parts_expected > 0 ? message.byte_count * message.parts_decoded() / message.parts_expected : 0;
						// An unknown part count counts as 1000 bytes still wanted, so the total
						// stays above zero and the percentage division below stays defined.
						byte_count_wanted += message.parts_expected > 0 ? message.byte_count * ( message.parts_expected - message.parts_decoded() ) / message.parts_expected : 1000;
					}
				}

				// Shows done and total, for example "20.00MB/60.00MB".
				lbBytesDoneDo.Text = BytesToString( byte_count_done ) + "/" + BytesToString( byte_count_wanted + byte_count_done );

				// Remaining time is elapsed time scaled by wanted/done. Example: 60 s elapsed with
				// 20 MB done and 40 MB wanted gives 120 s. With nothing done yet it falls back to
				// 1000 ticks.
				long ticks = byte_count_done > 0 ? (long) ( ( DateTime.Now.Ticks - ( (DateTime) panelDownloadProgressBar.Tag ).Ticks ) * ( (double) byte_count_wanted / (double) byte_count_done ) ) : 1000;
				// The tick count becomes a TimeSpan so hours, minutes and seconds can be read out
				// separately.
				TimeSpan ts = new TimeSpan( ticks );
				// Hours appear only when nonzero, giving "mm:ss" or "hh:mm:ss"; whole days are not
				// shown.
				lbFinishTime.Text = ( ts.Hours > 0 ? ts.Hours.ToString( "D02" ) + ":" : "" ) + ts.Minutes.ToString( "D02" ) + ":" + ts.Seconds.ToString( "D02" );

				//show progress bar
				ulong percent = ( byte_count_done + byte_count_wanted ) > 0 ? byte_count_done * 100L / ( byte_count_done + byte_count_wanted ) : 0;
				// Example: 20 MB done and 40 MB wanted gives 2000/60 = 33 by integer division,
				// shown as "% 33".
				show_progress_download("% " + percent.ToString(), (int) percent);
			}
			catch( Exception ex )
			{
				// Any exception here is written to the trace, and the labels keep whatever text
				// they had before.
				Trace.WriteLine( "Exception : " + ex.Message + "\nStack : " + ex.StackTrace.ToString() );
			}
		}

		/// <summary>
		/// Example: 1,500,000 bytes is above 1,000,000, so it is divided by a million and formatted
		/// as "1.50MB".
		/// </summary>
		private string BytesToString( ulong bytes )
		{
			double v;
			string u;
			// Units are decimal (powers of 1000), and each threshold is exclusive, so exactly 1000
			// bytes prints as "1000.00Bt".
			if( bytes > 1000L * 1000L * 1000L )
			{
				v = bytes / 1000000000.0;
				u = "GB";
			}
			else if( bytes > 1000L * 1000L )
			{
				v = bytes / 1000000.0;
				u = "MB";
			}
			else if( bytes > 1000L )
			{
				v = ( bytes / 1000.0 );
				u = "KB";
			}
			else
			{
				v = bytes;
				u = "Bt";
			}
			return v.ToString( "F2" ) + u;
		}

		/// <summary>
		/// Creates a node the first time a file is seen, then updates its percent and colours on
		/// every call.
		/// </summary>
		private void ShowMessageNode( cFullMessage msg )
		{
			ProgressTreeNode nmsg = findNodeByTag( msg, treeViewFiles.Nodes );
			if( nmsg == null )
			{
				nmsg = new ProgressTreeNode();
				nmsg.Tag = msg;
				nmsg.percent = 0;
				nmsg.Text = msg.attachment_name;

				// Widens the file list so the longest name plus 96 pixels fits; it only ever
				// grows, never shrinks.
				Size s;
				// Measuring text needs a Graphics from the tree; the using block disposes it.
				using( Graphics g = treeViewFiles.CreateGraphics() )
					s = TextUtil.GetTextSize( g, nmsg.Text, treeViewFiles.Font );
				if( panelWantedList.Width < ( s.Width + 96 ) )
					panelWantedList.Width = s.Width + 96;
				//is appended in alphabetical order
				foreach( ProgressTreeNode n in treeViewFiles.Nodes )
					if( nmsg.Text.CompareTo( n.Text ) < 0 )
					{
						// Inserts before the first node whose text sorts later, keeping the list
						// ordered; if none sorts later the Contains check appends it at the end.
						treeViewFiles.Nodes.Insert( treeViewFiles.Nodes.IndexOf( n ), nmsg );
						break;
					}
				if( !treeViewFiles.Nodes.Contains( nmsg ) )
					treeViewFiles.Nodes.Add( nmsg );

				// These are only starting colours. Since the fallback keeps the node's current
				// colours, a node that turned green, pink or yellow does not revert to them.
				nmsg.BackgroundColor = Color.AntiqueWhite;
				nmsg.ForegroundColor = Color.SkyBlue;
			}

			{
				int percent = 0;
				Color background = nmsg.BackgroundColor;
				Color foreground = nmsg.ForegroundColor;

				// Example: 3 of 4 parts decoded gives 300/4 = 75; an unknown part count shows 0.
				percent = msg.parts_expected > 0 ? (int) ( msg.parts_decoded() * 100 / msg.parts_expected ) : 0;

				// Colour priority is assembled, then error, then missing, then the colours already
				// on the node.
				if( msg.IsAssembled() )
				{
					background = Color.LightGreen;
					foreground = Color.LightGreen;
				}
				else if( msg.HasError() )
				{
					background = Color.LightPink;
					foreground = Color.Red;
				}
				else if( msg.HasMissing() )
				{
					background = Color.LightYellow;
					foreground = Color.DarkOrange;
				}

				//to avoid double paint
				if( percent != nmsg.percent || background != nmsg.BackgroundColor || foreground != nmsg.ForegroundColor )
				{
					nmsg.BeginUpdate();
					nmsg.percent = percent;
					nmsg.BackgroundColor = background;
					nmsg.ForegroundColor = foreground;
					nmsg.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Text reads like "# 2 Idle" or "# 2 name part 3". Any exception is traced and the node is
		/// left as it was.
		/// </summary>
		private void ShowConnectionNode( cConnection con, ProgressTreeNode parent )
		{
			try
			{
				ProgressTreeNode nconn = findNodeByTag( con, parent.Nodes );
				if( nconn == null )
				{
					nconn = new ProgressTreeNode();
					nconn.Tag = con;
					parent.Nodes.Add( nconn );
					parent.ExpandAll();
				}
				// Connection numbers are 1-based positions in the owning server's list, recomputed
				// on every update so they follow the list order.
				int index = 1;
				// Walks the owning server's connection list; if con is not found, index ends one
				// past the list length.
				foreach( cConnection cc in con.get_creator().Connections() )
				{
					if( cc == con )
						break;
					index++;
				}

				nconn.BeginUpdate();
				string text = "# " + index.ToString();
				// Anything other than a connected, busy download of a message shows as idle at 0%.
				if( !con.IsConnected() || !watcher.IsBusy() || con.current_query() == null || !( con.current_query() is cDownloadMessageQuery ) )
				{
					nconn.percent = 0;
					nconn.Text = text + " Idle";
					nconn.BackgroundColor = Color.White;
				}
				else
				{
					nconn.ForegroundColor = Color.Blue;
					nconn.BackgroundColor = Color.LightSkyBlue;

					cDownloadMessageQuery query = (cDownloadMessageQuery) con.current_query();
					cDownloadMultipartMessageQuery creator = (cDownloadMultipartMessageQuery) query.creator_query;
					text += " " + creator.file.attachment_name + " part " + query.article.attachment_part.ToString();

					// Average bytes per part. Example: a 10,000,000-byte file in 20 parts gives
					// 500,000.
					long byte_count_expected = ( creator.file.byte_count / creator.file.parts_expected );
					// Received bytes are estimated as the line count times the length of line 9,
					// assuming lines of similar length; with 10 lines or fewer the estimate is 0.
					long byte_count_received = ( query.body.Count > 10 ? query.body.Count * ( (byte[]) query.body[9] ).Length : 0 );
					// Capped at 100 because the line-length estimate can overshoot the per-part
					// average size.
					nconn.percent = (int) Math.Min( 100, ( byte_count_received * 100 / byte_count_expected ) );
					// Example: 200 lines of 128 bytes gives 25,600 received, so 25,600 × 100 /
					// 500,000 = 5 percent.
					nconn.Text = text;
				}
				nconn.EndUpdate();
			}
			catch( Exception ex )
			{
				Trace.WriteLine( "Exception : " + ex.Message + "\nStack : " + ex.StackTrace.ToString() );
			}
		}

		/// <summary>
		/// Called once when a server node is created, so the name and colours are not refreshed
		/// later.
		/// </summary>
		void SetServerNode( ProgressTreeNode node )
		{
			try
			{
				cServer server = (cServer) node.Tag;
				node.Text = server.name;
				node.percent = 0;
				node.ForegroundColor = Color.SkyBlue;
				node.BackgroundColor = Color.LightYellow;
			}
			catch( Exception ex )
			{
				Trace.WriteLine( "Exception : " + ex.Message + "\nStack : " + ex.StackTrace.ToString() );
			}
		}

		/// <summary>
		/// Empties both trees; GuiUpdate calls it when the watcher changes so no nodes from the old
		/// job remain.
		/// </summary>
		void clean()
		{
			treeViewFiles.Nodes.Clear();
			treeViewServer.Nodes.Clear();
		}

		/// <summary>
		/// When a parent and a child share a Tag, the parent wins. The result is cast to
		/// ProgressTreeNode, so every node searched is expected to be one.
		/// </summary>
		private ProgressTreeNode findNodeByTag( object obj, TreeNodeCollection nodes )
		{
			if( nodes == null )
				return null;

			TreeNode cur = null;
			// Depth-first search that returns the first node whose Tag is the same object
			// reference, or null when nothing matches.
			foreach( TreeNode node in nodes )
			{
				if( node.Tag == obj )
					cur = node;
				else
					cur = findNodeByTag( obj, node.Nodes );
				if( cur != null )
					break;
			}
			return (ProgressTreeNode) cur;
		}

		/// <summary>
		/// Also calls Show on every update and narrows percent to int for the bar's Value.
		/// </summary>
		private void show_progress_download( string text, long percent )
		{
			this.pBarExDownloadProgress.Show();
			// An empty text hides the overlay text on the bar.
			if( text == string.Empty )
				this.pBarExDownloadProgress.ShowProgressText = false;
			else
				this.pBarExDownloadProgress.ShowProgressText = true;
			this.pBarExDownloadProgress.ProgressText = text;
			this.pBarExDownloadProgress.Value = (int) percent;
		}

		#region Events handlers

		/// <summary>
		/// The guard covers resizes that happen before the constructor gives the bar a parent;
		/// until the panel next resizes, the bar keeps its default bounds.
		/// </summary>
		private void panelDownloadProgressBar_Resize( object sender, System.EventArgs e )
		{
			if( ( this.pBarExDownloadProgress == null ) || ( this.pBarExDownloadProgress.Parent == null ) )
				return;

			Panel panel = (Panel) this.pBarExDownloadProgress.Parent;
			// Insets the bar by the 3D border size on every side so the panel's sunken edge stays
			// visible.
			Size border = SystemInformation.Border3DSize;
			Rectangle rect = new Rectangle( border.Width,
							 border.Height,
							 panel.Width - ( 2 * border.Width ),
							 panel.Height - ( 2 * border.Height ) );

			// Example: with a 2×2 border and a 187×24 panel, the bar sits at (2,2) with size
			// 183×20.
			this.pBarExDownloadProgress.Location = new Point( rect.X, rect.Y );
			this.pBarExDownloadProgress.Size = new Size( rect.Width, rect.Height );

		}

		#endregion Events handlers

	}
}
