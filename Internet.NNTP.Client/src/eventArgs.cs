using System;

namespace Internet.NNTP.Client
{
  /// <summary>
  /// Event argument carrying a text message and an integer code; the code is an int, so Code values
  /// are stored by cast.
  /// </summary>
  public class eventArgs: System.EventArgs
  {
    /// <summary> Top level event argument Code enumarator. </summary>

    public enum Code
    {
      Warning = -2,
      Success = 0,
      Error = -1
    }

    private string	_message;
    private int		_code;

    /// <summary>
    /// String message associated with the event argument.
    /// </summary>
    public string message{
      get { return _message; }
      // String.Copy throws ArgumentNullException on null, so message can never be set to null.
      set { _message = String.Copy(value);} }

    /// <summary>
    /// Code associated with the event argument.
    /// </summary>
    public int code
    {
      get { return _code; }
      set { _code = value; }
    }
  }

}
