/*
 * One batch of a message-existence check: a table mapping ids to a found flag, and the groups to
 * search.
 */
using System.Collections;

namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for cQuerySubVerifyMessage.
	/// </summary>
	public class cQuerySubVerifyMessage:cQuery
	{
		Hashtable _message_table;
		ArrayList _groups;

		public cQuerySubVerifyMessage()
		{
			cmd=(int)CMD_SUB_VERIFY_MESSAGE;
			_message_table=new Hashtable();
			_groups=new ArrayList();
		}

		public Hashtable message_table
		{
			get{return _message_table;}
			set{_message_table=value;}
		}
		public ArrayList groups
		{
			get{return _groups;}
			// Copies the items into the existing list instead of keeping the caller's list; null
			// is ignored and the previous contents remain.
			set
			{
				if(value!=null)
				{
					_groups.Clear();
					for(int i=0;i<value.Count;i++)
						_groups.Add(value[i]);
				}
			}
		}

		public int count
		{
			get
			{
				return _message_table.Count;
			}
		}
		public int found_count
		{
			get
			{
				return get_count_value(true);
			}
		}
		public int not_found_count
		{
			get
			{
				return get_count_value(false);
			}
		}
		/// <summary>
		/// Counts entries whose value equals the flag; null values count as neither, e.g. {a:true,
		/// b:false, c:null} gives count 3, found 1, not found 1.
		/// </summary>
		public int get_count_value(bool value)
		{
			int _count=0;
			IDictionaryEnumerator _enum = _message_table.GetEnumerator();
			if(!_enum.MoveNext())
				return _count;
			do
			{
				if(_enum.Value!=null)
				{
					if((bool)_enum.Value==value)
						_count++;
				}
			}while(_enum.MoveNext());
			return _count;
		}
	}
}
