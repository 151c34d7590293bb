using System;
namespace Internet.NNTP.Client
{
	/// <summary>
	/// Per-server view of one group: its article number range, count and posting flag as the server
	/// last reported them, plus the server holding it.
	/// </summary>
	public class cServerInfoForGroup
	{
		private uint _first_number;
		private uint _last_number;
		private uint _messages_count;
		private bool _post_allowed;
		
		private DateTime _time_updated;
		private cServer _server;
		
		/// <summary>
		/// Only the server reference is set here; the numbers start at zero and time_updated at
		/// DateTime.MinValue until filled from a server reply.
		/// </summary>
		public cServerInfoForGroup()
		{
			_server = null;
		}
		/// <summary>
		/// Номер первого сообщения. NNTP-response-parameters: 223 {}
		/// </summary>	
		public uint first_number
		{
			get
			{
				return _first_number;
			}
			set
			{
				_first_number=value;
			}
		}
		/// <summary>
		/// Общее количество сообщений.
		/// </summary>	
		public uint messages_count
		{
			get
			{
				return _messages_count;
			}
			set
			{
				_messages_count=value;
			}
		}
		/// <summary>
		/// Номер последнего сообщения.
		/// </summary>	
		public uint last_number
		{
			get
			{
				return _last_number;
			}
			set
			{
				_last_number=value;
			}
		}
		/// <summary>
		/// Флаг, показывающий, возможно ли постинг в группу. NNTP-response-parameters: 211 {}
		/// </summary>	
		public bool post_allowed
		{
			get
			{
				return _post_allowed;
			}
			set
			{
				_post_allowed=value;
			}
		}
		/// <summary>
		/// Время последнего обновления инфо с сервера. Операции "Update group servers list" и "Update group messages" не должны обновлять это свойство!
		/// </summary>	
		public DateTime time_updated
		{
			get
			{
				return _time_updated;
			}
			set
			{
				_time_updated=value;
			}
		}
		/// <summary>
		/// Сервер, на котором лежит эта группа
		/// </summary>	
		public cServer server
		{
			get
			{
				return _server;
			}
			set
			{
				_server=value;
			}
		}
	}
}
