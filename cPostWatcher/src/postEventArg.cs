/*
 * Event data like PostUpdateEventArg: a state, a message, a progress number and a cPost property.
 * No constructor takes a post, so post stays null until it is set. The parameterless constructor
 * defaults to InProgress with an empty message and 0 progress.
 */
using Internet.NNTP.Client;


namespace cPostWatcher
{
 public class postEventArg
 {

  public enum State
  {
   Created,
   InQueue,
   InProgress,
   Done,
   Error,
   Aborted
  }

  State _state;
  public State state { get { return _state; } set { _state = value; } }

  private cPost _post;
  public cPost post { get { return _post; } set { _post = value; } }

  private string _message;
  public string message { get { return _message; } set { _message = value; } }

  private long _percent_done_ops;
  public long percent_done_ops { get { return _percent_done_ops; } set { _percent_done_ops = value; } }

  public postEventArg()
  {
   state = State.InProgress;
   message = "";
   percent_done_ops = 0;
  }

  public postEventArg(State stt, string msg)
  {
   state = stt;
   message = msg;
   percent_done_ops = 0;
  }

  public postEventArg(State stt, string msg, long percnt)
  {
   state = stt;
   message = msg;
   percent_done_ops = percnt;
  }
 }
}
