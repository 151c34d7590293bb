namespace Internet.NNTP.Client
{
    #region Using Directives
    #endregion

    /// <summary>
    /// This event is thrown when a message starts downloading.
    /// </summary>
    public class eventArgsStartDownloadMessage : eventArgs
    {
        /// <summary>
        /// The download message query.
        /// </summary>
        cDownloadMessageQuery _query;
        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="qry"></param>
        public eventArgsStartDownloadMessage(cDownloadMessageQuery qry) { query = qry; }
        /// <summary>
        /// The download message query that is starting.
        /// </summary>
        public cDownloadMessageQuery query { set { _query = value; } get { return _query; } }
    }
}
