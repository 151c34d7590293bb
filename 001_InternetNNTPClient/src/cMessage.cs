using System;

namespace Internet.NNTP.Client
{
  /// <summary> Message object for downloaded messages. </summary>
  public partial class cMessage
  {
    /// <summary>
    /// These values equal the encoding bits of cFullMessage.Flag (0x1000, 0x0800, 0x0400, 0x0200),
    /// so one can be cast to the other.
    /// </summary>
    public enum Encoding
    {
       NO_ATTACHMENT   =  0x1000,
       UUCODE          =  0x0800,
       YENC            =  0x0400,
       BASE64          =  0x0200,
       UNKNOWN         =  0x0000
    }


    protected string		_subject;
    protected string		_username;
    protected string		_address;
    protected string		_xover;
    protected short		_lite_subject_index;
    protected cMessageID	_message_ident;
    protected uint		_line_count;
    protected uint		_byte_count;
    protected DateTime		_date;
    protected uint		_attachment_part;
    protected uint		_attachment_parts_all;
    protected string		_attachment_name;
    protected Encoding		_encoding;

    /// <summary>
    /// Clone constructor from lightweight message object.
    /// </summary>
    /// <param name="mID">source message object.</param>
    public cMessage (cMessageID mID)
    {
      // _init must create _message_ident before these fields are written through it.
      _init();
      _message_ident.id = mID.id;
      _message_ident.part = mID.part;
      _message_ident.number = mID.number;
      _message_ident.state = mID.state;
    }

    /// <summary>
    /// Default Constructor.
    /// </summary>
    public cMessage() {_init();}

    protected void _init()
    {
      _message_ident = new cMessageID();
      _subject = "";
      _username = "";
      _address = "";
      _xover = "";
      _attachment_name = "";
      _encoding = Encoding.UNKNOWN;
    }

    /// <summary> Raw xover data from the USENET. </summary>
    public string xover {
      get { return _xover; }
    }

    /// <summary> USENET message id. </summary>
    public string id {
      set { message_ident.id = value; }
      get { return message_ident.id; }
    }
    /// <summary> Subject from USENET message. </summary>
    public string subject {
      get { return _subject; }
      set { _subject = value; }
    }

    /// <summary> Lite subject truncated at _lite_subject_index.</summary>
    public string lite_subject {
      // Throws if subject is null or the index is greater than the subject length.
      get { return _subject.Substring(0,(int) _lite_subject_index); }
    }

    /// <summary> Index at which the lite subject is truncated. </summary>
    public int lite_subject_index {
      get { return  _lite_subject_index; }
      // The cast to short keeps only the low 16 bits, so values above 32767 do not round-trip.
      set { _lite_subject_index = (short) value; }
    }

    /// <summary> Username or from address from USENET message. </summary>
    public string username {
      get { return _username; }
      set { _username = value; }
    }

    /// <summary> Email from or from address from USENET Message. </summary>
    public string address {
      get { return _address; }
      set { _address = value; }
    }

    /// <summary> Message line count from USENET. </summary>
    public uint line_count {
      set { _line_count = value; }
      get { return _line_count; }
    }

    /// <summary> Message byte count from USENET. </summary>
    public uint byte_count {
      set { _byte_count = value; }
      get { return _byte_count; }
    }

    /// <summary> Automatic usenet message number. </summary>
    public uint number {
      // Stored as int in the ident; uint values above int.MaxValue round-trip by bit pattern only.
      set { message_ident.number = (int) value; }
      get { return (uint) message_ident.number; }
    }

    /// <summary> System.DateTime stamp of posting. </summary>
    public DateTime post_time {
      get { return _date; }
    }

    /// <summary> The part of this message for attachment MULTI-PART detection. </summary>
    public uint attachment_part {
      set { _attachment_part = value; }
      get { return _attachment_part; }
    }

    /// <summary> Total parts for this attachment's MULTI-PART detection. </summary>
    public uint attachment_parts_all {
      set { _attachment_parts_all = value; }
      get { return _attachment_parts_all; }
    }

    /// <summary>
    /// Name of attachment in this message.
    /// </summary>
    public string attachment_name {
      set { _attachment_name = value; }
      get { return _attachment_name; }
    }

    /// <summary>
    /// Get this message's ident object with id, part and so-forth.
    /// </summary>
    public cMessageID message_ident {
      get { return _message_ident; }
    }

    /// <summary>
    /// Is this part a MULTI-PART?
    /// </summary>
    public bool IsAttachmentPart() { return (0x00 != _attachment_part); }

    /// <summary>
    /// Exact match on one encoding value, not a bit test.
    /// </summary>
    public bool IsBase64() { return _encoding == Encoding.BASE64;}
    public bool IsYenc() { return _encoding == Encoding.YENC;}
    public bool IsUucode(){ return _encoding == Encoding.UUCODE;}

    public void setEncoding( Encoding value) { _encoding = value;}
    public Encoding getEncoding(){ return _encoding;}
  }

}
