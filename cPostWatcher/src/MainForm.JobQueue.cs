/*
 * Runs the main window's job queue and several helpers around it. add_job wraps a job in a
 * JobRequest, appends it to jobs_list and adds a node for it to trvJobs. start_next_job retires
 * the finished current_job and takes the head of jobs_list. It turns that request's Request state
 * into the matching Process state and starts the Scan, PostWatch or MessageWatch operation with
 * its event handlers bound. The rest keeps the log list box, mirrored to a file through the shared
 * _log_filestream/_log_textwriter pair, and builds tooltips and the wanted-message list. It also
 * saves and restores window settings, averages bandwidth for the status bar and places the
 * progress bars inside status bar panels.
 */
namespace cPostWatcher
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Windows.Forms;
	using System.IO;
	using System.Collections.Generic;

	
	
		
	using Internet.NNTP;
	using Internet.NNTP.Client;

	public partial class  MainForm : Form
	{

		/// <summary>
		/// Used by setProgressPanelInGuiThread to run setProgressPanelGui on tpProgress's thread
		/// through Control.Invoke.
		/// </summary>
		public delegate void GuiDelegateSetProgressPanel(UserControl panel);

		// +++++++++++++++++++++++++++++++++++
		// +
		// +       Job Tip
		// +
		// +++++++++++++++++++++++++++++++++++
		private void show_job_tip(TreeNode node)
		{
			// A null node clears any tips already set and then leaves at the next check; the
			// ToolTip itself is only created once a JobRequest node is hovered.
			if(node == null && this.jobsToolTip != null)
				this.jobsToolTip.RemoveAll();
			
			// The type is compared for equality, so only nodes whose Tag is exactly a JobRequest
			// get a tip.
			if( node == null || node.Tag == null || node.Tag.GetType() != typeof(JobRequest) )
				return;

			JobRequest rqst = (JobRequest)node.Tag;

			if ( this.jobsToolTip != null) 
			{
				this.jobsToolTip.RemoveAll();
			}
			else
			{
				this.jobsToolTip = new ToolTip();
				this.jobsToolTip.AutoPopDelay = 12000;
				this.jobsToolTip.InitialDelay = 1000;
				this.jobsToolTip.ReshowDelay = 10;
				this.jobsToolTip.ShowAlways = false;
			}

			string tip = node.Text;

			tip += "\n" + "Created - " + rqst.time_created.ToString();
			
			// The start time is shown for the running request, and for one whose job was set to
			// null, which start_next_job does when it retires a request; a request still waiting
			// shows only its creation time.
			if( rqst == this.current_job || rqst.job == null)
			{
				tip += "\n" + "Started - " + rqst.time_started.ToString();
			}

			// A null job marks a retired request; the duration is the tick difference, e.g.
			// started 10:00:00 and done 10:02:30 gives 00:02:30.
			if(rqst.job == null)
			{
				tip += "\n" + "Done in - " + rqst.time_done.ToString();

				tip += "\n" + "Complited in - " + TimeSpan.FromTicks(rqst.time_done.Ticks - rqst.time_started.Ticks).ToString();
			}

			// The tip is set on the whole tree control, not on the node, so each call replaces the
			// text shown for the tree.
			this.jobsToolTip.SetToolTip(this.trvJobs, tip);
		}


		/// <summary>
		/// Saves the lines held in lvMessage.Tag, which must be an ArrayList of strings, and beeps
		/// when there is no Tag to save.
		/// </summary>
		private void cmiMessageSaveAs_Click( object sender, System.EventArgs e)
		{							
			if( this.lvMessage.Tag == null)
			{
				System.Media.SystemSounds.Beep.Play();
				return;
			}
			
			ArrayList mfile = (ArrayList)this.lvMessage.Tag;

			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.InitialDirectory = ".";
			saveFileDialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*" ;
			saveFileDialog.FilterIndex = 1 ;
			saveFileDialog.RestoreDirectory = true ;
			
			if(saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				FileStream fs = new FileStream( saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.Read) ;
				BinaryWriter bw = new BinaryWriter( fs ) ;
				
				// Each line is UTF-8 encoded and ends in CRLF; BinaryWriter.Write(byte[]) writes
				// the raw bytes with no length prefix, and FileMode.Create truncates an existing
				// file.
				for ( int i = 0 ; i < mfile.Count; i++ )
					bw.Write( System.Text.Encoding.UTF8.GetBytes( (string)mfile[i] + "\r\n" ) );
				
				bw.Close();
				fs.Close();
			}			
		}


		/// <summary>
		/// Empties the message list, then removes its tab; start_next_job adds the tab back for the
		/// next read-message request.
		/// </summary>
		private void cmiMessageClose_Click(object sender, System.EventArgs e)
		{
			this.cmiMessageClear_Click(null, null);
			this.tabControlResult.TabPages.Remove(this.tpMessage);
		}


		private void cmiMessageClear_Click(object sender, System.EventArgs e)
		{
			this.lvMessage.Items.Clear();
		}

		// ++++++++++++++++++++++++++++++++++++++
		// +
		// +       Log debug functions
		// +
		// ++++++++++++++++++++++++++++++++++++++
		public void add_log_line( string message )
		{
			// Once the form or the list box is disposed, calls return without logging anything.
			if( this.IsDisposed || this.lbLog.IsDisposed )
				return;

			// Callers are serialized on the list box; the nested lock on _log_filestream is the
			// same lock cbxEnableHD_CheckedChanged takes while closing the writer, so a write and
			// a close do not overlap.
			lock( this.lbLog )
			{
				// One item is removed per call and the check runs before adding, so the list
				// settles at _log_max_size + 1 items, e.g. with a limit of 500: 501 → remove to
				// 500 → add → 501.
				if( this.lbLog.Items.Count > _log_max_size )
				{
					this.lbLog.Items.RemoveAt( 0 );
				}
			
				this.lbLog.Items.Add( message );
				if ( this.lbLog.Items.Count > 1 )
				{
					// Selection follows new lines only while it sits on the line that was last; if
					// the user picked an earlier line it stays there. A lone first line is always
					// selected.
					if( this.lbLog.SelectedIndex == this.lbLog.Items.Count - 2 )
						this.lbLog.SelectedIndex = this.lbLog.Items.Count - 1;
				}
				else
					this.lbLog.SelectedIndex = 0;

				// The file copy is written only while the HD checkbox is on and a writer is open.
				if(this.cbxEnableHD.Checked)//checkbox HD log
				{
					if( this._log_textwriter != null)
					{
						lock(this._log_filestream)
							this._log_textwriter.WriteLine(message);
					}
				}
			}
		}


		/// <summary>
		/// These five handlers share one pattern: checking passes the level as setLogLevel's first
		/// argument with 0 as the second, and unchecking swaps the two.
		/// </summary>
		private void cbxNntpErrors_CheckedChanged(object sender, System.EventArgs e)
		{
			if( this.cbxNntpErrors.Checked )
				this.setLogLevel( (int)MessageLevelNames.NNTP_error, 0);
			else
				this.setLogLevel( 0, (int)MessageLevelNames.NNTP_error);
		}

		private void cbxNntpSession_CheckedChanged(object sender, System.EventArgs e)
		{
			if( this.cbxNntpSession.Checked )
				this.setLogLevel( (int)MessageLevelNames.NNTP_session, 0);
			else
				this.setLogLevel( 0, (int)MessageLevelNames.NNTP_session);
		}

		private void cbxNntpDetails_CheckedChanged(object sender, System.EventArgs e)
		{
			if( this.cbxNntpDetails.Checked )
				this.setLogLevel( (int)MessageLevelNames.NNTP_details, 0);
			else
				this.setLogLevel( 0, (int)MessageLevelNames.NNTP_details);
		}

		private void cbxGeneralErrors_CheckedChanged(object sender, System.EventArgs e)
		{
			if( this.cbxGeneralErrors.Checked )
				this.setLogLevel( (int)MessageLevelNames.General_error, 0);
			else
				this.setLogLevel( 0, (int)MessageLevelNames.General_error);
		}

		private void cbxGeneralDetails_CheckedChanged(object sender, System.EventArgs e)
		{
			if( this.cbxGeneralDetails.Checked )
				this.setLogLevel( (int)MessageLevelNames.General_details, 0);
			else
				this.setLogLevel( 0, (int)MessageLevelNames.General_details);
		}

		
		/// <summary>
		/// Turning on closes any open writer and reopens _logfile_name in append mode. AutoFlush
		/// puts each line on disk as it is written, and FileShare.Read lets other programs read the
		/// file meanwhile.
		/// </summary>
		private void cbxEnableHD_CheckedChanged(object sender, System.EventArgs e)
		{
			if( this.cbxEnableHD.Checked )
			{
				if( this._log_textwriter != null)
					this._log_textwriter.Close();

				this._log_filestream = new FileStream( this._logfile_name, FileMode.Append, FileAccess.Write, FileShare.Read);
				this._log_textwriter = new StreamWriter(this._log_filestream);
				this._log_textwriter.AutoFlush = true;
			}
			else
			{
				// Turning off flushes and closes under the same lock add_log_line writes under,
				// then drops both references.
				if( this._log_filestream != null)
				{
					lock(this._log_filestream)
					{
						this._log_textwriter.Flush();
						this._log_textwriter.Close();
						this._log_textwriter = null;
						
						this._log_filestream.Close();
					}
				}

				this._log_filestream = null;
			}
		}


		/// <summary>
		/// Sets the log path to the chosen folder plus the file name, using forward slashes. A path
		/// already open stays in use until logging is switched off and on again, since only the
		/// enable path opens _logfile_name.
		/// </summary>
		private void btnLogFolderSelect_Click(object sender, System.EventArgs e)
		{
			this.folderBrowserLogPath = new CP.Windows.Forms.ShellFolderBrowser();

			if(this.folderBrowserLogPath.ShowDialog() != DialogResult.OK)
			{
				this.folderBrowserLogPath.Dispose();
				return;
			}
			
			this.txtLogFileName.Text = this.folderBrowserLogPath.FolderPath + "/postchatcher.log";
			this.txtLogFileName.Text = this.txtLogFileName.Text.Replace( '\\', '/').Replace("//", "/");
			this._logfile_name = this.txtLogFileName.Text;

			this.folderBrowserLogPath.Dispose();
		}

		private void btnLogClear_Click(object sender, System.EventArgs e)
		{
			// Clearing the check runs the disable path, which closes the file before it is
			// deleted.
			if(this.cbxEnableHD.Checked)
				this.cbxEnableHD.Checked = false;

			// Failures to delete, such as a missing or locked file, are ignored.
			try
			{
				System.IO.File.Delete(this._logfile_name);
			}
			catch
			{}
			
			// Logging to file is left off after a clear whatever its state before.
			this.cbxEnableHD.Checked = false;
		}


		/// <summary>
		/// Writes every line of the log list box, as text, to the chosen file.
		/// </summary>
		private void cmiLogViewSaveAs_Click( object sender, System.EventArgs e)
		{
			if ( this.lbLog == null )
			{
				System.Media.SystemSounds.Beep.Play();
				return;
			}
			
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.InitialDirectory = ".";
			saveFileDialog.Filter = "log files (*.log)|*.log|txt files (*.txt)|*.txt|All files (*.*)|*.*" ;
			saveFileDialog.FilterIndex = 1 ;
			saveFileDialog.RestoreDirectory = true ;
			
			if(saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				FileStream fs = new FileStream( saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.Read) ;
				StreamWriter sw = new StreamWriter( fs );
				
				for ( int i = 0 ; i < this.lbLog.Items.Count; i++ )
					sw.WriteLine( this.lbLog.Items[i].ToString() );
				
				sw.Close();
				fs.Close();
			}
		}


		private void cmiLogViewClear_Click(object sender, System.EventArgs e)
		{
			// BeginUpdate/EndUpdate hold back repainting while the list is emptied.
			this.lbLog.BeginUpdate();
			this.lbLog.Items.Clear();
			this.lbLog.EndUpdate();
		}


		/// <summary>
		/// Selecting the last line also makes add_log_line follow new lines again, since it only
		/// advances a selection that is on the last item.
		/// </summary>
		private void cmiLogViewCurrent_Click(object sender, System.EventArgs e)
		{
			if ( lbLog.Items.Count > 0 )
				this.lbLog.SelectedIndex = this.lbLog.Items.Count - 1;
		}




		// +++++++++++++++++++++++++++++++++++
		// +
		// +       Common functions
		// +
		// +++++++++++++++++++++++++++++++++++
		private void unload_scans_except( string scanname_to_except)
		{
			// Unloads every scan in the scan tree except the one whose name compares equal to the
			// argument; nodes without a Tag are skipped.
			lock( this.trvScans.Nodes )
			{
				for( int i = 0; i < this.trvScans.Nodes.Count; i++ )
				{
					Scan scan = (Scan)this.trvScans.Nodes[i].Tag;
					if( scan == null || scan.name.CompareTo(scanname_to_except) == 0)
						continue;
					
					scan.unload();
				}
			}
		}

		/// <summary>
		/// Unloads every scan in the scan tree, then empties and hides the post list.
		/// </summary>
		private void unload_jobs()
		{
			lock( this.trvScans.Nodes )
			{
				for( int i = 0; i < this.trvScans.Nodes.Count; i++ )
				{
					Scan scan = (Scan)this.trvScans.Nodes[i].Tag;
					if( scan == null )
						continue;
					
					scan.unload();
				}
			}

			this.listViewPost.Items.Clear();
			this.listViewPost.Hide();
		}


		/// <summary>
		/// rqst is the starting status stored on the request; start_next_job later casts it to the
		/// job's State enum.
		/// </summary>
		private void add_job( Job job, int rqst )
		{
			// Scan and PostWatch jobs are queued as the object their Copy() returns; other job
			// types are queued as passed in.
			if(job.GetType() == typeof(Scan) || job.GetType() == typeof(PostWatch))
				job = job.Copy();

			JobRequest new_rqst = new JobRequest(job, rqst);

			this.jobs_list.Add(new_rqst);
			
			TreeNode rqst_node = new TreeNode(new_rqst.job.name);
			rqst_node.Tag = new_rqst;
			this.trvJobs.Nodes.Add( rqst_node );

			if( new_rqst.job.GetType() == typeof(Scan) )
			{					
				this.show_scan_tree( (Scan)new_rqst.job, rqst_node, false );
			}
			else if (new_rqst.job.GetType() == typeof(PostWatch) )
			{
				// A PostWatch gets its post tree under the node only when queued as RequestWatch.
				if(rqst == (int)PostWatch.State.RequestWatch)
					this.show_post_tree( (PostWatch)new_rqst.job, rqst_node, false );
			}

			this.show_job_node(rqst_node);

			return;
		}

		/// <summary>
		/// With a handle, Invoke runs setProgressPanelGui on tpProgress's thread and waits for it
		/// to finish; without one the call is made directly.
		/// </summary>
		public void setProgressPanelInGuiThread(UserControl panel)
		{
			object[] parameters = new object[1];
			parameters[0] = panel;	
			if ( this.tpProgress.IsHandleCreated )
				this.tpProgress.Invoke( new GuiDelegateSetProgressPanel(this.setProgressPanelGui), parameters);
			else
				this.setProgressPanelGui(panel);
			return ;
		}

		/// <summary>
		/// Clearing first leaves only the given panel on the progress tab.
		/// </summary>
		public void setProgressPanelGui(UserControl panel)
		{
			this.tpProgress.Controls.Clear();
			this.tpProgress.Controls.Add(panel);
		}

		// +++++++++++++++++++++++++++++++++++
		// +
		// +       Start_next_job
		// +
		// +++++++++++++++++++++++++++++++++++
		private void start_next_job()
		{
				// Does nothing while the current job is busy; otherwise retires the current
				// request and starts the next one in the queue.
				System.Diagnostics.Trace.WriteLine("Entry of start_next_job function");
				Globals.log.write((uint)MessageLevelNames.General_details, "Start Next Job entry");

				// Because a busy job changes nothing here, this method can be called again
				// whenever a job reports in.
				if( current_job != null && current_job.job != null && current_job.job.IsBusy() == true) // BUSY
					return;

				// CLEAR current_job IF EXISTS ++++++++++++++++++++++	
				if( current_job != null )
				{
					//unsubscribe from event
					if( current_job.job.GetType() == typeof(Scan) )
						current_job.job.DataUpdatedEvent -= new JobDataUpdatedHandler(this.scanProgressPanel.ScanUpdatedDataHandler);
					else if( current_job.job.GetType() == typeof(PostWatch) )
						current_job.job.clear_update_event();

					// time_done is stamped before the job is set to null; show_job_tip treats a
					// null job as finished and reads this time.
					current_job.time_done = DateTime.Now;

					// The node is refreshed while the job is still attached, then cleanup runs
					// before the reference is dropped.
					if( current_job.job != null)
					{
						this.show_job_node( this.get_job_request_node(current_job) );
						current_job.job.cleanup();
					}
					current_job.job = null;
					current_job = null;
				}

				// The count is read outside the lock; the dequeue itself runs under the lock on
				// jobs_list.
				if(this.jobs_list.Count <= 0) // QUEUE IS EMPTY
					return;
		
				lock(jobs_list)
				{
					// The queue is first-in first-out: the oldest request is taken.
					current_job = (JobRequest)this.jobs_list[0];
					this.jobs_list.RemoveAt(0);
				}

				// A request without a job is not started.
				if(current_job == null || current_job.job == null)
					return;
			

				current_job.time_started = DateTime.Now;

				// The progress tab is removed and its controls disabled; only a Scan or a
				// PostWatch download turns them back on below.
				if(this.tabControlResult.TabPages.Contains(this.tpProgress))
					this.tabControlResult.TabPages.Remove(this.tpProgress);

				// SETUP CONTROLS
				this.tbbViewProgress.Enabled = false;
				this.miViewProgress.Enabled = false;

				//START THE JOB
				if( current_job.job.GetType() == typeof(Scan) )
				{
					Scan job = (Scan)current_job.job;
					// The stored status is cast to the state enum; each Request state is stored
					// back as its Process state before the work starts, e.g. RequestFullLoad
					// becomes ProcessFullLoad and calls full_load().
					job.state = (Scan.State)current_job.status;
					this.tbbViewProgress.Enabled = true;
					this.miViewProgress.Enabled = true;
					// A failure to show the progress tab is only traced; the scan still starts.
					try
					{
						if(this.miViewProgress.Checked)
						{
							if(!this.tabControlResult.TabPages.Contains(this.tpProgress))
								this.tabControlResult.TabPages.Add(this.tpProgress);
							this.tabControlResult.SelectedTab = this.tpProgress;
						}
					}
					catch(Exception e)
					{
						System.Diagnostics.Trace.WriteLine("Exception on setting ScanProgressPanel : " + e.Message + "\nsSack : " + e.StackTrace.ToString());
					}
		
					// DataUpdatedEvent is removed again in the retire block at the top of this
					// method.
					job.job_event += new JobEventHandler(this.Scan_EventHandler);
					job.DataUpdatedEvent += new JobDataUpdatedHandler(this.scanProgressPanel.ScanUpdatedDataHandler);

					//CHECK REQUEST
					switch (job.state)
					{
						case Scan.State.RequestNetUpdate:
							this.current_job.status = (int)Scan.State.ProcessNetUpdate;
							job.net_update();
							break;

						case Scan.State.RequestNetReload:
							this.current_job.status = (int)Scan.State.ProcessNetReload;
							job.net_reload();
							break;

						case Scan.State.RequestFullLoad:
							this.current_job.status = (int)Scan.State.ProcessFullLoad;
							job.full_load();
							break;

						// Any other state, such as a Process state, starts nothing while the
						// request stays current.
						default	:
							break;
					}
				}
				else if( current_job.job.GetType() == typeof(PostWatch) )
				{
					Globals.log.write((uint)MessageLevelNames.General_details, "Start Post Watch Job");
					PostWatch job = (PostWatch)current_job.job;
					// The PostWatch's state is taken from the stored status the same way as for
					// scans.
					job.state = (PostWatch.State)current_job.status;
					switch (job.state)
					{
						// The Process states start nothing.
						case PostWatch.State.ProcessWatch :
							//DO NOTHING
							break;
				
						case PostWatch.State.ProcessFilenameCheck :
							//DO NOTHING
							break;

						// SETUP GUI
						case PostWatch.State.RequestDownload :
							// The download shows postDownloadProgressPanel on the progress tab and
							// binds its data handler before start_download runs.
							this.current_job.status = (int)PostWatch.State.ProcessDownload;

							// SETUP CONTROLS
							this.tbbViewProgress.Enabled = true;
							this.miViewProgress.Enabled = true;
							try
							{
								if(this.miViewProgress.Checked)
								{
									if(!this.tabControlResult.TabPages.Contains(this.tpProgress))
										this.tabControlResult.TabPages.Add(this.tpProgress);
									this.tabControlResult.SelectedTab = this.tpProgress;
								}
								this.setProgressPanelInGuiThread(this.postDownloadProgressPanel);
								this.postDownloadProgressPanel.Show();
							}
							catch(Exception e)
							{
								System.Diagnostics.Trace.WriteLine("Exception on setting postDownloadProgressPanel : " + e.Message + "\nsSack : " + e.StackTrace.ToString());
							}
							
							//BIND EVENTS							
							current_job.job.DataUpdatedEvent += new JobDataUpdatedHandler(this.postDownloadProgressPanel.PostUpdatedDataHandler);
							job.download_event += new PostDownloadEventHandler(this.postDownloadEvent_Handler);

							//START JOB
							job.start_download();

							break;

						case PostWatch.State.RequestWatch :
							this.current_job.status = (int)PostWatch.State.ProcessWatch;
							job.update_event += new PostUpdateEventHandler(this.postUpdateEvent_Handler);
							// Whatever object lblName.Tag holds is passed to start_update.
							job.start_update(this.lblName.Tag);
							break;			

						// Verification and filename checks both report through postEvent_Handler.
						case PostWatch.State.RequestVerification :
							Globals.log.write((uint)MessageLevelNames.General_details, "Verification");
							this.current_job.status = (int)PostWatch.State.ProcessVerification;
							job.post_event += new postEventHandler(this.postEvent_Handler);
							job.start_online_verification();
							break;

						case PostWatch.State.RequestFilenameCheck :
							Globals.log.write((uint)MessageLevelNames.General_details, "Filename Check");
							this.current_job.status = (int)PostWatch.State.ProcessFilenameCheck;
							job.post_event += new postEventHandler(this.postEvent_Handler);
							job.start_filename_check();
							break;

						default :
							break;
					}
				}
				else if( current_job.job.GetType() == typeof(MessageWatch) )
				{
					MessageWatch job = (MessageWatch)current_job.job;
					job.state = (MessageWatch.State)current_job.status;
					switch (job.state)
					{
						// The message tab is added only when missing, since IndexOf returns -1 for
						// a page not present.
						case MessageWatch.State.RequestReadMessage:
							if(this.tabControlResult.TabPages.IndexOf(this.tpMessage) < 0) 
								this.tabControlResult.TabPages.Add(this.tpMessage);
							this.current_job.status = (int)MessageWatch.State.ProcessReadMessage;
							job.read_event += new readMessageEventHandler(this.readMessageEvent_Handler);
							job.start_read_message();
							break;
						default :
							break;
					}
				}

				// Refreshes the node for the request just taken, whatever its type.
				this.show_job_node( this.get_job_request_node(current_job) );
		}

		private void restore_gui_config()
		{
			// Without a loaded config the window keeps its designer settings.
			if(this.config == null) 
				return;
			
			this.WindowState	= config.windowState;
			this.Top			= config.mainTop;
			this.Left			= config.mainLeft;
			this.Width			= config.mainWidth;
			this.Height			= config.mainHeight;

			this.splHorizontal.SplitPosition = config.splHorizontalPosition;
			this.splVertical.SplitPosition = config.splVerticalPosition; 

			this.cbxJobWordFilter.Items.AddRange( this.config.wordFilterItems );
			this.cbxJobWordFilter.Text = this.config.wordFilterActive;

			this.nmUDPartsMin.Value = this.config.filterPartsMin;
			this.nmUDPartsMax.Value = this.config.filterPartMax;

			this.txtFilterSize.Text = this.config.filterSize.ToString();
			// filterSizeMoreLess of 0 or less selects Less and above 0 selects More;
			// save_gui_config stores 0 or 1.
			this.rbLess.Checked = this.config.filterSizeMoreLess <= 0;
			this.rbMore.Checked = this.config.filterSizeMoreLess > 0;

			this.cbxNewUpdated.Checked = this.config.filterShowNew;

			if(this.listViewJob != null)
			{
				// Expects six columns in each list and six widths in each config array.
				this.listViewJob.Columns[0].Width		= this.config.jobListColumnSize[0];
				this.listViewJob.Columns[1].Width		= this.config.jobListColumnSize[1];
				this.listViewJob.Columns[2].Width		= this.config.jobListColumnSize[2];
				this.listViewJob.Columns[3].Width		= this.config.jobListColumnSize[3];
				this.listViewJob.Columns[4].Width		= this.config.jobListColumnSize[4];
				this.listViewJob.Columns[5].Width		= this.config.jobListColumnSize[5];
			}
			
			// Sort column and order are restored even when the list view is null.
			this.sort_listViewJob.column				= this.config.jobListSortColumn;
			this.sort_listViewJob.ascending				= this.config.jobListSortOrder;
			
			if(this.listViewPost != null)
			{
				this.listViewPost.Columns[0].Width		= this.config.postListColumnSize[0];
				this.listViewPost.Columns[1].Width		= this.config.postListColumnSize[1];
				this.listViewPost.Columns[2].Width		= this.config.postListColumnSize[2];
				this.listViewPost.Columns[3].Width		= this.config.postListColumnSize[3];
				this.listViewPost.Columns[4].Width		= this.config.postListColumnSize[4];
				this.listViewPost.Columns[5].Width		= this.config.postListColumnSize[5];
			}
			this.sort_listViewPost.column				= this.config.postListSortColumn;
			this.sort_listViewPost.ascending			= this.config.postListSortOrder;
		}

		private void save_gui_config()
		{
			// Fresh six-entry arrays; if a list view is null its widths are saved as 0.
			this.config.jobListColumnSize				= new int[6];
			this.config.postListColumnSize				= new int[6];
			
			this.config.windowState						= this.WindowState;
			this.config.mainTop							= this.Top;
			this.config.mainLeft						= this.Left;
			this.config.mainWidth						= this.Width;
			this.config.mainHeight						= this.Height;

			this.config.splHorizontalPosition			= this.listViewPost.Height; // the split's own value is -1 while the list is hidden
			this.config.splVerticalPosition				= this.splVertical.SplitPosition; 

			this.config.wordFilterItems					= new string[this.cbxJobWordFilter.Items.Count];
			// The word filter combo's items are copied into a string array of the same size.
			this.cbxJobWordFilter.Items.CopyTo( this.config.wordFilterItems, 0);

			this.config.wordFilterActive				= this.cbxJobWordFilter.Text;

			this.config.filterPartsMin					= (int)this.nmUDPartsMin.Value;
			this.config.filterPartMax					= (int)this.nmUDPartsMax.Value;

			// Text that does not parse as a long is saved as 0.
			try	{ this.config.filterSize				= long.Parse(this.txtFilterSize.Text);}
			catch	{this.config.filterSize				= 0;}
			
			// Less is stored as 0 and More as 1, matching the test in restore_gui_config.
			this.config.filterSizeMoreLess				= (this.rbLess.Checked ? 0 : 1 );

			this.config.filterShowNew					= this.cbxNewUpdated.Checked;

			if(this.listViewJob != null)
			{
				this.config.jobListColumnSize[0]		= this.listViewJob.Columns[0].Width;
				this.config.jobListColumnSize[1]		= this.listViewJob.Columns[1].Width;
				this.config.jobListColumnSize[2]		= this.listViewJob.Columns[2].Width;
				this.config.jobListColumnSize[3]		= this.listViewJob.Columns[3].Width;
				this.config.jobListColumnSize[4]		= this.listViewJob.Columns[4].Width;
				this.config.jobListColumnSize[5]		= this.listViewJob.Columns[5].Width;
			}
			this.config.jobListSortColumn		 		= this.sort_listViewJob.column;
			this.config.jobListSortOrder				= this.sort_listViewJob.ascending;
			
			if(this.listViewPost != null)
			{
				this.config.postListColumnSize[0]		= this.listViewPost.Columns[0].Width;
				this.config.postListColumnSize[1]		= this.listViewPost.Columns[1].Width;
				this.config.postListColumnSize[2]		= this.listViewPost.Columns[2].Width;
				this.config.postListColumnSize[3]		= this.listViewPost.Columns[3].Width;
				this.config.postListColumnSize[4]		= this.listViewPost.Columns[4].Width;
				this.config.postListColumnSize[5]		= this.listViewPost.Columns[5].Width;
			}
			this.config.postListSortColumn				= this.sort_listViewPost.column;
			this.config.postListSortOrder				= this.sort_listViewPost.ascending;
			
			// Save writes the filled config out.
			this.config.Save();
		}

		/// <summary>
		/// Builds a tip for a post-list item tagged with a cFullMessage, listing the servers and
		/// groups where whereArticleIs finds the message id.
		/// </summary>
		private void show_message_tip(ListViewItem item)
		{
			if(item == null && this.postListToolTip != null)
				this.postListToolTip.RemoveAll();
			
			cFullMessage msg = (item != null ? (cFullMessage)item.Tag : null);

			if( msg == null )
				return;
			
			if ( this.postListToolTip != null) 
			{
				this.postListToolTip.RemoveAll();
			}
			else
			{
				this.postListToolTip = new ToolTip();
				this.postListToolTip.AutoPopDelay = 12000;
				this.postListToolTip.InitialDelay = 1000;
				this.postListToolTip.ReshowDelay = 10;
				this.postListToolTip.ShowAlways = false;
			}
			int i, j;
			cServer server;
			cGroup group;
			string serversString = "";
			string groupsString = "";
			SortedList server_groups;
			
			// FIND SERVERS 
			for (i = 0; i < Globals.servers.Count; i++)
			{
				if((server = ((cServer)Globals.servers.GetByIndex(i))) == null)
					continue;

				if((server_groups = server.whereArticleIs(msg.id)) == null)
					continue;

				// Server names are joined by single spaces. Each group name is followed by a
				// space, and a group found on several servers is listed again, e.g. server A with
				// g1 and g2 plus server B with g1 gives "A B" and "g1 g2 g1 ".
				serversString += (serversString.Length == 0 ? server.name : " " + server.name);

				for ( j = 0; j < server_groups.Count; j++)
				{
					if((group = (cGroup)server_groups.GetByIndex(j)) == null)
						continue;

					groupsString += group.name + " ";
				}
			}
			
			string tip = msg.subject +
				"\nAttachemnt filename - " + msg.attachment_name +
				"\nParts - " + msg.parts.ToString() + '/' + msg.parts_expected.ToString() +
				" Size " + msg.byte_count.ToString() +
				"\nGroups - " + groupsString +
				"\nServers - " + serversString +
				"\nFrom " + msg.username + 
				" - " + msg.address + 
				"\nPosted " + msg.post_time.ToString();

			postListToolTip.SetToolTip(this.listViewPost, tip);
		}


		/// <summary>
		/// Builds a tip for a job-list item tagged with a cPostItem, using its own servers and
		/// groups text; the "N" format gives separators and two decimals, e.g. 1234567 →
		/// "1,234,567.00" in en-US.
		/// </summary>
		private void show_post_tip(ListViewItem item )
		{
			if(item == null && this.jobListToolTip != null)
				this.jobListToolTip.RemoveAll();
			
			cPostItem msg = (item != null ? (cPostItem)item.Tag : null);

			if( msg == null )
				return;
			
			if ( this.jobListToolTip != null) 
			{
				this.jobListToolTip.RemoveAll();
			}
			else
			{
				this.jobListToolTip = new ToolTip();
				this.jobListToolTip.AutoPopDelay = 12000;
				this.jobListToolTip.InitialDelay = 1000;
				this.jobListToolTip.ReshowDelay = 10;
				this.jobListToolTip.ShowAlways = false;
			}
			
			string tip = msg.subject +
				"\nAttachemnt filename - " + msg.attachment +
				"\n Parts - " + msg.parts.ToString() + 
				" Size " + msg.size.ToString("N") +
				"\nFrom " + msg.sender + 
				" - " + msg.email + 
				"\nServers - " + msg.servers +
				"\nGroups - " + msg.groups +
				"\nPosted " + msg.post_time.ToString();

			jobListToolTip.SetToolTip(listViewJob, tip);
		}


		/// <summary>
		/// Both wrappers re-key messages by id in a Hashtable, where a repeated id throws
		/// ArgumentException from Add.
		/// </summary>
		private SortedList make_wanted_list( SortedList income)
		{
			Hashtable messages = new Hashtable();
			foreach( cFullMessage msg in income.Values)
			{
				messages.Add( msg.id, msg);
			}

			return make_wanted_list(messages);		
		}

		private SortedList make_wanted_list(ArrayList income)
		{
			Hashtable messages = new Hashtable();
			for ( int i = 0; i < income.Count; i++ )
				messages.Add( ((cFullMessage)income[i]).id, income[i] );
			return make_wanted_list(messages);
		}

		/// <summary>
		/// Clears the wanted flag on every message and drops those without all parts. It keeps one
		/// message per attachment_name, flags those as wanted and returns them keyed by id string.
		/// </summary>
		private SortedList make_wanted_list(Hashtable income)
		{
			cFullMessage msg, old_msg;
			
			//id sorted list
			SortedList id_sorted = new SortedList();
			//identifier - > msg
			SortedList identifier_map = new SortedList();

			foreach( cFullMessage msg1 in income.Values)
			{
				msg1.setWanted(false);
				
				if(!msg1.HasAllParts())
					continue;

				// SortedList.Add throws if two messages give the same id string.
				id_sorted.Add( msg1.GetIdString(), msg1);
			}
			
			for( int i = 0; i < id_sorted.Count; i++)
			{
				msg = (cFullMessage)id_sorted.GetByIndex(i);
				if(identifier_map.ContainsKey( msg.attachment_name ) )
				{
					old_msg = (cFullMessage)identifier_map[msg.attachment_name];
					// The first message in id order holds a name until a later-posted one with
					// parts equal to parts_expected replaces it, e.g. "a.zip" posted at 10:00 then
					// 11:00 keeps the 11:00 one.
					if(msg.post_time > old_msg.post_time && msg.parts == msg.parts_expected)
						identifier_map[msg.attachment_name] = msg;
				}
				else
					identifier_map.Add(msg.attachment_name, msg);	
			}
			
			id_sorted.Clear();
			
			for( int i = 0; i < identifier_map.Count; i++ )
			{
				msg = (cFullMessage)identifier_map.GetByIndex(i);
				id_sorted.Add( msg.GetIdString(), msg);
				msg.setWanted(true);
			}

			return id_sorted;		
		}

		/// <summary>
		/// Has the signature of a System.Threading.TimerCallback, with the form passed as state.
		/// </summary>
		private static void bandwidth_update(Object state)
		{
			((MainForm)state).bandwidth_update();
		}

		/// <summary>
		/// Sums each server's bandwidth(), divides by 1000 and shows the average of the last ten
		/// samples.
		/// </summary>
		private void bandwidth_update()
		{
			try
			{
				float bw = 0f;

				for (int i = 0; Globals.servers != null && i < Globals.servers.Count; i++)
				{
					bw += (float)((cServer)Globals.servers.GetByIndex(i)).bandwidth();
				}

				//Kbps
				bw = bw / 1000;

				// Keeps at most ten samples by dropping the oldest before adding.
				if ( this.average_bandwidth.Count >= 10 )
					this.average_bandwidth.RemoveAt( 0 );

				this.average_bandwidth.Add( bw );

				bw = 0;

				for ( int i = 0; i < this.average_bandwidth.Count; i++ )
				{
					bw += (float)this.average_bandwidth[i];
				}

				bw = bw / (float)this.average_bandwidth.Count;

				// Averages above 1 are shown as KBps; otherwise they are multiplied back by 1000,
				// e.g. 0.25 → "250 Bps", and an exact zero shows "0.0" through the zero section of
				// the format.
				if ( bw > 1 )
					this.sbpBandwidth.Text = bw.ToString( "#,###.##;;0.0" ) + " KBps";
				else
				{
					bw = bw * 1000;
					this.sbpBandwidth.Text = bw.ToString( "###;;0.0" ) + " Bps";
				}

				if ( this.current_job != null )
				{
					TimeSpan span = DateTime.Now - this.current_job.time_started;
					// Hours appear only when nonzero, e.g. 1h 5m 7s → "1:05:07" and 5m 7s →
					// "05:07".
					this.sbpTElapsed.Text = (span.Hours > 0 ? span.Hours.ToString("##:") : "") + span.Minutes.ToString("00:") + span.Seconds.ToString("00");
				}
				else
				{
					this.sbpTElapsed.Text = "";
				}
			}
			catch(Exception e)
			{
				// Any failure here is only traced, so the status bar keeps its last text.
				System.Diagnostics.Trace.WriteLine("Exception - can't display bandwidth : " + e.Message + " : " + e.StackTrace.ToString());
			}
		}

		/// <summary>
		/// Lays each progress bar over its status bar panel; nothing moves until the ops bar exists
		/// and has a parent.
		/// </summary>
		private void statusBarMain_Resize( object sender, System.EventArgs e)
		{
			if(this.pBarExOpsProgress == null || this.pBarExOpsProgress.Parent == null)
				return;

			// PROCESS BAR MSGS
			Rectangle rct = get_progress_bar_bounds(this.sbpMessage);			

			this.pBarExOpsProgress.Location = new Point(rct.X, rct.Y);
			this.pBarExOpsProgress.Size = new Size(rct.Width, rct.Height);
			
					
			// PROCESS BAR JOB
			rct = get_progress_bar_bounds(this.sbpJob);			
			this.pBarExJobProgress.Location = new Point(rct.X, rct.Y);
			this.pBarExJobProgress.Size = new Size(rct.Width, rct.Height);
		}

		
		/// <summary>
		/// Empty text hides the bar's label, and percent is clamped to 0–100, e.g. 150 → 100 and -5
		/// → 0.
		/// </summary>
		private void show_progress_job(string text, long percent)
		{
			this.pBarExJobProgress.Show();
			if(text == string.Empty)
			{
				this.pBarExJobProgress.ShowProgressText = false;
			}
			else
			{
				this.pBarExJobProgress.ShowProgressText = true;
			}
			this.pBarExJobProgress.ProgressText = text;
			this.pBarExJobProgress.Value = (int)Math.Min(100, Math.Max(0, percent));
		}


		/// <summary>
		/// Same as show_progress_job, for the operations bar.
		/// </summary>
		private void show_progress_ops(string text, long percent)
		{
			this.pBarExOpsProgress.Show();
			if(text == string.Empty)
			{
				this.pBarExOpsProgress.ShowProgressText = false;
			}
			else
			{
				this.pBarExOpsProgress.ShowProgressText = true;
			}
			this.pBarExOpsProgress.ProgressText = text;
			this.pBarExOpsProgress.Value = (int)Math.Min(100, Math.Max(0, percent));
		}

		
		/// <summary>
		/// x is the sum of the widths of the panels before this one, and the rectangle is inset by
		/// the 3D border. E.g. panels 200 and 150 wide, border 2×2 and client height 22 give (202,
		/// 2, 146, 18) for the second panel.
		/// </summary>
		private Rectangle get_progress_bar_bounds(StatusBarPanel panel)
		{
			StatusBar status_bar = panel.Parent;
			Size border_size = SystemInformation.Border3DSize;
			int x = 0;

			int index = status_bar.Panels.IndexOf(panel);
			
			for(int i = 0; i < index; i++)
				x += status_bar.Panels[i].Width;
			
			Rectangle rct = new Rectangle(
						x + border_size.Width, 
						border_size.Height,
						panel.Width - 2*border_size.Width,
						status_bar.ClientSize.Height - 2*border_size.Height);

			return rct;
		}
		
	}
}
