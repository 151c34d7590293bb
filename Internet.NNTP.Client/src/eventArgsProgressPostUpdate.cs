namespace Internet.NNTP.Client
{
    #region Using Statements
    #endregion

    /// <summary>
    /// This event is called everytime a message in a post is downloaded.
    /// </summary>
    public class eventArgsProgressPostUpdate : eventArgs
    {
        /// <summary>
        /// The post applicable to this event.
        /// </summary>
        cPost _post;
        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="pst"></param>
        public eventArgsProgressPostUpdate(cPost pst) { post = pst; }
        /// <summary>
        /// The post this event applies to.
        /// </summary>
        public cPost post {set { _post = value; }get { return _post; } }
    };
}
