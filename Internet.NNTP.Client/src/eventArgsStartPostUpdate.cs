namespace Internet.NNTP.Client
{
    #region Using Statements
    #endregion

    /// <summary>
    /// Event that allows the client to know that that a POST update has begun.  It also
    /// gives the client access to the underlying post object.
    /// </summary>
    public class eventArgsStartPostUpdate : eventArgs
    {
        /// <summary>
        /// The post that is being updated.
        /// </summary>
        cPost _post;
        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="pst"></param>
        public eventArgsStartPostUpdate(cPost pst) { post = pst; }
        /// <summary>
        /// The post being updated.
        /// </summary>
        public cPost post { set { _post = value; }  get { return _post; } }
    };
}
