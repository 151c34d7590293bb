namespace Internet.NNTP.Client
{
    #region Using Directives
    #endregion

    /// <summary>
    /// This event is thrown when a message finishes downloading.
    /// </summary>
    public class eventArgsFinishDownloadMessage : eventArgs
    {
        /// <summary>
        /// The download message query.
        /// </summary>
        cDownloadMessageQuery _query;
        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="qry"></param>
        public eventArgsFinishDownloadMessage(cDownloadMessageQuery qry) { query = qry; }
        /// <summary>
        /// The downlaod message query that will end.
        /// </summary>
        public cDownloadMessageQuery query { set { _query = value; } get { return _query; } }
    }
}
