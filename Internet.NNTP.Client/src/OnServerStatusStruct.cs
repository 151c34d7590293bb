/*
 * Records a server's name, a Status value stored as an int, and a timestamp. A new instance starts
 * as Unknown, stamped with the local creation time.
 */
using System;
using System.Runtime.InteropServices;
namespace Internet.NNTP.Client
{
  [StructLayout(LayoutKind.Sequential)]
  public class OnServerStatusStruct
  {
    public string server_name;
    public int status;
    public DateTime timestamp;
    public enum Status
    {
      Unknown = 0, Present = 1, NotFound = 2,
      Readed = 3, ReadError = 4
    }
    public OnServerStatusStruct()
    {
      this.status = (int)OnServerStatusStruct.Status.Unknown;
      DateTime dt = DateTime.Now;
      this.timestamp = dt;
    }
  }
}
