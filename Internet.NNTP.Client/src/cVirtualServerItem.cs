/*
 * Pairs a server with the name, priority and enabled flag that cVirtualServer sorts and selects
 * on. Setting Server also copies the server's name into Name. A new item is enabled, with an empty
 * name until a server is given.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for cVirtualServerItem.
	/// </summary>
	public partial class cVirtualServerItem
	{
    string _name;
    uint _priority;
    bool _enabled;
    cServer _server;

    public cVirtualServerItem(cServer srv)
    {
      _init();
      this.Server = srv;
      // Priority and Enabled start from the server's own priority and active values, and can later
      // be set apart from them.
      this.Priority = (uint)srv.priority;
      this.Enabled = srv.active;
    }
    public cVirtualServerItem(cVirtualServerItem srv)
    {
      _init();
      this.Server = srv.Server;
      this.Priority = srv.Priority;
      this.Enabled = srv.Enabled;
    }
    public cVirtualServerItem()
    {
      _init();
    }
    private void _init()
    {
      _name = "";
      _enabled = true;
    }
    public string Name
    {
      // A null name is ignored, so Name keeps its previous value.
      set{if(value != null) _name = string.Copy(value);}
      get{return _name;}
    }
    public uint Priority
    {
      set{_priority = value;}
      get{return _priority;}
    }
    public bool Enabled
    {
      set{_enabled = value;}
      get{return _enabled;}
    }
    public cServer Server
    {
      set
      {
        _server = value;
        if(_server != null)
          Name = _server.name;
      }
      get{return _server;}
    }
    public bool IsAvailable()
    {
      // Availability needs both this item's own flag and the server's active flag.
      return _enabled && _server != null && _server.active == true;
    }
		unsafe 	public void __dtor()
		{
      GC.SuppressFinalize(this);
      GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
		 }
	}
}
