namespace Internet.NNTP.Client
{
    #region Using Statements
    using System.Collections;

    using BririVik;
    #endregion

    /// <summary>
    /// A class that contains the information about a single message download: the message,
    /// the servers and newsgroups it's being downloaded from, and the resulting body.
    /// </summary>
    public class cDownloadMessageQuery : cQuery
    {
        #region Data Members
        /// <summary>
        /// The message
        /// </summary>
        cMessage _message;
        /// <summary>
        /// The body that was downloaded.
        /// </summary>
        ArrayList _body;
        /// <summary>
        /// The servers that will be used while trying to download the message.
        /// </summary>
        ArrayList _servers;
        /// <summary>
        /// Data member to store the newsgroups that the message will be downloaded from.
        /// </summary>
        ArrayList _groups;
        #endregion
        #region Constructor
        public cDownloadMessageQuery(cQuery creator, cMessage msg, ArrayList servers_list, ArrayList groups_list)
        {
            cmd = (int)CMD_DOWNLOAD_MESSAGE;
            creator_query = creator;
            _message = msg;
            _body = new ArrayList();
            _servers = new ArrayList();
            servers = servers_list;
            _groups = groups_list;
        }
        #endregion
        #region Accessors
        /// <summary>
        /// The message object being processed.
        /// </summary>
        public cMessage article { set { _message = value; } get { return _message; } }
        /// <summary>
        /// After the query has completed, the body it resulted from the download of the article.
        /// </summary>
        public ArrayList body { set { _body = value; } get { return _body; } }
        /// <summary>
        /// The newsgroups the message will be downloaded froms.
        /// </summary>
        public ArrayList groups { set { _groups = value; } get { return _groups; } }
        /// <summary>
        /// The servers that the messages will messages will be downloaded from.
        /// </summary>
        public ArrayList servers
        {
            set
            {
                // The list is cleared before copying, so setting null empties it. The caller's
                // list is copied, not shared, so later changes to it do not reach this query.
                _servers.Clear();
                if (value != null)
                {
                    for (int i = 0; i < value.Count; i++)
                        _servers.Add(value[i]);
                }
            }
            get
            {
                return _servers;
            }
        }
        #endregion
    }
}
