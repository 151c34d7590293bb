/*
 * Holds the program-wide static state: a log created with the GeneralError level, the server list
 * and the GUI configuration. Load replaces the server list from "config/servers.cfg" and reloads
 * the GUI configuration, and uses a new empty object whenever either load returns null. Save
 * writes both back.
 */
using System.Collections;

using BririVik;

namespace cPostWatcher
{
	/// <summary>
	/// Global configuration, server list and log of the program.
	/// </summary>
	public class Globals
	{
		/// <summary>
		/// Each value is a separate bit, so several levels can be OR-ed into one uint.
		/// </summary>
		public enum LogLevel : uint { NntpError=1, NntpSession=2, NntpDetails=4, GeneralError=8, GeneralDetails=16 }

		private static cLog _log = new cLog((uint)LogLevel.GeneralError);

		private static ServerList _servers = new ServerList();
		private static cGUICfg    _config = new cGUICfg();

		public Globals()
		{
		}
		// load configuration
		static public void Load()
		{

			_servers = ServerList.Load("config/servers.cfg");
			if(_servers==null)
			{
				_servers = new ServerList();
			}

			_config = cGUICfg.Load();
			if(_config==null)
			{
				_config = new cGUICfg();
			}
		}

		// save configuration
		static public void Save()
		{

			_servers.Save("config/servers.cfg");
			_config.Save();

		}


		static public SortedList servers
		{
			get
			{
				return _servers.list;
			}
			set
			{
				// SortedList.Clone is a shallow copy, so later adds or removals in the caller's
				// list do not reach the stored list, but the server objects are shared.
				_servers.list = (SortedList)value.Clone();
			}
		}

		static public cLog log
		{
			get
			{
				return _log;
			}
		}

		static public cGUICfg config
		{
			get
			{
				return _config;
			}
			set
			{
				_config = value;
			}
		}


	}
}
