namespace Internet.NNTP.Client
{
    #region Using Statements
    using System.Collections;

    using BririVik;
    #endregion

    /// <summary>
    /// Post update requests immediately to a given newsgroup making body requests for messages
    /// it doesn't have the bodies of.
    /// </summary>
    public class cQueryPostUpdate : cQuery
    {
        #region Data Members
        /// <summary>
        /// The query string when quering the xover data.
        /// </summary>
        protected string _pattern;
        /// <summary>
        /// The newsgroup that will be updated
        /// </summary>
        protected string _groupname;
        /// <summary>
        /// The hashtable of cFullMessages that results from the update.
        /// </summary>
        protected Hashtable _message_table;
        /// <summary>
        /// An array list of message ids that is already on the client and doesn't need updating.
        /// </summary>
        protected ArrayList _existing_msgid;
        #endregion
        #region Accessors
        /// <summary>
        /// The pattern to match on while it's quering.
        /// </summary>
        public string pattern { set { _pattern = value; } get { return _pattern; } }
        /// <summary>
        /// The name of the newsgroup that the post update will occur on.
        /// </summary>
        public string groupname { set { _groupname = value; } get { return _groupname; } }
        /// <summary>
        /// The array list of message ids that are already on the client.
        /// </summary>
        public ArrayList existing_msgid { set { _existing_msgid = value; } get { return _existing_msgid; } }
        /// <summary>
        /// The resulting post update.
        /// </summary>
        public Hashtable message_table { get { return _message_table; } }
        #endregion
    }; // end of query post update
}
