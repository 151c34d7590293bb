namespace Internet.NNTP.Client
{
    #region Using Directives
    #endregion

    /// <summary>
    /// This event is thrown when a multipart message makes progress downloading.
    /// </summary>
    public class eventArgsProgressDownloadMultipartMessage : eventArgs
    {
        /// <summary>
        /// The multipart download query.  Contains within it all the subqueries that
        /// are connected to it.
        /// </summary>
        cDownloadMultipartMessageQuery _query;
        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="qry"></param>
        public eventArgsProgressDownloadMultipartMessage(cDownloadMultipartMessageQuery qry) { query = qry; }
        /// <summary>
        /// The multipart message that's producing this event.
        /// </summary>
        public cDownloadMultipartMessageQuery query { set { _query = value; } get { return _query; } }
    }
}
