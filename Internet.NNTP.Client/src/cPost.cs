namespace Internet.NNTP.Client
{
    #region Using Directives
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;

    using BririVik;
    #endregion

    /// <summary>
    /// Represents an NNTP post.  A post is a multi/part uuencoded and yenc encoded set of binaries that
    /// are posted to many newsgroups on many different NNTP servers.
    /// </summary>
    public partial class cPost
    {
        /// <summary>
        /// Flags that can be set effecting the behavior of cPost.
        /// </summary>
        public enum Flag
        {
            FileNameVerified = (1 << 8)
        };
        #region DataMembers
        /// <summary>
        /// A table of string indexed cFullMessage objects.
        /// </summary>
        Hashtable _message_table;
        /// <summary>
        /// A collection of servers that are in possesion of the article.  It is used to determine whether or
        /// not the file is available on the news groups.
        /// </summary>
        SortedList _server_list;
        /// <summary>
        /// A collection of groups that this post has been posted to.
        /// </summary>
        SortedList _group_list;
        /// <summary>
        /// The total byte count of the file.
        /// </summary>
        uint _byte_count;
        /// <summary>
        /// The time that the post was created.
        /// </summary>
        DateTime _date;
        /// <summary>
        /// The total number of articles that form this post.
        /// </summary>
        uint _expected_parts;
        /// <summary>
        /// The number of articles that are in this post that you've received.
        /// </summary>
        uint _parts_in;
        /// <summary>
        /// The name of the main file that this post is contained on.
        /// </summary>
        string _file_name;
        /// <summary>
        /// The subject of the cPost.
        /// </summary>
        string _subject;
        /// <summary>
        /// The actual name of the poster.
        /// </summary>
        string _from_name;
        /// <summary>
        /// The address given by the poster.
        /// </summary>
        string _from_address;
        /// <summary>
        /// Attached state (used to change the behavior of cPost)
        /// </summary>
        cState _state;
        #endregion
        #region Constructor
        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="original"></param>
        public cPost(cPost original)
        {
            // The copy gets its own tables and lists, but the message, server and group objects in
            // them are the same instances as in the original. The attached state is not copied.
            _init();
            if (original != null)
            {
                from_name = original.from_name;
                from_address = original.from_address;
                subject = original.subject;
                file_name = original.file_name;
                byte_count = original.byte_count;
                expected_parts = original.expected_parts;
                parts_in = original.parts_in;
                post_time = original.post_time;
                IDictionaryEnumerator mE = original.message_table.GetEnumerator();
                while (mE.MoveNext())
                    message_table.Add(mE.Key, mE.Value);
                // Entries are copied by index from the original sorted list, so this instance
                // keeps the same server-name keys.
                for (int i = 0; i < original.get_server_list().Count; i++)
                    get_server_list().Add(original.get_server_list().GetKey(i),
                        original.get_server_list().GetByIndex(i));
                for (int i = 0; i < original.get_group_list().Count; i++)
                    get_group_list().Add(original.get_group_list().GetKey(i),
                        original.get_group_list().GetByIndex(i));
            }
        }
        /// <summary>
        /// Creates a post from a single message.
        /// </summary>
        /// <param name="msg"></param>
        public cPost(cFullMessage msg)
        {
            _init();
            add(msg);
        }
        /// <summary>
        /// Normal constructor.
        /// </summary>
        public cPost()
        {
            _init();
        }
        void _init()
        {
            _message_table = new Hashtable();
            _server_list = new SortedList();
            _group_list = new SortedList();
            _file_name = "";
            _subject = "";
            _from_name = "";
            _from_address = "";
            _state = new cState();
        }
        /// <summary>
        /// Adds a file to the post, keyed by its id: the post takes its sender, the file's bytes
        /// and the latest post time, and counts its files.
        /// </summary>
        public void add(cFullMessage msg)
        {
            if (_message_table.ContainsKey(msg.id))
                return;
            _message_table.Add(msg.id, msg);
            if (_subject.Length == 0)
                subject = msg.subject;
            from_name = msg.username;
            from_address = msg.address;
            _byte_count += msg.byte_count;
            _parts_in = (uint)_message_table.Count;
            if (_date < msg.post_time)
                _date = msg.post_time;
        }
        #endregion
        #region Accessors
        /// <summary>
        /// The string given by the poster.
        /// </summary>
        public string from_name
        {
            set
            {
                // Null is ignored, so the previous name is kept rather than cleared.
                if (value != null)
                    _from_name = string.Copy(value);
            }
            get { return _from_name; }
        }
        /// <summary>
        /// The address given by the user.
        /// </summary>
        public string from_address
        {
            set
            {
                if (value != null)
                    _from_address = string.Copy(value);
            }
            get { return _from_address; }
        }
        /// <summary>
        /// The subject of the cPost.  This should be the same amongst the different cFullMessages
        /// contained within.
        /// </summary>
        public string subject
        {
            set
            {
                // Null is ignored, so a message with no subject cannot wipe the chosen subject.
                if (value != null)
                    _subject = string.Copy(value);
            }
            get { return _subject; }
        }
        /// <summary>
        /// The filename of the file.
        /// </summary>
        public string file_name
        {
            set
            {
                // Null is ignored, so the existing file name is kept.
                if (value != null)
                    _file_name = string.Copy(value);
            }
            get { return _file_name; }
        }
        /// <summary>
        /// Attached state that can effect the behavior of the object.
        /// </summary>
        public uint state 
        { 
            set { _state.data = value; }
            get { return _state.data; }
        }
        /// <summary>
        /// The number of bytes within this file.
        /// </summary>
        public uint byte_count
        {
            set { _byte_count = value; }
            get { return _byte_count; }
        }
        /// <summary>
        /// The number of parts that the file is spread across.
        /// </summary>
        public uint expected_parts
        {
            set { _expected_parts = value; }
            get { return _expected_parts; }
        }
        /// <summary>
        /// The number of parts that have been counted.
        /// </summary>
        public uint parts_in
        {
            set { _parts_in = value; }
            get { return _parts_in; }
        }
        /// <summary>
        /// The time that this file was posted.
        /// </summary>
        public DateTime post_time
        {
            set { _date = value; }
            get { return _date; }
        }
        /// <summary>
        /// Hash table containing all the messages.
        /// </summary>
        public Hashtable message_table { get { return _message_table; } }
        #endregion
        #region Methods
        /// <summary>
        /// Get the collection of cServers that have at least one of the messages within the
        /// cPost.
        /// </summary>
        /// <returns></returns>
        public SortedList get_server_list() { return _server_list; }
        /// <summary>
        /// Given a collection of cServer objects it determines which ones have messages within
        /// this cPost and then assigns them to the server list.
        /// </summary>
        /// <param name="servers"></param>
        public void set_server_list(SortedList servers, bool fullscan)
        {
            // A null collection leaves the server list unchanged.
            if (servers != null)
            {
                for (int i = 0; i < servers.Count; i++)
                {
                    cServer serv = servers.GetByIndex(i) as cServer;
                    // set_group_list runs first for every server, so groups are collected even
                    // when the server is already listed. A server is added only when it holds at
                    // least one message of this post.
                    if (set_group_list(serv, fullscan) && !get_server_list().Contains(serv.name))
                        get_server_list().Add(serv.name, serv);
                }
            }
        }
        /// <summary>
        /// Assigns the collection of cServers that have at least one of the messages within the
        /// cPost.  For each cServer it stops as soon as it finds one message.
        /// </summary>
        public void set_server_list(SortedList servers) { set_server_list(servers, false); }
        /// <summary>
        /// Get the collection of cGroups that have at least one of the messages within the
        /// cPost.
        /// </summary>
        /// <returns></returns>
        public SortedList get_group_list() { return _group_list; }
        /// <summary>
        /// Given a cServer object it determines the cGroups that have at least one of the
        /// messages that are contained with this cPost and then assigns them to the group list.
        /// </summary>
        /// <param name="server"></param>
        public bool set_group_list(cServer server, bool fullscan)
        {
            // A null server counts as not carrying the post, and the group list is left as it was.
            if (server == null)
                return false;
            SortedList whereAreMessages;
            cGroup group;
            bool retVal = false;
            IDictionaryEnumerator mE = message_table.GetEnumerator();
            while (mE.MoveNext())
            {
                // find what groups the file with the same cMessageID is in
                whereAreMessages = server.whereArticleIs((mE.Value as cFullMessage).id);
                // if it the message is on the server
                if (whereAreMessages != null && whereAreMessages.Count > 0)
                {
                    // we found it on this server
                    retVal = true;
                    // find what groups it is on within this server
                    for (int i = 0; i < whereAreMessages.Count; i++)
                    {
                        // assign all of the groups that this file is on to the server
                        group = whereAreMessages.GetByIndex(i) as cGroup;
                        if (group != null && !get_group_list().Contains(group.name))
                            get_group_list().Add(group.name, group);
                    }
                    // Without a full scan, only the groups of the first message found on this
                    // server are recorded. Groups that carry only later parts are missed.
                    if (!fullscan)
                        break;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Finds the time that this post was posted.  It uses the time from the most recently posted
        /// file within the post.
        /// </summary>
        /// <returns></returns>
        public DateTime find_post_time()
        {
            IDictionaryEnumerator mE = _message_table.GetEnumerator();
            // The search starts at zero ticks. With an empty message table, post_time is set to
            // that zero-tick value.
            DateTime retVal = new DateTime(System.Convert.ToInt64(0));
            while (mE.MoveNext())
            {
                // The comparison is strict, so among equal times the first one enumerated is kept.
                if (((cFullMessage)mE.Value).post_time.Ticks > retVal.Ticks)
                    retVal = ((cFullMessage)mE.Value).post_time;
            }
            // now assign it
            post_time = retVal;
            return retVal;
        }
        /// <summary>
        /// Chooses what the subject should be based on a poll of the subjects.
        /// </summary>
        /// <returns></returns>
        public string choose_subject()
        {
            // The poll counts subject votes, not subject texts. Two different subjects of the
            // same length vote together.
            int subcount = 0;
            SortedList votes = new SortedList();
            IDictionaryEnumerator mE = _message_table.GetEnumerator();
            while (mE.MoveNext())
            {
                // first find how many messages have that length
                int msglen = ((cFullMessage)mE.Value).subject.Length;
                if (votes.ContainsKey(msglen))
                {
                    subcount = (int)votes[msglen];
                    subcount++;
                    votes[msglen] = subcount;
                }
                else
                    votes.Add(msglen, 1);
            }
            // find the largest one now
            for (int i = 0; i < votes.Count; i++)
            {
                if (subcount <= (int)votes.GetByIndex(i))
                    subcount = (int)votes.GetByIndex(i);
            }
            // get the largest size, use this to determine which subject is the agreed-upon
            int largest = votes.IndexOfValue(subcount);
            if (largest >= 0)
            {
                // found it
                int sizecheck = (int)votes.GetKey(largest);
                // A winning length of zero leaves the current subject unchanged.
                if (sizecheck > 0)
                {
                    // search for the first subject like this
                    mE = _message_table.GetEnumerator();
                    while (mE.MoveNext())
                    {
                        // if the sizes are the same
                        if (sizecheck == ((cFullMessage)mE.Value).subject.Length)
                        {
                            // The first message enumerated with that length supplies the text.
                            // Hashtable order is not defined, so this may be any message of that
                            // length.
                            this.subject = ((cFullMessage)mE.Value).subject;
                            break;
                        }
                    }
                }
            }
            // If no message was looked at, the previous subject, possibly null, is returned.
            return subject;
        }
        /// <summary>
        /// Chooses what the file name should be based on the file names of the messages posted.
        /// </summary>
        /// <returns></returns>
        public string choose_filename()
        {
            string filename = null;
            int count, largest;
            SortedList votes = new SortedList();
            IDictionaryEnumerator mE = _message_table.GetEnumerator();
            while (mE.MoveNext())
            {
                filename = ((cFullMessage)mE.Value).attachment_name;
                // Null or empty attachment names get no vote.
                if (filename != null && filename.Length > 0)
                {
                    // make sure to put the filenames into a sorted list
                    if (votes.ContainsKey(filename))
                    {
                        count = (int)votes[filename];
                        count++;
                        votes[filename] = count;
                    }
                    else
                    {
                        votes.Add(filename, 1);
                    }
                }
            }
            // find the first file name that has the largest count
            largest = 0;
            for (int i = 0; i < votes.Count; i++)
            {
                // The comparison is strict, so on a tie the name that sorts first in the
                // SortedList wins. For example, "a.rar" x2 and "b.rar" x2 give "a.rar".
                if ((int)votes.GetByIndex(i) > largest)
                {
                    largest = (int)votes.GetByIndex(i);
                    filename = (string)votes.GetKey(i);
                }
            }
            // With no votes, filename still holds the last attachment name read, which was null or
            // empty. In that case "" is returned.
            if (filename != null)
            {
                return filename;
            }
            else
                return "";
        }
        /// <summary>
        /// Parses the filename to determine if there is actually a specified filename.  If not,
        /// it returns a null string.
        /// </summary>
        /// <param name="fullname"></param>
        /// <returns></returns>
        public string parse_for_filename(string fullname)
        {
            // Only the part before the first dot is returned, so "a.b.c" gives "a". A name that
            // starts with a dot, or has none, gives null. A null argument throws.
            int fileExtPos = fullname.IndexOf(".");
            if (fileExtPos > 0)
                return fullname.Substring(0, fileExtPos);
            else
                return null;
        }
        /// <summary>
        /// An optional flag that forces the post to not have to check the filename.
        /// </summary>
        /// <returns></returns>
        public bool IsFileNameVerified() { return _state.IsFlagSet((uint)Flag.FileNameVerified); }
        /// <summary>
        /// Assign the state of the FileNameVerified flag.
        /// </summary>
        /// <param name="val"></param>
        public void setFileNameVerified(bool val)
        {
            // Only the FileNameVerified bit is changed. Other state bits are kept.
            if (val) _state.setFlag((uint)Flag.FileNameVerified);
            else _state.clearFlag((uint)Flag.FileNameVerified);
        }
        #endregion

    } // end of cPost
}
