/*
 * Extends a message ID with a file name, a wanted flag, and per-server status records kept in a
 * synchronized list sorted by server name. OnServerStatus replaces all records from an array or
 * copies them out in server-name order. StatusOnServerList hands out the live list itself.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Internet.NNTP.Client
{
  /// <summary>
  /// Summary description for cFilePart.
  /// </summary>
  public class cFilePart : cMessageID
  {
    protected SortedList _servers;
    protected string _filename;
    protected bool _requested;

    public string FileName   
    {
      set { _filename = value; }
      get { return _filename; }
    }

    public OnServerStatusStruct[] OnServerStatus
    {
      set
      {
        _servers.Clear();
        IEnumerator ie = value.GetEnumerator();
        if(ie.MoveNext()) do
        {
          OnServerStatusStruct srv = ie.Current as OnServerStatusStruct;
          // An empty array leaves the list empty. A repeated server_name makes Add throw, so each
          // server appears only once.
          _servers.Add(srv.server_name, ie.Current);
        }
        while(ie.MoveNext());
      }
      get
      {
        OnServerStatusStruct[] srvs = new OnServerStatusStruct[_servers.Count];
        _servers.Values.CopyTo(srvs, 0);
        return srvs;
      }
    }

    /// <summary>
    /// Starts with no server records, an empty file name, and the part not wanted.
    /// </summary>
    private void _init()
    {
      _servers = SortedList.Synchronized(new SortedList());
      _filename = "";
      _requested = false;
    }
    
    public bool Wanted
    {
      get
      {
        return _requested;
      }
      set
      {
        _requested = value;
      }
    }
   	public SortedList StatusOnServerList()
    {
      return _servers;
    }
		unsafe 	public void __dtor()
		{
      GC.SuppressFinalize(this);
      GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
		 }
    }
	}//namespace
