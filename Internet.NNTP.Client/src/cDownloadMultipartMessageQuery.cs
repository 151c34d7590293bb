namespace Internet.NNTP.Client
{
    #region Using Statements
    using System.Collections;
    using BririVik;
    #endregion

    /// <summary>
    /// Base download query.  Disbands all the individual messages based on the server list and
    /// group list given to it.
    /// </summary>
    public class cDownloadMultipartMessageQuery : cQuery
    {
        #region Data Members
        /// <summary>
        /// The multipart file, given in terms of cFullMessage objects.
        /// </summary>
        cFullMessage _file;
        /// <summary>
        /// An array list of potential servers.
        /// </summary>
        ArrayList _servers;
        /// <summary>
        /// An arrayList of potential groups.
        /// </summary>
        ArrayList _groups;
        #endregion
        #region Constructor
        /// <summary>
        /// A download of the file's parts that are not downloaded yet, one sub-query a part.
        /// </summary>
        public cDownloadMultipartMessageQuery(cFullMessage fmsg, ArrayList servers_list)
        {
            cmd = (int)CMD_DOWNLOAD_FILE;
            _file = fmsg;
            _servers = servers_list;
            _groups = fmsg.groups();
            make_download_queries();
        }
        #endregion
        #region Accessors
        /// <summary>
        /// The multi-part message that's is being downloaded.
        /// </summary>
        public cFullMessage file { set { _file = value; } get { return _file; } }
        /// <summary>
        /// The list of servers that's being used to search for the message.
        /// </summary>
        public ArrayList servers { set { _servers = value; } get { return _servers; } }
        /// <summary>
        /// The list of group that may possibly house all the messages of this file.
        /// </summary>
        public ArrayList groups { set { _groups = value; } get { return _groups; } }
        #endregion
        #region Methods
        /// <summary>
        /// Verifies the state, based on pre-existing information (like the messages directory), and
        /// then creates download queries for the rest of the parts spread across different news servers and news groups.
        /// </summary>
        void make_download_queries()
        {
            // The states are verified before filtering, so parts already known from existing data
            // are skipped below.
            file.verify_state();
            cMessageID msgin;
            cMessage msgqry;
            IDictionaryEnumerator mE = file.message_table().GetEnumerator();
            while (mE.MoveNext())
            {
                msgin = (cMessageID)mE.Value;
                // only bother doing it if it isn't already existing or isn't already
                // initialized
                if (msgin.state != (int)cMessageID.State.Downloaded && msgin.state != (int)cMessageID.State.Decoded)
                {
                    msgin.state = (int)cMessageID.State.Requested;
                    msgqry = new cMessage();
                    msgqry.id = msgin.id;
                    msgqry.attachment_part = (uint)msgin.part;
                    // add it to the sub-query
                    subquery_list.Add(
                        new cDownloadMessageQuery(
                            this, msgqry, servers, groups
                            )
                        );
                } // end of checking downloaded messages
            } // end of downloading message queries
        }
        #endregion
    } // end of cDownloadMultipartMessageQuery
}
