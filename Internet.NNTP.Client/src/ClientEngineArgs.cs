/*
 * Declares four event-handler delegate types; each takes the raising object as sender plus its own
 * event-arguments type, and returns nothing.
 */
namespace Internet.NNTP.Client
{
    public delegate void eventHandlerSubQueryStartMessagesList(object sender, eventArgsSubQueryStartMessagesList e);
    public delegate void eventHandlerSubQueryMessagesList(object sender, eventArgsSubQueryMessagesList e);
    public delegate void eventHandlerSubQueryVerifyMessageList(object sender, eventArgsSubVerifyMessage e);
    public delegate void eventHandlerVerifyMessageList(object sender, eventArgsVerifyMessage e);
}
