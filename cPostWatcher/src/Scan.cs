/*
 * Runs a newsgroup scan job. It fetches or reloads message lists for the servers and groups
 * selected in a tree, merges the messages, assembles them into posts and filters the posts into
 * display items. net_update, net_reload and full_load each start a worker thread. The network path
 * waits on _done_event, which the list-update handlers release once every queued query has
 * finished. The offline path reads saved group results instead. Both paths report progress through
 * job_event, and the network path writes its outcome to a result file under pool/ that lite_load
 * and later runs read back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using Internet.NNTP.Client;
using BririVik;

namespace  cPostWatcher
{
    /// <summary>
    /// Serialized as an element named Scan by the shared static serializer. Public read/write
    /// properties not marked XmlIgnore, such as the filter bounds, the times, the tree and the
    /// items, are what the job and result files hold.
    /// </summary>
    [XmlRootAttribute("Scan")]
    public class Scan : Job
    {
        // ------------------------------------------------------------
        // message downoad control and attachment check options

        public enum AttachmentControl
        {
            /// <summary>
            /// Every merged message goes through the Attachment Probe filter with the server list
            /// before the Post Filter groups the messages into posts; see sorting_post.
            /// </summary>
            Online,
            /// <summary>
            /// Guesses names from subjects first. Only posts whose file name still needs checking
            /// are then probed, in post_filename_verification.
            /// </summary>
            Smart,
            /// <summary>
            /// No probing: names come only from FilenameParser on the subject, and any message that
            /// ends up with a non-empty name is accepted.
            /// </summary>
            Offline
        }

        /// <summary>
        /// Idle limit for the network wait loop, in 100 ns ticks: 3,000,000,000 / 10,000,000 = 300
        /// seconds. netActivityTimeout_Seconds reads and writes it in whole seconds.
        /// </summary>
        private ulong _timeout_Ticks = 3000000000; // 5 minutes

        // ------------------------------------------------------------
        // privates

        private DateTime _previous_modified_time;

        /// <summary>
        /// Set to the start time of a successful network run. previous_modified_time then takes the
        /// modified_time that the saved result file held before that run.
        /// </summary>
        private DateTime _modified_time;
        /// <summary>
        /// The update trio is written by set_completion_time: the time is the run's start, the span
        /// is its duration and the state is its outcome.
        /// </summary>
        private DateTime _update_time;
        private TimeSpan _update_span;
        private State _update_state;

        /// <summary>
        /// Same trio as the update fields, but written only when the run started as
        /// ProcessNetReload.
        /// </summary>
        private DateTime _reload_time;
        private TimeSpan _reload_span;
        private State _reload_state;

        private AttachmentControl _attachment_control;
        private string _filter_keywords;
        /// <summary>
        /// Part-count and byte-size bounds applied in _filtering_posts. A value of 0 switches a
        /// bound off, so the constructor's zeros leave every post in range.
        /// </summary>
        private long _filter_parts_min;
        private long _filter_parts_max;
        private long _filter_size_min;
        private long _filter_size_max;

        /// <summary>
        /// The start methods set this before launching the thread, so the thread can tell an update
        /// from a reload. IsBusy and IsCompleted read it.
        /// </summary>
        private State m_state;

        /// <summary>
        /// Selection tree. Children of the root are server nodes keyed like Globals.servers, and
        /// their children are group nodes. Each node's tag is cast to bool, and true means the
        /// server or group takes part in a run.
        /// </summary>
        private cSortedTreeNode _root;

        /// <summary>
        /// Display items built by set_postItems from the assembled posts; lite_load replaces them
        /// with the items from the saved result.
        /// </summary>
        private cPostItem[] _items;

        /// <summary>
        /// Time of the last server or probe event; resume and the paused wait loop also refresh it.
        /// threadrun_net_update fails the run when it grows older than _timeout_Ticks.
        /// </summary>
        private DateTime _event_time;

        /// <summary>
        /// Queries of the current network run, wrapped with ArrayList.Synchronized.
        /// messagesUpdate_Finish walks it to decide when the run is complete, while the worker may
        /// still be adding to it.
        /// </summary>
        private ArrayList _queue_array;
        /// <summary>
        /// Subscribers of job_event. cleanup and lite_load set it to null, which also makes
        /// messagesUpdate_Finish return early.
        /// </summary>
        private JobEventHandler _job_event;
        /// <summary>
        /// Named filters looked up on each use: Post Filter, Attachment Probe and Words Filter.
        /// </summary>
        private DistillerFilterContainer _filters;

        /// <summary>
        /// Posts assembled by the last load. IsFullyLoaded tests whether it is non-empty, and Copy
        /// hands this same list object to the copy.
        /// </summary>
        private ArrayList _post_list;

        /// <summary>
        /// Passed to the Post Filter. When true, _filtering_posts also drops posts with an empty
        /// file_name.
        /// </summary>
        private bool  _keep_attachment_only = false;
        /// <summary>
        /// Lowers the message-count threshold in post_filename_verification from more than 1 to
        /// more than 0, so posts of a single message are probed too.
        /// </summary>
        private bool _online_AttachmentCheck_For_OneMessagePosts = false;

        /// <summary>
        /// Merged messages of the running network update. It is recreated at the start of each run,
        /// cleared in finally, and kept out of the XML.
        /// </summary>
        private ArrayList _message_pool;

        public DateTime previous_modified_time
        {
            get { return _previous_modified_time; }
            set { _previous_modified_time = value; }
        }

        // ------------------------------------------------------------
        // misc job attributies

        public DateTime modified_time
        {
            get { return _modified_time; }
            set { _modified_time = value; }
        }

        public DateTime update_time
        {
            get { return _update_time; }
            set { _update_time = value; }
        }

        public TimeSpan update_span
        {
            get { return _update_span; }
            set { _update_span = value; }
        }

        public State update_state
        {
            get { return _update_state; }
            set { _update_state = value; }
        }

        public DateTime reload_time
        {
            get { return _reload_time; }
            set { _reload_time = value; }
        }

        public TimeSpan reload_span
        {
            get { return _reload_span; }
            set { _reload_span = value; }
        }

        public State reload_state
        {
            get { return _reload_state; }
            set { _reload_state = value; }
        }



        /// <summary>
        /// Not serialized. The setter does not keep the assigned list. It clears the base list and
        /// copies in only those Globals.servers entries whose key appears in value, whose node tag
        /// is true and whose server is active. Assigning root.items() therefore yields the
        /// selected, active servers.
        /// </summary>
        [XmlIgnore]
        public override SortedList servers
        {
            get
            {
                return base.servers;
            }
            set
            {
                base.servers.Clear();
                foreach (cSortedTreeNode node in value.Values)
                {
                    // node.tag is unboxed to bool, so each node in the assigned list must carry a
                    // bool tag.
                    if (Globals.servers.ContainsKey(node.key) &&
                        (bool)node.tag &&
                        ((cServer)Globals.servers[node.key]).active)
                    {
                        base.servers.Add(node.key, Globals.servers[node.key]);
                    }
                }
            }
        }

        public AttachmentControl attachment_control
        {
            get { return _attachment_control; }
            set { _attachment_control = value; }
        }

        /// <summary>
        /// Null becomes an empty string and surrounding spaces are trimmed, so _filtering_posts can
        /// test Length directly; an empty value skips the Words Filter.
        /// </summary>
        public string filter_keywords
        {
            get { return _filter_keywords; }
            set { _filter_keywords = value == null ? "" : value.Trim(); }
        }

        public long filter_parts_min
        {
            get { return _filter_parts_min; }
            set { _filter_parts_min = value; }
        }

        public long filter_parts_max
        {
            get { return _filter_parts_max; }
            set { _filter_parts_max = value; }
        }

        public long filter_size_min
        {
            get { return _filter_size_min; }
            set { _filter_size_min = value; }
        }

        public long filter_size_max
        {
            get { return _filter_size_max; }
            set { _filter_size_max = value; }
        }

        public State state
        {
            get { return m_state; }
            set { m_state = value; }
        }

        public cSortedTreeNode root
        {
            get { return _root; }
            set { _root = value; }
        }

        public cPostItem[] items
        {
            get { return _items; }
            set
            {
                // Copies the elements into a new array, so later changes to the caller's array
                // don't reach this scan; the cPostItem objects themselves are shared.
                _items = new cPostItem[value.Length];
                value.CopyTo(_items, 0);
            }
        }

        public event JobEventHandler job_event
        {
            // Add and remove lock on this instance (MethodImplOptions.Synchronized);
            // invoke_job_event raises the event without taking that lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _job_event += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _job_event -= value; }
        }

        public bool keep_attachment_only
        {
            get { return _keep_attachment_only; }
            set { _keep_attachment_only = value; }
        }

        public bool online_AttachmentCheck_For_OneMessagePosts
        {
            get { return _online_AttachmentCheck_For_OneMessagePosts; }
            set { _online_AttachmentCheck_For_OneMessagePosts = value; }
        }

        public UInt64 netActivityTimeout_Seconds
        {
            // Converts ticks to seconds: the default 3,000,000,000 reads as 300, and setting 600
            // stores 6,000,000,000 ticks.
            get { return _timeout_Ticks / 10000000; }
            set { _timeout_Ticks = value*10000000; }
        }

        [XmlIgnore]
        public ArrayList message_pool
        {
            get { return _message_pool; }
            set { _message_pool = value; }
        }
        /// <summary>
        /// One XmlSerializer for the type, created when the class is first used and reused by every
        /// Load and Save.
        /// </summary>
        public static XmlSerializer serializer = new XmlSerializer(typeof(Scan));

        /// <summary>
        /// IsBusy treats ProcessNetUpdate, ProcessNetReload, ProcessFullLoad and LocalReload as
        /// running. IsCompleted treats Success, Error and Aborted as ended. The other values count
        /// as neither.
        /// </summary>
        public enum State
        {
            Created,                  
            RequestFullLoad,        
            ProcessFullLoad,         
            RequestNetUpdate,        
            ProcessNetUpdate,        
            RequestNetReload,        
            ProcessNetReload,        
            LocalReload,            
            LiteLoad,              
            FullLoad,             
            Success,            
            Error,              
            Aborted,           
        }








        // ------------------------------------------------------------
        // constructors

        public Scan()
        {
            // A new scan starts as Created with an empty root tree, no items and every filter
            // bound at 0, meaning disabled.
            _root = new cSortedTreeNode("root");
            state = State.Created;
            _filters = new DistillerFilterContainer();
            _post_list = new ArrayList();
            _items = new cPostItem[0];
            filter_keywords = "";
            filter_parts_min = filter_parts_max = 0;
            filter_size_min = filter_size_max = 0;
        }

        public Scan(Scan original)
            : base(original)
        {
            // Copy constructor. The filters and post list start new and empty, root is assigned
            // directly rather than through Copy, and items go into a new array. Members not
            // assigned here keep their defaults.
            _filters = new DistillerFilterContainer();
            _post_list = new ArrayList();
            root = original.root;
            state = original.state;
            filter_keywords = original.filter_keywords;
            filter_parts_min = original.filter_parts_min;
            filter_parts_max = original.filter_parts_max;
            filter_size_min = original.filter_size_min;
            filter_size_max = original.filter_size_max;
            items = original.items;
            previous_modified_time = original.previous_modified_time;
            modified_time = original.modified_time;
            update_time = original.update_time;
            update_span = original.update_span;
            update_state = original.update_state;
            reload_time = original.reload_time;
            reload_span = original.reload_span;
            reload_state = original.reload_state;
        }

        public override Job Copy()
        {
            // Unlike the copy constructor, this gives the new scan its own root through Copy and
            // links back through original. It also reuses this scan's _post_list object, so
            // clearing one post list clears the other. servers is not carried over; each run
            // rebuilds it from the root tree.
            Scan new_scan = new Scan();
            new_scan.original = this;
            new_scan.name = this.name;
            new_scan._filters = new DistillerFilterContainer();
            new_scan._post_list = _post_list;
            new_scan.root = root.Copy();
            new_scan.state = state;
            new_scan.attachment_control = attachment_control;
            new_scan.keep_attachment_only = keep_attachment_only;
            new_scan.online_AttachmentCheck_For_OneMessagePosts = online_AttachmentCheck_For_OneMessagePosts;
            new_scan.filter_keywords = filter_keywords;
            new_scan.filter_parts_min = filter_parts_min;
            new_scan.filter_parts_max = filter_parts_max;
            new_scan.filter_size_min = filter_size_min;
            new_scan.filter_size_max = filter_size_max;
            new_scan.items = items;
            new_scan.previous_modified_time = this.previous_modified_time;
            new_scan.modified_time = modified_time;
            new_scan.update_time = update_time;
            new_scan.update_span = update_span;
            new_scan.update_state = update_state;
            new_scan.reload_time = reload_time;
            new_scan.reload_span = reload_span;
            new_scan.reload_state = reload_state;
            return new_scan;
        }

        // ------------------------------------------------------------
        // access to job actions

        public override void abort()
        {
            // The base job is told first. Then, if the worker thread is alive, it is aborted; it
            // lands in its ThreadAbortException handler and ends as Aborted.
            base.abort();
            if ((_thread != null) && (_thread.IsAlive == true))
                _thread.Abort();
        }

        public void stop()
        {
            // Aborts the worker thread without calling base.abort, and without the IsAlive check
            // that abort makes.
            if (_thread != null)
                _thread.Abort();

        }

        public override void pause()
        {
            base.pause();
            paused = true;
        }

        public override void resume()
        {
            // Resetting _event_time means the time spent paused is not counted toward the idle
            // timeout of the network wait loop.
            _event_time = DateTime.Now;
            paused = false;
            base.resume();
        }

        public override void cleanup()
        {
            base.cleanup();
            // Handlers are removed from whatever servers holds now, so it must still list the
            // servers subscribed during the run. After _job_event is dropped, no events reach
            // anyone until subscribers add themselves again.
            unsubscribe_handlers();
            _job_event = null;
            if (_queue_array != null)
            {
                _queue_array.Clear();
            }
        }

        public override bool IsBusy()
        {
            return state == State.ProcessNetUpdate ||
                state == State.ProcessNetReload ||
                state == State.ProcessFullLoad ||
                state == State.LocalReload;
        }

        public override bool IsCompleted()
        {
            return state == State.Success ||
                state == State.Error ||
                state == State.Aborted;
        }

        /// <summary>
        /// Frees loaded message data. It clears every group named in the root tree on its server,
        /// selected or not, and drops each item's post reference, then forces a collection. The
        /// items array itself stays.
        /// </summary>
        public void unload()
        {
            // Skipped while a thread is running, because the workers fill and read these same
            // group tables.
            if (IsBusy()) // neccessary
            {
                return;
            }
            // A failure part way, such as a tree server that is missing from servers, is
            // swallowed, and the rest of the clearing is skipped.
            try
            {
                cServer server;
                foreach (cSortedTreeNode server_node in root.items().Values)
                {
                    server = (cServer)servers[server_node.key];
                    foreach (cSortedTreeNode group_node in server_node.items().Values)
                    {
                        ((cGroup)server.sub_groups_table()[group_node.key]).clear();
                    }
                }
                foreach (cPostItem item in items)
                {
                    item.post = null;
                }
            }
            catch
            {
            }
            GC.Collect();
        }

        // ------------------------------------------------------------
        // subscription management
        private void subscribe_handlers()
        {
            // Called once per network run; cleanup removes the handlers again. A second call
            // without cleanup would deliver each server event twice.
            foreach (cServer server in servers.Values)
            {
                subscribe_handlers(server);
            }
        }

        private void unsubscribe_handlers()
        {
            foreach (cServer server in servers.Values)
            {
                unsubscribe_handlers(server);
            }
        }

        private void subscribe_handlers(cServer server)
        {
            server._event_start_messages_list_update += messagesUpdate_Started;
            server._event_progress_messages_list_update += messagesUpdate_Progress;
            server._event_finish_messages_list_update += messagesUpdate_Finish;
        }

        private void unsubscribe_handlers(cServer server)
        {
            server._event_start_messages_list_update -= messagesUpdate_Started;
            server._event_progress_messages_list_update -= messagesUpdate_Progress;
            server._event_finish_messages_list_update -= messagesUpdate_Finish;
        }

        // ------------------------------------------------------------
        // process event handlers

        public void messagesUpdate_Started(object sender, eventArgsStartMessagesList e)
        {
            // Refreshes the idle clock and forwards the start as a job event. A code of 0 is
            // reported as normal; any other code is reported as an Error carrying e.message.
            _event_time = DateTime.Now;
            if (e.code == 0)
            {
                // should invoke UI handler
                invoke_job_event(new JobEventArg(JobEventArg.State.StartedMessagesUpdate,
                    e.group));
            }
            else
            {
                invoke_job_event(new JobEventArg(JobEventArg.State.StartedMessagesUpdate,
                    e.group,
                    JobEventArg.Type.Error,
                    e.message));
            }
        }

        public void messagesUpdate_Progress(object sender, eventArgsProgressMessagesList e)
        {
            // Same pattern as messagesUpdate_Started, so every progress event also postpones the
            // idle timeout.
            _event_time = DateTime.Now;
            if (e.code == 0)
            {
                // should invoke UI handler
                invoke_job_event(new JobEventArg(JobEventArg.State.ProgressMessagesUpdate,
                    e.group));
            }
            else
            {
                invoke_job_event(new JobEventArg(JobEventArg.State.ProgressMessagesUpdate,
                    e.group,
                    JobEventArg.Type.Error,
                    e.message));
            }
        }

        public void messagesUpdate_Finish(object sender, eventArgsFinishMessagesList e)
        {
            _event_time = DateTime.Now;
            // With no subscriber, or before a network run has created the queue, the handler stops
            // here, which also skips the completion check and _done_event.Set below.
            if (_job_event == null || _queue_array == null)
            {
                return;
            }
            if (e.code == 0)
            {
                // Records how many messages the group's table now holds as the server's message
                // count, before reporting the finish.
                e.query.group.server_info.messages_count = (uint)e.query.group.message_table().Count; // saving server info
                invoke_job_event(new JobEventArg(JobEventArg.State.FinishGroupUpdate,
                    e.query.group));
            }
            else
            {
                invoke_job_event(new JobEventArg(JobEventArg.State.FinishGroupUpdate,
                    e.query.group,
                    JobEventArg.Type.Error,
                    e.message));
            }
            bool is_ready = true;
            cQuery query;
            // Each group update that finishes checks the whole queue; only when no query is left
            // outside ST_DONE, ST_ERROR and ST_ABORTED is the worker thread released through
            // _done_event.
            for (int i = 0; i < _queue_array.Count; i += 1)
            {
                query = (cQuery)_queue_array[i];
                // A null entry counts as finished.
                if ((query != null) &&
                    (query.state != (int)cQuery.ST_DONE) &&
                    (query.state != (int)cQuery.ST_ERROR) &&
                    (query.state != (int)cQuery.ST_ABORTED))
                {
                    is_ready = false;
                    break;
                }
            }
            if (is_ready)
            {
                // Raised before the worker thread is woken, so subscribers see it ahead of the
                // merge and assembly events.
                invoke_job_event(new JobEventArg(JobEventArg.State.FinishMessagesUpdate));
                _done_event.Set();
            }
        }

        private void attachmentProbeProgress(object sender, eventArgsProgressAttachmentProbe e)
        {
            _event_time = DateTime.Now;
            if (_job_event == null)
                return;

            int[] progress = new int[2];

            // The total is count_done plus count_all, and progress[0] is the done share as a whole
            // percent. For example, 25 done and 75 all give [25, 100], and 1 and 2 give [33, 3].
            progress[1] = e.count_done + e.count_all;
            progress[0] = (e.count_done * 100) / progress[1];

            invoke_job_event(new JobEventArg(JobEventArg.State.ProgressAttachmentProbe,
                progress));
        }

        // ------------------------------------------------------------
        // activites
        public bool net_update()
        {
            // Returns false while busy. state is set before Start, so the thread's first read of
            // it is ProcessNetUpdate, which selects updateMessageList.
            if (IsBusy())
            {
                return false;
            }
            _thread = new Thread(new ThreadStart(threadrun_net_update));
            _thread.Name = "Net Update Thread Scan : " + this.name;
            state = State.ProcessNetUpdate;
            paused = false;
            _thread.Start();
            return true;
        }

        public bool net_reload()
        {

            // Runs the same thread method as net_update. Only the state differs, which makes the
            // thread call reloadMessageList and write the reload fields. This thread is left
            // unnamed.
            if (IsBusy())
            {
                return false;
            }
            _thread = new Thread(new ThreadStart(threadrun_net_update));
            state = State.ProcessNetReload;
            paused = false;
            _thread.Start();
            return true;
        }

        public bool full_load()
        {
            // Starts an offline reload on its own thread: it reads saved group results instead of
            // querying the servers.
            if (IsBusy())
            {
                return false;
            }
            _thread = new Thread(new ThreadStart(threadrun_offline_reload));
            state = State.ProcessFullLoad;
            paused = false;
            _thread.Start();
            return true;
        }

        public bool lite_load()
        {
            // unload runs first but returns early while busy; the saved result is read anyway.
            // Only items and the four times are taken from it, _post_list is left as it was, and
            // subscribers are dropped. Load returns null for a missing or unreadable file, which
            // gives false here.
            unload();
            Scan scan = Scan.Load("pool/" + this.name + ".result");
            if (scan == null)
            {
                return false;
            }
            items = scan.items;
            update_time = scan.update_time;
            reload_time = scan.reload_time;
            modified_time = scan.modified_time;
            previous_modified_time = scan.previous_modified_time;
            _job_event = null;
            return true;
        }

        private void threadrun_offline_reload()
        {
            ArrayList posts = new ArrayList();
            ArrayList message_pool = new ArrayList();
            try
            {
                cServer server;
                cGroup group;
                GroupResult result;

                int complation = 0;
                int complation_max = 0;

                // Assigning the tree's server nodes rebuilds servers through the filtering setter.
                servers = root.items();

                // This first pass only counts for the start message. complation is the number of
                // selected servers and complation_max the number of selected groups under them;
                // for example, 3 and 2 selected groups on two servers give "reloading for 5 groups
                // on 2 servers".
                foreach (cSortedTreeNode server_node in root.items().Values)
                {
                    if ((bool)(server_node.tag) == true)
                    {
                        complation += 1;
                        foreach (cSortedTreeNode group_node in server_node.items().Values)
                        {

                            if ((bool)(group_node.tag) == true)
                            {
                                complation_max += 1;
                            }
                        }
                    }
                }

                invoke_job_event(new JobEventArg(
                    JobEventArg.State.StartedJob,
                    "reloading for " + complation_max.ToString("d") + " groups on " + complation.ToString("d") + " servers"));

                foreach (cSortedTreeNode server_node in root.items().Values)
                {
                    // A selected server missing from servers, because it is unknown or inactive,
                    // is skipped together with all its groups, since the SortedList indexer
                    // returns null for it.
                    if ((server =
                        (cServer)servers[server_node.key]) != null &&
                        (bool)(server_node.tag) == true)
                    {
                        subscribe_handlers(server);
                        foreach (cSortedTreeNode group_node in server_node.items().Values)
                        {

                            if ((bool)(group_node.tag) == true)
                            {
                                group = server.subscribe_group(group_node.key);
                                invoke_job_event(new JobEventArg(
                                    JobEventArg.State.StartedMessagesLoad,
                                    group));
                                // When a saved result exists it is loaded into the group;
                                // otherwise the group's table is taken as it is.
                                result = GroupResult.Load(server, group.name);
                                invoke_job_event(new JobEventArg(
                                    JobEventArg.State.FinishMessagesLoad,
                                    group));
                                if (result != null)
                                {
                                    result.load_group(group);
                                }
                                // Each selected group's full table is appended without merging,
                                // unlike the network path, which merges messages with equal
                                // subjects.
                                message_pool.AddRange(group.full_message_table().Values);
                            }
                        }
                    }
                }

                invoke_job_event(new JobEventArg(
                    JobEventArg.State.StartedAssemblingMessages));

                // Always uses the Post Filter directly, whatever attachment_control says, followed
                // by the same range and keyword filtering.
                _filters.filterByName("Post Filter").filter(message_pool, posts, keep_attachment_only);

                invoke_job_event(new JobEventArg(
                    JobEventArg.State.FinishPostAssembly,
                    "Done Post Sorting"));

                _post_list = _filtering_posts(posts);
                _items = set_postItems(_post_list);

                invoke_job_event(new JobEventArg(
                    JobEventArg.State.FinishAssemblingMessages,
                    message_pool.Count));

                // Only the two modified times are taken from the saved result. Nothing is written
                // back, and the update and reload fields stay unchanged.
                Scan previous_scan = Load("pool/" + this.name + ".result");

                if (previous_scan != null)
                {
                    this.previous_modified_time = previous_scan.previous_modified_time;
                    this.modified_time = previous_scan.modified_time;
                }

                state = State.Success;

                invoke_job_event(new JobEventArg(JobEventArg.State.FinishJob));
            }
            catch (ThreadAbortException)
            {
                state = State.Aborted;
                invoke_job_event(new JobEventArg(JobEventArg.State.AbortedJob,
                    "Scan was aborted"));
                posts.Clear();
                message_pool.Clear();
                cleanup();
            }
            finally
            {
                // Runs on every exit, so subscriptions and job_event subscribers are gone after
                // each reload, whether it succeeded or not.
                posts.Clear();
                message_pool.Clear();
                cleanup();
            }
        }

        private void threadrun_net_update()
        {
            time_started = DateTime.Now;
            // Keeps the starting operation, because state is overwritten with the outcome before
            // set_completion_time runs.
            State on_compilation = state;
            // A new pool for each run. It is filled only after the wait, from the tables of the
            // queried groups.
            _message_pool = new ArrayList();

            try
            {
                // Reset before any query starts, so a signal left over from an earlier run cannot
                // end this run's wait early.
                _done_event.Reset();

                cServer server;
                cGroup group;
                GroupResult result;
                cQueryMessagesList query;

                int complation = 0;
                int complation_max = 0;

                // A new queue for each run; until this line, messagesUpdate_Finish may still see
                // the previous run's queue or null.
                _queue_array = ArrayList.Synchronized(new ArrayList());

                servers = root.items();

                // Handlers go onto every server now in servers, which the line above has just
                // rebuilt from the tree.
                subscribe_handlers();

                foreach (cServer service_server in servers.Values)
                {
                    // Every server is cleared before its new queries are made.
                    service_server.clear();
                }

                foreach (cSortedTreeNode server_node in root.items().Values)
                {
                    if ((bool)(server_node.tag) == true)
                    {
                        complation += 1;
                        foreach (cSortedTreeNode group_node in server_node.items().Values)
                        {

                            if ((bool)(group_node.tag) == true)
                            {
                                complation_max += 1;
                            }
                        }
                    }
                }


                invoke_job_event(new JobEventArg(
                    JobEventArg.State.StartedJob,
                    "job started for " + complation_max.ToString("d") + " groups on " + complation.ToString("d") + " servers"));

                // Placeholder kept at index 0 while the real queries are enqueued. As long as its
                // state is not one of the finished states, a group that finishes early cannot make
                // messagesUpdate_Finish treat the queue as complete.
                _queue_array.Insert(0, new cQuery());
                foreach (cSortedTreeNode server_node in root.items().Values)
                {
                    if ((server = (cServer)servers[server_node.key]) != null &&
                        (bool)(server_node.tag) == true)
                    {
                        foreach (cSortedTreeNode group_node in server_node.items().Values)
                        {

                            if ((bool)(group_node.tag) == true)
                            {
                                group = server.subscribe_group(group_node.key);
                                // state tells update from reload. On update, the group's saved
                                // result is loaded first, between the two load events.
                                if (state == State.ProcessNetUpdate)
                                {
                                    invoke_job_event(new JobEventArg(
                                        JobEventArg.State.StartedMessagesLoad,
                                        group));
                                    result = GroupResult.Load(server, group.name);
                                    invoke_job_event(new JobEventArg(
                                        JobEventArg.State.FinishMessagesLoad,
                                        group));
                                    // Starts the server's list work and returns its query. A null
                                    // query is not queued, so it is not waited for.
                                    query = (cQueryMessagesList)server.updateMessageList(group, keep_attachment_only);
                                }
                                else
                                {
                                    query = (cQueryMessagesList)server.reloadMessageList(group, keep_attachment_only);
                                }
                                if (query != null)
                                {
                                    _queue_array.Add(query);
                                }
                            }
                        }
                    }
                }
                // The placeholder is removed; from here the queue holds only real queries.
                _queue_array.RemoveAt(0);

                _event_time = DateTime.Now;
                // Set, and then reset below if any query is still unfinished. If every query ended
                // before this point, or none was queued, the wait returns at once.
                _done_event.Set();
                foreach (cQueryMessagesList query_item in _queue_array)
                {
                    // ST_DONE, ST_ERROR and ST_ABORTED are the states treated as finished here; the
                    // same three are checked in messagesUpdate_Finish and both checks must stay in
                    // step.
                    if ((query_item != null) &&
                        (query_item.state != (int)cQuery.ST_DONE) &&
                        (query_item.state != (int)cQuery.ST_ERROR) &&
                        (query_item.state != (int)cQuery.ST_ABORTED))
                    {
                        _done_event.Reset();
                        break;
                    }
                }
                // Wakes every 12 seconds to check the idle clock, which is held at now while
                // paused. With the default 300-second limit, a run with no events fails between
                // 300 and 312 seconds after the last one, through the ApplicationException
                // handler.
                while (!_done_event.WaitOne(12000, false))
                {
                    if (paused == true)
                        _event_time = DateTime.Now;
                    if (DateTime.Now.Ticks - _event_time.Ticks > (long)_timeout_Ticks)
                    {
                        throw new ApplicationException();
                    }
                }



                // Merges messages with equal subjects across groups. If group A's table is added
                // first, a message with the same subject in group B is merged into A's message and
                // removed from B's table, so only B's remaining messages are added to the pool.
                foreach (cQueryMessagesList query_item in _queue_array)
                {
                    foreach (cFullMessage message in _message_pool)
                    {
                        if (query_item.group.full_message_table().Contains(message.subject))
                        {
                            message.merge((cFullMessage)query_item.group.full_message_table()[message.subject]);
                            query_item.group.full_message_table().Remove(message.subject);
                        }
                    }
                    _message_pool.AddRange(query_item.group.full_message_table().Values);
                }

                invoke_job_event(new JobEventArg(
                    JobEventArg.State.FinishAssemblingMessages,
                    _message_pool.Count));

                // sorting_post applies attachment_control, the Post Filter and _filtering_posts;
                // find_post_time then runs on every remaining post.
                _post_list = sorting_post(_message_pool);

                foreach (cPost post in _post_list)
                {
                    post.find_post_time();
                }

                _items = set_postItems(_post_list);

                // Read before this run's result is saved, so previous_modified_time becomes the
                // modified_time of the last saved run, or now when no result file exists.
                Scan previous_scan = Scan.Load("pool/" + this.name + ".result");
                if (previous_scan == null)
                {
                    this.previous_modified_time = DateTime.Now;
                }
                else
                {
                    this.previous_modified_time = previous_scan.modified_time;
                }

                // Each queried group is stored through GroupResult, which is what later updates
                // and offline reloads load back.
                result = new GroupResult();
                foreach (cQueryMessagesList query_item in _queue_array)
                {
                    result.Save(query_item.server, query_item.group);
                }


                // modified_time and the update or reload fields use the run's start time, not its
                // end.
                modified_time = time_started;
                set_completion_time(time_started, on_compilation, State.Success);

                // Saved while state still holds the running value; update_state or reload_state
                // already read Success in the file.
                this.Save("pool/" + this.name + ".result");

                state = State.Success;
                invoke_job_event(new JobEventArg(JobEventArg.State.FinishJob));
            }
            catch (ThreadAbortException)
            {
                state = State.Aborted;
                invoke_job_event(new JobEventArg(JobEventArg.State.AbortedJob));
                _message_pool.Clear();
                cleanup();
            }
            catch (ApplicationException)
            {
                // state is set to Error first because unload returns at once while IsBusy is true.
                // After that, the post list is emptied and the group tables are unloaded.
                state = State.Error;
                invoke_job_event(new JobEventArg(JobEventArg.State.FailedJob,
                    null,
                    JobEventArg.Type.Error,
                    "Scan failed by timeout on messages update"));
                _post_list.Clear();
                unload();
            }
            catch (Exception e)
            {
                state = State.Error;
                invoke_job_event(new JobEventArg(JobEventArg.State.FailedJob,
                    null,
                    JobEventArg.Type.Error,
                    "Scan failed. Internal Exception "));

                _post_list.Clear();
                unload();

                // The exception's message and stack go only to Trace; the job event carries a
                // fixed text.
                Trace.WriteLine("Scan failed. Internal Exception: " + e.Message + " stack " + e.StackTrace.ToString());
            }
            finally
            {
                // Runs on every exit: each server in servers is shut down and the completion
                // fields are written with the final state. After a success, this repeats the
                // earlier call with a slightly later end time.
                foreach (cServer server in servers.Values)
                {
                    server.shutdown();
                }
                set_completion_time(time_started, on_compilation, state);
                _message_pool.Clear();
                cleanup();
            }
        }

        /// <summary>
        /// True once a run has assembled at least one post; lite_load does not change the post
        /// list.
        /// </summary>
        public bool IsFullyLoaded()
        {
            return (_post_list.Count > 0);
        }

        private ArrayList sorting_post(ArrayList fmsg_list)
        {
            ArrayList posts = new ArrayList();

            // Any attachment_control value other than the three listed leaves posts empty.
            switch (attachment_control)
            {
                case AttachmentControl.Online:
                    {
                        cFilterAttachmentProbe probe_filter =
                            (cFilterAttachmentProbe)_filters.filterByName("Attachment Probe");
                        probe_filter._event_progress_messages_attachment_probe +=
                            attachmentProbeProgress;

                        // Probes the attachment name of every message on the servers before
                        // assembling.
                        probe_filter.filter(fmsg_list, servers, true);

                        probe_filter._event_progress_messages_attachment_probe -=
                            attachmentProbeProgress;


                        _filters.filterByName("Post Filter").filter(fmsg_list, posts, keep_attachment_only);
                        break;
                    }
                case AttachmentControl.Offline:
                    {
                        attachment_guessing(fmsg_list, true);

                        // Every message that already had a name, or got one from its subject, is
                        // accepted.
                        foreach (cFullMessage message in fmsg_list)
                        {
                            if (message.attachment_name != null && message.attachment_name.Length > 0)
                            {
                                message.setAttachmentNameAccepted(true);
                            }
                        }

                        _filters.filterByName("Post Filter").filter(fmsg_list, posts, keep_attachment_only);
                        break;
                    }
                case AttachmentControl.Smart:
                    {
                        posts = smart_attachment_control(fmsg_list);
                        break;
                    }
            }

            invoke_job_event(new JobEventArg(
                    JobEventArg.State.FinishPostAssembly,
                    "Done Post Sorting"));

            // The range and keyword filters run after assembly in every mode.
            return _filtering_posts(posts);
        }

        /// <summary>
        /// Handles Smart mode. Names are guessed first. Multi-part messages are assembled into
        /// verified posts, and each single message either joins a verified post whose file name
        /// matches or becomes a post of its own.
        /// </summary>
        private ArrayList smart_attachment_control(ArrayList FullMessage_List)
        {
            attachment_guessing(FullMessage_List, false);

            {
                ArrayList not_checked_posts = new ArrayList();
                ArrayList not_checked_messages = new ArrayList();

                foreach (cFullMessage message in FullMessage_List)
                {
                    // Messages of at most one part are set aside as single messages and accepted
                    // up front.
                    if (message.parts <= 1)
                    {
                        not_checked_posts.Add(message);
                        message.setAttachmentNameAccepted(true);
                    }
                    else
                    {
                        not_checked_messages.Add(message);
                    }
                }

                {
                    ArrayList sorted_posts = _assembling_posts(not_checked_messages);

                    cFullMessage not_checked_message = null;

                    {
                        // Walks backwards because matched messages are removed from the list
                        // during the loop.
                        for (int i = not_checked_posts.Count - 1; i >= 0; i--)
                        {
                            not_checked_message = (cFullMessage)not_checked_posts[i];
                            if (not_checked_message.attachment_name != null && not_checked_message.attachment_name.Length > 0)
                            {
                                // Cuts the name at its first dot unless that dot is the first
                                // character, so "holiday.part01.rar" becomes "holiday".
                                string reduced_attname =
                                    not_checked_message.attachment_name.IndexOf(".") > 0 ?
                                    not_checked_message.attachment_name.Substring(0, not_checked_message.attachment_name.IndexOf('.')) :
                                    not_checked_message.attachment_name;

                                foreach (cPost sorted_post in sorted_posts)
                                {
                                    // A match needs a post file name longer than 3 characters that
                                    // appears in the message subject and contains the cut name.
                                    // For example, the post "holiday.zip" takes a message with
                                    // subject "holiday.zip (1/1)" and name "holiday.zip".
                                    if ((sorted_post.file_name.Length > 3) && 
                                        (not_checked_message.subject.IndexOf(sorted_post.file_name) >= 0) && 
                                        (sorted_post.file_name.IndexOf(reduced_attname) >= 0))
                                    {
                                        not_checked_message.setAttachmentNameAccepted(true);
                                        sorted_post.add(not_checked_message);
                                        not_checked_posts.Remove(not_checked_message);
                                        break;
                                    }
                                }
                            }
                        }

                        ArrayList rest_of_posts = new ArrayList();

                        // Single messages that matched nothing become posts of their own through
                        // the Post Filter and are appended after the verified posts.
                        _filters.filterByName("Post Filter").filter(not_checked_posts, rest_of_posts, keep_attachment_only);

                        foreach (cPost post in rest_of_posts)
                        {
                            sorted_posts.Add(post);
                        }

                        return sorted_posts;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the Post Filter; in Smart mode the result also passes through
        /// post_filename_verification, and in other modes the Post Filter output is returned
        /// unchanged.
        /// </summary>
        protected ArrayList _assembling_posts(ArrayList fmsg_list)
        {
            cFilter post_filter = _filters.filterByName("Post Filter");
            ArrayList posts = new ArrayList();
            ArrayList post_list = new ArrayList();
            post_filter.filter(fmsg_list, post_list, keep_attachment_only);

            if (this.attachment_control == AttachmentControl.Smart)
            {
                post_filename_verification(post_list, posts);
            }
            else
            {
                posts = post_list;
            }
            return posts;
        }

        /// <summary>
        /// Fills only empty attachment names, using FilenameParser on the subject. A subject that
        /// yields no name leaves an empty string rather than null.
        /// </summary>
        private void attachment_guessing(ArrayList fmsg_list, bool offline_only)
        {
            string filename = null;
            cFullMessage message;

            FilenameParser parser = new FilenameParser();
            for (int item = 0; item < fmsg_list.Count; item += 1)
            {
                message = (cFullMessage)fmsg_list[item];
                if (message.attachment_name.Length <= 0)
                {
                    filename = parser.Parse(message.subject);

                    message.attachment_name = filename != null ? filename : "";
                }
            }
        }

        /// <summary>
        /// Recursive check of post file names. Each pass probes messages of unverified posts, gives
        /// each probed post a verified name and splits messages that don't match into new posts
        /// appended to in_posts. The pass that finds nothing left to check copies every non-empty
        /// post into out_posts.
        /// </summary>
        private void post_filename_verification(ArrayList in_posts, ArrayList out_posts)
        {
            ArrayList not_checked_posts = new ArrayList();
            ArrayList fmsg_list = new ArrayList();
            cFullMessage message;
            cPost post;

            int not_checked_post_size = 0;

            IDictionaryEnumerator enumerator = null;

            foreach (cPost sentry in in_posts)
            {
                enumerator = sentry.message_table.GetEnumerator();
                // Only posts with at least one message are considered; empty posts are also left
                // out of out_posts at the end.
                if (enumerator.MoveNext())
                {
                    // With the flag false, an unverified post of 1 message is not probed; its
                    // message is accepted as it is.
                    if (!sentry.IsFileNameVerified() && (sentry.message_table.Count > (online_AttachmentCheck_For_OneMessagePosts ? 0 : 1)))
                    {
                        not_checked_posts.Add(sentry);
                        not_checked_post_size += sentry.message_table.Count;
                        // The first message from the enumerator stands in for the post when only
                        // one message per post is probed.
                        message = (cFullMessage)enumerator.Value;
                        fmsg_list.Add(message);
                    }
                    else
                    {
                        ((cFullMessage)enumerator.Value).setAttachmentNameAccepted(true);
                    }
                }
            }

            if (not_checked_posts.Count <= 0)
            {
                out_posts.Clear();
                for (int i = 0; i < in_posts.Count; i++)
                {
                    post = (cPost)in_posts[i];
                    if (post.message_table.Count > 0)
                    {
                        // Both counts become the number of messages actually held; for example, 7
                        // messages give 7 and 7.
                        post.expected_parts = post.parts_in = (uint)post.message_table.Count;
                        out_posts.Add(post);
                    }
                }
                return;
            }

            // Probes every message of the candidate posts unless there are more than 1000 of them
            // and at least 5 posts. Three posts of 400 messages (1200, but fewer than 5 posts)
            // probe all 1200; ten posts of 200 probe only the 10 first messages.
            if (not_checked_post_size <= 1000 || not_checked_posts.Count < 5)
            {
                fmsg_list.Clear();
                foreach (cPost sentry in not_checked_posts)
                {
                    fmsg_list.AddRange(sentry.message_table.Values);
                }
            }

            invoke_job_event(new JobEventArg(JobEventArg.State.StartedAttachmentProbe,
                "Next iteration in Scanning for post's attchment filename ..."));

            cFilterAttachmentProbe probe_filter =
                (cFilterAttachmentProbe)_filters.filterByName("Attachment Probe");
            probe_filter._event_progress_messages_attachment_probe +=
                 attachmentProbeProgress;

            // false is passed here, whereas the Online path in sorting_post passes true.
            probe_filter.filter(fmsg_list, servers, false);

            probe_filter._event_progress_messages_attachment_probe -=
                attachmentProbeProgress;

            for (int message_index = 0; message_index < fmsg_list.Count; message_index++)
            {
                message = (cFullMessage)fmsg_list[message_index];
                for (int post_index = 0; post_index < not_checked_posts.Count; post_index += 1)
                {
                    post = (cPost)not_checked_posts[post_index];
                    cPost post_one_message = null;
                    if (post.message_table.Contains(message.id))
                    {
                        // A message whose attachment wasn't found, or whose check failed, is
                        // dropped from its post. The post stays unverified unless another of its
                        // messages verifies it.
                        if (!message.IsAttachmentFound() || message.IsAttachmentCheckFailed()) // probe crashed
                        {
                            post.message_table.Remove(message.id); // this is skip it, may be checked later
                            break;
                        }
                        post.file_name = post.parse_for_filename(message.attachment_name);
                        post.setFileNameVerified(true);
                        // Moves messages whose names don't fit the new file name into a separate
                        // post.
                        post_one_message = post_check_on_filename(post.file_name, post);
                        if (post_one_message != null)
                        {
                            // The split-off messages form a new unverified post, which the next
                            // pass probes.
                            in_posts.Add(post_one_message);
                        }
                        break;
                    }
                }
            }
            // Recurses with the grown in_posts. The pass that finds no unverified candidate fills
            // out_posts.
            post_filename_verification(in_posts, out_posts);
        }

        /// <summary>
        /// Unverified messages whose name starts with filename are accepted. For the rest, the
        /// subject is searched for a name starting with filename. Messages with no match are moved
        /// into one new post, which is returned; the result is null when every message matched.
        /// </summary>
        private cPost post_check_on_filename(string filename, cPost in_post)
        {
            if (filename == null || in_post == null)
            {
                return null;
            }
            cPost out_post = null;
            string found_filename = null;
            foreach (cFullMessage fullMessage in in_post.message_table.Values)
            {
                if (!fullMessage.IsAttachmentVerified())
                {
                    if (fullMessage.attachment_name.IndexOf(filename) == 0)
                    {
                        fullMessage.setAttachmentNameAccepted(true);
                    }
                    else // try another way
                    {
                        found_filename = findFileNameByPostName(filename, fullMessage.subject);
                        if (found_filename != null)
                        {
                            fullMessage.attachment_name = found_filename;
                            fullMessage.setAttachmentNameAccepted(true);
                        }
                        else //not found
                        {
                            if (out_post == null)
                            {
                                out_post = new cPost();
                            }
                            out_post.add(fullMessage);
                        }
                    }
                }
            }
            // Removal waits until after the loop, because the loop above enumerates the same
            // table.
            if (out_post != null)
            {
                foreach (cFullMessage fm in out_post.message_table.Values)
                {
                    in_post.message_table.Remove(fm.id);
                }
            }
            return out_post;
        }

        /// <summary>
        /// Returns the word in subject that starts with the given prefix, ending at the next
        /// delimiter. For the prefix "song" and the subject "[3/9] \"song01.mp3\" yEnc", the search
        /// starts after "song" and stops at the closing quote, giving "song01.mp3"; the dot is not
        /// a delimiter.
        /// </summary>
        internal static string findFileNameByPostName(string filenameStartsWith, string subject)
        {
            if (filenameStartsWith == null || subject == null || subject.IndexOf(filenameStartsWith) < 0)
            {
                return null;
            }
            int filename_startsAt = subject.IndexOf(filenameStartsWith);
            int filename_endsAt = subject.IndexOfAny("`~!@#$%^&*)_+-=}]|\\\'\"?/>,\n\t ".ToCharArray(), filename_startsAt + filenameStartsWith.Length);
            // IndexOfAny returns -1 when no delimiter follows, and then the name runs to the end
            // of the subject.
            if (filename_startsAt >= filename_endsAt)
            {
                return subject.Substring(filename_startsAt);
            }
            else
            {
                return subject.Substring(filename_startsAt, filename_endsAt - filename_startsAt);
            }
        }



        /// <summary>
        /// Removes posts from all_posts in place, then returns a new list: the Words Filter output
        /// when keywords are set, otherwise a copy of what remains.
        /// </summary>
        private ArrayList _filtering_posts(ArrayList all_posts)
        {
            {
                int i = 0;
                if (keep_attachment_only)
                {
                    // Walks backwards so that RemoveAt doesn't shift entries that are still
                    // unvisited.
                    i = all_posts.Count - 1;
                    for (; i >= 0; i--)
                    {
                        if (((cPost)all_posts[i]).file_name.Length <= 0)
                        {
                            all_posts.RemoveAt(i);
                        }
                    }
                }

                i = all_posts.Count - 1;
                cPost post;

                for (; i >= 0; i--)
                {
                    post = (cPost)all_posts[i];
                    // find_post_time runs on every post before the bounds are tested.
                    post.find_post_time();
                    // Each bound applies only when above 0. With parts_min 10 and parts_max 0, a
                    // post of 8 parts is removed and one of 50 is kept.
                    if ((filter_parts_min > 0) && (post.parts_in < filter_parts_min))
                    {
                        all_posts.RemoveAt(i);
                    }
                    else if ((filter_parts_max > 0) && (post.parts_in > filter_parts_max))
                    {
                        all_posts.RemoveAt(i);
                    }
                    else if ((filter_size_min > 0) && (post.byte_count < filter_size_min))
                    {
                        all_posts.RemoveAt(i);
                    }
                    else if ((filter_size_max > 0) && (post.byte_count > filter_size_max))
                    {
                        all_posts.RemoveAt(i);
                    }
                }
            }

            cFilter filter = _filters.filterByName("Words Filter");
            ArrayList filter_post_list = new ArrayList();

            if (filter_keywords.Length > 0)
            {
                filter.filter(all_posts, filter_keywords, filter_post_list);
            }
            else
            {
                filter_post_list.AddRange(all_posts);
            }
            return filter_post_list;
        }

        /// <summary>
        /// Null posts are skipped, so the array ends with null slots when the list holds nulls.
        /// </summary>
        private cPostItem[] set_postItems(ArrayList posts)
        {
            cPostItem[] items = new cPostItem[posts.Count];
            int i = 0;
            foreach (cPost post in posts)
            {
                if (post != null)
                {
                    items[i] = new cPostItem(post);
                    // Each post's server list is set from this scan's servers before the names are
                    // read from it.
                    items[i].post.set_server_list(this.servers);
                    foreach (cServer server in post.get_server_list().Values)
                    {
                        // Each name is followed by a space, so servers A and B give "A B ".
                        items[i].servers += server != null ? server.name + " " : "";
                    }
                    foreach (cGroup group in post.get_group_list().Values)
                    {
                        items[i].groups += group != null ? group.name + " " : "";
                    }
                    i += 1;
                }
            }
            return items;
        }



        // ------------------------------------------------------------
        // event management
        private void invoke_job_event(JobEventArg arg)
        {
            // If a subscriber throws, later subscribers in the list miss that event, and the
            // exception goes to Trace instead of the worker thread. invoke_updated_event runs
            // afterwards in every case.
            try
            {
                if (_job_event != null)
                {
                    _job_event(this, arg);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Invoke_Job_Event: Exception in external Event Handler : " + e.Message + " Stack " + e.StackTrace.ToString());
            }
            invoke_updated_event(new System.EventArgs());
        }

        /// <summary>
        /// Any operation other than ProcessNetReload, including ProcessNetUpdate, writes the update
        /// fields. The span is now minus start; a run started 150 seconds ago gives 2 minutes 30
        /// seconds.
        /// </summary>
        private void set_completion_time(DateTime start, State operation_state, State completion_state)
        {
            if (operation_state == State.ProcessNetReload)
            {
                reload_span = TimeSpan.FromTicks(DateTime.Now.Ticks - start.Ticks);
                reload_time = start;
                reload_state = completion_state;
            }
            else
            {
                update_span = TimeSpan.FromTicks(DateTime.Now.Ticks - start.Ticks);
                update_time = start;
                update_state = completion_state;
            }
        }

        // ------------------------------------------------------------
        // other

        public override string ToString()
        {
            return name;
        }

        // ------------------------------------------------------------
        // LOAD AND SAVE
        public static Scan Load(string filePath)
        {
            // Returns null on any failure, such as a missing file or malformed XML, after logging
            // it to Trace; the reader is closed whenever it was opened.
            Scan obj = null;
            XmlTextReader reader = null;

            try
            {
                reader = new XmlTextReader(filePath);

                obj = (Scan)(serializer.Deserialize(reader));
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return obj;
        }

        /// <summary>
        /// Job settings go to config/&lt;name&gt;.job, while network runs write results through the
        /// path overload to pool/&lt;name&gt;.result.
        /// </summary>
        public void Save()
        {
            Save("config/" + this.name + ".job");
        }

        public void Save(string filePath)
        {
            XmlTextWriter writer = null;
            try
            {
                // Written indented in the system's default encoding. Errors are logged to Trace
                // and not thrown, so callers don't learn whether the file was written.
                writer = new XmlTextWriter(filePath, Encoding.Default);
                writer.Formatting = Formatting.Indented;
                serializer.Serialize(writer, this);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }



    }


}
