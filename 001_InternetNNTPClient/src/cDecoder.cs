using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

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
  [return: MarshalAs(UnmanagedType.U1)]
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
  [return: MarshalAs(UnmanagedType.U1)]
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
  [return: MarshalAs(UnmanagedType.U1)]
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
    [return: MarshalAs(UnmanagedType.U1)]
    get{ return _assemble_incomplete; }
    [param: MarshalAs(UnmanagedType.U1)]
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
      ch = (int)_in_buffer[_in_cursor++];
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
    // PLACEHOLDER
    int verify_type_name() { throw new NotImplementedException(); }
    bool yenc_decode(cMessageID id) { throw new NotImplementedException(); }
    bool uu_decode(cMessageID id) { throw new NotImplementedException(); }
    bool assemble() { throw new NotImplementedException(); }
    public bool decode(ArrayList body, ref object buf, ref string name, bool isBase64) { throw new NotImplementedException(); }
  
  unsafe 	public void __dtor()
  {
    GC.SuppressFinalize(this);
    GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
   }
  }
}
