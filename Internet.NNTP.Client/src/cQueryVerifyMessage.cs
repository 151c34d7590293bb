/*
 * Top-level message-existence check over a table keyed by message id. At construction it splits
 * the table into cQuerySubVerifyMessage batches of up to 100 ids. Each batch points back to this
 * query through creator_query and gets its own copy of the group list.
 */
using System.Collections;

namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for cQueryVerifyMessage.
	/// </summary>
	public class cQueryVerifyMessage:cQuery
	{
		private ArrayList _groups;
		private	Hashtable _message_table;

		/// <summary>
		/// Verifies the ids that are the keys of table, split into sub-queries.
		/// </summary>
		public cQueryVerifyMessage(Hashtable table, ArrayList groups_list)
		{
			// _groups must exist before the groups setter copies into it, and the table must be
			// assigned before set_subqueries walks it.
			cmd=(int)CMD_VERIFY_MESSAGE;
			_groups=new ArrayList();
			_message_table=table;
			groups=groups_list;
			set_subqueries();
		}

		public cQueryVerifyMessage(Hashtable table) : this(table, null)
		{
		}

		public Hashtable message_table
		{
			get{return _message_table;}
			set{_message_table=value;}
		}
		public ArrayList groups
		{
			get{return _groups;}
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

		/// <summary>
		/// A new batch starts whenever count is a multiple of 100, so 250 ids give batches of 100,
		/// 100 and 50; an empty table adds none. Each id keeps its original value.
		/// </summary>
		public void set_subqueries()
		{
			cQuerySubVerifyMessage qsubm=null;
			IDictionaryEnumerator _enum;
			_enum=message_table.GetEnumerator();
			if(!_enum.MoveNext())
				return;
			
			int count=0;
			do
			{
				if(count%100==0)
				{
					qsubm=new cQuerySubVerifyMessage();
					qsubm.creator_query=this;
					qsubm.groups=groups;
					subquery_list.Add(qsubm);
				}

				if(!qsubm.message_table.Contains(_enum.Key))
					qsubm.message_table.Add(_enum.Key,_enum.Value);
				count++;
			}while(_enum.MoveNext());
		}
	}
}
