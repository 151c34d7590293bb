using System.Collections;
namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for cSubQueryMessagesList.
	/// </summary>
	public class cSubQueryMessagesList:cQuery
	{
		/// <summary>
		/// Request for one block of the listing, with start_message to stop_message as its bounds.
		/// </summary>
		protected int			_count_downloaded;
		protected int			_count_total;		
		protected string		_group_name;		// Cleared on allocation !!
		protected string		_update_keyword;

		protected int			_start_message;
		protected int			_stop_message;
		protected Hashtable		_message_table;

		/// <summary>
		/// The block from start to stop; stop -1 leaves it open at the end.
		/// </summary>
		public cSubQueryMessagesList(string group, int start, int stop)
		{
			_init();
			cmd=(int)CMD_MESSAGES_SUB_LIST;
			_group_name=group;
			_start_message=start;
			_stop_message=stop;
		}

		/// <summary>
		/// Группа, список сообщений из которой будет запрушен у сервера.
		/// </summary>
		public string group_name
		{
			get{return _group_name;}
			set{_group_name=value;}
		}
		/// <summary>
		/// Ожидаемое ключевое слово ответа сервера, которым промаркирован конец списка сообщений.
		/// </summary>
		public string update_keyword
		{
			get{return _update_keyword;}
			set{_update_keyword=value;}
		}
		/// <summary>
		/// Только для внутреннего использования! Номер сообщения, начало загрузочного блока.
		/// </summary>
		public int start_message
		{
			get{return _start_message;}
			set{_start_message=value;}
		}
		/// <summary>
		/// Только для внутреннего использования! Номер сообщения, конец загрузочного блока.
		/// </summary>
		public int stop_message
		{
			get{return _stop_message;}
			set{_stop_message=value;}
		}

		/// <summary>
		/// Список-контейнер, из которого воркхорс загружает сообщения в активную коллекцию!
		/// </summary>
		public Hashtable message_table
		{
			get {return _message_table;}
		}
		
		/// <summary>
		/// The message table is synchronized because loaded messages are put into it and later
		/// drained from it under its SyncRoot.
		/// </summary>
		protected void _init()
		{
			_update_keyword=null;
			_group_name=null;
			_message_table=Hashtable.Synchronized(new Hashtable());
		}
	}
}
