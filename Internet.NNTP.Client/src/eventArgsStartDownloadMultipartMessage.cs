namespace Internet.NNTP.Client
{
    #region Using Directives
    #endregion

    /// <summary>
    /// This event is thrown when a multipart message starts downloading.
    /// </summary>
    public class eventArgsStartDownloadMultipartMessage : eventArgs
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
        public eventArgsStartDownloadMultipartMessage(cDownloadMultipartMessageQuery qry) { query = qry; }
        /// <summary>
        /// The multipart message that's starting download.
        /// </summary>
        public cDownloadMultipartMessageQuery query { set { _query = value; } get { return _query; } }
    }
}
