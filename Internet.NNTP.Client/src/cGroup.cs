/*
 * Holds one newsgroup's client-side state. It keeps two synchronized tables: one of message
 * identifiers, and one of multi-part messages grouped by subject. It also keeps the number range
 * those identifiers cover, the server's figures for the group, and a native flag word of
 * load-status bits. Incoming messages are merged through either move_messages overload.
 * set_first_last_number recomputes the range, and remove_old_messages trims identifiers to the
 * server's range and then prunes the subject table to match. Both constructors run _init first,
 * because every other member depends on what it creates.
 */
using System;
using System.Collections;

namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for cGroup.
	/// </summary>
	public partial class cGroup
	{
		private cServerInfoForGroup	_server_info;
		/// <summary>
		/// Keyed by cMessageID.id with the cMessageID as value; replaced by a new
		/// Hashtable.Synchronized table in clear.
		/// </summary>
		private Hashtable _message_table;
		/// <summary>
		/// Keyed by subject, each value a cFullMessage gathering the parts with that subject;
		/// remove_old_messages drops entries whose ids have all left _message_table.
		/// </summary>
		private Hashtable _fmsg_table;
		private string _name;
		private DateTime _time_messages_table;

		private DateTime _time_full_update;
		
		private uint _first_number;
		private uint _last_number;
		
		private bool _active;
		private Mode _mode;

		/// <summary>
		/// Status bits are read and written only through Module.FlagIsSet, FlagSet and FlagClean; the Status values
		/// are distinct bit masks so one flag word holds all three.
		/// </summary>
		private unsafe cFlag* _flag;
		/// <summary>
		/// Each value is a single distinct bit, so setting or clearing one never changes another.
		/// </summary>
		public enum Status
		{
			CacheLoaded=0x0001,
			NetLoaded=0x0002,
			NetLoading=0x0004
		}
		public enum Mode
		{
			Post=0x00000001,
			Message=0x00000002
		}



		public string name
		{
			get
			{
				return _name;
			}
			set
			{
				_name=value;
			}
		}
		public DateTime messages_timestamp
		{
			get
			{
				return _time_messages_table;
			}
			set
			{
				_time_messages_table=value;
			}
		}
		/// <summary>
		/// Время последнего полного обновления списка сообщений 
		/// </summary>	
		public DateTime time_full_update
		{
			get
			{
				return _time_full_update;
			}
			set
			{
				_time_full_update=value;
			}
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
		/// Номер последнего сообщения. NNTP-response-parameters: 223 {{}}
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
		/// Подсчитанное количество файлов в конференции.
		/// </summary>
		public uint files_count
		{
			// Counts subject entries, not parts: three parts under one subject count once.
			get
			{
				return (uint) _fmsg_table.Count;
			}
		}
		public uint messages_count
		{
			get
			{
				return (uint) _message_table.Count;
			}
		}
		public bool active
		{
			get
			{
				return _active;
			}
			set
			{
				_active=value;
			}
		}
		public Mode mode
		{
			get
			{
				return _mode;
			}
			set
			{
				_mode=value;
			}
		}
		
		public bool IsPostMode()
		{
			return (_mode == Mode.Post);
		}
		/// <summary>
		///  информация с сервера о группе
		/// </summary>
		/// <value></value>
		public cServerInfoForGroup server_info
		{
			get
			{
				return _server_info;
			}
			set
			{
				_server_info=value;
			}
		}

		/// <summary>
		/// Перерасчёт first_number и last_number на основе message_table()
		/// </summary>
		public void	set_first_last_number()
		{
			// One pass tracks the minimum and maximum number, e.g. numbers 7, 3, 12 give first 3
			// and last 12; an empty table sets both to 0 and null values are skipped.
			cMessageID mid;
			IDictionaryEnumerator message_en = _message_table.GetEnumerator();
			if(!message_en.MoveNext())
			{
				first_number = 0;
				last_number = 0;
			}
			else
			{
				// Initialize
				mid = (cMessageID) message_en.Value;
				if(mid!=null)
				{
					first_number = (uint) mid.number;
					last_number = (uint) mid.number;
				}
				while (message_en.MoveNext())
				{
					mid = (cMessageID) message_en.Value;
					if(mid!=null)
					{
						if(first_number > mid.number)
						{
							first_number = (uint)mid.number;
						}
						if(last_number<mid.number)
						{
							last_number = (uint)mid.number;
						}
					}
				}
			}
		}

		public Hashtable	full_message_table()
		{
			return _fmsg_table;
		}

		/// <summary>
		/// A subject already present keeps its existing cFullMessage and the incoming one is not
		/// stored, but every id in the incoming message's table is still added unless already
		/// there; the range is recomputed afterwards.
		/// </summary>
		public void move_messages(cFullMessage[] array)
		{
			cFullMessage msg;

			for(int i=0; i<array.Length;i++)
			{
				msg=array[i];
				if ( !full_message_table().ContainsKey(msg.subject) )
				{
					full_message_table().Add(msg.subject, msg);
				}
				IDictionaryEnumerator mid_enum = msg.message_table().GetEnumerator();
				if (mid_enum.MoveNext())
				{
					cMessageID mid;
					do
					{
						mid=(cMessageID)mid_enum.Value;
						if(!_message_table.ContainsKey(mid.id))
							_message_table.Add(mid.id,mid);
					}while(mid_enum.MoveNext());
				}
			}
			set_first_last_number();
		}

		/// <summary>
		/// Drains a table of parsed parts into the group, locked on its SyncRoot from copy to
		/// clear. With attachment_only, parts whose IsAttachmentPart is false are skipped but still
		/// cleared from the source. A kept part joins the cFullMessage for its lite_subject, or
		/// starts one tagged with the group name. first_number and last_number are not recomputed
		/// here.
		/// </summary>
		public void move_messages(Hashtable _messagetable, bool attachment_only)
		{
			cFullMessage s;
			cMessageID mid;
			if ( _messagetable != null && _messagetable.Count > 0 ) 
			{
				lock(_messagetable.SyncRoot)
				{
					cMessage[] messages = new cMessage[_messagetable.Count];
					_messagetable.Values.CopyTo(messages,0);
					for(int i=0;i<messages.Length;i++)
					{
						if(attachment_only && !messages[i].IsAttachmentPart())
							continue;
						mid=messages[i].message_ident;
						if( !_message_table.ContainsKey(mid.id) )
						{
							_message_table.Add(mid.id, mid);
						}
						s=(cFullMessage)full_message_table()[messages[i].lite_subject];
						if(s!=null)
							s.add(messages[i]);
						else
							full_message_table().Add(messages[i].lite_subject, new cFullMessage(messages[i], name));

					}
					_messagetable.Clear();
				}
			}
		}
		/// <summary>
		/// таблица всех сообщений группы
		/// </summary>
		public Hashtable message_table()
		{
			return _message_table;
		}
		/// <summary>
		/// Истина, если сообщения этой группы загружены и отсортированы (нетривиально для очень больших конференций).
		/// </summary>
		public unsafe bool IsCacheLoaded()
		{
			return Module.FlagIsSet(_flag, (uint) Status.CacheLoaded);
		}
		
		/// <summary>
		/// Each Set method touches only its own Status bit, so CacheLoaded, NetLoaded and
		/// NetLoading can be on together.
		/// </summary>
		public unsafe void SetCacheLoaded(bool value)
		{
			if (value)
			{
				Module.FlagSet(_flag, (uint) Status.CacheLoaded, 0u);
			}
			else
			{
				Module.FlagClean(_flag, (uint) Status.CacheLoaded);
			}
		}
		
		public unsafe bool IsNetLoaded()
		{
			return Module.FlagIsSet(_flag, (uint) Status.NetLoaded);
		}
		
		public unsafe void SetNetLoaded(bool value)
		{
			if (value)
			{
				Module.FlagSet(_flag, (uint) Status.NetLoaded, 0u);
			}
			else
			{
				Module.FlagClean(_flag, (uint) Status.NetLoaded);
			}
		}
		/// <summary>
		/// Истина, если идёт загрузка данных с сети.
		/// </summary>
		public unsafe bool IsUpdating()
		{
			return Module.FlagIsSet(_flag, (uint) Status.NetLoading);
		}
		
		public unsafe void SetUpdating(bool value)
		{
			if (value)
			{
				Module.FlagSet(_flag, (uint) Status.NetLoading, 0u);
			}
			else
			{
				Module.FlagClean(_flag, (uint) Status.NetLoading);
			}
		}

		public override string ToString()
		{
			return name;
		}
		
		/// <summary>
		/// Возвращает количество удалённых сообщений
		/// </summary>
		public int remove_old_messages()
		{
			int start_count=message_table().Count;
			
			cMessageID[] cold = new cMessageID[message_table().Count];
			message_table().Values.CopyTo(cold,0);
			
			if(server_info.first_number<=server_info.last_number)
			{
				for(int i=0;i<cold.Length;i++)
				{
					if(cold[i].number>=server_info.first_number && cold[i].number<=server_info.last_number)
					{
						if(cold[i].number<first_number)
						{
							first_number = (uint)cold[i].number;
						}
						else if(cold[i].number>last_number)
						{
							last_number = (uint)cold[i].number;
						}
					}
					else
					{
						message_table().Remove(cold[i].id);
					}
				}
			}
			else
			{
				for(int i=0;i<cold.Length;i++)
				{
					if(cold[i].number<server_info.first_number && cold[i].number>server_info.last_number)
					{
						message_table().Remove(cold[i].id);
					}
					else if(cold[i].number<first_number)
					{
						first_number=(uint)cold[i].number;
					}
					else if(cold[i].number>last_number)
					{
						last_number=(uint)cold[i].number;
					}
				}
			}

			// Clones are walked because entries are removed from the subject table and each
			// cFullMessage table during the loop; a subject left with no parts is dropped.
			IDictionaryEnumerator file_enum = ((Hashtable) _fmsg_table.Clone()).GetEnumerator();
			if (file_enum.MoveNext())
			{
				do
				{
					cFullMessage s = (cFullMessage) file_enum.Value;
					IDictionaryEnumerator mid_enum = ((Hashtable) s.message_table().Clone()).GetEnumerator();
					if (mid_enum.MoveNext())
					{
						do
						{
							object obj = ((cMessageID) mid_enum.Value).id;
							if (!_message_table.ContainsKey(obj))
							{
								s.message_table().Remove(obj);
							}
						}while (mid_enum.MoveNext());
					}
					if (s.message_table().Count <= 0)
					{
						_fmsg_table.Remove(file_enum.Key);
					}
				}while (file_enum.MoveNext());
			}
			return (start_count-message_table().Count);
		}
		/// <summary>
		/// The old tables are emptied and then replaced, so a reference taken earlier from
		/// message_table() or full_message_table() stays empty and no longer follows the group.
		/// </summary>
		public void	clear()
		{
			_message_table.Clear();
			_message_table=Hashtable.Synchronized(new Hashtable());

			_fmsg_table.Clear();
			_fmsg_table=Hashtable.Synchronized(new Hashtable());
		}
		/// <summary>
		/// Null is answered false here because Hashtable.ContainsKey throws ArgumentNullException
		/// on a null key.
		/// </summary>
		public bool IsMessageInGroup(string msg_id)
		{
			bool ret;
			if (msg_id != null)
			{
				ret = _message_table.ContainsKey(msg_id);
			}
			else
			{
				ret = false;
			}
			return ret;
		}

		/// <summary>
		/// The flag word comes from Module.OperatorNew and is zeroed so no Status bit starts set;
		/// mode defaults to Post.
		/// </summary>
		private unsafe void _init()
		{
			_server_info = new cServerInfoForGroup();
			_message_table = Hashtable.Synchronized(new Hashtable());
			_fmsg_table = Hashtable.Synchronized(new Hashtable());
			_flag = (cFlag*)Module.OperatorNew((uint)sizeof(cFlag));
			Module.FlagSetValue(_flag, 0u);
			_mode = Mode.Post;
		}

		/// <summary>
		/// Takes a line of the server's group list, "name last first posting", or a bare name.
		/// </summary>
		public void parse_server_info(string line)
		{
			// For example, "alt.test 120 100 y" gives last 120, first 100, messages_count 21 and
			// post_allowed true. Fewer than four words set only the name, and a blank line throws
			// IndexOutOfRangeException at words[0].
			string[] words = line.Trim().Split(new char[] {' ', '\t'}, StringSplitOptions.RemoveEmptyEntries);
			name = words[0];
			if (words.Length < 4)
				return;
			_server_info.last_number = uint.Parse(words[1]);
			_server_info.first_number = uint.Parse(words[2]);
			// The count is 0 when last is below first, which keeps the unsigned subtraction from
			// wrapping.
			_server_info.messages_count = _server_info.last_number >= _server_info.first_number ?
				_server_info.last_number - _server_info.first_number + 1 : 0;
			_server_info.post_allowed = words[3] == "y";
		}

		/// <summary>
		/// _init must run first because parse_server_info writes into the cServerInfoForGroup it
		/// creates.
		/// </summary>
		public cGroup(string stringFromServer):
			base()
		{
			_init();
			parse_server_info(stringFromServer);
		}
		
		// Создание группы при помощи явных конструкторов
		public cGroup():
			base()
		{
			_init();
		}
	}
}
