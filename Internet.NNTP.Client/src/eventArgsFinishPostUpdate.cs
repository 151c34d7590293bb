namespace Internet.NNTP.Client
{
    #region Using Statements
    #endregion

    /// <summary>
    /// Event that signals the end of a post update.
    /// </summary>
    public class eventArgsFinishPostUpdate : eventArgs
    {
        /// <summary>
        /// The post that is being update.
        /// </summary>
        cPost _post;
        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="pst"></param>
        public eventArgsFinishPostUpdate(cPost pst) { post = pst; }
        /// <summary>
        /// The post object.
        /// </summary>
        public cPost post { set { _post = value; } get { return _post; } }
    };
}
