using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Internet.NNTP.Client;
using BririVik;

namespace cPostWatcher
{
    /// <summary>
    /// Summary description for MainForm.
    /// </summary>
    public partial class MainForm : System.Windows.Forms.Form
    {
        #region Jobs View Panel

        private void cmJobsPanel_Popup(object sender, System.EventArgs e)
        {
            if (cmJobsPanel == null)
            {
                return;
            }
            TreeNode m_trvnd;
            m_trvnd = trvJobs.GetNodeAt(trvJobs.PointToClient(System.Windows.Forms.Control.MousePosition));
            if ((m_trvnd != null) && (m_trvnd.Tag != null))
            {
                trvJobs.SelectedNode = m_trvnd;
            }
        }

        private void btnDeleteJobs_Click(object sender, System.EventArgs e)
        {
            this.cmiRemoveJob_Click(null, null);
        }

        private void btnClearJobs_Click(object sender, System.EventArgs e)
        {
            this.cmiClearList_Click(null, null);
        }

        private void cmiUpJob_Click(object sender, System.EventArgs e)
        {
            TreeNode trSelectedNode = trvJobs.SelectedNode;
            JobRequest job_req;
            int i;
            
            if (trSelectedNode == null)
            {
                return;
            }
            job_req = (JobRequest)trSelectedNode.Tag;
            i = this.jobs_list.IndexOf(job_req);
            if ((job_req.job == null) || (i <= 0))
            { // Current active Job cannot be reordered
                return;
            }
            lock (this.jobs_list)
            {
                this.jobs_list.RemoveAt(i);
                i = (i > 0) ? (i - 1) : (0);
                this.jobs_list.Insert(i, job_req);
            }
            i = this.trvJobs.Nodes.IndexOf(trSelectedNode);
            lock (this.trvJobs.Nodes)
            {
                this.trvJobs.Nodes.RemoveAt(i);
                i = (i > 0) ? (i - 1) : (0);
                this.trvJobs.Nodes.Insert(i, trSelectedNode);
            }
        }

        private void cmiDownJob_Click(object sender, System.EventArgs e)
        {
            TreeNode trSelectedNode = trvJobs.SelectedNode;
            JobRequest job_req;
            int i;
            if (trSelectedNode == null)
            {
                return;
            }
            job_req = (JobRequest)trSelectedNode.Tag;
            i = this.jobs_list.IndexOf(job_req);
            if ((job_req.job == null) || (i < 0))
            { // Current active Job cannot be reordered
                return;
            }
            lock (this.jobs_list)
            {
                this.jobs_list.RemoveAt(i);
                i = (i >= this.jobs_list.Count) ? (i) : (i + 1);
                this.jobs_list.Insert(i, job_req);
            }
            i = this.trvJobs.Nodes.IndexOf(trSelectedNode);
            lock (this.trvJobs.Nodes)
            {
                this.trvJobs.Nodes.RemoveAt(i);
                i = (i >= this.trvJobs.Nodes.Count) ? (i) : (i + 1);
                this.trvJobs.Nodes.Insert(i, trSelectedNode);
            }
        }

        private void cmiRemoveJob_Click(object sender, System.EventArgs e)
        {
            TreeNode trSelectedNode = trvJobs.SelectedNode;
            int firstIndex = -1;
            int i = 0;
            for (; i < trvJobs.Nodes.Count; i++)
            {
                if (((JobRequest)trvJobs.Nodes[i].Tag).job != null)
                {
                    firstIndex = i;
                    break;
                }
            }
            if ((trSelectedNode == null) ||
                ((firstIndex >= 0) &&
                 (trvJobs.Nodes[firstIndex] == trSelectedNode)))
            {
                System.Media.SystemSounds.Beep.Play(); // Just say not OK
                return;
            }
            int n = this.trvJobs.Nodes.IndexOf(trSelectedNode);
            int ji = n - firstIndex - 1;
            this.trvJobs.Nodes.Remove(trSelectedNode);
            JobRequest job_req = (JobRequest)trSelectedNode.Tag;
            if ((job_req.job != null) && (ji >= 0))
            {
                this.jobs_list.RemoveAt(ji);
            }
            int cnt = (this.current_job == null) ? (this.jobs_list.Count) : (this.jobs_list.Count + 1);
            if (cnt > 0)
            {
                this.tabJobs.Text = "Jobs - " + cnt.ToString();
            }
            else
            {
                this.tabJobs.Text = "Job";
            }

        }

        private void cmiClearList_Click(object sender, System.EventArgs e)
        {
            for (int i = trvJobs.Nodes.Count - 1; i >= 0; i--)
            {
                TreeNode tr_node = trvJobs.Nodes[i];
                if ((tr_node.Tag == null) ||
                    (((JobRequest)tr_node.Tag).job == null))
                { // Not the first node
                    trvJobs.Nodes.RemoveAt(i);
                }
            }
        }

        #endregion

        #region Scan Result : ListView

        private void cmiScanListDownloadPost_Click(object sender, System.EventArgs e)
        {
            cPost work_post = null;
            cPostItem item = null;
            if (this.listViewJob.SelectedItems.Count > 0)
            {
                item = (cPostItem)this.listViewJob.SelectedItems[0].Tag;
                if (item != null)
                {
                    work_post = item.post;
                }
            }
            else
            {
                work_post = (cPost)this.listViewPost.Tag;
            }
            
            if (work_post == null)
            {
                return;
            }
            PostWatch pw = new PostWatch(work_post);
            for (int i = 1; i < this.listViewJob.SelectedItems.Count; i++)
            {
                work_post = ((cPostItem)this.listViewJob.SelectedItems[i].Tag).post;
                if (work_post != null)
                {
                    foreach (cFullMessage fmsg2 in work_post.message_table.Values)
                    {
                        if (!pw.post.message_table.ContainsKey(fmsg2.id))
                        {
                            pw.post.message_table.Add(fmsg2.id, fmsg2);
                        }
                    }
                }
            }
            pw.servers = Globals.servers;
            foreach (cFullMessage fmsg2 in pw.post.message_table.Values)
            {
                #if DEBUG
                Trace.WriteLine("(!) cmiScanListDownloadPost_Click setWanted(true) : " + fmsg2.attachment_name);
                #endif
                fmsg2.setWanted(true);
            }
            TreeNode trv = new TreeNode(pw.name);
            trv.Tag = pw;
            this.trvPosts.Nodes.Add(trv);
            this.trvPosts.SelectedNode = trv;
            pw.updated_time = DateTime.Now;
            pw.previous_update_time = pw.updated_time;
            pw.store_path = this.config.default_download_path;
            if (this.config.add_postname_to_download_path)
            {
                pw.store_path = pw.store_path + @"/" + pw.name;
            }
            pw.store_path = pw.store_path.Replace('\\', '/').Replace("//","/");
            this.show_post_watch(pw, true);
            this.add_job(pw, JobRequest.job_type_enum.post_all_get);
            this.start_next_job();
        }

        private void cmiScanListWatchPost_Click(object sender, System.EventArgs e)
        {
            this.miWatchPost_Click(null, null);
        }

        private void cmiScanListViewMessage_Click(object sender, System.EventArgs e)
        {
            cPost work_post = null;
            cPostItem item = null;
            if (this.listViewJob.SelectedItems.Count > 0)
            {
                item = (cPostItem)this.listViewJob.SelectedItems[0].Tag;
                if (item != null)
                {
                    work_post = item.post;
                }
            }
            else
            {
                work_post = (cPost)this.listViewPost.Tag;
            }
            if (work_post == null)
            {
                return;
            }
            MessageWatch mw = new MessageWatch();
            mw.name = "Message From " + work_post.from_name + " " + work_post.from_address;
            mw.choose_message(work_post);
            mw.servers = Globals.servers;
            // The Message tab comes up empty at once; it shows only the article of the last read
            // asked for.
            this.tpMessage.Tag = mw;
            this.lvMessage.Items.Clear();
            this.lvMessage.Tag = null;
            if (this.tabControlResult.TabPages.IndexOf(this.tpMessage) < 0)
                this.tabControlResult.TabPages.Add(this.tpMessage);
            this.tabControlResult.SelectedTab = this.tpMessage;
            this.add_job(mw, JobRequest.job_type_enum.message_all_read);
            this.start_next_job();
        }

        private void cmiFilterByWord_Click(object sender, System.EventArgs e)
        {
            int istart;
            int ilast;
            if (this.btnFilter.Text.CompareTo("Filter On") == 0)
            {
                istart = this.cmiFilterByWord.Text.IndexOf("'");
                ilast = this.cmiFilterByWord.Text.LastIndexOf("'");
                if ((istart >= 0) && (ilast > istart))
                {
                    this.cbxJobWordFilter.Text = this.cmiFilterByWord.Text.Substring(istart + 1, ilast - istart - 1);
                }
            }
            this.btnFilter_Click(null, null);
        }

        /// <summary>
        /// Offers the file name of the post under the pointer (else the first selected one) as
        /// the word that cmiFilterByWord_Click reads between quotes.
        /// </summary>
        private void cmScansList_Popup(object sender, System.EventArgs e)
        {
            Point p = this.listViewJob.PointToClient(Control.MousePosition);
            ListViewItem item = this.listViewJob.GetItemAt(p.X, p.Y);
            if (item == null && this.listViewJob.SelectedItems.Count > 0)
            {
                item = this.listViewJob.SelectedItems[0];
            }
            cPostItem pi = (item != null) ? (cPostItem)item.Tag : null;
            if (this.btnFilter.Text.CompareTo("Filter On") == 0 && pi != null && pi.attachment.Length > 0)
            {
                this.cmiFilterByWord.Text = "Filter By Word '" + pi.attachment + "'";
            }
            else
            {
                this.cmiFilterByWord.Text = "Filter By Word";
            }
            this.cmiShowNewOnly.Checked = this.cbxNewUpdated.Checked;
        }

        private void cmiShowNewOnly_Click(object sender, System.EventArgs e)
        {
            this.cbxNewUpdated.CheckState = (this.cbxNewUpdated.CheckState == CheckState.Checked) ? (CheckState.Unchecked) : (CheckState.Checked);
        }

        #endregion

        #region Posts View Panel

        private void cmPostsPanel_Popup(object sender, System.EventArgs e)
        {
            if (cmPostsPanel == null)
            {
                return;
            }
            TreeNode m_trvnd;
            m_trvnd = this.trvPosts.GetNodeAt(this.trvPosts.PointToClient(System.Windows.Forms.Control.MousePosition));
            if (m_trvnd != null)
            {
                this.trvPosts.SelectedNode = m_trvnd;
            }
            if (this.trvPosts.SelectedNode == null)
            {
                return;
            }
            else if (this.trvPosts.SelectedNode.Parent == null)
            {
                cmiDownloadPost.Enabled = true;
                cmiUpdatePost.Enabled = true;
                cmiConfigurePost.Enabled = true;
                cmiVerifyFilenames.Enabled = true;
            }
            else
            {
                cmiDownloadPost.Enabled = false;
                cmiUpdatePost.Enabled = false;
                cmiConfigurePost.Enabled = false;
                cmiVerifyFilenames.Enabled = false;
            }
        }

        #endregion

        #region Filter Panel
        private void rbLess_Click(object sender, System.EventArgs e)
        {
            if (this.rbLess.Checked)
            {
                this.rbMore.Checked = false;
            }
        }

        private void rbMore_Click(object sender, System.EventArgs e)
        {
            if (this.rbMore.Checked)
            {
                this.rbLess.Checked = false;
            }
        }

        private void btnFilter_Click(object sender, System.EventArgs e)
        {
            string word;
            if (this.btnFilter.Text.CompareTo("Filter On") == 0)
            {
                ensure_visible_scan_post_top = (this.listViewJob.TopItem != null) ? 
                                               (cPostItem)this.listViewJob.TopItem.Tag :
                                               null;
                this.btnFilter.Text = "Filter Off";
                this.cmiFilterByWord.Checked = true;
                word = this.cbxJobWordFilter.Text.Trim();
                if (word.Length > 0)
                {
                    for (int i = 0; i < cbxJobWordFilter.Items.Count; i++)
                    {
                        if (this.cbxJobWordFilter.Items[i].ToString().CompareTo(word) == 0)
                        {
                            this.cbxJobWordFilter.Items.RemoveAt(i);
                        }
                    }
                    this.cbxJobWordFilter.Items.Insert(0, word);
                    this.cbxJobWordFilter.Text = word;
                    if (this.cbxJobWordFilter.Items.Count > 12)
                    {
                        this.cbxJobWordFilter.Items.RemoveAt(12);
                    }
                }
                this.show_job_result((Scan)this.lblName.Tag, true);

            }
            else
            {
                this.cmiFilterByWord.Checked = false;
                this.btnFilter.Text = "Filter On";
                this.show_job_result((Scan)this.lblName.Tag, false);
                int i;
                ListViewItem lvi = null;
                for (i = 0; i < this.listViewJob.Items.Count; i++)
                {
                    if (this.listViewJob.Items[i].Tag == this.ensure_visible_scan_post_top)
                    {
                        this.listViewJob.EnsureVisible(i);
                        lvi = this.listViewJob.Items[i];
                        break;
                    }
                }
                while ((i < this.listViewJob.Items.Count) && 
                       (this.listViewJob.TopItem != lvi))
                {
                    this.listViewJob.EnsureVisible(i);
                    i++;
                }
                this.ensure_visible_scan_post_top = null;
            }
        }

        private void cbxNewUpdated_CheckedChanged(object sender, System.EventArgs e)
        {
                this.show_job_result((Scan)this.lblName.Tag, 
                    (this.btnFilter.Text.CompareTo("Filter Off") == 0) );
        }

        private void cbxJobWordFilter_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.btnFilter.Text.CompareTo("Filter Off") == 0)
            {
                this.show_job_result((Scan)this.lblName.Tag, true);
            }
        }

        #endregion

        #region Events Receivers

        public void formLogEventHandler(Object sender, eventArgsLog e)
        {
            if (this.InvokeRequired) { this.BeginInvoke(new eventHandlerLog(this.formLogEventHandler), new object[] { sender, e }); return; }
            this.add_log_line(e.message);
        }

        public void Scan_EventHandler(object sender, JobEventArg e)
        {
            if (this.InvokeRequired) { this.BeginInvoke(new JobEventHandler(this.Scan_EventHandler), new object[] { sender, e }); return; }
            int percent = 0;
            string msg = "";
            try
            {
                this.show_progress_job(((Scan)sender).name, 0);
                switch (e.state)
                {
                    case JobEventArg.State.StartedJob:
                        {
                            this.sbpOps.Text = "Started ...";
                            msg = (string)e.tag;
                            this.unload_scans_except(((Scan)sender).name);
                            this.listViewPost.Items.Clear();
                            this.listViewPost.Hide();
                            this.setProgressPanelInGuiThread(this.scanProgressPanel);
                            break;
                        }
                    case JobEventArg.State.StartedMessagesUpdate:
                        {
                            cGroup grp;
                            this.unload_scans_except(((Scan)sender).name);
                            this.listViewPost.Items.Clear();
                            this.listViewPost.Hide();
                            this.sbpOps.Text = "Messages Update";
                            grp = (cGroup)e.tag;
                            percent = (int)(grp.message_table().Count * 100 / grp.server_info.messages_count);
                            msg = grp.name + " - " + percent.ToString() + "% of " + grp.server_info.messages_count.ToString();
                            this.show_group_update_progress((Scan)sender, grp, percent);
                            break;
                        }
                    case JobEventArg.State.ProgressMessagesUpdate:
                        {
                            cGroup grp;
                            this.sbpOps.Text = "Messages Update";
                            grp = (cGroup)e.tag;
                            percent = (int)(grp.message_table().Count * 100 / grp.server_info.messages_count);
                            msg = grp.name + " - " + percent.ToString() + "% of " + grp.server_info.messages_count.ToString();
                            this.show_group_update_progress((Scan)sender, grp, percent);
                            break;
                        }
                    case JobEventArg.State.FinishGroupUpdate:
                        {
                            cGroup grp;
                            this.sbpOps.Text = "Messages Update";
                            percent = 100;
                            grp = (cGroup)e.tag;
                            msg = grp.name + " - " + percent.ToString() + "% of " + grp.server_info.messages_count.ToString();
                            this.show_group_update_progress((Scan)sender, grp, percent);
                            break;
                        }
                    case JobEventArg.State.FinishMessagesUpdate:
                        {
                            this.sbpOps.Text = "Done Messages Update";
                            break;
                        }
                    case JobEventArg.State.StartedMessagesLoad:
                        {
                            cGroup grp;
                            this.unload_scans_except(((Scan)sender).name);
                            this.listViewPost.Items.Clear();
                            this.listViewPost.Hide();
                            this.sbpOps.Text = "Loading Messages";
                            grp = (cGroup)e.tag;
                            msg = grp.name;
                            break;
                        }
                    case JobEventArg.State.ProgressMessagesLoad:
                        {
                            cGroup grp;
                            this.sbpOps.Text = "Loading Messages";
                            grp = (cGroup)e.tag;
                            msg = grp.name;
                            break;
                        }
                    case JobEventArg.State.FinishMessagesLoad:
                        {
                            cGroup grp;
                            this.sbpOps.Text = "Done Loading Messages";
                            grp = (cGroup)e.tag;
                            if (((Scan)sender).state == Scan.State.ProcessFullLoad)
                            {
                                percent = 100;
                            }
                            this.show_group_update_progress((Scan)sender, grp, percent);
                            break;
                        }
                    case JobEventArg.State.StartedAssemblingMessages:
                        {
                            this.sbpOps.Text = "Assembling ... ";
                            msg = "Sorting headers, Please wait ...";
                            break;
                        }
                    case JobEventArg.State.FinishAssemblingMessages:
                        {
                            int cnt;
                            this.sbpOps.Text = "Done Assembling";
                            cnt = (int)e.tag;
                            msg = cnt.ToString() + " messages in scan";
                            break;
                        }
                    case JobEventArg.State.StartedAttachmentProbe:
                        {
                            this.sbpOps.Text = "Verifying attachments ...";
                            msg = e.tag.ToString();
                            break;
                        }
                    case JobEventArg.State.ProgressAttachmentProbe:
                        {
                            this.sbpOps.Text = "Verifying attachments ...";
                            int[] progress = (int[])e.tag;
                            percent = progress[0];
                            msg = "Checked " + percent.ToString() + "% of "  + progress[1] + " attachments";
                            break;
                        }
                    case JobEventArg.State.FinishAttachmentProbe:
                        {
                            this.sbpOps.Text = "Attachments verified";
                            Trace.WriteLine("Scan Finished Attachment Verification Scan_EventHandler scan: " +
                                                             ((Scan)sender).name);
                            break;
                        }
                    case JobEventArg.State.FinishJob:
                        {
                            if (sender == this.current_job.job)
                            {
                                this.current_job.status = (int)Scan.State.Success;
                            }
                            this.sbpOps.Text = "Scan Done";
                            Trace.WriteLine("Scan Finished message Scan_EventHandler scan: " +
                                                             ((Scan)sender).name);
                            break;
                        }
                    case JobEventArg.State.FailedJob:
                        {
                            if (sender == this.current_job.job)
                            {
                                this.current_job.status = (int)Scan.State.Error;
                            }
                            this.sbpOps.Text = "Scan Failed";
                            msg = e.message;
                            Trace.WriteLine("Scan Failed message Scan_EventHandler scan: " + ((Scan)sender).name);
                            break;
                        }
                    case JobEventArg.State.AbortedJob:
                        {
                            if (sender == this.current_job.job)
                            {
                                this.current_job.status = (int)Scan.State.Aborted;
                            }
                            Trace.WriteLine("Scan Aborted message Scan_EventHandler scan: " + ((Scan)sender).name);
                            this.sbpOps.Text = "Scan Aborted";
                            msg = "Aborted";
                            break;
                        }
                    default:
                        {
                            this.sbpOps.Text = "";
                            break;
                        }
                }
                this.show_progress_ops(msg, percent);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception in Scan_EventHandler scan: " + ((Scan)sender).name + " " + exc.Message + " " + exc.StackTrace.ToString());
            }
            if ((e.state == JobEventArg.State.FailedJob) ||
                (e.state == JobEventArg.State.FinishJob) ||
                (e.state == JobEventArg.State.AbortedJob))
            {
                this.btnFilter.Text = "Filter On";
                this.show_job_result((Scan)this.current_job.job, false);
                this.start_next_job();
            }
        }

        public void postEvent_Handler(object sender, postEventArg e)
        {
            if (this.InvokeRequired) { this.BeginInvoke(new postEventHandler(this.postEvent_Handler), new object[] { sender, e }); return; }
            object[] param = new object[3];
            try
            {
                PostWatch pw = (PostWatch)sender;
                this.show_progress_job(pw.name, 0);
                switch (e.state)
                {
                    case postEventArg.State.InProgress:
                        {
                            this.sbpOps.Text = "Verifying ... ";
                            break;
                        }
                    case postEventArg.State.Done:
                        {
                            if (this.current_job.job == pw)
                            {
                                this.current_job.status = JobRequest.job_status_enum.finished_OK;
                            }
                            pw.post_event -= new postEventHandler(this.postEvent_Handler);
                            ((PostWatch)pw.original).update_from_verified_postwatch(pw);
                            this.sbpOps.Text = "Verified";
                            param[0] = this;
                            param[1] = (PostWatch)pw.original;
                            param[2] = false;
                            this.trvPosts.Invoke(showPostWatch, param);
                            this.start_next_job();
                            break;
                        }
                    case postEventArg.State.Error:
                        {
                            if (this.current_job.job == pw)
                            {
                                this.current_job.status = JobRequest.job_status_enum.finished_error;
                            }
                            pw.post_event -= new postEventHandler(this.postEvent_Handler);
                            this.sbpOps.Text = "Verification Failed";
                            this.start_next_job();
                            break;
                        }
                    case postEventArg.State.Aborted:
                        {
                            if (this.current_job.job == pw)
                            {
                                this.current_job.status = JobRequest.job_status_enum.finished_aborted;
                            }
                            pw.post_event -= new postEventHandler(this.postEvent_Handler);
                            this.sbpOps.Text = "Verification\tAborted";
                            this.start_next_job();
                            break;
                        }
                    default:
                        {
                            this.sbpOps.Text = "";
                            break;
                        }
                }
                this.show_progress_ops(e.message, e.percent_done_ops);
            }
            catch
            {
            }
        }

        public void postUpdateEvent_Handler(object sender, PostUpdateEventArg e)
        {
            if (this.InvokeRequired) { this.BeginInvoke(new PostUpdateEventHandler(this.postUpdateEvent_Handler), new object[] { sender, e }); return; }
            object[] param = new object[3];
            try
            {
                PostWatch pw = (PostWatch)sender;
                this.show_progress_job(pw.name, 0);
                switch (e.state)
                {
                    case PostUpdateEventArg.State.InProgress:
                        {
                            this.sbpOps.Text = "Updating ... ";
                            break;
                        }
                    case PostUpdateEventArg.State.Done:
                        {
                            if (this.current_job.job == pw)
                            {
                                this.current_job.status = JobRequest.job_status_enum.finished_OK;
                            }
                            pw.update_event -= new PostUpdateEventHandler(this.postUpdateEvent_Handler);
                            this.sbpOps.Text = "Update Done";
                            ((PostWatch)pw.original).update_from_verified_postwatch(pw);
                            param[0] = this;
                            param[1] = (PostWatch)pw.original;
                            param[2] = false;
                            this.trvPosts.Invoke(showPostWatch, param);
                            this.start_next_job();
                            break;
                        }
                    case PostUpdateEventArg.State.Error:
                        {
                            if (this.current_job.job == pw)
                            {
                                this.current_job.status = JobRequest.job_status_enum.finished_error;
                            }
                            pw.update_event -= new PostUpdateEventHandler(this.postUpdateEvent_Handler);
                            this.sbpOps.Text = "Update Failed";
                            this.start_next_job();
                            break;
                        }
                    case PostUpdateEventArg.State.Aborted:
                        {
                            if (this.current_job.job == pw)
                            {
                                this.current_job.status = JobRequest.job_status_enum.finished_aborted;
                            }
                            pw.update_event -= new PostUpdateEventHandler(this.postUpdateEvent_Handler);
                            this.sbpOps.Text = "Update\tAborted";
                            this.start_next_job();
                            break;
                        }
                    default:
                        {
                            this.sbpOps.Text = "";
                            break;
                        }
                }
                this.show_progress_ops(e.message, e.percent_done_ops);
            }
            catch
            {
            }
        }

        public void postDownloadEvent_Handler(object sender, PostDownloadEventArg e)
        {
            if (this.InvokeRequired) { this.BeginInvoke(new PostDownloadEventHandler(this.postDownloadEvent_Handler), new object[] { sender, e }); return; }
            try
            {
                PostWatch pw = (PostWatch)sender;
                cFullMessage fWork = null;
                this.show_progress_job(pw.name, 0);
                int percent = 0;
                switch (e.state)
                {
                    case progressReport.State.InProgress:
                        {
                            this.sbpOps.Text = "Downloading ... ";
                            if (e.tag != null)
                            {
                                fWork = (cFullMessage)e.tag;
                                if (fWork.state() == cFullMessage.State.Done)
                                {
                                    #if DEBUG
                                    Trace.WriteLine("(!) postDownloadEvent_Handler setWanted(false) Done : " + fWork.attachment_name);
                                    #endif
                                    fWork.setWanted(false);
                                }
                                this.show_file_watch(fWork, pw, false);
                                percent = (int)(fWork.parts_decoded() * 100 / fWork.parts);
                            }
                            break;
                        }
                    case progressReport.State.Done:
                        {
                            if (this.current_job.job == pw)
                            {
                                this.current_job.status = JobRequest.job_status_enum.finished_OK;
                            }
                            pw.download_event -= new PostDownloadEventHandler(this.postDownloadEvent_Handler);
                            this.sbpOps.Text = "Done Succesfully";
                            this.start_next_job();
                            break;
                        }
                    case progressReport.State.Error:
                        {
                            if (this.current_job.job == pw)
                            {
                                this.current_job.status = JobRequest.job_status_enum.finished_error;
                            }
                            pw.download_event -= new PostDownloadEventHandler(this.postDownloadEvent_Handler);
                            this.sbpOps.Text = "Failed";
                            this.start_next_job();
                            break;
                        }
                    case progressReport.State.Aborted:
                        {
                            if (this.current_job.job == pw)
                            {
                                this.current_job.status = JobRequest.job_status_enum.finished_aborted;
                            }
                            pw.download_event -= new PostDownloadEventHandler(this.postDownloadEvent_Handler);
                            this.sbpOps.Text = "Aborted";
                            this.start_next_job();
                            break;
                        }
                    default:
                        {
                            this.sbpOps.Text = "";
                            break;
                        }
                }
                this.show_progress_ops(e.message, percent);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception " + exc.Message + "\nStackTrace : " + exc.StackTrace.ToString());
            }
        }

        public void readMessageEvent_Handler(object sender, readMessageEventArg e)
        {
            if (this.InvokeRequired) { this.BeginInvoke(new readMessageEventHandler(this.readMessageEvent_Handler), new object[] { sender, e }); return; }
            try
            {
                MessageWatch mw = (MessageWatch)sender;
                switch (e.state)
                {
                    case readMessageEventArg.State.InProcess:
                        {
                            this.sbpOps.Text = "Reading ... ";
                            break;
                        }
                    case readMessageEventArg.State.Success:
                        {
                            if (this.current_job.job == mw)
                            {
                                this.current_job.status = JobRequest.job_status_enum.message_read_OK;
                            }
                            mw.read_event -= new readMessageEventHandler(this.readMessageEvent_Handler);
                            this.sbpOps.Text = "Done Succesfully";
                            if (this.tpMessage.Tag == mw)
                            {
                                ArrayList lines = (ArrayList)e.tag;
                                this.lvMessage.Tag = lines;
                                this.lvMessage.BeginUpdate();
                                this.lvMessage.Items.Clear();
                                for (int i = 0; i < lines.Count; i++)
                                {
                                    this.lvMessage.Items.Add(new ListViewItem((string)lines[i]));
                                }
                                this.lvMessage.EndUpdate();
                            }
                            this.start_next_job();
                            break;
                        }
                    case readMessageEventArg.State.Error:
                        {
                            if (this.current_job.job == mw)
                            {
                                this.current_job.status = JobRequest.job_status_enum.message_read_error;
                            }
                            mw.read_event -= new readMessageEventHandler(this.readMessageEvent_Handler);
                            this.sbpOps.Text = "Failed";
                            this.start_next_job();
                            break;
                        }
                    case readMessageEventArg.State.Aborted:
                        {
                            if (this.current_job.job == mw)
                            {
                                this.current_job.status = JobRequest.job_status_enum.message_read_aborted;
                            }
                            mw.read_event -= new readMessageEventHandler(this.readMessageEvent_Handler);
                            this.sbpOps.Text = "Aborted";
                            this.start_next_job();
                            break;
                        }
                    default:
                        {
                            this.sbpOps.Text = "";
                            break;
                        }
                }
                this.sbpMessage.Text = e.message;
            }
            catch
            {
            }
        }

        #endregion

        #region ListView of Job Posts

        private void listViewJob_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            this.sort_listViewJob.Sort(e.Column);
        }

        private void listViewJob_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (listViewJob.SelectedIndices.Count > 0)
            {
                cPostItem ppp = (cPostItem)listViewJob.Items[listViewJob.SelectedIndices[0]].Tag;
                if ((ppp != null) && (ppp.post != null))
                {
                    this.listViewPost.Show();
                    this.show_post(ppp.post);
                }
                else
                {
                    this.listViewPost.Hide();
                }
            }
        }

        /// <summary>
        /// The box around the pressed point that the pointer must leave before MouseMove starts
        /// a drag; empty when nothing was hit.
        /// </summary>
        internal static Rectangle drag_box(object hit, System.Windows.Forms.MouseEventArgs e)
        {
            if (hit == null)
            {
                return Rectangle.Empty;
            }
            Size size = SystemInformation.DragSize;
            return new Rectangle(new Point(e.X - size.Width / 2, e.Y - size.Height / 2), size);
        }

        private void listViewJob_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            listViewItemUnderMouseToDrag = this.listViewJob.GetItemAt(e.X, e.Y);
            dragSizeBox = drag_box(listViewItemUnderMouseToDrag, e);
        }

        private void listViewJob_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            dragSizeBox = Rectangle.Empty;
        }

        private void listViewJob_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            System.Collections.ArrayList lpost;

            if (this.listViewJob.GetItemAt(e.X, e.Y) != jobListTipsItem)
            {
                jobListTipsItem = listViewJob.GetItemAt(e.X, e.Y);
                if (jobListTipsItem != null)
                {
                   if (!jobListTipsItem.GetBounds(ItemBoundsPortion.Label).Contains(e.X, e.Y))
                   {
                      jobListTipsItem = null;
                   }
                }
                this.show_post_tip(jobListTipsItem);
            }

            if (((e.Button & MouseButtons.Left) == MouseButtons.Left) &&
                (dragSizeBox != Rectangle.Empty && !dragSizeBox.Contains(e.X, e.Y)) &&
                (listViewItemUnderMouseToDrag != null))
            { // Time to start drag operation
                if (this.tabControlMain.SelectedTab != this.tbPost)
                {
                    this.tabControlMain.SelectedTab = this.tbPost;
                }
                lpost = new System.Collections.ArrayList();
                if (listViewItemUnderMouseToDrag.Selected)
                { // Run through all selected items
                    for (int i = 0; i < this.listViewJob.SelectedItems.Count; i++)
                    {
                        lpost.Add(((cPostItem)this.listViewJob.SelectedItems[i].Tag).post);
                    }
                }
                else
                {
                    lpost.Add(((cPostItem)listViewItemUnderMouseToDrag.Tag).post);
                }
                this.listViewJob.DoDragDrop(lpost, DragDropEffects.Scroll | DragDropEffects.Copy | DragDropEffects.Move);
            }
        }

        #endregion

        #region DataBind to view's

        private void show_job_result(Scan job, bool filtering)
        {
            if (job == null)
            {
                return;
            }
            ListViewItem lvi = null;
            string[] lines;
            cPostItem pi;
            int i;

            string word = this.cbxJobWordFilter.Text.ToUpper();
            int parts_min = (int)this.nmUDPartsMin.Value;
            int parts_max = (int)this.nmUDPartsMax.Value;

            this.lblName.Tag = job;
            this.lblName.Text = job.name;
            this.lblWhen.Text = job.update_time.ToString();
            long size_less = 0;
            long size_more = 0;
            long base_size;
            try
            {
                base_size = long.Parse(this.txtFilterSize.Text);
                size_less = (this.rbLess.Checked) ? (base_size) : (0);
                size_more = (this.rbMore.Checked) ? (base_size) : (0);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Exception : " + exc.Message + "\nStack : " + exc.StackTrace.ToString());
            }

            this.listViewJob.BeginUpdate();
            this.listViewJob.Items.Clear();
            this.listViewJob.Sorting = SortOrder.None;
            this.listViewJob.ListViewItemSorter = null;

            bool show;

            for (i = 0; i < job.items.Length; i++)
            {
                show = true;
                pi = job.items[i];
                if (filtering)
                {
                    if ((word.Length > 0) && (pi.subject.ToUpper().IndexOf(word) < 0))
                    {
                        show = false;
                    }
                    else if ((parts_min > 0) && (pi.parts < parts_min))
                    {
                        show = false;
                    }
                    else if ((parts_max > 0) && (pi.parts > parts_max))
                    {
                        show = false;
                    }
                    else if ((size_less > 0) && (pi.size > size_less))
                    {
                        show = false;
                    }
                    else if ((size_more > 0) && (pi.size < size_more))
                    {
                        show = false;
                    }
                }
                if (cbxNewUpdated.Checked)
                {
                    if (pi.post_time.Ticks <= job.previous_modified_time.Ticks)
                        show = false;
                }
                if (show)
                {
                    lines = new string[]{pi.subject,
                                         pi.parts.ToString("d"),
                                         pi.attachment,
                                         pi.size.ToString("d"),
                                         pi.sender + " - " + pi.email,
                                         pi.post_time.ToString()};
                    lvi = new ListViewItem(lines);
                    lvi.Tag = pi;
                    if (pi.post_time.Ticks > job.previous_modified_time.Ticks)
                    {
                        lvi.BackColor = Color.LightBlue;
                    }
                    this.listViewJob.Items.Add(lvi);
                }
            }
            this.sort_listViewJob.Sort();
            this.listViewJob.EndUpdate();
            this.tabControlResult.SelectedTab = this.tpResult;
            if (job.IsFullyLoaded())
            {
                this.listViewPost.Show();
            }
            else
            {
                this.listViewPost.Hide();
            }
        }

        private void show_post_tree(PostWatch post, TreeNode post_root_node, bool show_all)
        {
            if ((post == null) || (post_root_node == null))
            {
                return;
            }
            post_root_node.Nodes.Clear();
            cFullMessage fmsg;
            System.Collections.ArrayList post_sorted_list = this.get_sorted_messages_by_filename(post.post.message_table, show_all);
            TreeNode[] post_nodes = new TreeNode[post_sorted_list.Count];
            for (int i = 0; i < post_sorted_list.Count; i++)
            {
                fmsg = (cFullMessage)post_sorted_list[i];
                post_nodes[i] = new TreeNode(fmsg.attachment_name);
                post_nodes[i].Tag = fmsg;
                post_nodes[i].Checked = fmsg.IsWanted();
            }
            post_root_node.Nodes.AddRange(post_nodes);
        }
        #endregion
    }
}
