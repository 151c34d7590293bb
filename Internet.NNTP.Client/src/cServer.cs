/*
 * Keeps one NNTP server's state: proxy, retry and connection settings, the table of known groups,
 * the table of subscribed groups, and the query queue _synList shared with the cConnection
 * workers. Queries come in through addQuery or insertQuery and start the connections. Workers take
 * them in order with removeQuery and put failed ones back with retryQuery. Each event has a
 * handler field, add and remove accessors and a synchronized raise method, and every invoke_event
 * overload raises under one shared lock. Three private handlers turn sub-query results into parent
 * progress: a group's range is split into XOVER ranges, their messages are merged into the group,
 * and verification results are folded into the parent. State queries derive the server state from
 * its connections.
 */
namespace Internet.NNTP.Client {
    using System;
    using System.Collections;
    
    public partial class cServer : BririVik.cServerAddress {
        
        /// <summary>
        /// One handler field per event, null while nobody subscribes. Fields change only through
        /// the synchronized add and remove accessors.
        /// </summary>
        private eventHandlerSubQueryMessagesList _handler_subquery_messages_list;
        private eventHandlerSubQueryStartMessagesList _handler_subquery_start_messages_list;
        private eventHandlerSubQueryVerifyMessageList _handler_subquery_verify_message_list;
        private eventHandlerVerifyMessageList _handler_verify_message_list;
        private eventHandlerAttachmentProbe _handler_finish_attachment_probe;
        private eventHandlerProgressAttachmentProbe _handler_progress_attachment_probe;
        private eventHandlerStartMessagesList _handler_start_messages_list;
        private eventHandlerProgressMessagesList _handler_progress_messages_list;
        private eventHandlerFinishMessagesList _handler_finish_messages_list;
        private eventHandlerStartGroupsUpdate _handler_start_groups_update;
        private eventHandlerProgressGroupsUpdate _handler_progress_groups_update;
        private eventHandlerFinishGroupsUpdate _handler_finish_groups_update;
        private eventHandlerStartMessagesPoolLoad _handler_start_messages_pool_load;
        private eventHandlerProgressMessagesPoolLoad _handler_progress_messages_pool_load;
        private eventHandlerFinishMessagesPoolLoad _handler_finish_messages_pool_load;
        private eventHandlerStartDownloadMultipartMessage _handler_start_download_multipart_message;
        private eventHandlerProgressDownloadMultipartMessage _handler_progress_download_multipart_message;
        private eventHandlerFinishDownloadMultipartMessage _handler_finish_download_multipart_message;
        private eventHandlerStartDownloadMessage _handler_start_download_message;
        private eventHandlerProgressDownloadMessage _handler_progress_download_message;
        private eventHandlerFinishDownloadMessage _handler_finish_download_message;
        private eventHandlerStartPostUpdate _handler_start_update_post;
        private eventHandlerProgressPostUpdate _handler_progress_update_post;
        private eventHandlerFinishPostUpdate _handler_finish_update_post;
        private eventHandlerStartReadMessage _handler_start_read_message;
        private eventHandlerProgressReadMessage _handler_progress_read_message;
        private eventHandlerFinishReadMessage _handler_finish_read_message;
        
        /// <summary>
        /// Every known group by name. Lookups such as get_subgroup and subscribe_group read it.
        /// </summary>
        protected Hashtable _groups_table;
        
        /// <summary>
        /// Subscribed groups by name. The message-list handlers and the article lookups work only
        /// on this table.
        /// </summary>
        protected Hashtable _sub_groups_table;
        
        /// <summary>
        /// Queue of waiting queries, oldest first. Every change and every removeQuery happens under
        /// its SyncRoot.
        /// </summary>
        protected ArrayList _synList;
        
        protected BririVik.cLog _log;
        
        protected bool _use_proxy;
        
        protected BririVik.cServerAddress _proxy_address;
        
        /// <summary>
        /// Set directly by pause, resume and abort. The Is methods move it on when they find the
        /// connections have caught up.
        /// </summary>
        protected cServer.State _state;
        
        protected bool _active;
        
        protected int _priority;
        
        /// <summary>
        /// Configured connection count. _array_connections can be longer for a while after
        /// shrinking, until the stopped connections remove themselves.
        /// </summary>
        protected int _connections;
        
        /// <summary>
        /// Copied to each query when it is queued and to each connection, so changing it later does
        /// not affect queries already waiting.
        /// </summary>
        protected int _number_of_retry;
        
        /// <summary>
        /// Milliseconds a connection sleeps between connect attempts.
        /// </summary>
        protected int _reconnect_timeout;
        
        protected ArrayList _array_connections;
        
        protected string m_name;
        
        protected string _pool_path;
        
        /// <summary>
        /// Taken by every invoke_event, so only one event is delivered at a time across all
        /// connection threads.
        /// </summary>
        private object _invoke_lock;
        
        private object _sublist_lock;
        
        private BririVik.ASCIICodec _codec;
        
        /// <summary>
        /// Only null assignments happen here before _init. No connection exists until the
        /// connections property is set.
        /// </summary>
        public cServer() {
            
            this._array_connections = null;
            
            _handler_subquery_messages_list = null;
        _handler_subquery_start_messages_list = null;
        _handler_subquery_verify_message_list = null;
        _handler_verify_message_list = null;
        _handler_finish_attachment_probe = null;
        _handler_progress_attachment_probe = null;
        _handler_start_messages_list = null;
        _handler_progress_messages_list = null;
        _handler_finish_messages_list = null;
        _handler_start_groups_update = null;
        _handler_progress_groups_update = null;
        _handler_finish_groups_update = null;
        _handler_start_messages_pool_load = null;
        _handler_progress_messages_pool_load = null;
        _handler_finish_messages_pool_load = null;
        _handler_start_download_multipart_message = null;
        _handler_progress_download_multipart_message = null;
        _handler_finish_download_multipart_message = null;
        _handler_start_download_message = null;
        _handler_progress_download_message = null;
        _handler_finish_download_message = null;
        _handler_start_update_post = null;
        _handler_progress_update_post = null;
        _handler_finish_update_post = null;
        _handler_start_read_message = null;
        _handler_progress_read_message = null;
        _handler_finish_read_message = null;
            this._init();
        }
        
        /// <summary>
        /// The server's own tables, queue, log and locks; connections come with the connections
        /// setting.
        /// </summary>
        protected new void _init() {
            // The synchronized wrappers make single table operations safe when several connection
            // threads call them.
            this._groups_table = Hashtable.Synchronized(new Hashtable());
            this._sub_groups_table = Hashtable.Synchronized(new Hashtable());
            this._synList = new ArrayList();
            this._array_connections = new ArrayList();
            this._log = new BririVik.cLog(0);
            this._codec = new BririVik.ASCIICodec();
            this._invoke_lock = new object();
            this._sublist_lock = new object();
            this._proxy_address = new BririVik.cServerAddress();
            this._active = true;
            this.m_name = "";
            this._pool_path = "";
            // Binding comes last, after the tables and locks the handlers use exist.
            bindEventHandlers();
        }

        /// <summary>
        /// Each writer logs under its own LOG_MASK bit.
        /// </summary>
        public unsafe void logNntpError(sbyte* str) {
            _log.writeString((uint)LOG_MASK.NNTP_ERROR, str);
        }
        
        public unsafe void logNntpSession(sbyte* str) {
            _log.writeString((uint)LOG_MASK.NNTP_SESSION, str);
        }
        
        public unsafe void logNntpDetail(sbyte* str) {
            _log.writeString((uint)LOG_MASK.NNTP_DETAIL, str);
        }
        
        public unsafe void logQueryError(sbyte* str) {
            _log.writeString((uint)LOG_MASK.QUERY_ERROR, str);
        }
        
        public unsafe void logQuerySession(sbyte* str) {
            _log.writeString((uint)LOG_MASK.QUERY_SESSION, str);
        }
        
        public unsafe void logQueryDetail(sbyte* str) {
            _log.writeString((uint)LOG_MASK.QUERY_DETAIL, str);
        }
        
        /// <summary>
        /// These checks let callers skip building log text when the matching LOG_MASK bit is off.
        /// </summary>
        public bool IsLogNntpError() {
            return _log.isset_flag((uint)LOG_MASK.NNTP_ERROR);
        }
        
        public bool IsLogNntpSession() {
            return _log.isset_flag((uint)LOG_MASK.NNTP_SESSION);
        }
        
        public bool IsLogNntpDetail() {
            return _log.isset_flag((uint)LOG_MASK.NNTP_DETAIL);
        }
        
        public bool IsLogQueryError() {
            return _log.isset_flag((uint)LOG_MASK.QUERY_ERROR);
        }
        
        public bool IsLogQuerySession() {
            return _log.isset_flag((uint)LOG_MASK.QUERY_SESSION);
        }
        
        public bool IsLogQueryDetail() {
            return _log.isset_flag((uint)LOG_MASK.QUERY_DETAIL);
        }
        
        /// <summary>
        /// This routes the internal sub-query events to the handlers that roll results up into
        /// their parent queries.
        /// </summary>
        private void bindEventHandlers() {
            // The sub-query events are private, so only these handlers in this class can listen to
            // them.
            _event_subquery_messages_list_update += new eventHandlerSubQueryMessagesList(this.handlerSubQueryMessagesList);
        _event_subquery_start_messages_list_update += new eventHandlerSubQueryStartMessagesList(this.handlerSubQueryStartMessagesList);
        _event_subquery_verify_message_list += new eventHandlerSubQueryVerifyMessageList(this.handlerQuerySubVerifyMessage);
        }
        
        /// <summary>
        /// This merges one verification sub-query into its parent. It copies only keys the parent
        /// already holds, so it never adds new entries.
        /// </summary>
        private void handlerQuerySubVerifyMessage(object sender, eventArgsSubVerifyMessage e) {
            
            cQueryVerifyMessage parent;
            
            IDictionaryEnumerator enumer;
            
            if (e != null && e.query != null) {
                cQuerySubVerifyMessage tmp_q = e.query;
                // The parent is the verify query that created the sub-query.
                parent = tmp_q.creator_query as cQueryVerifyMessage;
                enumer = tmp_q.message_table.GetEnumerator();
                while (enumer.MoveNext()) {
                    if (parent.message_table.Contains(enumer.Key)) {
                        parent.message_table[enumer.Key] = enumer.Value;
                    }
                }
                int finish_counter = 0;
                int bad_counter = 0;
                int canceled_counter = 0;
                int i = 0;
                // ST_DONE, ST_ERROR and ST_ABORTED are counted as finished, bad and cancelled. The
                // parent state changes only once all sub-queries are in one of these.
                while (i < parent.subquery_list.Count) {
                    tmp_q = ((cQuerySubVerifyMessage)(parent.subquery_list[i]));
                    int tmp_int = tmp_q.state;
                    if (tmp_int == (int)cQuery.ST_DONE) {
                        finish_counter = finish_counter + 1;
                    }
                    else {
                        if (tmp_int == (int)cQuery.ST_ERROR) {
                            bad_counter = bad_counter + 1;
                        }
                        else {
                            if (tmp_int == (int)cQuery.ST_ABORTED) {
                                canceled_counter = canceled_counter + 1;
                            }
                        }
                    }
                    i = i + 1;
                }
                if ((finish_counter + canceled_counter + bad_counter) 
                            == parent.subquery_list.Count) {
                    // Cancelled outranks bad, and bad outranks finished, when the parent's final
                    // state is set.
                    if (canceled_counter > 0) {
                        parent.state = (int)cQuery.ST_ABORTED;
                    }
                    else {
                        if (bad_counter > 0) {
                            parent.state = (int)cQuery.ST_ERROR;
                        }
                        else {
                            parent.state = (int)cQuery.ST_DONE;
                        }
                    }
                }
                // The verify event is raised on every sub-query report, whether or not the parent
                // has finished.
                invoke_event(new eventArgsVerifyMessage(parent));
            }
        }
        
        /// <summary>
        /// MethodImplOptions.Synchronized locks the instance for the whole call, so a handler runs
        /// under both that lock and _invoke_lock. A handler that raises another event re-enters
        /// both on the same thread.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void raise__event_subquery_messages_list_update(object sender, eventArgsSubQueryMessagesList e) {
            if ((this._handler_subquery_messages_list != null)) {
                this._handler_subquery_messages_list(sender, e);
            }
        }

        /// <summary>
        /// Delegate.Combine and Remove build a new delegate each time. The synchronized accessors
        /// keep concurrent subscriptions from losing each other.
        /// </summary>
        private event eventHandlerSubQueryMessagesList _event_subquery_messages_list_update {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_subquery_messages_list = ((eventHandlerSubQueryMessagesList)(System.Delegate.Combine(this._handler_subquery_messages_list, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_subquery_messages_list = ((eventHandlerSubQueryMessagesList)(System.Delegate.Remove(this._handler_subquery_messages_list, value)));
            }
        }
        
        /// <summary>
        /// This runs as each range sub-query reports. Its count is added even when it failed, but
        /// its messages are merged into the group only when its state is ST_DONE.
        /// </summary>
        private void handlerSubQueryMessagesList(object sender, eventArgsSubQueryMessagesList e) {
            cFullMessage msg;
            cQueryMessagesList parent;
            // The parent is the message-list query that split the range.
            parent = ((cQueryMessagesList)(e.query.creator_query));
            cGroup group;
            int i;
            group = parent.group;
            cSubQueryMessagesList tmp_q;
            tmp_q = e.query;
            // Example: a parent that started at 500 locally stored messages and gets a sub-query
            // of 2000 reports 2500 in its progress event.
            parent.count_downloaded = (tmp_q.message_table.Count + parent.count_downloaded);
            if ((tmp_q.state == (int)cQuery.ST_DONE)) {
                // A sub-query that failed through fail has ST_ERROR, so its partial table is not
                // merged.
                group.move_messages(tmp_q.message_table, parent.keep_attachment_only);
            }
            i = 0;
            bool is_finish = true;
            // The parent is finished only when every sub-query is ST_DONE or ST_ERROR. The loop stops at
            // the first one still pending.
            while (((i < parent.subquery_list.Count) 
                        && is_finish)) {
                tmp_q = ((cSubQueryMessagesList)(parent.subquery_list[i]));
                // A sub-query still waiting for a retry is ST_WAITING, which keeps the parent
                // open.
                if (((tmp_q.state != (int)cQuery.ST_DONE) 
                            && (tmp_q.state != (int)cQuery.ST_ERROR))) {
                    is_finish = false;
                }
                i = (i + 1);
            }
            IDictionaryEnumerator enummer;
            // On completion the group's range, timestamp and flags are refreshed, and every
            // message is re-checked. Until then only a progress event is raised, with the running
            // count.
            if (is_finish) {
                parent.state = (int)cQuery.ST_DONE;
                // The group's own first and last numbers are recomputed from the merged messages
                // before the finish event is raised.
                group.set_first_last_number();
                group.messages_timestamp = System.DateTime.Now;
                group.SetNetLoaded(true);
                group.SetUpdating(false);
                enummer = group.full_message_table().GetEnumerator();
                while (enummer.MoveNext()) {
                    msg = ((cFullMessage)(enummer.Value));
                    msg.verify_state();
                    msg.choose_id();
                }
                invoke_event(new eventArgsFinishMessagesList(parent));
            }
            else {
                parent.state = (int)cQuery.ST_PROCESSING;
                invoke_event(new eventArgsProgressMessagesList(group, parent.count_downloaded));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void raise__event_subquery_start_messages_list_update(object sender, eventArgsSubQueryStartMessagesList e) {
            if ((this._handler_subquery_start_messages_list != null)) {
                this._handler_subquery_start_messages_list(sender, e);
            }
        }

        private event eventHandlerSubQueryStartMessagesList _event_subquery_start_messages_list_update {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_subquery_start_messages_list = ((eventHandlerSubQueryStartMessagesList)(System.Delegate.Combine(this._handler_subquery_start_messages_list, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_subquery_start_messages_list = ((eventHandlerSubQueryStartMessagesList)(System.Delegate.Remove(this._handler_subquery_start_messages_list, value)));
            }
        }
        
        /// <summary>
        /// Runs when the group query has selected the group on the server. It runs under
        /// _invoke_lock, so sub-query results from other connections wait in invoke_event until the
        /// whole subquery_list is built and the parent is ST_PROCESSING.
        /// </summary>
        private void handlerSubQueryStartMessagesList(object sender, eventArgsSubQueryStartMessagesList e) {
            if (((e != null) 
                        && (e.query != null))) {
                cSubQueryMessagesList range_query;
                int start_indx;
                int step;
                int i;
                int max_msgs;
                cGroup group;
                group = e.query.group;
                // A negative code means the group query failed. The parent is marked ST_ERROR and
                // finished at once, with no sub-queries.
                if ((e.code < 0)) {
                    // The code is -1 when fail reported the group query.
                    e.query.state = (int)cQuery.ST_ERROR;
                    invoke_event(new eventArgsFinishMessagesList(e.code, e.message, e.query));
                    return;
                }
                // The group is added to the subscribed table here as well, so a started update
                // always leaves it subscribed.
                if (!sub_groups_table().ContainsKey(group.name)) {
                    sub_groups_table().Add(group.name, group);
                }
                // An empty group on the server finishes immediately as ST_DONE, before any local
                // messages are cleared or removed.
                if (group.server_info.messages_count <= 0) {
                    e.query.state = (int)cQuery.ST_DONE;
                    invoke_event(new eventArgsFinishMessagesList(e.query));
                    return;
                }
                // Reload mode drops every stored message and resets the local range to zero, so
                // the gap logic below sees no local messages and fetches the full range.
                if (e.query.IsReloadMode()) {
                    group.full_message_table().Clear();
                    group.message_table().Clear();
                    group.first_number = 0;
                    group.last_number = 0;
                }
                else {
                    // In update mode old messages are pruned instead, and the rest stay, so only
                    // the gaps around them are fetched.
                    group.remove_old_messages();
                }
                // This must run after clearing or pruning, so that first_number and last_number
                // reflect what is left.
                group.set_first_last_number();
                // This is the span between the server's first and last article numbers. It can be
                // larger than the server's reported count, and the reported count is then raised
                // to match.
                max_msgs = ((int)((group.server_info.last_number 
                                - group.server_info.first_number)));
                if ((((int)(group.server_info.messages_count)) < max_msgs)) {
                    group.server_info.messages_count = ((uint)(max_msgs));
                }
                // Only articles not already held locally are split across connections. The
                // download counter starts at the local count, so progress includes what is already
                // stored.
                max_msgs = (max_msgs - ((int)(group.messages_count)));
                // All articles held locally outnumber the span by one; nothing is left to split.
                if ((max_msgs < 0)) {
                    max_msgs = 0;
                }
                e.query.count_downloaded = ((int)(group.messages_count));
                // Each sub-query covers step article numbers. Adding 1 keeps step at least 1 when
                // max_msgs is below the connection count. Example: max_msgs 10000 with 4
                // connections gives step 2501.
                step = ((max_msgs / connections) + 1);
                if ((step > 3000)) {
                    step = 3000;
                }
                // This caps the ranges at about 15 per connection. Example: max_msgs 200000 with 4
                // connections and step 3000 gives 16 rounds, so step becomes 200000/15/4 = 3333.
                // If connections is zero, this division and the one above throw.
                if (((max_msgs / (connections * step)) > 15)) {
                    step = ((max_msgs / 15) / connections);
                }
                // With nothing held locally, the whole server range is requested from the first
                // number upward. Each range starts where the previous one ended, so neighbouring
                // ranges share their boundary number.
                if ((group.messages_count <= 0)) {
                    // Example: first 1000, last 5000 and step 2501 queue the ranges 1000-3501 and
                    // 3501-6002, and the second range starts past nothing left to fetch, so the
                    // loop stops.
                    start_indx = ((int)(group.server_info.first_number));
                    while ((start_indx <= ((int)(group.server_info.last_number)))) {
                        range_query = new cSubQueryMessagesList(e.query.group.name, start_indx, (step + start_indx));
                        range_query.update_keyword = e.query.update_keyword;
                        range_query.creator_query = e.query;
                        e.query.subquery_list.Add(range_query);
                        // Each sub-query goes straight onto the queue, so connections may start it
                        // before the rest are queued. Its result still waits for this handler to
                        // return.
                        addQuery(range_query);
                        start_indx = (step + start_indx);
                    }
                }
                else {
                    // With messages already held, only the gaps are fetched. The first gap runs
                    // from the server's first number up to the local first number, and the second
                    // runs from the local last number up to the server's last number.
                    cSubQueryMessagesList lower_range_query;
                    i = ((int)(group.server_info.first_number));
                    // Example: server first 1000, local first 1200 and step 2501 queue the single
                    // range 1000-3501.
                    while ((i <= ((int)(group.first_number)))) {
                        lower_range_query = new cSubQueryMessagesList(e.query.group.name, i, (step + i));
                        lower_range_query.update_keyword = e.query.update_keyword;
                        lower_range_query.creator_query = e.query;
                        e.query.subquery_list.Add(lower_range_query);
                        addQuery(lower_range_query);
                        i = (step + i);
                    }
                    // Example: local last 4000, server last 5000 and step 2501 queue the single
                    // range 4000-6501.
                    start_indx = ((int)(group.last_number));
                    while ((start_indx <= ((int)(group.server_info.last_number)))) {
                        range_query = new cSubQueryMessagesList(e.query.group.name, start_indx, (step + start_indx));
                        range_query.update_keyword = e.query.update_keyword;
                        range_query.creator_query = e.query;
                        e.query.subquery_list.Add(range_query);
                        addQuery(range_query);
                        start_indx = (step + start_indx);
                    }
                }
                // Outside exact mode, two extra open-ended ranges probe below the server's first
                // number and above its last. The upper range passes -1 as its end.
                if (!e.query.IsExactMode()) {
                    cSubQueryMessagesList open_range_query;
                    open_range_query = new cSubQueryMessagesList(e.query.group.name, 0, ((int)(group.server_info.first_number)));
                    open_range_query.creator_query = e.query;
                    e.query.subquery_list.Add(open_range_query);
                    addQuery(open_range_query);
                    // do_sub_messages_list turns the -1 end into an open XOVER range such as
                    // "5000-".
                    open_range_query = new cSubQueryMessagesList(e.query.group.name, ((int)(group.server_info.last_number)), -1);
                    open_range_query.creator_query = e.query;
                    e.query.subquery_list.Add(open_range_query);
                    addQuery(open_range_query);
                }
                // ST_PROCESSING marks the parent as running once all sub-queries are queued.
                e.query.state = (int)cQuery.ST_PROCESSING;
                invoke_event(new eventArgsStartMessagesList(group, e.query.count_downloaded));
            }
        }
        
        private event eventHandlerSubQueryVerifyMessageList _event_subquery_verify_message_list {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_subquery_verify_message_list = ((eventHandlerSubQueryVerifyMessageList)(System.Delegate.Combine(this._handler_subquery_verify_message_list, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_subquery_verify_message_list = ((eventHandlerSubQueryVerifyMessageList)(System.Delegate.Remove(this._handler_subquery_verify_message_list, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void raise__event_subquery_verify_message_list(object sender, eventArgsSubVerifyMessage e) {
            if ((this._handler_subquery_verify_message_list != null)) {
                this._handler_subquery_verify_message_list(sender, e);
            }
        }

        /// <summary>
        /// Public events raised only through the invoke_event overloads. This one is raised by
        /// process, once or twice, and again after every verification sub-query report.
        /// </summary>
        public event eventHandlerVerifyMessageList _event_verify_message_list {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_verify_message_list = ((eventHandlerVerifyMessageList)(System.Delegate.Combine(this._handler_verify_message_list, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_verify_message_list = ((eventHandlerVerifyMessageList)(System.Delegate.Remove(this._handler_verify_message_list, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_verify_message_list(object sender, eventArgsVerifyMessage e) {
            if ((this._handler_verify_message_list != null)) {
                this._handler_verify_message_list(sender, e);
            }
        }
        
        /// <summary>
        /// Raised by finish_probe with code 0 and the found name, or with code -1 and an empty name
        /// when the ARTICLE command failed.
        /// </summary>
        public event eventHandlerAttachmentProbe _event_finish_message_attachment_probe {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_finish_attachment_probe = ((eventHandlerAttachmentProbe)(System.Delegate.Combine(this._handler_finish_attachment_probe, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_finish_attachment_probe = ((eventHandlerAttachmentProbe)(System.Delegate.Remove(this._handler_finish_attachment_probe, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_finish_message_attachment_probe(object sender, eventArgsFinishAttachmentProbe e) {
            if ((this._handler_finish_attachment_probe != null)) {
                this._handler_finish_attachment_probe(sender, e);
            }
        }
        
        public event eventHandlerProgressAttachmentProbe _event_progress_messages_attachment_probe {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_progress_attachment_probe = ((eventHandlerProgressAttachmentProbe)(System.Delegate.Combine(this._handler_progress_attachment_probe, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_progress_attachment_probe = ((eventHandlerProgressAttachmentProbe)(System.Delegate.Remove(this._handler_progress_attachment_probe, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_progress_messages_attachment_probe(object sender, eventArgsProgressAttachmentProbe e) {
            if ((this._handler_progress_attachment_probe != null)) {
                this._handler_progress_attachment_probe(sender, e);
            }
        }
        
        /// <summary>
        /// Raised once per update, when the sub-queries are queued, with the count of messages
        /// already held locally.
        /// </summary>
        public event eventHandlerStartMessagesList _event_start_messages_list_update {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_start_messages_list = ((eventHandlerStartMessagesList)(System.Delegate.Combine(this._handler_start_messages_list, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_start_messages_list = ((eventHandlerStartMessagesList)(System.Delegate.Remove(this._handler_start_messages_list, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_start_messages_list_update(object sender, eventArgsStartMessagesList e) {
            if ((this._handler_start_messages_list != null)) {
                this._handler_start_messages_list(sender, e);
            }
        }
        
        /// <summary>
        /// Raised after every sub-query report that leaves the parent unfinished, with the running
        /// downloaded count.
        /// </summary>
        public event eventHandlerProgressMessagesList _event_progress_messages_list_update {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_progress_messages_list = ((eventHandlerProgressMessagesList)(System.Delegate.Combine(this._handler_progress_messages_list, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_progress_messages_list = ((eventHandlerProgressMessagesList)(System.Delegate.Remove(this._handler_progress_messages_list, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_progress_messages_list_update(object sender, eventArgsProgressMessagesList e) {
            if ((this._handler_progress_messages_list != null)) {
                this._handler_progress_messages_list(sender, e);
            }
        }
        
        /// <summary>
        /// Raised when the group query fails, when the server group is empty, or when every
        /// sub-query has finished.
        /// </summary>
        public event eventHandlerFinishMessagesList _event_finish_messages_list_update {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_finish_messages_list = ((eventHandlerFinishMessagesList)(System.Delegate.Combine(this._handler_finish_messages_list, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_finish_messages_list = ((eventHandlerFinishMessagesList)(System.Delegate.Remove(this._handler_finish_messages_list, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_finish_messages_list_update(object sender, eventArgsFinishMessagesList e) {
            if ((this._handler_finish_messages_list != null)) {
                this._handler_finish_messages_list(sender, e);
            }
        }
        
        /// <summary>
        /// Raised by do_newsgroups before the command is sent, with the from_time of the query.
        /// </summary>
        public event eventHandlerStartGroupsUpdate _event_start_groups_update {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_start_groups_update = ((eventHandlerStartGroupsUpdate)(System.Delegate.Combine(this._handler_start_groups_update, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_start_groups_update = ((eventHandlerStartGroupsUpdate)(System.Delegate.Remove(this._handler_start_groups_update, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_start_groups_update(object sender, eventArgsStartGroupsUpdate e) {
            if ((this._handler_start_groups_update != null)) {
                this._handler_start_groups_update(sender, e);
            }
        }
        
        /// <summary>
        /// Raised after every 100th group read, with the count so far.
        /// </summary>
        public event eventHandlerProgressGroupsUpdate _event_progress_groups_update {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_progress_groups_update = ((eventHandlerProgressGroupsUpdate)(System.Delegate.Combine(this._handler_progress_groups_update, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_progress_groups_update = ((eventHandlerProgressGroupsUpdate)(System.Delegate.Remove(this._handler_progress_groups_update, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_progress_groups_update(object sender, eventArgsProgressGroupsUpdate e) {
            if ((this._handler_progress_groups_update != null)) {
                this._handler_progress_groups_update(sender, e);
            }
        }
        
        /// <summary>
        /// Raised with code 0 and the full sorted list, or with code -1, the error text and an
        /// empty list when the query fails.
        /// </summary>
        public event eventHandlerFinishGroupsUpdate _event_finish_groups_update {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_finish_groups_update = ((eventHandlerFinishGroupsUpdate)(System.Delegate.Combine(this._handler_finish_groups_update, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_finish_groups_update = ((eventHandlerFinishGroupsUpdate)(System.Delegate.Remove(this._handler_finish_groups_update, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_finish_groups_update(object sender, eventArgsFinishGroupsUpdate e) {
            if ((this._handler_finish_groups_update != null)) {
                this._handler_finish_groups_update(sender, e);
            }
        }
        
        public event eventHandlerStartMessagesPoolLoad _event_start_messages_pool_load {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_start_messages_pool_load = ((eventHandlerStartMessagesPoolLoad)(System.Delegate.Combine(this._handler_start_messages_pool_load, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_start_messages_pool_load = ((eventHandlerStartMessagesPoolLoad)(System.Delegate.Remove(this._handler_start_messages_pool_load, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_start_messages_pool_load(object sender, eventArgsStartMessagesPoolLoad e) {
            if ((this._handler_start_messages_pool_load != null)) {
                this._handler_start_messages_pool_load(sender, e);
            }
        }
        
        public event eventHandlerProgressMessagesPoolLoad _event_progress_messages_pool_load {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_progress_messages_pool_load = ((eventHandlerProgressMessagesPoolLoad)(System.Delegate.Combine(this._handler_progress_messages_pool_load, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_progress_messages_pool_load = ((eventHandlerProgressMessagesPoolLoad)(System.Delegate.Remove(this._handler_progress_messages_pool_load, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_progress_messages_pool_load(object sender, eventArgsProgressMessagesPoolLoad e) {
            if ((this._handler_progress_messages_pool_load != null)) {
                this._handler_progress_messages_pool_load(sender, e);
            }
        }

        public event eventHandlerFinishMessagesPoolLoad _event_finish_messages_pool_load {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_finish_messages_pool_load = ((eventHandlerFinishMessagesPoolLoad)(System.Delegate.Combine(this._handler_finish_messages_pool_load, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_finish_messages_pool_load = ((eventHandlerFinishMessagesPoolLoad)(System.Delegate.Remove(this._handler_finish_messages_pool_load, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_finish_messages_pool_load(object sender, eventArgsFinishMessagesPoolLoad e) {
            if ((this._handler_finish_messages_pool_load != null)) {
                this._handler_finish_messages_pool_load(sender, e);
            }
        }
        
        /// <summary>
        /// Raised by process when a multipart query is split into its part queries.
        /// </summary>
        public event eventHandlerStartDownloadMultipartMessage _event_start_download_multipart_message {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_start_download_multipart_message = ((eventHandlerStartDownloadMultipartMessage)(System.Delegate.Combine(this._handler_start_download_multipart_message, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_start_download_multipart_message = ((eventHandlerStartDownloadMultipartMessage)(System.Delegate.Remove(this._handler_start_download_multipart_message, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_start_download_multipart_message(object sender, eventArgsStartDownloadMultipartMessage e) {
            if ((this._handler_start_download_multipart_message != null)) {
                this._handler_start_download_multipart_message(sender, e);
            }
        }
        
        public event eventHandlerProgressDownloadMultipartMessage _event_progress_download_multipart_message {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_progress_download_multipart_message = ((eventHandlerProgressDownloadMultipartMessage)(System.Delegate.Combine(this._handler_progress_download_multipart_message, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_progress_download_multipart_message = ((eventHandlerProgressDownloadMultipartMessage)(System.Delegate.Remove(this._handler_progress_download_multipart_message, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_progress_download_multipart_message(object sender, eventArgsProgressDownloadMultipartMessage e) {
            if ((this._handler_progress_download_multipart_message != null)) {
                this._handler_progress_download_multipart_message(sender, e);
            }
        }
        
        public event eventHandlerFinishDownloadMultipartMessage _event_finish_download_multipart_message {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_finish_download_multipart_message = ((eventHandlerFinishDownloadMultipartMessage)(System.Delegate.Combine(this._handler_finish_download_multipart_message, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_finish_download_multipart_message = ((eventHandlerFinishDownloadMultipartMessage)(System.Delegate.Remove(this._handler_finish_download_multipart_message, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_finish_download_multipart_message(object sender, eventArgsFinishDownloadMultipartMessage e) {
            if ((this._handler_finish_download_multipart_message != null)) {
                this._handler_finish_download_multipart_message(sender, e);
            }
        }
        
        /// <summary>
        /// Raised by do_download before BODY is sent.
        /// </summary>
        public event eventHandlerStartDownloadMessage _event_start_download_message {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_start_download_message = ((eventHandlerStartDownloadMessage)(System.Delegate.Combine(this._handler_start_download_message, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_start_download_message = ((eventHandlerStartDownloadMessage)(System.Delegate.Remove(this._handler_start_download_message, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_start_download_message(object sender, eventArgsStartDownloadMessage e) {
            if ((this._handler_start_download_message != null)) {
                this._handler_start_download_message(sender, e);
            }
        }
        
        public event eventHandlerProgressDownloadMessage _event_progress_download_message {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_progress_download_message = ((eventHandlerProgressDownloadMessage)(System.Delegate.Combine(this._handler_progress_download_message, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_progress_download_message = ((eventHandlerProgressDownloadMessage)(System.Delegate.Remove(this._handler_progress_download_message, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_progress_download_message(object sender, eventArgsProgressDownloadMessage e) {
            if ((this._handler_progress_download_message != null)) {
                this._handler_progress_download_message(sender, e);
            }
        }
        
        /// <summary>
        /// Raised after a body is read, after a missing article is marked NotFound, and on failure.
        /// Only the first case fills body.
        /// </summary>
        public event eventHandlerFinishDownloadMessage _event_finish_download_message {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_finish_download_message = ((eventHandlerFinishDownloadMessage)(System.Delegate.Combine(this._handler_finish_download_message, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_finish_download_message = ((eventHandlerFinishDownloadMessage)(System.Delegate.Remove(this._handler_finish_download_message, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_finish_download_message(object sender, eventArgsFinishDownloadMessage e) {
            if ((this._handler_finish_download_message != null)) {
                this._handler_finish_download_message(sender, e);
            }
        }

        public event eventHandlerStartPostUpdate _event_start_update_post {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_start_update_post = ((eventHandlerStartPostUpdate)(System.Delegate.Combine(this._handler_start_update_post, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_start_update_post = ((eventHandlerStartPostUpdate)(System.Delegate.Remove(this._handler_start_update_post, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_start_update_post(object sender, eventArgsStartPostUpdate e) {
            if ((this._handler_start_update_post != null)) {
                this._handler_start_update_post(sender, e);
            }
        }
        
        public event eventHandlerProgressPostUpdate _event_progress_update_post {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_progress_update_post = ((eventHandlerProgressPostUpdate)(System.Delegate.Combine(this._handler_progress_update_post, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_progress_update_post = ((eventHandlerProgressPostUpdate)(System.Delegate.Remove(this._handler_progress_update_post, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_progress_update_post(object sender, eventArgsProgressPostUpdate e) {
            if ((this._handler_progress_update_post != null)) {
                this._handler_progress_update_post(sender, e);
            }
        }
        
        public event eventHandlerFinishPostUpdate _event_finish_update_post {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_finish_update_post = ((eventHandlerFinishPostUpdate)(System.Delegate.Combine(this._handler_finish_update_post, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_finish_update_post = ((eventHandlerFinishPostUpdate)(System.Delegate.Remove(this._handler_finish_update_post, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_finish_update_post(object sender, eventArgsFinishPostUpdate e) {
            if ((this._handler_finish_update_post != null)) {
                this._handler_finish_update_post(sender, e);
            }
        }
        
        /// <summary>
        /// Raised by do_read before the command is sent.
        /// </summary>
        public event eventHandlerStartReadMessage _event_start_read_message {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_start_read_message = ((eventHandlerStartReadMessage)(System.Delegate.Combine(this._handler_start_read_message, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_start_read_message = ((eventHandlerStartReadMessage)(System.Delegate.Remove(this._handler_start_read_message, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_start_read_message(object sender, eventArgsStartReadMessage e) {
            if ((this._handler_start_read_message != null)) {
                this._handler_start_read_message(sender, e);
            }
        }
        
        /// <summary>
        /// Raised once per read, when all lines are in the text.
        /// </summary>
        public event eventHandlerProgressReadMessage _event_progress_read_message {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_progress_read_message = ((eventHandlerProgressReadMessage)(System.Delegate.Combine(this._handler_progress_read_message, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_progress_read_message = ((eventHandlerProgressReadMessage)(System.Delegate.Remove(this._handler_progress_read_message, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_progress_read_message(object sender, eventArgsProgressReadMessage e) {
            if ((this._handler_progress_read_message != null)) {
                this._handler_progress_read_message(sender, e);
            }
        }
        
        /// <summary>
        /// Raised after a successful read and on failure.
        /// </summary>
        public event eventHandlerFinishReadMessage _event_finish_read_message {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._handler_finish_read_message = ((eventHandlerFinishReadMessage)(System.Delegate.Combine(this._handler_finish_read_message, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._handler_finish_read_message = ((eventHandlerFinishReadMessage)(System.Delegate.Remove(this._handler_finish_read_message, value)));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        protected void raise__event_finish_read_message(object sender, eventArgsFinishReadMessage e) {
            if ((this._handler_finish_read_message != null)) {
                this._handler_finish_read_message(sender, e);
            }
        }
        
        /// <summary>
        /// Raises the event that goes with the argument's type, one event at a time.
        /// </summary>
        public void invoke_event(eventArgsSubQueryMessagesList e) {
            // The lock is held while handlers run, so a slow handler delays the reports of every
            // connection. Handlers that raise further events re-enter the lock on the same thread.
            lock (_invoke_lock) raise__event_subquery_messages_list_update(this, e);
        }

        public void invoke_event(eventArgsSubQueryStartMessagesList e) {
            lock (_invoke_lock) raise__event_subquery_start_messages_list_update(this, e);
        }

        public void invoke_event(eventArgsSubVerifyMessage e) {
            lock (_invoke_lock) raise__event_subquery_verify_message_list(this, e);
        }

        public void invoke_event(eventArgsVerifyMessage e) {
            lock (_invoke_lock) raise__event_verify_message_list(this, e);
        }

        public void invoke_event(eventArgsFinishAttachmentProbe e) {
            lock (_invoke_lock) raise__event_finish_message_attachment_probe(this, e);
        }

        public void invoke_event(eventArgsProgressAttachmentProbe e) {
            lock (_invoke_lock) raise__event_progress_messages_attachment_probe(this, e);
        }

        public void invoke_event(eventArgsStartMessagesList e) {
            lock (_invoke_lock) raise__event_start_messages_list_update(this, e);
        }

        public void invoke_event(eventArgsProgressMessagesList e) {
            lock (_invoke_lock) raise__event_progress_messages_list_update(this, e);
        }

        public void invoke_event(eventArgsFinishMessagesList e) {
            lock (_invoke_lock) raise__event_finish_messages_list_update(this, e);
        }

        public void invoke_event(eventArgsStartGroupsUpdate e) {
            lock (_invoke_lock) raise__event_start_groups_update(this, e);
        }

        public void invoke_event(eventArgsProgressGroupsUpdate e) {
            lock (_invoke_lock) raise__event_progress_groups_update(this, e);
        }

        public void invoke_event(eventArgsFinishGroupsUpdate e) {
            lock (_invoke_lock) raise__event_finish_groups_update(this, e);
        }

        public void invoke_event(eventArgsStartMessagesPoolLoad e) {
            lock (_invoke_lock) raise__event_start_messages_pool_load(this, e);
        }

        public void invoke_event(eventArgsProgressMessagesPoolLoad e) {
            lock (_invoke_lock) raise__event_progress_messages_pool_load(this, e);
        }

        public void invoke_event(eventArgsFinishMessagesPoolLoad e) {
            lock (_invoke_lock) raise__event_finish_messages_pool_load(this, e);
        }

        public void invoke_event(eventArgsStartDownloadMultipartMessage e) {
            lock (_invoke_lock) raise__event_start_download_multipart_message(this, e);
        }

        public void invoke_event(eventArgsProgressDownloadMultipartMessage e) {
            lock (_invoke_lock) raise__event_progress_download_multipart_message(this, e);
        }

        public void invoke_event(eventArgsFinishDownloadMultipartMessage e) {
            lock (_invoke_lock) raise__event_finish_download_multipart_message(this, e);
        }

        public void invoke_event(eventArgsStartDownloadMessage e) {
            lock (_invoke_lock) raise__event_start_download_message(this, e);
        }

        public void invoke_event(eventArgsProgressDownloadMessage e) {
            lock (_invoke_lock) raise__event_progress_download_message(this, e);
        }

        public void invoke_event(eventArgsFinishDownloadMessage e) {
            lock (_invoke_lock) raise__event_finish_download_message(this, e);
        }

        public void invoke_event(eventArgsStartPostUpdate e) {
            lock (_invoke_lock) raise__event_start_update_post(this, e);
        }

        public void invoke_event(eventArgsProgressPostUpdate e) {
            lock (_invoke_lock) raise__event_progress_update_post(this, e);
        }

        public void invoke_event(eventArgsFinishPostUpdate e) {
            lock (_invoke_lock) raise__event_finish_update_post(this, e);
        }

        public void invoke_event(eventArgsStartReadMessage e) {
            lock (_invoke_lock) raise__event_start_read_message(this, e);
        }

        public void invoke_event(eventArgsProgressReadMessage e) {
            lock (_invoke_lock) raise__event_progress_read_message(this, e);
        }

        public void invoke_event(eventArgsFinishReadMessage e) {
            lock (_invoke_lock) raise__event_finish_read_message(this, e);
        }

        /// <summary>
        /// Separate bits tested by _log.isset_flag, so they can be combined with OR.
        /// </summary>
        public enum LOG_MASK {
            
            QUERY_DETAIL = 16384,
            
            QUERY_SESSION = 8192,
            
            QUERY_ERROR = 4096,
            
            NNTP_DETAIL = 1024,
            
            NNTP_SESSION = 512,
            
            NNTP_ERROR = 256,
        }

        /// <summary>
        /// Starting is 0, so a new server whose _state was never set reports Starting.
        /// </summary>
        public enum State {
            
            Paused = 6,
            
            Pausing = 5,
            
            Aborting = 4,
            
            Standby = 3,
            
            Stopping = 2,
            
            Running = 1,
            
            Starting = 0,
        }
        
        public cQuery updateGroups() {
            // Queues the group list query and returns it for tracking.
            return addQuery(new cQueryNewsGroups());
        }
        
        /// <summary>
        /// Null gives null. Otherwise the group is subscribed first, so the update handler finds it
        /// in the subscribed table.
        /// </summary>
        public cQuery updateMessageList(cGroup group, bool with_attachment_only) {
            if ((group == null)) {
                return null;
            }
            if (!sub_groups_table().Contains(group.name)) {
                sub_groups_table().Add(group.name, group);
            }
            return addQuery(new cQueryMessagesList(group, cQueryMessagesList.Mode.Update, with_attachment_only));
        }
        
        /// <summary>
        /// Like updateMessageList, but in Reload mode, so the start handler clears the local
        /// messages and fetches the whole server range.
        /// </summary>
        public cQuery reloadMessageList(cGroup group, bool with_attachment_only) {
            if ((group == null)) {
                return null;
            }
            if (!sub_groups_table().Contains(group.name)) {
                sub_groups_table().Add(group.name, group);
            }
            return addQuery(new cQueryMessagesList(group, cQueryMessagesList.Mode.Reload, with_attachment_only));
        }
        
        /// <summary>
        /// This returns the queue length after adding the probe, not a query handle.
        /// </summary>
        public int readAttachmentName(cMessage msg) {
            // The probe reaches finish_probe on a connection, and its result comes through
            // _event_finish_message_attachment_probe.
            addQuery(new cQueryAttachmentProbe(msg));
            return this._synList.Count;
        }
        
        /// <summary>
        /// The message is marked InServerQueue before it is queued.
        /// </summary>
        public cDownloadMultipartMessageQuery downloadMultipartMessage(cFullMessage fmsg, ArrayList servers) {
            cDownloadMultipartMessageQuery query = new cDownloadMultipartMessageQuery(fmsg, servers);
            fmsg.state(cFullMessage.State.InServerQueue);
            addQuery(query);
            return query;
        }
        
        public override string ToString() {
            return this.name;
        }

        public bool use_proxy {
            get {
                return this._use_proxy;
            }
            set {
                this._use_proxy = value;
            }
        }
        
        public BririVik.cServerAddress proxy {
            get {
                return this._proxy_address;
            }
            set {
                this._proxy_address = value;
            }
        }

        public int priority {
            get {
                return this._priority;
            }
            set {
                this._priority = value;
            }
        }
        
        /// <summary>
        /// Growing creates new connections bound to this server. Shrinking shuts down the first
        /// connections by index, and the list entries stay until connection_stopped removes them.
        /// </summary>
        public int connections {
            get {
                return this._connections;
            }
            set {
                int i;
                int delta_connections;
                if ((this._array_connections == null)) {
                    this._array_connections = new ArrayList();
                }
                delta_connections = (value - this._connections);
                if ((delta_connections > 0)) {
                    for (i = 0; (i < delta_connections); i = (i + 1)) {
                        cConnection connection;
                        // New connections are only created here. start, called by addQuery, runs
                        // them when work arrives.
                        connection = new cConnection(this);
                        this._array_connections.Add(connection);
                    }
                    this._connections = (this._connections + delta_connections);
                }
                else {
                    delta_connections = -delta_connections;
                    for (i = 0; (i < delta_connections); i = (i + 1)) {
                        // Example: going from 4 to 2 shuts down connections 0 and 1. The list
                        // keeps four entries until each stopped one calls connection_stopped.
                        if ((this.get_connection_at_indx(i) != null)) {
                            this.get_connection_at_indx(i).shutdown();
                        }
                    }
                    this._connections = (this._connections - delta_connections);
                }
            }
        }
        
        public int number_of_retry {
            get {
                return this._number_of_retry;
            }
            set {
                this._number_of_retry = value;
                // Existing connections get the new value at once. Queries already queued keep the
                // count they got from addQuery.
                for (int i = 0; (this._array_connections != null) && (i < this._array_connections.Count); i = (i + 1)) {
                    this.get_connection_at_indx(i).number_of_retry = this.number_of_retry;
                }
            }
        }

        public int reconnect_timeout {
            get {
                return this._reconnect_timeout;
            }
            set {
                this._reconnect_timeout = value;
                // Existing connections use the new delay from their next connect attempt.
                for (int i = 0; (this._array_connections != null) && (i < this._array_connections.Count); i = (i + 1)) {
                    this.get_connection_at_indx(i).reconnect_timeout = this.reconnect_timeout;
                }
            }
        }
        
        public bool active {
            get {
                return this._active;
            }
            set {
                this._active = value;
            }
        }

        public string name {
            set {
                // string.Copy throws on null, so the name can never be set to null.
                this.m_name = string.Copy(value);
            }
            get {
                return this.m_name;
            }
        }
        
        public string pool_path {
            get {
                return this._pool_path;
            }
            set {
                this._pool_path = string.Copy(value);
            }
        }

        /// <summary>
        /// Looks in the table of all known groups, not the subscribed one. A null name gives null.
        /// </summary>
        public cGroup get_subgroup(string name) {
            cGroup i;
            if ((name != null)) {
                i = ((cGroup)(this._groups_table[name]));
            }
            else {
                i = null;
            }
            return i;
        }
        
        public void groups_table(Hashtable gtbl) {
            // A null table is ignored, and the old one is kept.
            if ((gtbl != null)) {
                this._groups_table = gtbl;
            }
        }

        public Hashtable groups_table() {
            return this._groups_table;
        }
        
        public void sub_groups_table(Hashtable glst) {
            this._sub_groups_table = glst;
        }
        
        public Hashtable sub_groups_table() {
            return this._sub_groups_table;
        }

        /// <summary>
        /// This returns the subscribed group if present. Otherwise it subscribes the known group or
        /// a new one. A null or empty name gives null.
        /// </summary>
        public cGroup subscribe_group(string name) {
            if (((name != null) 
                        && (name.Length > 0))) {
                cGroup tmp;
                if (this._sub_groups_table.Contains(name)) {
                    tmp = ((cGroup)(this._sub_groups_table[name]));
                }
                else {
                    if (this._groups_table.Contains(name)) {
                        tmp = ((cGroup)(this._groups_table[name]));
                        this._sub_groups_table.Add(tmp.name, tmp);
                    }
                    else {
                        // A new group is built from its name alone and added only to the
                        // subscribed table.
                        tmp = new cGroup(name);
                        this._sub_groups_table.Add(tmp.name, tmp);
                    }
                }
                return tmp;
            }
            return null;
        }
        
        /// <summary>
        /// True only when the group was added. A different object with a name already subscribed is
        /// refused.
        /// </summary>
        public bool subscribe_group(cGroup group) {
            if (((group != null) 
                        && !this._sub_groups_table.Contains(group.name))) {
                this._sub_groups_table.Add(group.name, group);
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Sum of the bandwidth reported by every connection in the list, including ones still
        /// winding down after shrinking.
        /// </summary>
        public uint bandwidth() {
            uint i = 0;
            for (int j = 0; (this._array_connections != null) && (j < this._array_connections.Count); j = (j + 1)) {
                i = (this.get_connection_at_indx(j).bandwidth + i);
            }
            return i;
        }
        
        /// <summary>
        /// Searches only the local message tables of subscribed groups. No command is sent to the
        /// server.
        /// </summary>
        public bool IsArticleOnServer(string msg_id) {
            cGroup group;
            IDictionaryEnumerator enumer = sub_groups_table().GetEnumerator();
            while (enumer.MoveNext()) {
                group = ((cGroup)(enumer.Value));
                // Groups with empty message tables are skipped without being searched.
                if (((group != null) 
                            && ((group.message_table().Count > 0) 
                            && group.IsMessageInGroup(msg_id)))) {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// This returns null when no subscribed group holds the id, not an empty list.
        /// </summary>
        public SortedList whereArticleIs(string msg_id) {
            SortedList groups_list;
            IDictionaryEnumerator enumer;
            cGroup group;
            if (((msg_id != null) 
                        && (msg_id.Length > 0))) {
                enumer = sub_groups_table().GetEnumerator();
                groups_list = null;
                while (enumer.MoveNext()) {
                    group = ((cGroup)(enumer.Value));
                    if (((group != null) 
                                && ((group.message_table().Count > 0) 
                                && group.IsMessageInGroup(msg_id)))) {
                        if ((groups_list == null)) {
                            groups_list = new SortedList();
                        }
                        // The list is sorted by group name.
                        groups_list.Add(group.name, group);
                    }
                }
                return groups_list;
            }
            return null;
        }
        
        public bool IsArticleOnServer_Net(string msg_id) {
            return true;
        }
        
        /// <summary>
        /// Connections are started before the lock is taken. The query gets the server's retry
        /// count and is marked ST_WAITING once it is queued.
        /// </summary>
        public cQuery addQuery(cQuery query) {
            // Connections are started before the lock is taken, which lets a stopping connection
            // take work back before the query is visible.
            this.start();
            System.Threading.Monitor.Enter(this._synList.SyncRoot);
            query.retry_attempts = this.number_of_retry;
            query.server = this;
            query.IncrementHistory(this);

            this._synList.Add(query);
            
            // The state is set inside the lock, and removeQuery takes the same lock, so no
            // connection sees the query before ST_WAITING.
            query.state = (int)cQuery.ST_WAITING;
            System.Threading.Monitor.Exit(this._synList.SyncRoot);

            return query;
        }
        
        public cQuery insertQuery(int pos, cQuery query) {
            int item_pos;
            int list_size;
            this.start();
            System.Threading.Monitor.Enter(this._synList.SyncRoot);
            query.retry_attempts = this.number_of_retry;
            query.server = this;
            // The position is clamped to the queue length, so any pos beyond the end appends. A
            // negative pos still reaches Insert, because the clamp only checks list_size.
            if ((this._synList.Count < pos)) {
                list_size = this._synList.Count;
            }
            else {
                list_size = pos;
            }
            if ((0 > list_size)) {
                item_pos = 0;
            }
            else {
                if ((this._synList.Count < pos)) {
                    item_pos = this._synList.Count;
                }
                else {
                    item_pos = pos;
                }
            }
            this._synList.Insert(item_pos, query);
            
            query.state = (int)cQuery.ST_WAITING;
            System.Threading.Monitor.Exit(this._synList.SyncRoot);

            return query;
        }
        
        /// <summary>
        /// This takes the oldest query, or returns null when the queue is empty.
        /// </summary>
        public cQuery removeQuery() {
            System.Threading.Monitor.Enter(this._synList.SyncRoot);
            cQuery tmp = null;
            if ((this._synList.Count > 0)) {
                tmp = ((cQuery)(this._synList[0]));
                this._synList.RemoveAt(0);
            }
            System.Threading.Monitor.Exit(this._synList.SyncRoot);
            return tmp;
        }
        
        /// <summary>
        /// Called by process after a network failure. Example: number_of_retry 3 lets a query be
        /// requeued three times, so it runs at most four times.
        /// </summary>
        public bool retryQuery(cQuery query) {
            System.Threading.Monitor.Enter(this._synList.SyncRoot);
            bool status = true;
            // Each retry uses one attempt. At zero attempts the query is not requeued, and false
            // is returned.
            if ((query.retry_attempts > 0)) {
                query.retry_attempts = (query.retry_attempts - 1);
                query.IncrementHistory(this);
                // Starts connections so that a stopped one picks up the requeued query.
                this.start();
                // A retried query goes back near the front, at index 9 at most, rather than to the
                // end of a long queue. When the queue is short, it is simply appended.
                if ((this._synList.Count < 10)) {
                    this._synList.Add(query);
                }
                else {
                    // Example: with 15 queued the retried query goes to index 9, ahead of the last
                    // 6.
                    this._synList.Insert(9, query);
                }

                query.state = (int)cQuery.ST_WAITING;
            }
            else {
                status = false;
            }
            System.Threading.Monitor.Exit(this._synList.SyncRoot);
            return status;
        }
        
        public int queryCount() {
            int count;
            // Reads Count without the queue lock, so the value may already be out of date.
            if ((this._synList != null)) {
                count = this._synList.Count;
            }
            else {
                count = 0;
            }
            return count;
        }
        
        public int IsQueryListEmpty() {
            // Returns 1 for an empty queue and 0 otherwise.
            return ((this.queryCount() == 0) ? 1 : 0);
        }

        public void start() {
            for (int i = 0; (this._array_connections != null) && (i < this._array_connections.Count); i = (i + 1)) {
                // A stopping connection takes new work back, unless it is one too many after the count went down.
                if (!this.get_connection_at_indx(i).IsRunning()
                    || (this.get_connection_at_indx(i).IsStopping() && this._array_connections.Count <= this._connections)) {
                    this.get_connection_at_indx(i).start();
                }
            }
        }
        
        /// <summary>
        /// Unlike abort, the queue is kept, and no state change is recorded.
        /// </summary>
        public void shutdown() {
            for (int i = 0; (this._array_connections != null) && (i < this._array_connections.Count); i = (i + 1)) {
                this.get_connection_at_indx(i).shutdown();
            }
        }

        public void stop() {
            if ((this._array_connections != null)) {
                System.Threading.Monitor.Enter(this._array_connections);
                try {
                    // Connections are stopped in reverse order. Any exception is logged by trace,
                    // and the lock is still released.
                    for (int i = (this._array_connections.Count - 1); (i >= 0); i = (i - 1)) {
                        if ((this.get_connection_at_indx(i) != null)) {
                            this.get_connection_at_indx(i).stop();
                        }
                    }
                }
                catch (Exception) {
                    System.Diagnostics.Trace.WriteLine("Exception");
                }
                System.Threading.Monitor.Exit(this._array_connections);
            }
        }
        
        public bool pause(bool wait, uint wait_timeout) {
            // The lock is taken on the list before the null check in the loop, so a null list
            // throws here.
            System.Threading.Monitor.Enter(this._array_connections);
            // Connections keep their sessions while pausing. IsPausing moves the state on to
            // Paused once they all report stopped.
            this._state = cServer.State.Pausing;
            for (int i = 0; (this._array_connections != null) && (i < this._array_connections.Count); i = (i + 1)) {
                this.get_connection_at_indx(i).pause();
            }
            System.Threading.Monitor.Exit(this._array_connections);
            return true;
        }
        
        public void resume() {
            System.Threading.Monitor.Enter(this._array_connections);
            // The state goes straight to Running, without waiting for the connections.
            this._state = cServer.State.Running;
            for (int i = 0; (this._array_connections != null) && (i < this._array_connections.Count); i = (i + 1)) {
                this.get_connection_at_indx(i).resume();
            }
            System.Threading.Monitor.Exit(this._array_connections);
        }
        
        /// <summary>
        /// The queue is cleared before shutdown, so connections find no further work.
        /// </summary>
        public bool abort(bool wait, int wait_timeout) {
            this._synList.Clear();
            System.Threading.Monitor.Enter(this._array_connections);
            this._state = cServer.State.Aborting;

            for (int i = 0; (this._array_connections != null) && (i < this._array_connections.Count); i = (i + 1)) {
                this.get_connection_at_indx(i).shutdown();
            }
            System.Threading.Monitor.Exit(this._array_connections);

            bool running = false;
            if (wait) {
                int j;
                // The wait runs in steps of at most 100 ms until no connection runs or
                // wait_timeout reaches zero or below. Example: 250 waits 100, 100, then 50.
                do {
                    int sleep_time;
                    if ((wait_timeout < 100)) {
                        sleep_time = wait_timeout;
                    }
                    else {
                        sleep_time = 100;
                    }
                    System.Threading.Thread.Sleep(sleep_time);
                    wait_timeout = (wait_timeout - 100);
                    System.Threading.Monitor.Enter(this._array_connections);
                    running = false;
                    for (j = 0; (this._array_connections != null) && (j < this._array_connections.Count); j = (j + 1)) {
                        if (this.get_connection_at_indx(j).IsRunning()) {
                            running = true;
                        }
                    }
                    System.Threading.Monitor.Exit(this._array_connections);
                }
                while (running && (wait_timeout > 0));
            }
            // Connections still running when the wait ran out are stopped outright. The return
            // value is true when none had to be.
            if (running) {
                int k;
                System.Threading.Monitor.Enter(this._array_connections);
                for (k = 0; (this._array_connections != null) && (k < this._array_connections.Count); k = (k + 1)) {
                    this.get_connection_at_indx(k).stop();
                }
                System.Threading.Monitor.Exit(this._array_connections);
            }
            return !running;
        }
        
        /// <summary>
        /// This clears the queue and the subscriptions under the queue lock.
        /// </summary>
        public void clear() {
            System.Threading.Monitor.Enter(this._synList.SyncRoot);
            this._synList.Clear();
            this._sub_groups_table.Clear();
            System.Threading.Monitor.Exit(this._synList.SyncRoot);
        }
        
        /// <summary>
        /// This moves Starting to Running once every connection runs. Any other state is left as
        /// it is and is not running.
        /// </summary>
        public bool IsRunning() {
            // An empty connection list passes the loop, so a Starting server with no connections
            // turns Running at once.
            if ((this._state == cServer.State.Running)) {
                return true;
            }
            bool serv_running = (this._state == cServer.State.Starting);
            if ((this._state == cServer.State.Starting)) {
                System.Threading.Monitor.Enter(this._array_connections);
                for (int i = 0; (this._array_connections != null) && (i < this._array_connections.Count); i = (i + 1)) {
                    if (!this.get_connection_at_indx(i).IsRunning()) {
                        serv_running = false;
                    }
                }
                System.Threading.Monitor.Exit(this._array_connections);
            }
            if (serv_running) {
                this._state = cServer.State.Running;
            }
            return serv_running;
        }
        
        /// <summary>
        /// Runs the same upgrade as IsRunning, then reports whether the server is still Starting.
        /// </summary>
        public bool IsStarting() {
            if ((this._state == cServer.State.Starting)) {
                bool serv_running = true;
                System.Threading.Monitor.Enter(this._array_connections);
                for (int i = 0; (this._array_connections != null) && (i < this._array_connections.Count); i = (i + 1)) {
                    if (!this.get_connection_at_indx(i).IsRunning()) {
                        serv_running = false;
                    }
                }
                System.Threading.Monitor.Exit(this._array_connections);
                if (serv_running) {
                    this._state = cServer.State.Running;
                }
            }
            return this._state == cServer.State.Starting;
        }
        
        /// <summary>
        /// Stopping turns into Standby once every connection reports stopped.
        /// </summary>
        public bool IsStopping() {
            if ((this._state == cServer.State.Stopping)) {
                bool serv_stopped = true;
                System.Threading.Monitor.Enter(this._array_connections);
                for (int i = 0; (this._array_connections != null) && (i < this._array_connections.Count); i = (i + 1)) {
                    if (!this.get_connection_at_indx(i).IsStopped()) {
                        serv_stopped = false;
                    }
                }
                System.Threading.Monitor.Exit(this._array_connections);
                if (serv_stopped) {
                    this._state = cServer.State.Standby;
                }
            }
            return this._state == cServer.State.Stopping;
        }
        
        /// <summary>
        /// IsStopping is called first, so a finished stop shows as Standby.
        /// </summary>
        public bool IsStandby() {
            this.IsStopping();

            return this._state == cServer.State.Standby;
        }
        
        /// <summary>
        /// Pausing turns into Paused once every connection reports stopped.
        /// </summary>
        public bool IsPausing() {
            if ((this._state == cServer.State.Pausing)) {
                bool serv_stopped = true;
                System.Threading.Monitor.Enter(this._array_connections);
                for (int i = 0; (this._array_connections != null) && (i < this._array_connections.Count); i = (i + 1)) {
                    if (!this.get_connection_at_indx(i).IsStopped()) {
                        serv_stopped = false;
                    }
                }
                System.Threading.Monitor.Exit(this._array_connections);
                if (serv_stopped) {
                    this._state = cServer.State.Paused;
                }
            }
            return this._state == cServer.State.Pausing;
        }
        
        /// <summary>
        /// IsPausing is called first, so a finished pause shows as Paused.
        /// </summary>
        public bool IsPaused() {
            this.IsPausing();
            return (this._state == cServer.State.Paused);
        }
        
        /// <summary>
        /// Aborting returns to Running once every connection is idle.
        /// </summary>
        public bool IsAborting() {
            if ((this._state == cServer.State.Aborting)) {
                bool serv_idle = true;
                System.Threading.Monitor.Enter(this._array_connections);
                for (int i = 0; (this._array_connections != null) && (i < this._array_connections.Count); i = (i + 1)) {
                    if (!this.get_connection_at_indx(i).IsIdle()) {
                        serv_idle = false;
                    }
                }
                System.Threading.Monitor.Exit(this._array_connections);
                if (serv_idle) {
                    this._state = cServer.State.Running;
                }
            }
            return this._state == cServer.State.Aborting;
        }
        
        /// <summary>
        /// The lock is released before the early return as well as at the end.
        /// </summary>
        public bool IsIdle() {
            System.Threading.Monitor.Enter(this._array_connections);
            for (int i = 0; (this._array_connections != null) && (i < this._array_connections.Count); i = (i + 1)) {
                if (!this.get_connection_at_indx(i).IsIdle()) {
                    System.Threading.Monitor.Exit(this._array_connections);
                    return false;
                }
            }
            System.Threading.Monitor.Exit(this._array_connections);
            return true;
        }
        
        /// <summary>
        /// A stopped connection is removed only while the list holds more connections than the
        /// configured count, which is the case after shrinking.
        /// </summary>
        public void connection_stopped(cConnection con) {
            // Example: after going from 4 to 2 the list holds 4, so the first two stopped
            // connections are removed. Later stops leave the list at 2.
            if ((this._array_connections.Count > this.connections)) {
                this._array_connections.Remove(con);
            }
        }
        
        /// <summary>
        /// Returns the live list, not a copy, so callers see and affect additions and removals.
        /// </summary>
        public ArrayList Connections() {
            return this._array_connections;
        }
        
        public BririVik.cLog log() {
            return _log;
        }
        
        /// <summary>
        /// Out-of-range indexes give null instead of throwing.
        /// </summary>
        protected cConnection get_connection_at_indx(int indx) {
            cConnection tmp;
            if (((this._array_connections.Count > 0) 
                        && (this._array_connections.Count > indx))) {
                tmp = ((cConnection)(this._array_connections[indx]));
            }
            else {
                tmp = null;
            }
            return tmp;
        }
        
        protected void _clean() {
            
        }
        
        /// <summary>
        /// This suppresses finalization, then calls Finalize directly once by reflection.
        /// </summary>
        public void __dtor() {
            System.GC.SuppressFinalize(this);
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(this, null);
        }
    }
}
