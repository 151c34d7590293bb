/*
 * Keeps virtual server entries in a synchronized list keyed by name and picks servers by priority
 * number. Only available entries (enabled, with an active server) count when priorities are
 * searched or servers are listed. GetNextPriority finds the smallest available priority above a
 * given one, and the list methods collect the servers at a priority level. SelectQueryServer takes
 * the server with the fewest queries at a level after dropping excluded names.
 */
using System;
using System.Collections;
using System.Reflection;

namespace Internet.NNTP.Client
{
	public class cVirtualServer
	{
    SortedList _servers;

    public cVirtualServer()
    {
      _init();
    }
    public void SetVirtualServer(cVirtualServerItem vi)
    {
      // Adds a new name or replaces the entry already stored under it, so each name appears only
      // once.
      if(!_servers.Contains(vi.Name))
          _servers.Add(vi.Name, vi);
      else
        _servers[vi.Name] = vi;
    }
    public cVirtualServerItem GetVirtualServer(string name)
    {
      if(_servers.Contains(name))
        return _servers[name] as cVirtualServerItem;
      return null;
    }
    public cServer GetServer(string name)
    {
      if(_servers.Contains(name))
        return (_servers[name] as cVirtualServerItem).Server;
      return null;
    }
    public uint GetPriority(string name)
    {
      // For an unknown name, this returns uint.MaxValue and IsEnabled returns false, so callers
      // need not check that the name exists first.
      if(_servers.Contains(name))
        return (_servers[name] as cVirtualServerItem).Priority;
      return uint.MaxValue;
    }
    public bool IsEnabled(string name)
    {
      if(_servers.Contains(name))
        return (_servers[name] as cVirtualServerItem).Enabled;
      return false;
    }
    public int Count
    {
      get{return _servers.Count;}
    }
    public cVirtualServerItem GetByIndex(int indx)
    {
      // An index at or past Count gives null rather than an exception.
      if(indx < _servers.Count)
        return _servers.GetByIndex(indx) as cVirtualServerItem;
      return null;
    }
    public SortedList GetServerList()
    {
      // This is the live synchronized list, so changes made through it change this object.
      return _servers;
    }
    /// <summary>
    /// Returns a servers list having the next least priority 
    /// greater than given one if AVAILABLE
    /// </summary>
    /// <param name="prior">current priority, must be less than getting next one</param>
    /// <returns> servers list </returns>
    public SortedList GetServerListByNextPriority(int prior)
    {
      SortedList ret_val = new SortedList();
      // nextPrior is -1 when no available priority lies above prior; then only an entry whose
      // Priority casts to -1, which is uint.MaxValue, could match.
      int nextPrior = GetNextPriority(prior);
      for(int i = 0; i < _servers.Count; i++)
      {
        cVirtualServerItem srv = (cVirtualServerItem)_servers.GetByIndex(i);
        if(srv.IsAvailable() && (int)srv.Priority == nextPrior)
          ret_val.Add(srv.Server.name, srv.Server);
      }
      return ret_val;
    }
    /// <summary>
    /// Returns a servers list having the passed priority if AVAILABLE
    /// </summary>
    /// <param name="prior">current priority</param>
    /// <returns> servers list </returns>
    public SortedList GetServerListByPriority(int prior)
    {
    
      // A negative priority is replaced by the lowest available one. For example, with available
      // priorities 2 and 5, passing -1 lists the servers at 2.
      if(prior < 0)
        prior = GetNextPriority(prior);

      SortedList ret_val = new SortedList();
      for(int i = 0; i < _servers.Count; i++)
      {
        cVirtualServerItem srv = (cVirtualServerItem)_servers.GetByIndex(i);
        if(srv.IsAvailable() && (int)srv.Priority == prior)
          ret_val.Add(srv.Server.name, srv.Server);
      }
      return ret_val;
    }
    /// <summary>
    /// Returns a current lesser priority greater than given if AVAILABLE
    /// </summary>
    /// <param name="prior">Current priority</param>
    /// <returns> priority value</returns>
    public int GetNextPriority(int prior)
    {
      // 999 serves as a ceiling: a priority of 999 or more is never returned, and -1 means none
      // was found. For example, with available priorities 1, 3 and 7, prior 1 gives 3 and prior 7
      // gives -1.
      int min_prior = 999;
      cVirtualServerItem srv;
      for(int i = 0; i < _servers.Count; i++)
      {
        srv = (cVirtualServerItem)_servers.GetByIndex(i);
        if(srv.IsAvailable() && srv.Priority < min_prior && 
          srv.Priority > prior)
          min_prior = (int)srv.Priority;
      }
      if(min_prior < 999 && min_prior > prior)
        return min_prior;
      return -1;
    }
    public cServer SelectQueryServer(int priority, SortedList exclude_list)
    {
      SortedList serverList = GetServerListByPriority(priority);
      if(serverList.Count <= 0)
        return null;
      if(exclude_list != null)
      {
        // Excluded keys are matched against server names, which are the keys of the list built
        // above.
        for(int i = 0; i < exclude_list.Count; i++)
        {
          if(serverList.Contains(exclude_list.GetKey(i)))
            serverList.Remove(exclude_list.GetKey(i));
        }
      }
      if(serverList.Count <= 0)
        return null;
      // Picks the server with the smallest queryCount; on a tie, the earlier one in name order is
      // kept. For example, counts A=3, B=1, C=1 give B.
      cServer return_server =(cServer) serverList.GetByIndex(0);
      
      for(int i = 1; i < serverList.Count; i++)
      {
        if(return_server != null &&
          return_server.queryCount() > ((cServer)serverList.GetByIndex(i)).queryCount())
          return_server = (cServer)serverList.GetByIndex(i);
      }
      return return_server;
    }

    private void _init()
    {
      _servers = SortedList.Synchronized(new SortedList());
    }
		unsafe 	public void __dtor()
		{
      GC.SuppressFinalize(this);
      GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
		 }
	}
}
