using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Internet.NNTP.Client
{
	public partial class cDecoder
	{

  protected string _source_path;  
  protected string _result_path;  
  protected string _file_name;  
  unsafe protected byte * _in_buffer;  
  protected int _in_size;  
  protected int _in_cursor;  
  unsafe protected byte * _out_buffer;  
  protected int _out_size;  
  protected int _out_cursor;  
  protected bool _assemble_incomplete;  
  protected cFullMessage _full_message;  
  protected Type _type;  
  protected BririVik.ASCIICodec _ascii_codec;  

  public enum Type {NOT_SUPPORTED = 0 , YENC, UUENCODE, BASE64};  

  protected System.Text.ASCIIEncoding _asciiEncoding;  

  protected int yenc_crc_val , yenc_crc_anz;

  unsafe public cDecoder()
  {
    _ascii_codec = new BririVik.ASCIICodec();
    _asciiEncoding = new System.Text.ASCIIEncoding();
      
    _in_buffer = null;
    _out_buffer = null;
    _assemble_incomplete = true;
    _cleanup();
  }
  /// <summary>
  /// Decodes every part of msg into files, marks each part Decoded or HasDecodeError, and assembles
  /// the result only when all parts decoded. Returns false for an unsupported type or when any part
  /// failed.
  /// </summary>
  public bool decode(cFullMessage msg, string in_path, string out_path)
  {
    cMessageID id = null;
    full_message = msg;
    source_path = in_path;
    result_path = out_path;
    type = verify_type_name();
    if(type == (int)Type.NOT_SUPPORTED)
    {
      return false;
    }
    IDictionaryEnumerator p_enum = full_message.message_table().GetEnumerator();
    bool fl = false;
    // The loop expects a message table with at least one entry. For the types not handled in the
    // switch, id stays null.
    if(p_enum.MoveNext()) do
    {
      switch(type)
      {
          case (int)Type.YENC:
              id = (cMessageID)p_enum.Value;
              fl = yenc_decode(id);
              break;
          case (int)Type.UUENCODE:
              id = (cMessageID)p_enum.Value;
              fl = uu_decode(id);
              break;
      }
      id.state = (int)(fl ? cMessageID.State.Decoded : cMessageID.State.Error);
    }
    while(p_enum.MoveNext());
        
    if(!verify_decode())
    {
      msg.setFlag(cFullMessage.Flag.HasErrorInParts);
      return false;
    }
    
    // The buffers are freed before assembling, so assemble starts from empty buffers.
    _cleanup();
    return this.assemble();	
  }
  public bool assemble(cFullMessage msg, string in_path, string out_path)
  {
    full_message = msg;
    file_name = full_message.attachment_name;
    source_path = in_path;
    result_path = out_path;
    bool res = assemble();
    msg.state(cFullMessage.State.Done);
    return res;
  }
 public bool verify_decode()
  {
    cMessageID first = full_message.get_first_part();
      
    if(first != null && first.state == (int)cMessageID.State.Decoded)
    {
      int end_part = first.part + (int)full_message.parts - 1;
      for(int i = first.part + 1; i <= end_part; i++)
      {
        cMessageID m = full_message.get_part(i);
        if(m == null || m.state != (int)cMessageID.State.Decoded)
          return false;
      }
        
      full_message.setFlag(cFullMessage.Flag.Decoded);
      return true;
    }
    return false;    
  }
  public string source_path
  {
    set{ _source_path = value; }
    get{ return _source_path; }
  }
  public string result_path
  {
    set{ _result_path = value; }
    get{ return _result_path; }
  }
  public bool assemble_incomplete
  {
    get{ return _assemble_incomplete; }
    set{ _assemble_incomplete = value; }
  }
  public string file_name
  {
    set{ _file_name = value; }
    get{ return _file_name; }
  }
  public cFullMessage full_message
  {
    get{ return _full_message; }
    set{ _full_message = value; }
  }
  public int type
  {
    set{ _type = (Type)value; }
    get{ return (int)_type; }
  }
  /// <summary>
  /// Joins all body lines into one unmanaged buffer and returns the total byte count. Any old
  /// buffer is freed first.
  /// </summary>
  unsafe protected int _read_file(ArrayList body)
  {
    int i, j, count;
    count = 0;
    for(i = 0; i <  body.Count; i++)
      count += ((byte[])body[i]).Length;
      
    if(_in_buffer != null)
    {
      Marshal.FreeHGlobal((IntPtr)_in_buffer);
      _in_cursor = 0;
    }
        
    //+ 1kByte additionaly for "." lines elimination etc.
    _in_buffer = (byte *)Marshal.AllocHGlobal(count + 1024);
    _in_size = 0;
    for(j = 0; j < body.Count; j++)
    {
      byte[] line = (byte[])(body[j]);
      for(i = 0; i < line.Length; i++)
      {
        _in_buffer[_in_size++] = line[i];
      }
    }
    return _in_size;
  }
  /// <summary>
  /// Copies one line without its CR and without the LF that follows a CR. Returns the line length,
  /// or -1 at the end of input. A NUL byte ends the line early, and size includes the terminator.
  /// </summary>
  unsafe protected int _get_line(byte* buffer, int size)
  {
    if(_in_buffer == null || _in_cursor >= _in_size)
      return -1;
      
    int i = 0, ch;
    bool bCR = false;
    while(_in_cursor < _in_size && i < size-1)
    {
      ch = _in_buffer[_in_cursor++];
      if(ch == '\0')
        break;
      if(ch == '\n')
      {
        // A bare LF with no CR before it is kept as data, not taken as the end of the line.
        if(bCR)
          break;
      }
      else if(ch == '\r')
      {
        bCR = true;
        continue;
      }
      buffer[i++] = (byte)ch;
    }
    buffer[i] = 0;
    return i;
  }
  unsafe protected void _cleanup()
  {
    if(_in_buffer != null)
      Marshal.FreeHGlobal((IntPtr)_in_buffer);
    if(_out_buffer != null)
      Marshal.FreeHGlobal((IntPtr)_out_buffer);
    _in_buffer = null;
    _out_buffer = null;
    _out_size = 0;
    _in_size = 0;
    _out_cursor = 0;
    _in_cursor = 0;
  }
  
  protected void yenc_CrcInit()
  {
    // The CRC accumulator starts with all bits set.
    yenc_crc_val = -1;
    yenc_crc_anz = 0;
  }
  protected void yenc_crc_add(byte b)
  {
    if(yenc_crc_table == null)
    {
      uint[] table = new uint[256];
      for(uint n = 0; n < 256; n++)
      {
        uint c = n;
        for(int k = 0; k < 8; k++)
          c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        table[n] = c;
      }
      yenc_crc_table = table;
    }
    yenc_crc_val = (int)(yenc_crc_table[(yenc_crc_val ^ b) & 0xFF] ^ ((uint)yenc_crc_val >> 8));
    yenc_crc_anz++;
  }
  static uint[] yenc_crc_table;
  static readonly Regex uu_begin = new Regex(@"^begin [0-7]{3,4} (.+)$");
  static readonly Regex mime_header = new Regex(@"^[\w-]+:\s");
  static readonly Regex mime_base64 = new Regex(@"^content-transfer-encoding:\s*base64", RegexOptions.IgnoreCase);
  static readonly Regex mime_name = new Regex(@"name\*?=""?([^"";]+)", RegexOptions.IgnoreCase);

  /// <summary>
  /// Only yEnc and UU messages are decoded from part files; a base64 file is decoded whole by
  /// decode(body, ...) as it comes.
  /// </summary>
  int verify_type_name()
  {
    file_name = full_message.attachment_name;
    if(full_message.IsYenc())
      return (int)Type.YENC;
    if(full_message.IsUucode())
      return (int)Type.UUENCODE;
    return (int)Type.NOT_SUPPORTED;
  }
  bool yenc_decode(cMessageID id) { return decode_part(id); }
  bool uu_decode(cMessageID id) { return decode_part(id); }
  /// <summary>
  /// Decodes the part's article, source_path/id.enc (CRLF lines), into source_path/id.dec. The
  /// file name of the encoding is taken when none is known yet.
  /// </summary>
  unsafe bool decode_part(cMessageID id)
  {
    ArrayList lines = new ArrayList();
    object buf = null;
    string name = null;
    try
    {
      lines.Add(File.ReadAllBytes(source_path + "/" + id.id + ".enc"));
      byte[] line = new byte[_read_file(lines) + 1];
      lines.Clear();
      fixed(byte* p = line)
        for(int n = _get_line(p, line.Length); n >= 0; n = _get_line(p, line.Length))
        {
          byte[] copy = new byte[n];
          Array.Copy(line, copy, n);
          lines.Add(copy);
        }
      _cleanup();
      if(!decode(lines, ref buf, ref name, false))
        return false;
      if(name != null && (file_name == null || file_name.Length == 0))
        file_name = name;
      File.WriteAllBytes(source_path + "/" + id.id + ".dec", (byte[])buf);
      return true;
    }
    catch(IOException)
    {
      return false;
    }
  }
  /// <summary>
  /// Joins the parts' .dec files from source_path in part order into result_path/file_name and
  /// sets the Assembled flag. Missing parts are skipped when assemble_incomplete is set, else
  /// nothing is written; the .dec files stay where they are.
  /// </summary>
  bool assemble()
  {
    ArrayList files = new ArrayList();
    for(cMessageID part = full_message.get_first_part(); part != null; part = full_message.get_next_part(part.part))
      if(File.Exists(source_path + "/" + part.id + ".dec"))
        files.Add(source_path + "/" + part.id + ".dec");
    bool complete = files.Count == full_message.message_table().Count && full_message.parts >= full_message.parts_expected;
    if(files.Count == 0 || (!complete && !assemble_incomplete))
      return false;
    try
    {
      using(FileStream output = new FileStream(result_path + "/" + file_name, FileMode.Create, FileAccess.Write))
        foreach(string path in files)
        {
          byte[] bytes = File.ReadAllBytes(path);
          output.Write(bytes, 0, bytes.Length);
        }
    }
    catch(Exception)
    {
      return false;
    }
    full_message.setFlag(cFullMessage.Flag.Assembled);
    return true;
  }
  /// <summary>
  /// Decodes one article body, a byte[] per line with CRLF and dot-stuffing already taken off,
  /// from yEnc, UU or base64 into buf (byte[]); name gets the file name the encoding carries.
  /// isBase64: the article was found to be base64, so a body without MIME headers is all data.
  /// Returns false when nothing decodes, a yEnc part has no =yend or its CRC does not match.
  /// </summary>
  public bool decode(ArrayList body, ref object buf, ref string name, bool isBase64)
  {
    MemoryStream data = new MemoryStream();
    int start;
    bool ok;
    switch(body_type(body, isBase64, out start))
    {
        case Type.YENC:
            ok = yenc_body(body, start, data, ref name);
            break;
        case Type.UUENCODE:
            ok = uu_body(body, start, data, ref name);
            break;
        default:
            ok = base64_body(body, isBase64, data, ref name);
            break;
    }
    if(ok)
      buf = data.ToArray();
    return ok;
  }
  /// <summary>
  /// The first =ybegin, UU begin or MIME base64 line tells the type. A body with none of them
  /// is base64 when the article said so, else a UU part after the first.
  /// </summary>
  internal Type body_type(ArrayList body, bool isBase64, out int start)
  {
    for(start = 0; !isBase64 && start < body.Count; start++)
    {
      string line = _ascii_codec.GetString((byte[])body[start]);
      if(line.StartsWith("=ybegin "))
        return Type.YENC;
      if(uu_begin.IsMatch(line))
        return Type.UUENCODE;
      if(mime_base64.IsMatch(line))
        return Type.BASE64;
    }
    start = 0;
    return isBase64 ? Type.BASE64 : Type.UUENCODE;
  }
  /// <summary>
  /// The value of a yEnc header keyword, or null; name is the last keyword and may hold spaces.
  /// </summary>
  static string yenc_keyword(string line, string key)
  {
    int at = (" " + line).IndexOf(" " + key + "=");
    if(at < 0)
      return null;
    at += key.Length + 1;
    int end = key == "name" ? -1 : line.IndexOf(' ', at);
    return (end < 0 ? line.Substring(at) : line.Substring(at, end - at)).Trim();
  }
  bool yenc_body(ArrayList body, int start, MemoryStream data, ref string name)
  {
    string head = _ascii_codec.GetString((byte[])body[start]);
    name = yenc_keyword(head, "name");
    // A part of many is checked by its own pcrc32, a single part by the crc32 of the file.
    string crc_key = yenc_keyword(head, "part") != null ? "pcrc32" : "crc32";
    bool escape = false;
    yenc_CrcInit();
    for(int i = start + 1; i < body.Count; i++)
    {
      byte[] line = (byte[])body[i];
      if(line.Length > 1 && line[0] == '=' && line[1] == 'y')
      {
        string keys = _ascii_codec.GetString(line);
        if(!keys.StartsWith("=yend"))
          continue;
        string crc = yenc_keyword(keys, crc_key);
        uint value;
        return crc == null || (uint.TryParse(crc, NumberStyles.HexNumber, null, out value) && value == ~(uint)yenc_crc_val);
      }
      foreach(byte c in line)
      {
        if(!escape && c == '=')
        {
          escape = true;
          continue;
        }
        byte b = (byte)(c - (escape ? 106 : 42));
        escape = false;
        data.WriteByte(b);
        yenc_crc_add(b);
      }
    }
    return false;
  }
  static int uu_char(byte[] line, int at)
  {
    return at < line.Length ? (line[at] - 32) & 63 : 0;
  }
  bool uu_body(ArrayList body, int start, MemoryStream data, ref string name)
  {
    Match begin = uu_begin.Match(_ascii_codec.GetString((byte[])body[start]));
    if(begin.Success)
    {
      name = begin.Groups[1].Value.Trim();
      start++;
    }
    for(int i = start; i < body.Count; i++)
    {
      byte[] line = (byte[])body[i];
      if(line.Length == 0)
        continue;
      if(line.Length == 3 && line[0] == 'e' && line[1] == 'n' && line[2] == 'd')
        break;
      int count = uu_char(line, 0);
      // count bytes take 4 characters for every 3 (trailing blanks may be cut); other lines are
      // no UU data.
      if(line.Length - 1 < (count * 4 + 2) / 3 || line.Length - 1 > (count + 2) / 3 * 4 + 1)
        continue;
      for(int j = 0; j < count; j++)
      {
        int at = 1 + j / 3 * 4 + j % 3, shift = 2 * (j % 3);
        data.WriteByte((byte)(uu_char(line, at) << (2 + shift) | uu_char(line, at + 1) >> (4 - shift)));
      }
    }
    return data.Length > 0;
  }
  /// <summary>
  /// Takes the first MIME part with Content-Transfer-Encoding base64 (its headers may open the
  /// body or follow a boundary) and its name or filename; without such headers, when isBase64,
  /// the whole body.
  /// </summary>
  bool base64_body(ArrayList body, bool isBase64, MemoryStream data, ref string name)
  {
    StringBuilder text = new StringBuilder();
    bool head = false, part64 = false;
    string part_name = null;
    for(int i = 0; i < body.Count; i++)
    {
      string line = _ascii_codec.GetString((byte[])body[i]).Trim();
      if(line.StartsWith("--"))
      {
        if(part64 && text.Length > 0)
          break;
        head = true;
        part64 = isBase64 = false;
        part_name = null;
        text.Length = 0;
        continue;
      }
      if(!head && text.Length == 0 && mime_header.IsMatch(line))
        head = true;
      if(head)
      {
        if(line.Length == 0)
        {
          head = false;
          if(part64)
            name = part_name;
        }
        else if(mime_base64.IsMatch(line))
          part64 = true;
        else if(mime_name.IsMatch(line))
          part_name = mime_name.Match(line).Groups[1].Value.Trim();
        continue;
      }
      if(part64 || isBase64)
        text.Append(line);
    }
    try
    {
      byte[] bytes = Convert.FromBase64String(text.ToString());
      data.Write(bytes, 0, bytes.Length);
    }
    catch(FormatException)
    {
      return false;
    }
    return data.Length > 0;
  }

  unsafe 	public void __dtor()
  {
    GC.SuppressFinalize(this);
    GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
   }
  }
}
