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

    /// <summary>
    /// A message from one line of the server's overview (XOVER): number, subject, from, date,
    /// message-id, references, bytes and lines, separated by tabs. The last "(n/m)" of the subject
    /// gives the part and the count of parts; the subject before it is the lite subject.
    /// </summary>
    public cMessage(string xover)
    {
      _init();
      _xover = xover;
      string[] fields = xover.Split('\t');
      number = uint.Parse(fields[0]);
      _subject = fields[1];
      parse_from(fields[2]);
      _date = parse_date(fields[3]);
      id = fields[4];
      if (fields.Length > 7)
      {
        uint.TryParse(fields[6], out _byte_count);
        uint.TryParse(fields[7], out _line_count);
      }
      _lite_subject_index = (short) _subject.Length;
      System.Text.RegularExpressions.Match counter = System.Text.RegularExpressions.Regex.Match(_subject,
        @"[(\[](\d+)/(\d+)[)\]]", System.Text.RegularExpressions.RegexOptions.RightToLeft);
      if (counter.Success)
      {
        _attachment_part = uint.Parse(counter.Groups[1].Value);
        _attachment_parts_all = uint.Parse(counter.Groups[2].Value);
        _message_ident.part = (int) _attachment_part;
        _lite_subject_index = (short) counter.Index;
      }
    }

    /// <summary>
    /// "Name <address>", "address (Name)" or a bare address.
    /// </summary>
    void parse_from(string from)
    {
      int lt = from.IndexOf('<');
      int paren = from.IndexOf('(');
      if (lt >= 0 && from.IndexOf('>', lt) > lt)
      {
        _address = from.Substring(lt + 1, from.IndexOf('>', lt) - lt - 1);
        _username = from.Substring(0, lt).Trim().Trim('"');
      }
      else if (paren > 0 && from.IndexOf(')', paren) > paren)
      {
        _address = from.Substring(0, paren).Trim();
        _username = from.Substring(paren + 1, from.IndexOf(')', paren) - paren - 1);
      }
      else
        _username = _address = from.Trim();
    }

    /// <summary>
    /// A date as articles carry it, "Mon, 14 Dec 2026 18:01:35 +0000", in local time; MinValue
    /// when it cannot be read.
    /// </summary>
    static DateTime parse_date(string date)
    {
      date = System.Text.RegularExpressions.Regex.Replace(date, @"^\s*[A-Za-z]+,|\([^)]*\)", "").Trim();
      date = System.Text.RegularExpressions.Regex.Replace(date, @"([+-]\d\d)(\d\d)$", "$1:$2");
      DateTime result;
      if (DateTime.TryParse(date, System.Globalization.CultureInfo.InvariantCulture,
        System.Globalization.DateTimeStyles.AllowWhiteSpaces, out result))
        return result;
      return DateTime.MinValue;
    }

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
