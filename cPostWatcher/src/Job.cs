/*
 * Defines a job request record and a base Job class. JobRequest pairs a Job with a status number
 * and three timestamps. The status starts as a request value from job_type_enum and later holds a
 * final value from job_status_enum. Job holds a name, a paused flag, a server list cloned from
 * Globals.servers and a DataUpdatedEvent. Its abort, pause and resume forward the call to every
 * server in that list. IsBusy, IsCompleted, cleanup and Copy are virtual, so subclasses can
 * replace them. cleanup waits for the worker thread in _thread unless it is called from that
 * thread.
 */
using System;
using System.Collections;

namespace cPostWatcher
{

	/// <summary>
	/// Запрос на выполнение задания.
	/// </summary>
	  public class JobRequest
	{
		/// <summary>
		/// Holds the request value given to the constructor until it is replaced by a final status.
		/// </summary>
		int                 _status;
		Job                 _job;

		DateTime            _time_created;
		DateTime            _time_started;
		DateTime            _time_done;

		/// <summary>
		/// Request numbers that add_job takes: the job's Request state.
		/// </summary>
		public static class job_type_enum
		{
			/// <summary>
			/// These are cast from the PostWatch and MessageWatch State enums, so they follow any
			/// change to those enums.
			/// </summary>
			public const int post_all_get = (int)PostWatch.State.RequestDownload;
			public const int message_all_read = (int)MessageWatch.State.RequestReadMessage;
		}

		/// <summary>
		/// Final status numbers of a post watch and of a message read; a scan's are its own
		/// Scan.State values. The job list reads them per job type.
		/// </summary>
		public static class job_status_enum
		{
			public const int finished_OK = (int)PostWatch.State.Success;
			public const int finished_error = (int)PostWatch.State.Error;
			public const int finished_aborted = (int)PostWatch.State.Aborted;
			public const int message_read_OK = (int)MessageWatch.State.Success;
			public const int message_read_error = (int)MessageWatch.State.Error;
			public const int message_read_aborted = (int)MessageWatch.State.Aborted;
		}


		#region Конструкторы

		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		public          JobRequest              ()
		{
			// Only the creation time is set here; job stays null and status stays 0.
			time_created = DateTime.Now;
		}

		/// <summary>
		/// Конструктор объекта с указанием задания
		/// </summary>
		public          JobRequest              ( Job jb, int rqst )
		{
			time_created = DateTime.Now;
			job = jb;
			// The status begins as the request value, for example job_type_enum.post_all_get.
			status = rqst;
		}
	
		#endregion
	
		#region Свойства

		/// <summary>
		/// состояние задания
		/// </summary>
		public          int         status          {                                       get {return _status;}                                   
                                                        set {_status = value;}         
                                                    }

		/// <summary>
		/// Описание задания 
		/// </summary>
		public          Job         job             {                                       get {return _job;}                                      
                                                        set {_job = value;}            
                                                    }

		public DateTime time_created 
		{
			get 
			{
				return _time_created;
			}
			set
			{
				_time_created = value;
			}
		}

		public DateTime time_started 
		{
			get 
			{
				return _time_started;
			}
			set
			{
				_time_started = value;
			}
		}

		public DateTime time_done 
		{
			get 
			{
				return _time_done;
			}
			set
			{
				_time_done = value;
			}
		}

		#endregion
	}


	public class Job
	{
		#region Поля

		protected           string                      m_name;                       // Имя задания высвечивается при загрузке

		#endregion

		#region Методы event DataUpdated

		/// <summary>
		/// A handler that throws is logged to Trace instead of reaching the caller. Handlers later
		/// in the multicast list after the throwing one are not called.
		/// </summary>
		protected void invoke_updated_event(EventArgs args)
		{
			try
			{
				if(_data_updated!=null)
				{
					_data_updated(this,args);
				}
			}
			catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Job.invoke_updated_event: Exception in external Event Handler : "+e.Message + " Stack " +e.StackTrace.ToString());
			}
		}

		/// <summary>
		/// Removes every subscriber at once.
		/// </summary>
		public void clear_update_event()
		{
			_data_updated = null;
		}

	    private            JobDataUpdatedHandler                  _data_updated;

		public event       JobDataUpdatedHandler                  DataUpdatedEvent
		{
			
			// Synchronized on an instance accessor locks the Job object, so concurrent add and
			// remove calls on one Job run one at a time.
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]          
				add  
			{
				_data_updated += value;
			}
		                                                                 
		    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]    
				remove
			{
				_data_updated -= value;
			}
	                           
		}


		#endregion	

		#region Свойства

		public string name            {       get{ return m_name;   }                 set{ m_name = value;              }}


		[System.Xml.Serialization.XmlIgnoreAttribute] 
		  public virtual 
		  SortedList            servers         {   get { return _servers;      }       set { _servers = value; }   }
		private SortedList    _servers;       // задание представляет собой список серверов, которые должны в данный момент заниматься загрузкой

		public bool             paused          {   get { return _paused;       }       set { _paused = value; }    }
		protected bool   _paused;               // задание находится в паузе

		[System.Xml.Serialization.XmlIgnoreAttribute]
		public Job original            {   get { return _original;     }       set {   _original = value;   }   }
		/// <summary>
		/// Set by the copy constructor and by Copy; it is null for a job made with the default
		/// constructor.
		/// </summary>
		protected Job   _original;              // если объект является копией, здесь будет указатель на оригинал

		protected System.Threading.Thread     _thread;
		/// <summary>
		/// Each constructor and Copy create a fresh, unsignaled AutoResetEvent.
		/// </summary>
		protected System.Threading.AutoResetEvent    _done_event;

		DateTime  _time_started;
		DateTime  _time_done;

		#endregion

		#region Конструкторы

		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		public Job()
		{
			_done_event = new System.Threading.AutoResetEvent(false);
			// Because the list is cloned, later changes to the global list's entries do not change
			// this job's list; the cServer objects themselves are shared.
			_servers = (SortedList)Globals.servers.Clone();
		}

		/// <summary>
		/// Конструктор объекта с указанием параметров 
		/// </summary>
		public Job(Job original_job)
		{

			original = original_job;
			_done_event = new System.Threading.AutoResetEvent(false);
			_servers = new SortedList();

			name = original_job.name;
			// The original's list assigned here is replaced a few lines below by a fresh clone of
			// Globals.servers, so the copy ends up with the global servers.
			servers =  original_job.servers;
			paused =  original_job.paused;

			_servers = (SortedList)Globals.servers.Clone();

		}

		#endregion

		#region Быстрые функции работы


		public DateTime time_started 
		{
			get 
			{
				return _time_started;
			}
			set
			{
				_time_started = value;
			}
		}

		public DateTime time_done 
		{
			get 
			{
				return _time_done;
			}
			set
			{
				_time_done = value;
			}
		}

		public virtual 
		  void  abort   ()
		{
			// Servers are visited in key order. Every value must be a cServer, or the cast throws
			// InvalidCastException.
			for(int loop1=0; loop1 < _servers.Count; loop1++)
			{
				((Internet.NNTP.Client.cServer)_servers.GetByIndex(loop1)).abort(false , 0);
			}
		}

		public virtual 
		  void  pause   ()
		{
			for(int loop1=0; loop1 < _servers.Count; loop1++)
			{
				((Internet.NNTP.Client.cServer)_servers.GetByIndex(loop1)).pause(false , 0);
			}
		}

		public virtual 
		void  resume   ()
		{
			for(int loop1=0; loop1 < _servers.Count; loop1++)
			{
				((Internet.NNTP.Client.cServer)_servers.GetByIndex(loop1)).resume();
			}
		}

		public virtual 
		  bool  IsBusy()
		{
			// The base class always reports busy.
			return true;
		}

		public virtual 
		  bool  IsCompleted()
		{
			// The base class always reports completed.
			return true;
		}


		public virtual 
		  void  cleanup()
		{
			// The queue's next job waits for the worker's last steps (its servers shut down).
			if(_thread != null && _thread != System.Threading.Thread.CurrentThread)
				_thread.Join();

		}

		public virtual 
		  Job    Copy   ()
		{
			// new Job() first clones the global list, but that clone is then replaced: the result
			// shares this job's SortedList instance, so adding or removing a server affects both
			// jobs.
			Job result = new Job();

			result.original = this;
			result._done_event = new System.Threading.AutoResetEvent(false);
			result._servers = _servers;
			result.name = name;
			result.servers = servers;
			result.paused = paused;

		
			return result;
		}




		#endregion

	}

}
