/*
 * Holds one watched post, a set of multipart messages that together make up files, plus the
 * messages hidden through hide_message, and runs four kinds of background work on it: an update
 * that merges matching messages from a loaded Scan, an online check that drops part ids no server
 * reports, an attachment probe that sets the file name, and a download that decodes parts and
 * assembles files under store_path. Each start method refuses while IsBusy is true, sets a Process
 * state and starts one worker thread. The verification and download workers subscribe to server
 * events and wait on _done_event, which the handlers set once every query or file has ended. Each
 * handler call refreshes _event_time, and a wait fails on timeout when it grows too old while the
 * job is not paused. Outcomes go into state, out through the download, update and post events, and
 * into an XML file under ./config.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Security.Principal;
using System.Xml;
using System.Xml.Serialization;
using Internet.NNTP.Client;
namespace cPostWatcher
{
	/// <summary>
	/// Worker threads and server event handlers touch the same message objects and lists; the
	/// download handlers serialize on lock(this), while the verification, list-update and probe
	/// paths take no lock.
	/// </summary>
	public class PostWatch : Job
	{
        /// <summary>
        /// IsBusy counts all five Process values as busy, and each start method sets one of them
        /// before starting its thread, so a second start is refused while a worker runs; workers
        /// end in Success, Error or Aborted.
        /// </summary>
        public enum State { Created, RequestWatch, ProcessWatch, RequestDownload, ProcessDownload, RequestWatch_Download, ProcessWatch_Download,
                           RequestFilenameCheck,ProcessFilenameCheck, RequestVerification, ProcessVerification, Success, Error, Aborted };
        // properties
        [XmlIgnoreAttribute] public cPost post { get { return _post; }               set { _post = new cPost(value); update_keyword = post.file_name; } }
        /// <summary>
        /// Array view of the hidden messages, the form the XmlSerializer reads and writes; the
        /// getter returns them in message-id order because the backing SortedList is keyed by id.
        /// </summary>
        public cFullMessage[] hidden_messages
        {
            get
            {
                cFullMessage[] buf = new cFullMessage[_hidden_messages.Count];
                _hidden_messages.Values.CopyTo(buf, 0);
                return buf;
            }
            set
            {
                // The setter replaces the whole set; a repeated id in the array makes
                // SortedList.Add throw, leaving only the entries added before it.
                _hidden_messages.Clear();
                foreach (cFullMessage msg in value)
                {
                    _hidden_messages.Add(msg.id, msg);
                }
            }
        }
        /// <summary>
        /// Marked XmlIgnore, so the flag is not saved and a loaded watch starts with it false.
        /// </summary>
        [XmlIgnoreAttribute] public bool download { get { return _download; } set { _download = value; } }
        public bool auto_download_new { get { return _auto_download_new; } set { _auto_download_new = value; } }
        // WatchState
        public DateTime created_time { get { return _created_time; } set { _created_time = value; } }
        public DateTime previous_update_time { get { return _previous_update_time; } set { _previous_update_time = value; } }
        public DateTime updated_time { get { return _updated_time; } set { _updated_time = value; } }
        /// <summary>
        /// Null or empty paths fall back to ".", so the path joins in reset, verify_files_state and
        /// the download handlers always have a base folder.
        /// </summary>
        public String store_path { get { return _store_path; } set { _store_path = ((value == null) || (value.Length <= 0)) ? "." : value; } }
        public State state { get { return _state; } set { _state = value; } }
        public String update_keyword { get { return _update_keyword; } set { _update_keyword = value; } }
        public cVirtualServer VirtualServer { get { return _vserver; } set { _vserver = value; } }
        /// <summary>
        /// Serializable form of the virtual server. The getter builds a new item from each entry
        /// and clears its Server, so the item data is written without the live server object.
        /// </summary>
        public cVirtualServerItem [] VirtualServerIemCollection
		{
		get
			{
				cVirtualServerItem [] buf = new cVirtualServerItem [_vserver.Count];
				for (int i = 0; i < _vserver.Count; i++)
				{
					buf[i] = new cVirtualServerItem(_vserver.GetByIndex(i));
					buf[i].Server = null;
				}
				return buf;
			}
		set
			{
				// On load each item is matched by Name against Globals.servers; the live cServer
				// is attached again before SetVirtualServer, and items naming a server not in
				// Globals.servers are dropped.
				foreach (cVirtualServerItem vi in value)
				{
					if (Globals.servers.Contains(vi.Name))
					{
						vi.Server = (cServer)Globals.servers[vi.Name];
						_vserver.SetVirtualServer (vi);
					}
				}
			}
		} // VirtualServerIemCollection

        /// <summary>
        /// Not serialized. The setter rebuilds the base list from value, keeps only names that
        /// Globals.servers also holds, and makes sure each kept server also has an entry in the
        /// virtual server.
        /// </summary>
        [XmlIgnoreAttribute]
        public override SortedList servers 
        { 
            get { return base.servers; }
            set
            {
                // The names are ranked by priority here, but servers is a SortedList, so its
                // entries end up ordered by server name whatever order they are added in;
                // GetByIndex over servers therefore walks names alphabetically.
                _priority_server_names = ServerList.SortedByPriority(value, true);
                servers.Clear();
                foreach (string server_name in _priority_server_names)
                {
                    if (Globals.servers.ContainsKey(server_name))
                        servers.Add(server_name, Globals.servers[server_name]);
                }
                // add to virtual server if not there
                foreach (cServer server in servers.Values)
                {
                    if (!_vserver.GetServerList().Contains(server.name))
                    {
                        _vserver.SetVirtualServer(new cVirtualServerItem(server));
                    } // if
                }
            } // set
        } // servers

        [XmlIgnoreAttribute] public progressReport progress { get { return _progress; } set { _progress = value; } }

        /// <summary>
        /// Array form of the post's message table for serialization, in the table's Hashtable
        /// enumeration order. Reading it creates an empty post if none exists; since that goes
        /// through the post setter, update_keyword is also set from the new post's file_name.
        /// </summary>
        public cFullMessage[] messages
        {
            get
            {
                if (post == null)
                    post = new cPost();
                cFullMessage[] buf = new cFullMessage[post.message_table.Count];
                int count = 0;
                foreach (cFullMessage msg in post.message_table.Values)
                    buf[count++] = msg;
                return buf;
            }
            set
            {
                // The setter creates a missing post through the field, so update_keyword is left
                // as it is; the table is cleared, refilled through post.add, and then
                // post.choose_subject runs over the new contents.
                if (_post == null)
                    _post = new cPost();
                post.message_table.Clear();
                for (int i = 0; i < value.Length; i++)
                {
                    post.add(value[i]);
                }
                post.choose_subject();
            }
        } // messages

        /// <summary>
        /// Array form of the post's server list, keyed by server name; a repeated name in the array
        /// makes the Add throw.
        /// </summary>
        public cServer[] post_servers_array
        {
            get
            {
                if (post == null)
                    post = new cPost();
                cServer[] buf = new cServer[post_servers().Count];
                post_servers().Values.CopyTo(buf, 0);
                return buf;
            }
            set
            {
                if (post == null)
                    post = new cPost();
                post_servers().Clear();
                foreach (cServer server in value)
                {
                    post_servers().Add(server.name, server);
                }                
            }
        }

        /// <summary>
        /// Unlike the array properties it does not create a missing post, so post must already be
        /// set.
        /// </summary>
        public SortedList post_servers()
        {
            return post.get_server_list();
        } // post_servers

        /// <summary>
        /// Array form of the post's group list; the getter walks it by index, which for a
        /// SortedList is key order, and the setter keys each group by its name, so a repeated name
        /// throws.
        /// </summary>
        public cGroup[] groups
        {
            get
            {
                if (post == null)
                    post = new cPost();
                cGroup[] buf = new cGroup[groups_list().Count];
                for (int i = 0; i < groups_list().Count; i++)
                {
                    buf[i] = (cGroup)groups_list().GetByIndex(i);
                }
                return buf;
            }
            set
            {
                if (post == null)
                    post = new cPost();
                groups_list().Clear();
                for (int i = 0; i < value.Length; i++)
                {
                    groups_list().Add(value[i].name, value[i]);
                }
            }
        } // groups

        /// <summary>
        /// Like post_servers, needs post to be set.
        /// </summary>
        public SortedList groups_list()
        {
            return post.get_group_list();
        } // groups_list

        // methods
        public PostWatch()
		{
            _decoder = new cDecoder();
            created_time = DateTime.Now;
			previous_update_time = DateTime.Now;
            updated_time = DateTime.Now;
            store_path = ".";
            _filters = new DistillerFilterContainer();
			// Set through the field, so no post is needed here; post stays null until a message,
			// server or group property creates one.
			_update_keyword = "";
			servers = Globals.servers;
		} // PostWatch

		/// <summary>
		/// name and update_keyword both come from the post's file_name; the post setter stores a
		/// new cPost built from pst rather than pst itself.
		/// </summary>
		public PostWatch(cPost pst)
		{
            _decoder = new cDecoder();
			post = pst;
			name = post.file_name;
			created_time = DateTime.Now;
			previous_update_time = DateTime.Now;
			updated_time = DateTime.Now;
			store_path = ".";
            _filters = new DistillerFilterContainer();
			update_keyword = post.file_name;
			servers = Globals.servers;
		} // PostWatch

        /// <summary>
        /// Copy constructor behind Copy. The post setter builds a new cPost from pw.post, but
        /// hidden_messages copies only the array, so the hidden cFullMessage objects are the ones
        /// pw holds. The servers setter fills this watch's own virtual server, which the last line
        /// replaces with pw's, so both watches share one cVirtualServer.
        /// </summary>
        public PostWatch(PostWatch pw)
            : base(pw)
        {
            _decoder = new cDecoder();
            _filters = new DistillerFilterContainer();
            post = pw.post;
            name = pw.name;
            created_time = pw.created_time;
            previous_update_time = pw.previous_update_time;
            updated_time = pw.updated_time;
            store_path = pw.store_path;
            hidden_messages = pw.hidden_messages;
            this.download = pw.download;
            auto_download_new = pw.auto_download_new;
            assemble_incomplete = pw.assemble_incomplete;
            state = pw.state;
            update_keyword = pw.update_keyword;
            servers = Globals.servers;
            VirtualServer = pw.VirtualServer;
        } // PostWatch

        /// <summary>
        /// Moves a message out of the post into the hidden set and marks it unwanted, so the
        /// download never lists it and updates keep it hidden; returns false when the id is not in
        /// the post. An id already hidden makes SortedList.Add throw before the message leaves the
        /// post.
        /// </summary>
        public bool hide_message(string message_id)
        {
            if (!post.message_table.ContainsKey(message_id))
                return false;
            _hidden_messages.Add(message_id, post.message_table[message_id]);
            ((cFullMessage)post.message_table[message_id]).setWanted(false);
            post.message_table.Remove(message_id);
            return true;
        } // hide_message

        /// <summary>
        /// A null id restores every hidden message, each taken from index 0 until the set is empty,
        /// since a SortedList cannot be changed while it is enumerated. Restoring does not touch
        /// the wanted flag, and an id already in the post makes Hashtable.Add throw.
        /// </summary>
        public bool restore_message(string message_id)
        {
            if (message_id == null)
            {
                cFullMessage msg;
                while (_hidden_messages.Count > 0)
                {
                    msg = (cFullMessage)_hidden_messages.GetByIndex(0);
                    post.message_table.Add(msg.id, msg);
                    _hidden_messages.Remove(msg.id);
                }
                return true;
            }
            if (!_hidden_messages.ContainsKey(message_id))
                return false;
            post.message_table.Add(message_id, _hidden_messages[message_id]);
            _hidden_messages.Remove(message_id);
            return true;
        } // restore_message

		/// <summary>
		/// Aborting raises ThreadAbortException in the worker; each worker catches it, sets Aborted
		/// and reports it.
		/// </summary>
		public override void abort ()
		{
			base.abort ();
			if ( _thread != null  && _thread.IsAlive )  _thread.Abort ();
		} // abort

		/// <summary>
		/// Besides the base cleanup, this detaches the handlers from every server in servers and
		/// drops the download_event subscribers.
		/// </summary>
		public override void cleanup ()
		{
			base.cleanup();
			unsubscribe_handlers();
		} // cleanup

		/// <summary>
		/// paused is read by the verification and download wait loops, which keep refreshing
		/// _event_time while it is set, so a paused job does not time out.
		/// </summary>
		public override void pause()
		{
			base.pause ();
			paused = true;
		} // pause

		/// <summary>
		/// _event_time is refreshed before paused is cleared, so a wait loop that sees the job
		/// running again measures its timeout from the resume, not from the last event before the
		/// pause.
		/// </summary>
		public override void resume()
		{
			_event_time = DateTime.Now;
			paused = false;
			base.resume ();
		} // resume

		public override bool IsBusy()
		{
            return ((state == State.ProcessWatch) ||
                    (state == State.ProcessDownload) ||
                    (state == State.ProcessVerification) ||
                    (state == State.ProcessFilenameCheck) ||
                    (state == State.ProcessWatch_Download));
		} // IsBusy

		/// <summary>
		/// Goes through the copy constructor, so the copy shares the virtual server and the hidden
		/// message objects with this watch.
		/// </summary>
		public override Job Copy ()
		{
			return new PostWatch (this);
		} // Copy

        /// <summary>
        /// An older thread still alive is aborted first; the state is set before Start, so IsBusy
        /// already reports busy when the method returns true.
        /// </summary>
        public bool start_online_verification()
        {
            if (IsBusy()) return false;
            if (_thread != null && _thread.IsAlive) _thread.Abort();
            _thread = new Thread(new ThreadStart(threadrun_online_verification));
            state = State.ProcessVerification;
            paused = false;
            _thread.Start();
            return true;
        } // start_online_verification

        /// <summary>
        /// Same pattern as start_online_verification, for the attachment probe.
        /// </summary>
        public bool start_filename_check()
        {
            if (IsBusy()) return false;
            if (_thread != null && _thread.IsAlive) _thread.Abort();
            _thread = new Thread(new ThreadStart(threadrun_filename_check));
            state = State.ProcessFilenameCheck;
            paused = false;
            _thread.Start();
            return true;
        } // start_filename_check

		/// <summary>
		/// Needs a Scan; anything else, null included, sets Error, raises an update event and
		/// returns false. The scan is kept in _update_scan for the worker, which runs at the lowest
		/// thread priority.
		/// </summary>
		public bool start_update(object scan)
		{
			if (IsBusy()) return false;
            if (scan == null || !(scan is Scan))
            {
                state = State.Error;
                invoke_update_event(new PostUpdateEventArg(PostUpdateEventArg.State.Error, "Post Update failed: no Scan currently loaded"));
                return false;
            }
            _update_scan = (Scan)scan;
            if (_thread != null && _thread.IsAlive) _thread.Abort();
			_thread = new Thread(new ThreadStart(threadrun_update));
			_thread.Priority = ThreadPriority.Lowest;
			state = State.ProcessWatch;
			paused = false;
			_thread.Start ();
			return true;
		} // start_update

		/// <summary>
		/// The store folder is created if missing; a failure to create it is ignored here.
		/// </summary>
		public bool start_download()
		{
			if (IsBusy()) return false;
			if (_thread != null && _thread.IsAlive) _thread.Abort();
			if (!Directory.Exists (store_path))
			{
				try { Directory.CreateDirectory (store_path); } catch {}
			} // if
			_thread = new Thread(new ThreadStart(threadrun_download));
			state = State.ProcessDownload;
			paused = false;
			_thread.Start ();
			return true;
		} // start_download

        /// <summary>
        /// Resets every message, visible and hidden; an exception from any of them stops the loop
        /// and is only traced.
        /// </summary>
        public void reset()
        {
            try
            {
                foreach (cFullMessage fmsg in post.message_table.Values)
                    reset(fmsg);
                foreach (cFullMessage fmsg in _hidden_messages.Values)
                    reset(fmsg);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception : " + ex.Message + "\nStack : " + ex.StackTrace.ToString());
            }
        } // reset

        /// <summary>
        /// Does nothing for null or for a message this watch holds neither in the post nor in the
        /// hidden set. It deletes the part folder "&lt;store_path&gt;/&lt;id&gt;.temp" and any
        /// directory named after the attachment; Directory.Exists is false for a plain file, so
        /// only directories are removed. Every part goes back to Created and the Assembled and
        /// error flags are cleared.
        /// </summary>
        public void reset(cFullMessage fmsg)
        {
            if (fmsg == null || (!post.message_table.Contains(fmsg.id) && !_hidden_messages.Contains(fmsg.id)))
                return;
            string path = store_path + "/" + fmsg.id + ".temp";
            try
            {
                if (Directory.Exists(path)) Directory.Delete(path, true);
                path = store_path + "/" + fmsg.attachment_name;
                if (Directory.Exists(path)) Directory.Delete(path, true);
            }
            catch { }
            foreach (cMessageID msgid in fmsg.message_table().Values)
                msgid.state = (int)cMessageID.State.Created;
            fmsg.state(cFullMessage.State.Created);
            fmsg.clearFlag(cFullMessage.Flag.Assembled);
            fmsg.clearFlag(cFullMessage.Flag.HasErrorInParts);
            fmsg.clearFlag(cFullMessage.Flag.HasNotFoundParts);
        } // reset

        /// <summary>
        /// Builds a progress snapshot for one file. parts_total is the larger of the expected and
        /// detected part counts, e.g. 10 expected with 8 detected gives 10. Parts are counted by
        /// state: Downloaded as downloaded, Decoded as done, and other states are not counted.
        /// </summary>
        public progressReport reportOnFile(cFullMessage fmsg, bool check_on_disk)
        {
            progressReport report = new progressReport();
            report.name = fmsg.attachment_name;
            report.parts_total = (int)Math.Max(fmsg.parts_expected, fmsg.parts);
            report.parts_detected = (int)fmsg.parts;
            report.parts_not_found = 0;
            report.parts_error = 0;
            report.parts_downloaded = 0;
            foreach (cMessageID msgid in fmsg.message_table().Values)
            {
                switch (msgid.state)
                {
                    case (int)cMessageID.State.Downloaded: report.parts_downloaded += 1; break;
                    case (int)cMessageID.State.Decoded: report.parts_done += 1; break;
                    case (int)cMessageID.State.Error: report.parts_error += 1; break;
                    case (int)cMessageID.State.NotFound: report.parts_not_found += 1; break;
                } // switch
            }
            // verify_state refreshes the file's flags first; the checks then run in order, so a
            // file with both failed and missing parts reports Error, and Done needs the Assembled
            // flag.
            fmsg.verify_state();
            if (fmsg.HasError()) report.state = progressReport.State.Error;
            else if (fmsg.HasMissing()) report.state = progressReport.State.NotFound;
            else if (fmsg.IsAssembled()) report.state = progressReport.State.Done;
            else if (fmsg.IsProcessing() || (fmsg.IsDecoded() && !fmsg.IsAssembled())) report.state = progressReport.State.InProgress;
            else report.state = progressReport.State.Created;
            return report;
        } // reportOnFile

        /// <summary>
        /// Takes times, state and post from another watch; the post setter rebuilds the post from
        /// the given one and also sets update_keyword from its file_name.
        /// </summary>
        public void update_from_verified_postwatch(PostWatch verified_postwatch)
        {
            previous_update_time = verified_postwatch.previous_update_time;
            updated_time = verified_postwatch.updated_time;
            post = verified_postwatch.post;
            state = verified_postwatch.state;
        } // update_from_verified_postwatch

        /// <summary>
        /// Runs the "Attachment Probe" filter over every message in the post with the current
        /// servers, then sets post.file_name from choose_filename and saves. Progress comes through
        /// attachmentProbeProgress, which reports through post_event while the state is
        /// ProcessFilenameCheck.
        /// </summary>
        private void threadrun_filename_check()
        {
            _queue_array.Clear();
            invoke_post_event(new postEventArg(postEventArg.State.InProgress, "Started filename check for '" + name + "'"));
            try
            {
                // Reassigning servers reruns its setter, so servers added to Globals.servers since
                // the watch was built are picked up and added to the virtual server.
                servers = Globals.servers;
                for (int i = 0; i < servers.Count; i++)
                    subscribe_handlers((cServer)servers.GetByIndex(i));
                // The event is created fresh, but this worker does not wait on it.
                _done_event = new AutoResetEvent(false);
                ArrayList array = new ArrayList();
                foreach (cFullMessage msg in post.message_table.Values)
                    array.Add(msg);
                cFilterAttachmentProbe prob = (cFilterAttachmentProbe)_filters.filterByName  ("Attachment Probe");
                // The handler is attached only for the length of the filter call; removing it with
                // a new delegate works because delegate equality compares target and method.
                prob._event_progress_messages_attachment_probe += new eventHandlerProgressAttachmentProbe(attachmentProbeProgress);
                prob.filter(array, servers, true);
                prob._event_progress_messages_attachment_probe -= new eventHandlerProgressAttachmentProbe(attachmentProbeProgress);
                state = State.Success;
                post.file_name = post.choose_filename();
                Save("./config/" + name + ".post");
                invoke_post_event(new postEventArg(postEventArg.State.Done, "Filename Verification Completed Succesfully."));
                unsubscribe_handlers();
            }
            catch (ThreadAbortException)
            {
                state = State.Aborted;
                invoke_post_event(new postEventArg(postEventArg.State.Error, "Filename Verification was aborted"));
                unsubscribe_handlers();
            } // catch
        } // threadrun_filename_check

		/// <summary>
		/// Checks every part id of the post against the servers. One query with all distinct ids
		/// and groups goes to the first server in servers; messages_Verify hands the ids a server
		/// did not find to the next one, and once all queries end, part ids no server reported are
		/// removed from the post.
		/// </summary>
		private void threadrun_online_verification()
		{
            cServer srv = null;
            cQueryVerifyMessage q = null;
			_queue_array.Clear();
            invoke_update_event(new PostUpdateEventArg(PostUpdateEventArg.State.InProgress, "Started post verification for '" + name + "'", post));
            try
            {
                servers = Globals.servers;
                for (int i = 0; i < servers.Count; i++)
                    subscribe_handlers((cServer)servers.GetByIndex(i));
                _done_event = new AutoResetEvent(false);
                // id_all_table and groups_all_list serve as sets, so a part id or group shared by
                // several messages appears once; the groups come out of the SortedList in name
                // order.
                Hashtable id_all_table = new Hashtable();
                SortedList groups_all_list = new SortedList();
                foreach (cFullMessage msg in post.message_table.Values)
                {
                    foreach (string group_name in msg.groups())
                        if (!groups_all_list.Contains(group_name))
                            groups_all_list.Add(group_name, null);
                    foreach (cMessageID mid in msg.message_table().Values)
                    {
                        if (!id_all_table.Contains(mid.id)) id_all_table.Add(mid.id, null);
                    }
                }
                ArrayList groups_all_array = new ArrayList();
                foreach (string group_name in groups_all_list.Keys)
                    groups_all_array.Add(group_name);
                // A plain cQuery is held at index 0 while the first verify query is added and is
                // removed right after; q is queued only if addQuery returned one.
                _queue_array.Insert(0, new cQuery());
                if (servers.Count > 0)
                {
                    srv = (cServer)servers.GetByIndex(0);
                    srv.clear();
                    q = (cQueryVerifyMessage)srv.addQuery(new cQueryVerifyMessage(id_all_table, groups_all_array));
                    if (q != null) _queue_array.Add(q);
                } // if
                _queue_array.RemoveAt(0);
                // The event is set, then reset only if some queued query has not yet ended; if the
                // query already finished, or there was no server, the wait below returns at once.
                _done_event.Set();
                for (int i = 0; i < _queue_array.Count; i++)
                {
                    q = (cQueryVerifyMessage)_queue_array[i];
                    if (q != null && q.state != (int)cQuery.ST_DONE && q.state != (int)cQuery.ST_ERROR && q.state != (int)cQuery.ST_ABORTED)
                    {
                        _done_event.Reset();
                        break;
                    } // if
                } // for i
                // Polls every 1.2 s. With no handler call for 31 s (31 × 10,000,000 ticks of 100
                // ns) while not paused, every server is stopped and the check fails with a
                // timeout.
                _event_time = DateTime.Now;
                while (!_done_event.WaitOne(1200, false))
                {
                    if (paused) _event_time = DateTime.Now;
                    else if ((DateTime.Now.Ticks - _event_time.Ticks) > 31 * 10000000L)
                    {
                        state = State.Error;
                        for (int i = 0; i < servers.Count; i++)
                        {
                            srv = (cServer)servers.GetByIndex(i);
                            if (srv != null) srv.stop();
                        } // for i
                        state = State.Error;
                        invoke_post_event(new postEventArg(postEventArg.State.Error, "Post Verification failed: timeout on update"));
                        unsubscribe_handlers();
                        return;
                    } // if
                } // while

                // Any aborted query makes the whole check Aborted; otherwise it succeeds only if
                // every query ended done, and an empty queue also counts as all done.
                int done_count = 0;
                int notdone_count = 0;
                int aborted_count = 0;
                for (int i = 0; i < _queue_array.Count; i++)
                {
                    q = (cQueryVerifyMessage)_queue_array[i];
                    switch (q.state)
                    {
                        case (int)cQuery.ST_DONE: done_count++; break;
                        case (int)cQuery.ST_ERROR: notdone_count++; break;
                        case (int)cQuery.ST_ABORTED: aborted_count++; break;
                        default: notdone_count++; break;
                    } // switch
                } // for i
                if (aborted_count > 0)
                {
                    state = State.Aborted;
                    invoke_post_event(new postEventArg(postEventArg.State.Error, "Verification was aborted"));
                }
                else if (done_count == _queue_array.Count)
                    state = State.Success;
                else
                {
                    state = State.Error;
                    invoke_post_event(new postEventArg(postEventArg.State.Error, "Where was error during verification."));
                }

                if (state == State.Success)
				{
					invoke_post_event(new postEventArg(postEventArg.State.InProgress,  "Online check complited, Sorting messages now ..."));
					id_all_table = new Hashtable(); // the old one is the query's own table
					for (int i = 0; i < _queue_array.Count; i++)
					{
						q = (cQueryVerifyMessage)_queue_array[i];
						// Only ids some query marked true are kept; false and null both count as
						// missing here.
						foreach (object key in q.message_table.Keys)
						{
							if (!id_all_table.ContainsKey(key) && q.message_table[key] != null && ((bool)q.message_table[key])) // if message exist on some servers
								id_all_table.Add(key, true);
						}
					}
					_queue_array.Clear();
					// Both tables are cloned so entries can be removed while enumerating. A part
					// whose id no server reported is removed, and a message left with no parts is
					// removed from the post.
					foreach (cFullMessage fmsg in ((Hashtable)post.message_table.Clone()).Values)
					{
						foreach (cMessageID mid in ((Hashtable)fmsg.message_table().Clone()).Values)
						{
							if (!id_all_table.Contains(mid.id)) fmsg.message_table().Remove(mid.id);
						}
						if (fmsg.message_table().Count <= 0)
							post.message_table.Remove(fmsg.id);
					}
					// With the post trimmed, file_name is taken again from choose_filename before
					// saving.
					post.file_name = post.choose_filename();
					Save("./config/" + name + ".post");
					invoke_post_event(new postEventArg(postEventArg.State.Done, "Verification Completed Succesfully."));
				}
                unsubscribe_handlers ();
            } // try
            catch (ThreadAbortException)
            {
                state = State.Aborted;
                invoke_post_event(new postEventArg(postEventArg.State.Error, "Verification was aborted"));
                unsubscribe_handlers ();
            } // catch
		} // threadrun_online_verification

		/// <summary>
		/// Refreshes the post from _update_scan. Messages whose subject contains update_keyword are
		/// gathered from every scan item; an empty keyword matches every subject, since IndexOf of
		/// an empty string is 0. Each subject is parsed for a file name, messages without one are
		/// dropped, and the rest are merged into the post or the hidden set.
		/// </summary>
		private void threadrun_update()
		{
			cFullMessage new_message = null;

			invoke_update_event(new PostUpdateEventArg(PostUpdateEventArg.State.InProgress, "Started post update for '" + name + "'", post));
			// Taken before the scan is read; it becomes updated_time, and the next update turns it
			// into previous_update_time.
			DateTime update_time = DateTime.Now;
			try
			{
				Hashtable msg_id_table = new Hashtable ();
				string keyword = update_keyword;
				
				// msg_id_table is keyed by message id, so a message present in several scan items
				// is taken once; the first one found wins.
				foreach (cPostItem vscan in _update_scan.items)
				{
					if (vscan.post == null) continue; // a result loaded alone has no messages
					foreach (cFullMessage old_msg in vscan.post.message_table.Values)
					{
						if (old_msg.subject.IndexOf (keyword) < 0 || msg_id_table.Contains (old_msg.id)) continue;
						msg_id_table.Add (old_msg.id, old_msg);
					} // foreach msg
				} // foreach cPostItem vscan

				string file_name;
				ArrayList list = new ArrayList();
				FilenameParser parser = new FilenameParser();
				foreach (cFullMessage new_msg in msg_id_table.Values)
				{
					// attachment_file_name strips any path prefix and rejects names made only of
					// dots and spaces; a null result from the parser is dropped as well.
					file_name = attachment_file_name(parser.StartWithParse (new_msg.subject, keyword));
					if (file_name != null)
					{
						new_msg.attachment_name = file_name;
						list.Add(new_msg);  
						
					} // if
				} // foreach msg
				// Walks the list backwards so RemoveAt(i) only shifts entries already visited.
				// What is left in the list at the end are the new or changed files counted in the
				// event.
				for (int i = list.Count -1 ; i >=0; i--)
				{
					new_message = (cFullMessage)list[i];
					// post_time moves to the newest message seen, including ones that turn out
					// unchanged.
					if (post.post_time.Ticks < new_message.post_time.Ticks)
						post.post_time = new_message.post_time;
					if (post.message_table.Contains(new_message.id))
					{
						cFullMessage old_message = 	(cFullMessage)post.message_table[new_message.id];
						// A known message is replaced only when its part count changed, and the
						// replacement keeps the old wanted choice; an unchanged one is dropped
						// from the list and the old object stays.
						if (old_message.parts != new_message.parts) 
						{
							post.message_table.Remove(new_message.id);
							post.message_table.Add(new_message.id,new_message);
							new_message.setWanted(old_message.IsWanted());
						} 
						else 
						{
							list.RemoveAt(i);
						} 
					} 
					else if (_hidden_messages.ContainsKey(new_message.id)) // user don't want to see or download this message
					{
						// A changed hidden message is swapped within the hidden set only, so it
						// stays hidden.
						cFullMessage old_message = 	(cFullMessage)_hidden_messages[(new_message.id)];
						if (old_message.parts != new_message.parts)
						{
							_hidden_messages.Remove(new_message.id);
							_hidden_messages.Add(new_message.id, new_message);
						} 
						else 
						{
							list.RemoveAt(i);
						} 
					} 
					else 
					{
						// Messages not seen before go into the post and are marked wanted.
						post.message_table.Add(new_message.id, new_message);
						new_message.setWanted (true);
					}
				}
				// Shifts the update window: the old updated_time becomes previous_update_time and
				// this run's start time becomes updated_time.
				previous_update_time = updated_time;
				updated_time = update_time;
				state = State.Success;
				Save("./config/" + name + ".post");
				state = State.Success;
				invoke_update_event(new PostUpdateEventArg(PostUpdateEventArg.State.Done, "Update Completed Succesfully. Was found " + list.Count.ToString () + " new or updated files"));
				if (state != State.Success) 
				{
					state = State.Error;
					invoke_update_event(new PostUpdateEventArg(PostUpdateEventArg.State.Done, "Update Failed"));
				} // if
                // This worker subscribed no handlers; the call still clears the download_event
                // subscribers.
                unsubscribe_handlers();
			} // try
			catch (ThreadAbortException)
			{
                state = State.Aborted;
                invoke_update_event(new PostUpdateEventArg(PostUpdateEventArg.State.Aborted, "Post Update aborted"));
                unsubscribe_handlers();
			} // catch
		} // threadrun_update()

		/// <summary>
		/// Downloads every wanted file of the post. Each server in the virtual server's list gets
		/// one file to start with; messageDownload_Finished hands out more as parts finish, and
		/// mpMessageDownload_Finished assembles each file and sets _done_event once no listed file
		/// is pending. The run succeeds only when every listed file was assembled.
		/// </summary>
		private void threadrun_download()
		{
			_download_list = new ArrayList ();
			_done_event = new AutoResetEvent (false);
			try
			{
				invoke_download_event(new PostDownloadEventArg (progressReport.State.InProgress, "Started Download")); 
				servers = Globals.servers;
				// An empty server list throws, which the general catch turns into Error with this
				// message.
				if (servers.Count <= 0) throw new System.ApplicationException ("Grobal server list or post server list empty");
				// Handlers are attached to each server before any query is sent, so no finish
				// event comes before this watch listens.
				foreach (cServer server in servers.Values) { subscribe_handlers (server); server.clear(); }

				_priority_servers_array = make_download_servers_list ();
				// create sorted list of cFullMessage by attachment_name for downloading
				foreach (cFullMessage fmsg in post.message_table.Values)
				{
					// Unwanted files are skipped. A file already assembled on disk is marked done
					// by verify_files_state and made unwanted, so it is neither listed nor fetched
					// again.
					if (!fmsg.IsWanted()) continue;
					verify_files_state (fmsg);
					if (fmsg.IsDone()) { fmsg.setWanted (false); continue; }
					// Insertion sort by attachment name: b, a, c arriving give a, b, c, and a name
					// equal to a listed one goes after it. Listed files get the InPostQueue state
					// that the refill in messageDownload_Finished looks for.
					int i = 0;
					for (; i < _download_list.Count; i++)
					{
						if (fmsg.attachment_name.CompareTo (((cFullMessage)_download_list[i]).attachment_name) < 0) 
						{ _download_list.Insert (i, fmsg); break; }
					} // for i
					if (i >= _download_list.Count) _download_list.Add (fmsg);
					fmsg.state(cFullMessage.State.InPostQueue);
				} // foreach cFullMessage

                VirtualServer.GetServerListByNextPriority(-1);
				int cnt = 0;
                int idx = 0;
                // One file per server in list order, e.g. three servers and five files start files
                // 0 to 2; cnt counts the files started.
                foreach (cServer server in VirtualServer.GetServerListByNextPriority(-1).Values )
                {
                    if (idx < _download_list.Count)
                    {
                        cnt++;
                        server.downloadMultipartMessage((cFullMessage)_download_list[idx++], null);
                    } // if
                } // foreach
                _event_time = DateTime.Now;
                if (!(cnt > 0)) _done_event.Set(); // a download that ends early has set it already
                // Polls every 12 s. The timeout is 31 × 100,000,000 ticks, 310 s without a handler
                // call; pausing keeps refreshing _event_time, and the timeout throws, which the
                // general catch reports as Error.
                while (!_done_event.WaitOne(12000, false))
                {
                    if (paused)
                        _event_time = DateTime.Now;
                    if ((DateTime.Now.Ticks - _event_time.Ticks) > 31 * 100000000L)
                    {
                        throw new System.ApplicationException("Download failed:" + "timeout on download update");
                    }
                } // while
                // Each file counts in at most one bucket, assembled first; a file in none of them
                // still leaves done_count short of the list size.
                int notdone_count = 0, notexist_count = 0, done_count = 0;
                foreach (cFullMessage fmsg in _download_list)
                {
                    if (fmsg.IsAssembled()) { done_count++; continue; }
                    if (fmsg.HasMissing()) { notexist_count++; continue; }
                    if (fmsg.HasError()) { notdone_count++; continue; }
                }
                // An empty list passes this test and counts as success.
                if (done_count >= _download_list.Count)
                {
                    state = State.Success;
                    invoke_download_event(new PostDownloadEventArg(progressReport.State.Done, "Download Completed Succesfully"));
                }
                else
                {
                    state = State.Error;
                    invoke_download_event(new PostDownloadEventArg(progressReport.State.Error, "Download Failed: Done " + done_count.ToString() + " files, Errors in " + notdone_count.ToString() + " files, not found " + notexist_count.ToString() + " files"));
                } // if
			} // try
			catch (ThreadAbortException )
			{
				// ThreadAbortException is raised again when this catch block ends, but the finally
				// below still runs.
				state = State.Aborted;
				invoke_download_event(new PostDownloadEventArg (progressReport.State.Aborted, "Download aborted"));
                foreach (cServer server in servers.Values)	if (server != null) server.stop();
            }
			catch (Exception e)
			{
				state = State.Error;
				invoke_download_event(new PostDownloadEventArg(progressReport.State.Error, e.Message)); 
			}
			finally
			{
				lock (this) _download_list.Clear () ; // the finish handlers walk it under this lock
                // Every exit path stops all servers and removes the handlers, which also drops the
                // download_event subscribers.
                foreach (cServer server in servers.Values) if (server != null) server.stop();
                unsubscribe_handlers ();
			}
		} // threadrun_download

		/// <summary>
		/// Builds lists of the virtual server's servers that are also in servers, ordered by
		/// ascending priority value, one list per server tied for the lowest value and headed by
		/// it. With input order A, B, C, D, where A, B, C have 1 and D has 2, the lists are
		/// [C,B,A,D], [B,C,A,D], [A,C,B,D].
		/// </summary>
		private ArrayList[] make_download_servers_list()
		{
			ArrayList sub_list = new ArrayList();
			foreach (string server_name in VirtualServer.GetServerList().Keys)
                if (servers.Contains(server_name))
                {
                    sub_list.Add(servers[server_name]);
                } // if
			// Only priority values below 1000 lower the starting value.
			int max_pr = 1000;
			foreach (cServer server in sub_list)
				if (server.priority < max_pr) max_pr = server.priority;
			int count = 0;
			foreach (cServer server in sub_list)
				if (server.priority == max_pr) count++;
			ArrayList[] array = new ArrayList[count];
			for (int i = 0; i < array.Length; i++) array[i] = new ArrayList();
			foreach (cServer server in sub_list)
			{
				// A server goes before the first listed one whose priority is equal or greater, so
				// equal priorities end up in reverse of their input order.
				foreach (cServer down_server in array[0]) if (down_server.priority >= server.priority)
				{	array[0].Insert(array[0].IndexOf(down_server), server);	break; } // if foreach
				if (!array[0].Contains(server)) array[0].Add(server);
			} // foreach
			// Each further list copies the first and moves its i-th entry to the front; the Insert
			// shifts that entry to index i + 1, which RemoveAt then removes.
			for (int i = 1; i < count; i++)
			{
				foreach (object obj in array[0]) array[i].Add(obj);
				array[i].Insert(0, array[i][i]);
				array[i].RemoveAt(i + 1);
			} // foreach
			return array;
		}// make_download_servers_list

		/// <summary>
		/// Every download event is followed by the base updated event with a null argument.
		/// </summary>
		private void invoke_download_event(PostDownloadEventArg arg) 
		{
            if (_event_post_download != null) _event_post_download(this, arg);
            invoke_updated_event(null);
		} // invoke_download_event

		private void invoke_update_event(PostUpdateEventArg arg) 
		{
			if (_event_post_update != null) _event_post_update(this, arg);
		} // invoke_update_event

        private void invoke_post_event(postEventArg arg)
        {
            if (_post_event != null) _post_event(this, arg);
        } // invoke_post_event

        /// <summary>
        /// Keeps only the part after the last '/', '\\' or ':', e.g. "dir\\a.rar" gives "a.rar". A
        /// result made only of dots and spaces, such as ".." or the empty rest of "C:", gives null,
        /// as does a null input.
        /// </summary>
        private static string attachment_file_name(string name)
        {
            if (name == null) return null;
            int cut = name.LastIndexOfAny(new char[] { '/', '\\', ':' });
            if (cut >= 0) name = name.Substring(cut + 1);
            if (name.Trim('.', ' ').Length == 0) return null;
            return name;
        } // attachment_file_name

		/// <summary>
		/// Looks for the part's file in the folder: 1 for an .enc file, 2 for a .dec file, 0 for
		/// neither; when both exist the .enc file wins.
		/// </summary>
		public int check_part_file(cMessageID msgid, string location_path)
		{
			int res = 0;
			if (File.Exists (location_path + "/" + msgid.id + ".enc")) res = 1;
			else if (File.Exists (location_path + "/" + msgid.id + ".dec")) res = 2;
			return res;
		} // check_part_file

		/// <summary>
		/// Two passes: the first brings every file in line with the disk, the second makes finished
		/// files unwanted so a later download skips them.
		/// </summary>
		public void verify_state()
		{
			foreach (cFullMessage fmsg in post.message_table.Values)
			{
				verify_files_state(fmsg);
			} 
            foreach (cFullMessage fmsg in post.message_table.Values)
            { 
                if (fmsg != null && fmsg.IsDone()) fmsg.setWanted(false);
            } 
		} // verify_state

		/// <summary>
		/// An assembled file at store_path/attachment_name marks the message done and skips the
		/// part check. Otherwise each part takes its state from the temp folder; a part with no
		/// file keeps Error or NotFound and is otherwise set back to Created. Any part found on
		/// disk puts the message in Processing. The local state hides the watch's state property
		/// here.
		/// </summary>
		public void verify_files_state(cFullMessage fmsg)
		{
			if (fmsg == null) return;
			if (File.Exists (store_path + "/" + fmsg.attachment_name)) { fmsg.setDone(); return; }
			int state;
			string dir = store_path + "/" + fmsg.id + ".temp";
			int dec_count = 0, enc_count = 0;
			foreach (cMessageID msgid in fmsg.message_table().Values)
			{
				state = check_part_file(msgid, dir); 
				if (state == 1) { msgid.state = (int)cMessageID.State.Downloaded; 	enc_count++; 		}
				else if (state == 2) { msgid.state = (int)cMessageID.State.Decoded; 	dec_count++; }
                else if ((msgid.state != (int)cMessageID.State.Error) && (msgid.state != (int)cMessageID.State.NotFound)) 
                    msgid.state = (int)cMessageID.State.Created; 
			} // foreach cMessageID msgid
			if (enc_count > 0 || dec_count > 0)	fmsg.state(cFullMessage.State.Processing);
		} // verify_files_state

		/// <summary>
		/// Handles verify query events from every subscribed server. When a query ends, the ids it
		/// did not find or never asked go in a new query to the server after the sender in servers,
		/// so each server checks only what earlier ones missed; the last server passes nothing on.
		/// The done event is set when every queued query has ended.
		/// </summary>
		public void messages_Verify(object sender, eventArgsVerifyMessage e)
		{	
			_event_time = DateTime.Now;
			if ((e.query.IsDone()) || (e.query.HasError()) || (e.query.IsAborted()))
			{
                Hashtable id_table;
                id_table = new Hashtable();
                foreach (object key in e.query.message_table.Keys)
                {
                    if (e.query.message_table[key] == null || !((bool)e.query.message_table[key])) id_table.Add(key, null); // null: not asked, the server failed
                } // foreach
				if (id_table.Count > 0)
				{
					// servers is a SortedList, so the next server is the next by name; the
					// follow-up query carries ids only, no groups.
					for (int i = 0; i < servers.Count; i++)
					{
						if (servers.GetByIndex(i) == sender && i < servers.Count - 1)
						{
							cServer newserver = (cServer)servers.GetByIndex(i + 1);
                            newserver.clear();
							cQueryVerifyMessage newquery = (cQueryVerifyMessage)newserver.addQuery(new cQueryVerifyMessage(id_table));
							if (newquery != null) _queue_array.Add(newquery);
						} // if
					} // for i
				} // if
				bool all_done = true;
				// The loop stops at the first query still running.
				for (int i = 0; i < _queue_array.Count && all_done != false; i++)
				{
                    cQueryVerifyMessage q = (cQueryVerifyMessage)_queue_array[i];
                    if (!q.IsDone() && !q.HasError() && !q.IsAborted()) all_done = false;
				} // for i
				if (all_done) _done_event.Set();
			} // if
			else if (e.query.IsStarted())
			{
				invoke_post_event(new postEventArg(postEventArg.State.InProgress, "Started verifying " + e.query.count.ToString() + " post messages for server '" + ((cServer)sender).name + "'"));
			} // if
			else if (e.query.InProgress())
			{
                // Percent of ids answered so far, e.g. 30 found and 20 not found of 200 gives 25.
                int progress = (((e.query.found_count + e.query.not_found_count) * 100) / e.query.count);
                invoke_post_event(new postEventArg(postEventArg.State.InProgress, "Verified " + progress.ToString() + "% out of " + e.query.count.ToString() + " post messages for server '" + ((cServer)sender).name + "'", progress));
			} // if
		} // messages_Verify

		/// <summary>
		/// Attaches the same ten handlers to the server; calling it twice for one server attaches
		/// them twice, and each unsubscribe removes one set.
		/// </summary>
		private void subscribe_handlers(cServer server)
		{
			server._event_start_download_multipart_message += mpMessageDownload_Started;
			server._event_progress_download_multipart_message += mpMessageDownload_Progress;
			server._event_finish_download_multipart_message += mpMessageDownload_Finished;
			server._event_start_download_message += messageDownload_Started;
			server._event_progress_download_message += messageDownload_Progress;
			server._event_finish_download_message += messageDownload_Finished;
			server._event_start_messages_list_update += messagesUpdate_Started;
			server._event_progress_messages_list_update += messagesUpdate_Progress;
			server._event_finish_messages_list_update += messagesUpdate_Finish;
			server._event_verify_message_list += messages_Verify;
		} // subscribe_handlers

		/// <summary>
		/// Removes the handlers from the servers now in servers and drops every download_event
		/// subscriber with them, so listeners must subscribe again before the next download.
		/// </summary>
		private void unsubscribe_handlers()
		{
            foreach (cServer server in servers.Values)
                unsubscribe_handlers (server);
 			_event_post_download = null;
		} // unsubscribe_handlers

		private void unsubscribe_handlers(cServer server)
		{
			server._event_start_download_multipart_message -= mpMessageDownload_Started;
			server._event_progress_download_multipart_message -= mpMessageDownload_Progress;
			server._event_finish_download_multipart_message -= mpMessageDownload_Finished;
			server._event_start_download_message -= messageDownload_Started;
			server._event_progress_download_message -= messageDownload_Progress;
			server._event_finish_download_message -= messageDownload_Finished;
			server._event_start_messages_list_update -= messagesUpdate_Started;
			server._event_progress_messages_list_update -= messagesUpdate_Progress;
			server._event_finish_messages_list_update -= messagesUpdate_Finish;
			server._event_verify_message_list -= messages_Verify;
		} // unsubscribe_handlers

        /// <summary>
        /// Progress of the attachment probe. The total is count_done plus count_all, e.g. 5 and 15
        /// give 20 and 25 %. The state picks the channel: update_event during ProcessWatch,
        /// post_event during ProcessFilenameCheck, nothing otherwise.
        /// </summary>
        private void attachmentProbeProgress(object sender, eventArgsProgressAttachmentProbe e)
        {
            _event_time = DateTime.Now;
            int total = (e.count_done + e.count_all);
            int percent_complete = (e.count_done * 100) / total;
            if (state == State.ProcessWatch)
            {
                invoke_update_event(new PostUpdateEventArg(PostUpdateEventArg.State.InProgress, "Checked " + percent_complete.ToString("d") + "% of " + total.ToString() + " attachments ...", percent_complete));
            }
            else if (state == State.ProcessFilenameCheck)
            {
                invoke_post_event(new postEventArg(postEventArg.State.InProgress, "Checked " + percent_complete.ToString("d") + "% of " + total.ToString() + " attachments ...", percent_complete));
            } // if
         } // attachmentProbeProgress
        

        /// <summary>
        /// A non-zero code reports the group error instead; both cases go out as InProgress and
        /// neither ends the update.
        /// </summary>
        public void messagesUpdate_Started(object sender, eventArgsStartMessagesList e)
		{
			_event_time = DateTime.Now;
			if (e.code == 0)
			{
				invoke_update_event(new PostUpdateEventArg(PostUpdateEventArg.State.InProgress, "Group " + e.group.name + " update started. " + e.count_downloaded.ToString("d") + "/" + e.group.server_info.messages_count.ToString("d")));
			}
			else
			{
				invoke_update_event(new PostUpdateEventArg(PostUpdateEventArg.State.InProgress, "Error updating group " + e.group.name + " : " + e.message));
			} // if
		} // messagesUpdate_Started

		/// <summary>
		/// Overall percent over every cQueryMessagesList in the queue, loaded messages against the
		/// counts the servers list, e.g. 500 + 1000 loaded of 1000 + 3000 gives 37; with nothing
		/// expected it reports 0. GetType() compares exact types, so subclasses are not counted.
		/// </summary>
		public void messagesUpdate_Progress(object sender, eventArgsProgressMessagesList e)
		{
			_event_time = DateTime.Now;
			if (e.code == 0)
			{
				int total = 0, count = 0;
                cGroup old_pst = null;
                for (int i = 0; i < _queue_array.Count; i++)
				{
					if (_queue_array[i].GetType() == typeof(cQueryMessagesList))
					{
						old_pst = ((cQueryMessagesList)_queue_array[i]).group;
						total += (int)old_pst.server_info.messages_count;
						count += old_pst.message_table ().Count;
					} // if
				} // foreach
				count = total  > 0 ? ((count * 100) / total) : 0;
				invoke_update_event(new PostUpdateEventArg(PostUpdateEventArg.State.InProgress, "scan for new messages " + count.ToString() + "% complited", count));
			}
			else
			{
				invoke_update_event(new PostUpdateEventArg(PostUpdateEventArg.State.InProgress, "Error updating group " + e.group.name + " : " + e.message));
			} // if
			
		} // messagesUpdate_Progress

		public void messagesUpdate_Finish(object sender, eventArgsFinishMessagesList e)
		{
			_event_time = DateTime.Now;
			if (e.code != 0)
			{
				invoke_update_event(new PostUpdateEventArg(PostUpdateEventArg.State.InProgress, "Error updating group " + e.query.group.name + " : " + e.message));
			} // if
			cQueryMessagesList q = null;
			int aborted_count = 0, done_count = 0, notdone_count = 0, error_count = 0;
			for (int i = 0; i < _queue_array.Count; i++)
			{
				if (_queue_array[i].GetType() == typeof(cQueryMessagesList))
				{
					q = (cQueryMessagesList)_queue_array[i];
					switch (q.state)
					{
						case (int)cQuery.ST_DONE:  done_count++; break;
						case (int)cQuery.ST_ERROR:  error_count++; break;
						case (int)cQuery.ST_ABORTED: aborted_count++; break;
						default: notdone_count++;  break;
					} // switch
				} // if
			} // foreach
			// The event is set only when every queue entry is a list query that has ended; an
			// entry of any other type is in Count but never in the sum, so it keeps the event
			// unset.
			if (done_count + aborted_count + error_count == _queue_array.Count) _done_event.Set();
		} // messagesUpdate_Finish

		/// <summary>
		/// Subscribed with the other handlers but does nothing.
		/// </summary>
		public void mpMessageDownload_Started(object sender, eventArgsStartDownloadMultipartMessage e)
		{
		} // mpMessageDownload_Started

		public void mpMessageDownload_Progress(object sender, eventArgsProgressDownloadMultipartMessage e)
		{
		} // mpMessageDownload_Progress

		/// <summary>
		/// Defaults to true; when set, a file is assembled after its multipart query finishes even
		/// if parts are missing or failed.
		/// </summary>
		public bool assemble_incomplete { get { return _assemble_incomplete; } set { _assemble_incomplete = value; } }

		/// <summary>
		/// Runs when a file's multipart query finishes, from the server or raised again by
		/// messageDownload_Finished. Under the watch's lock it assembles the file if all parts are
		/// there or assemble_incomplete is set, reports the outcome, and sets the done event once
		/// no file in _download_list is pending.
		/// </summary>
		public void mpMessageDownload_Finished(object sender, eventArgsFinishDownloadMultipartMessage e)
		{
			Monitor.Enter(this);
			_event_time = DateTime.Now;
			string dir = store_path + "/" + e.query.file.id + ".temp";

			if (((e.query.file.IsDecoded() || (e.query.file.IsDone() && !e.query.file.HasMissing() && !e.query.file.HasError())) && (e.query.file.HasAllParts())) || assemble_incomplete)
			{
                // After a successful assembly the temp folder is deleted, ignoring failures, and
                // the file is marked done only if no parts are missing.
                if (_decoder.assemble(e.query.file, dir, store_path))
                {
                    try { Directory.Delete(dir, true); }
                    catch { };
                    if (!e.query.file.HasMissing()) e.query.file.setDone();
                } // if
			} // if
			// Outcomes are checked in order assembled, error, missing, then anything else; only
			// the missing case names the server that raised the event.
			if (e.query.file.IsAssembled ())
			{
				 invoke_download_event(new PostDownloadEventArg(progressReport.State.InProgress, "Succesfully downloaded file '" + e.query.file.attachment_name + "'", e.query.file));
			}
			else if (e.query.file.HasError ())
			{
				invoke_download_event (new PostDownloadEventArg (progressReport.State.InProgress, "Error downloading File " + e.query.file.attachment_name, e.query.file));
			}
			else if (e.query.file.HasMissing ())
			{
                invoke_download_event(new PostDownloadEventArg(progressReport.State.NotFound, "File " + e.query.file.attachment_name + " or part of it not found on server '" + ((cServer)sender).name + "'", e.query.file));
            }
            else
			{
				invoke_download_event(new PostDownloadEventArg(progressReport.State.InProgress, "Error in processing query for file " + e.query.file.attachment_name, e.query.file));
			} // if
			// A file is pending while it is neither done nor has failed or missing parts; the
			// search stops at the first one, and the event is set only when it runs past the end.
			int idx = 0;
			cFullMessage fmsg = null;
			for (; _download_list != null && idx < _download_list.Count; idx++)
			{
				fmsg = (cFullMessage)_download_list[idx];
				if ( !fmsg.IsDone() && !fmsg.HasError() && !fmsg.HasMissing()) break;
			}
			if (_download_list != null && idx >= _download_list.Count) _done_event.Set ();
			Monitor.Exit (this);
		} // mpMessageDownload_Finished

		public void messageDownload_Started(object sender, eventArgsStartDownloadMessage e)
		{
		} // messageDownload_Started

		public void messageDownload_Progress(object sender, eventArgsProgressDownloadMessage e)

		{
            // Progress of a single article only raises the base updated event.
            invoke_updated_event(null);
		} // messageDownload_Progress

		/// <summary>
		/// Runs when one article of a file has been fetched or failed, under the watch's lock. A
		/// fetched body is decoded and saved as &lt;article id&gt;.dec in the file's temp folder; a
		/// failed fetch moves to another server if retries remain. It then checks the file, raises
		/// the multipart finish event when the file is done or decoded, and hands queued files to
		/// servers with fewer than three queries.
		/// </summary>
		public void messageDownload_Finished(object sender, eventArgsFinishDownloadMessage e)
		{
			Monitor.Enter(this);
			_event_time = DateTime.Now;
			cDownloadMultipartMessageQuery q = (cDownloadMultipartMessageQuery)e.query.creator_query;
			string dir = store_path + "/" + q.file.id + ".temp";
			// A done query with an empty body is neither decoded nor retried and goes straight to
			// the checks after these branches.
			if (e.query.state == (int)cQuery.ST_DONE && e.query.body.Count > 0)
			{
				if (!Directory.Exists(dir))
				{
					// A folder that cannot be created fails this part; the lock is released before
					// the early return.
					try { Directory.CreateDirectory(dir); }
					catch 
					{
						e.query.state = (int)cQuery.ST_ERROR;
						((cMessageID)q.file.message_table () [e.query.article.id]).state = (int)cMessageID.State.Error;
						invoke_download_event(new PostDownloadEventArg(progressReport.State.Error, "Can't create folder '" + dir + "'  for file storage", q.file));
                        Monitor.Exit(this);
                        return;
					} // catch
				} // if
                object old_buf = null;
                string attachment_name = null;
                // The decoder fills old_buf and attachment_name through ref; a non-empty name,
                // after attachment_file_name strips paths, replaces the file's attachment name.
                if (_decoder.decode (e.query.body, ref old_buf, ref attachment_name,  q.file.IsBase64() ) == true ) 
                { 
                    attachment_name = attachment_file_name(attachment_name);
                    if (attachment_name != null && attachment_name.Length > 0)
                         q.file.attachment_name = attachment_name;
                    try
                    {
                        string dec_file_path = dir + "/" + e.query.article.id + ".dec";
                        // FileMode.Create overwrites an earlier .dec for the same article;
                        // FileShare.Read lets readers open it while it is written.
                        FileStream fs = new FileStream(dec_file_path, FileMode.Create, FileAccess.Write, FileShare.Read);
                        BinaryWriter fw = new BinaryWriter(fs);
                        fw.Write((byte[])old_buf);
                        fw.Flush(); fs.Flush(); fw.Close(); fs.Close();
                    }
                    catch (Exception err)
                    {
                        e.query.state = (int)cQuery.ST_ERROR;
                        ((cMessageID)q.file.message_table()[e.query.article.id]).state = (int)cMessageID.State.Error;
                        invoke_download_event(new PostDownloadEventArg(progressReport.State.Error, "Can't write article to file '" + dir + "/" + e.query.article.id + ".dec : " + err.Message, q.file));
                        Monitor.Exit(this);
                        return;
                    } // try-catch
                    ((cMessageID)q.file.message_table()[e.query.article.id]).state = (int)cMessageID.State.Decoded;
                    // Integer percent of decoded parts, e.g. 3 of 12 gives 25; the result is
                    // unsigned.
                    ulong percent_complete = (q.file.parts_decoded() * 100) / q.file.parts;
                    invoke_download_event(new PostDownloadEventArg(progressReport.State.InProgress, q.file.attachment_name + "   - " + percent_complete.ToString() + "%", q.file));
                } 
				else if (e.query.retry_attempts <= 0)
				{
					((cMessageID)q.file.message_table () [e.query.article.id]).state = (int)cMessageID.State.Error;
					invoke_download_event (new PostDownloadEventArg (progressReport.State.InProgress, "Error happens in file '" + q.file.attachment_name + "'", q.file));
				}
				else
				{
					((cMessageID)q.file.message_table () [e.query.article.id]).state = (int)cMessageID.State.Created;
					// A failed decode with retries left puts the part back to Created and retries
					// on the same server with at most two attempts left; with none left the part
					// is marked an error.
					if (e.query.retry_attempts > 2) e.query.retry_attempts = 2;
					((cServer)sender).retryQuery (e.query);
				}
                // The body is cleared once handled, so the article data is not kept in the query.
                e.query.body.Clear();
            }
			else if (e.query.state == (int)cQuery.ST_ERROR)
			{
                // failed to read from server, try to shift load to other server now;
                if (e.query.server != null)
                    Globals.log.write((uint)cServer.LOG_MASK.NNTP_ERROR, "ERROR: Fail to download Part #" + e.query.article.attachment_part + " of file " + q.file.attachment_name + " on server " + e.query.server.name);
                // The search starts at the failed server's priority and moves to later priorities,
                // skipping servers in the query's history; when every priority is used up the
                // history is cleared and the search restarts once from the first priority.
                cServer newserver = null;
                if (e.query.retry_attempts > 0)
                {
                    int priority_cursor = (int)VirtualServer.GetPriority(e.query.server.name);
                    while (newserver == null && priority_cursor >= 0)
                    {
                        newserver = VirtualServer.SelectQueryServer(priority_cursor, e.query.HistoryList);
                        if (newserver == null) priority_cursor = VirtualServer.GetNextPriority(priority_cursor);
                    } // while
                    if (priority_cursor < 0)
                    {
                        e.query.HistoryList.Clear();
                        priority_cursor = VirtualServer.GetNextPriority(-1);
                        newserver = VirtualServer.SelectQueryServer(priority_cursor, e.query.HistoryList);
                    } // if
                }
                // A found server gets the same query and the part goes to Requested; otherwise, or
                // when no retries were left, the part is marked an error.
                if (newserver != null)
                {
                    Globals.log.write((uint)cServer.LOG_MASK.NNTP_ERROR, "ERROR: Will retry download Part #" + e.query.article.attachment_part + " of file " + q.file.attachment_name + " on server " + newserver.name);
                    ((cMessageID)q.file.message_table()[e.query.article.id]).state = (int)cMessageID.State.Requested;
                    newserver.retryQuery(e.query);
                }
                else
                {
                    e.query.state = (int)cQuery.ST_ERROR;
                    ((cMessageID)q.file.message_table()[e.query.article.id]).state = (int)cMessageID.State.Error;
                    invoke_download_event(new PostDownloadEventArg(progressReport.State.InProgress, "Error happens in file '" + q.file.attachment_name + "'", q.file));
                }
            } // if (e.query.state == cQuery.ST_ERROR)
			// The multipart finish event is raised on the sending server; if it calls
			// mpMessageDownload_Finished on this thread, the Monitor.Enter(this) there succeeds
			// because Monitor locks are re-entrant.
			q.file.verify_state ();
			if (q.file.IsDone () || q.file.IsDecoded ()) ((cServer)sender).invoke_event (new eventArgsFinishDownloadMultipartMessage(q));
            // Refill: each server, in priority order, holding fewer than three queries gets the
            // first file still InPostQueue, at most one file per server per call.
            SortedList select = VirtualServer.GetServerListByPriority(-1);
            foreach (cServer server in select.Values )
            {
                if (server.queryCount() < 3)
                foreach (cFullMessage fmsg in _download_list)
					{
						if (fmsg.IsInPostQueue())
						{
							server.downloadMultipartMessage (fmsg, null);
							break;
						}
					}
                
			} // foreach
			// The lock is released on each normal exit: the two early returns above and here.
			Monitor.Exit (this);
		} // messageDownload_Finished
        /// <summary>
        /// One serializer shared by all instances; building an XmlSerializer is costly, so it is
        /// made once.
        /// </summary>
        public static XmlSerializer serializer = new XmlSerializer(typeof(PostWatch));
        /// <summary>
        /// Returns null when the file cannot be opened or parsed; the error is only traced.
        /// </summary>
        public static PostWatch Load(string filePath) // load serialized data from path
        {
            PostWatch res = null;
            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(filePath);
                res = (PostWatch)serializer.Deserialize(reader);
            }
            catch (Exception ex)
            { Trace.WriteLine(ex.ToString()); }
            finally
            {
                if (reader != null) reader.Close();
            }
            return res;
        } // Load
        /// <summary>
        /// Uses ./config/&lt;name&gt;.post, the same path the workers save to.
        /// </summary>
        public void Save() /// Serialize the state of the object
        {
            Save("./config/" + name + ".post");
        } // Save
        /// <summary>
        /// Writes indented XML with Encoding.Default; a failure is traced, not thrown, so callers
        /// cannot tell a save failed. post itself is XmlIgnore'd, and its messages, servers and
        /// groups are written through the array properties.
        /// </summary>
        public void Save(string filePath) /// Serialize the state of the object
        {
            
            XmlTextWriter writer=null;
            try
            {
                writer = new XmlTextWriter(filePath, System.Text.Encoding.Default);
                writer.Formatting = System.Xml.Formatting.Indented;
                serializer.Serialize(writer, this);
            }
            catch (Exception ex)
            { Trace.WriteLine(ex.ToString()); }
            finally
            {
                if ( writer != null ) writer.Close();
            }
        } // Save

        /// <summary>
        /// MethodImplOptions.Synchronized locks the instance for add and remove, the same monitor
        /// the download handlers hold.
        /// </summary>
        public event PostDownloadEventHandler download_event { [MethodImpl(MethodImplOptions.Synchronized)] add { _event_post_download += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { _event_post_download -= value; } }
        public event PostUpdateEventHandler update_event { [MethodImpl(MethodImplOptions.Synchronized)] add { _event_post_update += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { _event_post_update -= value; } }
        public event postEventHandler post_event { [MethodImpl(MethodImplOptions.Synchronized)] add { _post_event += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { _post_event -= value; } }

        #region fields
        private cPost _post;
        /// <summary>
        /// Hidden messages keyed by message id; they are outside the post's table, so downloads
        /// skip them, and updates replace one only when its part count changes.
        /// </summary>
        private SortedList _hidden_messages = new SortedList();
        private bool _download;
        private bool _auto_download_new;
        private DateTime _created_time;
        private DateTime _previous_update_time;
        private DateTime _updated_time;
        private string _store_path;
        private State _state;
        private string _update_keyword;
        /// <summary>
        /// Time of the last server or probe event, or of resume; the wait loops compare against it
        /// for their timeouts.
        /// </summary>
        private DateTime _event_time;
        private cDecoder _decoder;
        private ArrayList _priority_server_names = new ArrayList();
        private ArrayList[] _priority_servers_array;
        /// <summary>
        /// Queries of the current verification or list update; the handlers scan it to decide when
        /// to set the done event.
        /// </summary>
        private ArrayList _queue_array = new ArrayList();
        /// <summary>
        /// Files of the current download sorted by attachment name; read by the finish handlers
        /// under lock(this) and cleared under the same lock.
        /// </summary>
        private ArrayList _download_list = new ArrayList();
        private DistillerFilterContainer _filters;
        /// <summary>
        /// Starts empty; the servers setter adds an item for each server it keeps, and the download
        /// reads its priorities and server lists.
        /// </summary>
        private cVirtualServer _vserver = new cVirtualServer ();
		private progressReport _progress;
		private bool _assemble_incomplete = true;
        #endregion
        #region event_handlers_registration
        /// <summary>
        /// Cleared by every unsubscribe_handlers() call.
        /// </summary>
        private PostDownloadEventHandler _event_post_download;
        private PostUpdateEventHandler _event_post_update;
        private postEventHandler _post_event;
        /// <summary>
        /// Set by start_update and read only by the update worker.
        /// </summary>
        private Scan _update_scan;		 
		#endregion
	} // PostWatch
}
