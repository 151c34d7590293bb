namespace Internet.NNTP.Client
{
    #region Using Directives
    #endregion

    /// <summary>
    /// This event is thrown when a message makes progress downloading.
    /// </summary>
    public class eventArgsProgressDownloadMessage : eventArgs
    {
        /// <summary>
        /// The download message query.
        /// </summary>
        cDownloadMessageQuery _query;
        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="qry"></param>
        public eventArgsProgressDownloadMessage(cDownloadMessageQuery qry) { query = qry; }
        /// <summary>
        /// Gets the query associated with this event.
        /// </summary>
        public cDownloadMessageQuery query { set { _query = value; } get { return _query; } }
    }
}
