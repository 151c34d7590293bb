namespace Internet.NNTP.Client
{
  /// <summary>
  /// Lightweight message object used to track multi-part messages.
  /// </summary>
  public class cMessageID
  {

    /// <summary>
    /// Part states. NotFound and Error come after Decoded in value, so do not compare states by
    /// their order.
    /// </summary>
    public enum State
    {
      Created		= 0x0000,
      Detected	= 0x0001,
      Requested	= 0x0002,
      Downloading	= 0x0003,
      Downloaded	= 0x0004,
      Decoded		= 0x0005,
      NotFound	= 0x0006,
      Error		= 0x0007,
      Assembled	= 0x0008
    }

    /// <summary>
    /// Attachment part number.
    /// </summary>
    private int		_part;
    /// <summary>
    /// USENET message number.
    /// </summary>
    private int		_number;
    /// <summary>
    /// USENET message id.
    /// </summary>
    private string		_id;
    /// <summary>
    /// Current status of this part.
    /// </summary>
    private State		_state;

    /// <summary>
    /// Clone constructor from lightweight message object.
    /// </summary>
    /// <param name="msg">source message object.</param>
    public cMessageID (cMessageID msg)
    {
      // A new object with the same field values, so later state changes on the copy leave the
      // source alone.
      id = msg.id;
      part = msg.part;
      number = msg.number;
      state = msg.state;
    }

    /// <summary>
    /// Clone constructor from message object.
    /// </summary>
    /// <param name="msg">source message object.</param>
    public cMessageID (cMessage msg)
    {
      id = msg.id;
      // uint to int casts; in an unchecked context, values above int.MaxValue become negative.
      part = (int) msg.attachment_part;
      number = (int) msg.number;
      // A part built from a message always starts as Created, whatever the message held.
      state = (int) State.Created;
    }

    /// <summary>
    /// Default constructor.
    /// </summary>
    public cMessageID() {
      // id starts as null; part and number keep their default of 0.
      _id = null;
      state = (int) State.Created;
    }

    /// <summary>
    /// Attachment part number.
    /// </summary>
    public int part {
      get { return _part; }
      set { _part = value; }
    }
    /// <summary>
    /// Automatic usenet message number; appears to only be valid per connection.
    /// </summary>
    public int number {
      get { return _number; }
      set { _number = value; }
    }
    /// <summary>
    /// USENET message id.
    /// </summary>
    public string id {
      get { return _id; }
      set { _id = value; }
    }
    /// <summary>
    /// Current status of this part.
    /// </summary>
    public int state {
      // Stored as the enum but exposed as int; the setter casts any int without a range check.
      get { return (int) _state; }
      set { _state = (State) value; }
    }
  }

}
