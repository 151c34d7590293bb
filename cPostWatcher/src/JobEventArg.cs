/*
 * Carries the details of one job progress event: which stage the job has reached (State), a
 * severity (Type), an arbitrary tag object and a text message. The constructors set a leading
 * subset of those values, and any value not passed keeps its default of StartedJob, Info, null or
 * an empty string.
 */
using System;
using System.Net.Security;
using System.Net.Sockets;

namespace cPostWatcher {
  #region JobEventArg

  public class JobEventArg {
    public enum State {
      StartedJob, StartedMessagesUpdate, ProgressMessagesUpdate, FinishGroupUpdate, FinishMessagesUpdate, StartedMessagesLoad, ProgressMessagesLoad, FinishMessagesLoad, StartedAssemblingMessages, FinishAssemblingMessages, StartedAttachmentProbe, ProgressAttachmentProbe, FinishAttachmentProbe, StartedPostAssembly, FinishPostAssembly, FinishJob, FailedJob, AbortedJob
    }
    private State _state;

    public enum Type {
      Info, Warning, Error
    }
    /// <summary>
    /// Info is the severity for every constructor that takes no Type argument.
    /// </summary>
    private Type _type = Type.Info;

    public Type type {
      get { return _type; }
      set { _type = value; }
    }

    public State state {
      get { return _state; }
      set { _state = value; }
    }

    /// <summary>
    /// Untyped, so receivers must cast it to whatever the sender put in for that state.
    /// </summary>
    private object _tag;

    public object tag {
      get { return _tag; }
      set { _tag = value; }
    }

    /// <summary>
    /// Starts as an empty string rather than null, so constructors without a message give readers a
    /// non-null value.
    /// </summary>
    private string _message = "";

    public string message {
      get { return _message; }
      set { _message = value; }
    }

    /// <summary>
    /// StartedJob is also the enum's first value, so this matches the field's default.
    /// </summary>
    public JobEventArg() {
      state = State.StartedJob;
    }

    public JobEventArg(State stt) {
      state = stt;
    }

    public JobEventArg(State stt, object tg) {
      state = stt;
      tag = tg;
    }

    public JobEventArg(State stt, object tg, string msg) {
      state = stt;
      tag = tg;
      message = msg;
    }

    public JobEventArg(State stt, object tg, Type tp) {
      state = stt;
      tag = tg;
      type = tp;
    }

    public JobEventArg(State stt, object tg, Type tp, string msg) {
      state = stt;
      tag = tg;
      type = tp;
      message = msg;
    }
  }
  #endregion

}
