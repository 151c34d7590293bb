/*
 * Event data for a post update: a state, a message, an optional cPost and a progress number. The
 * constructors cover each mix of post and progress, and any value left out becomes null or 0. The
 * parameterless constructor defaults to InProgress with an empty message.
 */
using Internet.NNTP.Client;


namespace cPostWatcher
{
 public class PostUpdateEventArg
 {

  /// <summary>
  /// Holds the same names as postEventArg.State, but the two enums are separate types, so their
  /// values need a cast to convert.
  /// </summary>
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

  /// <summary>
  /// Stored exactly as given: no constructor or setter clamps it to 0–100.
  /// </summary>
  private long _percent_done_ops;
  public long percent_done_ops { get { return _percent_done_ops; } set { _percent_done_ops = value; } }

  public PostUpdateEventArg()
  {
   state = State.InProgress;
   message = "";
   post = null;
   percent_done_ops = 0;
  }

  public PostUpdateEventArg(State stt,string msg)
  {
   state = stt;
   message = msg;
   post = null;
   percent_done_ops = 0;
  }

  public PostUpdateEventArg(State stt, string msg,long percnt)
  {
   state = stt;
   message = msg;
   post = null;
   percent_done_ops = percnt;
  }

  public PostUpdateEventArg(State stt, string msg, cPost pst)
  {
   state = stt;
   message = msg;
   post = pst;
   percent_done_ops = 0;
  }

  public PostUpdateEventArg(State stt, string msg, cPost pst, long percnt)
  {
   state = stt;
   message = msg;
   post = pst;
   percent_done_ops = percnt;
  }


 }
}
