namespace Internet.NNTP.Client
{
    #region Using Directives
    #endregion

    /// <summary>
    /// This event is thrown when multipart finishes downloaded a message.
    /// </summary>
    public class eventArgsFinishDownloadMultipartMessage : eventArgs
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
        public eventArgsFinishDownloadMultipartMessage(cDownloadMultipartMessageQuery qry) { query = qry; }
        /// <summary>
        /// The multipart finish download message.
        /// </summary>
        public cDownloadMultipartMessageQuery query { set { _query = value; } get { return _query; } }
    }
}
