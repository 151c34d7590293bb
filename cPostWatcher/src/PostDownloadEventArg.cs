/*
 * Extends progressReport with a text message. Constructors set the inherited state and tag, and
 * default to InProgress with an empty message and no tag.
 */
namespace cPostWatcher
{
 public class PostDownloadEventArg : progressReport
 {
  private string _message;
  public string message { get { return _message; } set { _message = value; } }

   public PostDownloadEventArg()
  {
   state = State.InProgress;
   message = "";
   tag = null;
  }

  public PostDownloadEventArg(State stt, string msg)
  {
   state = stt;
   message = msg;
   tag = null;
  }


  public PostDownloadEventArg(State stt, string msg, Internet.NNTP.Client.cFullMessage fl)
  {
   state = stt;
   message = msg;
   // The message is kept in the inherited object-typed tag, so readers must cast it back to
   // cFullMessage.
   tag = fl;
  }
 }
}
