/*
 * Controls one server connection's worker thread and its state, held as bits in an unmanaged flag
 * word that the Module.Flag* helpers set, clear and test. start creates and runs the worker (Run)
 * under the object's monitor, or revives a worker that is stopping. shutdown, pause and resume
 * only change flags for the worker to act on, while stop aborts the thread. update_bandwidth turns
 * byte counts into a bytes-per-second figure, and GetSafeXOver turns control characters in a
 * native string into spaces.
 */
using System.Collections;
using System.Threading;
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Internet.NNTP.Client
{
	public partial class cConnection
  {
    //cFlags positions
    private const uint FLG_CONNECTED = 0x1;
    /// <summary>
    /// Each mask is a distinct bit, with CONNECTED being 0x1, so several states combine in one word
    /// and are tested independently.
    /// </summary>
    private const uint FLG_BUSY = 0x2;
    private const uint FLG_RUNNING = 0x4;
    private const uint FLG_STOPPING = 0x8;
    private const uint FLG_STOPPED = 0x10;
    private const uint FLG_PAUSING = 0x20;
    private const uint FLG_PAUSED = 0x40;

    //cFlag end

    protected uint _start_bandwidth_count_msec;
    protected uint _bandwidth;
    protected uint _readed_bytes;
    unsafe protected cReply* _reply;
    unsafe protected sbyte* _buffer;
    protected cServer _creator;
    protected Thread _thread;
    unsafe protected cSocket* _socket;
    unsafe protected cFlag* _flag;
    protected BririVik.ASCIICodec _codec;
    protected int _number_of_retry;
    protected int _reconnect_timeout;
    protected int _current_timeout;
    protected cQuery _current_query;

    public cGroup cmd_select_group(cGroup group)
		{
			// Returns the same group object on success, so the call can be chained; a null group
			// or a failed command gives null.
			if (group != null && cmd_select_group(group.name, group.server_info))
				return group;
      
			return null;
		}
    public cGroup cmd_messages_list_probe(cGroup group)
		{
			if (group != null && 
				cmd_messages_list_probe(group.name, group.server_info))
				return group;
      
			return null;
		}
    /// <summary>
    /// Rewrites the NUL-terminated string in place: each byte below 32 other than tab becomes a
    /// space, and a NUL cuts the string after at most max_length bytes. Bytes 128 and above are
    /// negative as sbyte, so they become spaces too. For example, "a\rb" with max_length 10 becomes
    /// "a b", and with max_length 1 it becomes "a".
    /// </summary>
    unsafe public sbyte* GetSafeXOver(sbyte* str, int max_length)
    {
      sbyte* work = str;

      if(*str != 0)
      {
        do
        {
          if(max_length-- <= 0)
            break;

          if(*work < 32 && *work != 9)
          {
            *work = 32;
          }
          work++;
        }
        while(*work != 0);
      }
      *work = 0;

      return str;
    }

    /// <summary>
    /// Wraps the single group name in a list so that the list overload does the work.
    /// </summary>
    private unsafe int internal_subcmd_article(sbyte* subcmd, int success_code, cMessageID msg, String group_name)
    {
      ArrayList gl = new ArrayList();
      gl.Add(group_name);
      return internal_subcmd_article(subcmd, success_code, msg, gl);
    }

    public int number_of_retry
    {
      get { return _number_of_retry; }
      set { _number_of_retry = value; }
    }
    public int reconnect_timeout
		{ //допустимый интервал реконнекта между попытками (мсек)
      get { return _reconnect_timeout; }
			set { _reconnect_timeout = value; }
		}
    public uint bandwidth
    {
      get { return _bandwidth; }
      set{ _bandwidth = value; }
    }
    public void update_bandwidth(uint bytes)
    {
      // Unsigned subtraction keeps the elapsed time right when TickCount wraps, and the ulong
      // product cannot overflow. For example, 3000 bytes over 1500 ms gives 3000*1000/1500 = 2000.
      // Right after _init the window start is 0, so the first call only opens a window with a
      // near-zero figure.
      uint cur_time = (uint)Environment.TickCount;
      _readed_bytes += bytes;
      uint time_ellapsed = cur_time - _start_bandwidth_count_msec;
      if(time_ellapsed > 1000)
      {
        _bandwidth = (uint)((ulong)_readed_bytes * 1000 / time_ellapsed);
        _start_bandwidth_count_msec = cur_time;
        _readed_bytes = 0;
      }
    }
    public cServer get_creator()
    {
      return _creator;
    }
    public void set_creator(cServer nv)
    {
      _creator = nv;
    }
		unsafe public void start()
		{
			// The monitor keeps two concurrent start calls from both creating a worker.
			Monitor.Enter(this);
			// A worker past its decision to stop (Run) is let finish, so only one thread runs.
			if (_thread != null && !IsRunning() && _thread.IsAlive && _thread != Thread.CurrentThread)
				_thread.Join();
			// A new worker is made when none exists, or when the old one is neither flagged
			// running nor in the Running thread state. RUNNING is set before Start, so a later
			// start call sees the worker as running.
			if (_thread == null || (!IsRunning() && _thread.ThreadState != ThreadState.Running))
			{
        Module.FlagSet(_flag, FLG_RUNNING, 0);
				_thread = new Thread(new ThreadStart(Run));
				// The hash code goes into the thread name to tell this connection's handler apart
				// from others on the same server.
				int hash = _thread.GetHashCode();
        _thread.Name = "Connection for Server: " + _creator.name 
					+ " Handler : " + hash;
				_thread.Start();
			}
			else if (IsStopping()) // new work keeps a stopping worker on, as a new one
				Module.FlagClean(_flag, FLG_STOPPING | FLG_PAUSING | FLG_PAUSED);

      Monitor.Exit(this);
		}

    public void stop()
		{
			if (_thread != null)
			{
				// Ends the worker at once, unlike shutdown, which only sets STOPPING for the
				// worker to act on; no flag is changed here.
				_thread.Abort();
			}      
		}
    unsafe public void shutdown()
    {
      Module.FlagSet(_flag, FLG_STOPPING, 0);
    }
    unsafe public void pause()
		{
			Module.FlagSet(_flag, FLG_PAUSING, 0);
		}
    unsafe public void resume()
		{
			// Clears both bits, so a pause that is still pending and one already in effect are
			// both undone.
			Module.FlagClean(_flag, FLG_PAUSING | FLG_PAUSED);
		}
    unsafe public bool IsRunning()
    {
      return Module.FlagIsSet(_flag, FLG_RUNNING);
    }
    unsafe public bool IsStopping()
    {
      return Module.FlagIsSet(_flag, FLG_STOPPING);
    }
    unsafe public bool IsStopped()
    {
      return Module.FlagIsSet(_flag, FLG_STOPPED);
    }
    unsafe public bool IsBusy()
    {
      return Module.FlagIsSet(_flag, FLG_BUSY);
    }
    unsafe public bool IsConnected()
    {
      return Module.FlagIsSet(_flag, FLG_CONNECTED);
    }
    unsafe public bool IsPausing()
    {
      return Module.FlagIsSet(_flag, FLG_PAUSING);
    }
    unsafe public bool IsPaused()
    {
      return Module.FlagIsSet(_flag, FLG_PAUSED);
    }
    public bool IsIdle()
    {
      // Idle means that no query is assigned, whatever the flag word says.
      return _current_query == null;
    }
    public cQuery current_query()
    {
      return _current_query;
    }

    protected void _init()
    {
      _thread = null;
      _codec = new BririVik.ASCIICodec();
      _readed_bytes = 0;
      _bandwidth = 0;
      _start_bandwidth_count_msec = 0;
    }
    /// <summary>
    /// Suppresses finalization by the GC, then calls the type's Finalize through reflection, so
    /// that cleanup runs now.
    /// </summary>
    unsafe 	public void __dtor()
    {
      GC.SuppressFinalize(this);
      GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
     }
  }
}
