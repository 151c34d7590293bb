/*
 * Holds a read-message query's parameters: message id, group name, number and what part to fetch.
 * It also holds a list that collects the returned text.
 */
using System.Collections;

namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for cQueryReadMessage.
	/// </summary>
	public class cQueryReadMessage:cQuery
	{
		public enum Mode
		{
			Article=0,
			Header=1,
			Body=2
		}

		ArrayList _text;
		Mode _mode;
		string _id;
		string _group_name;
		int _number;

		/// <summary>
		/// _init runs first to set the command code and defaults, then id, group and number are
		/// overwritten; mode stays Article.
		/// </summary>
		public cQueryReadMessage(string message_id, string group, int message_number)
		{
			_init();
			id=message_id;
			group_name=group;
			number=message_number;
		}

		public ArrayList text
		{
			get
			{
				return _text;
			}
			set
			{
				_text=value;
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
		public string id
		{
			get
			{
				return _id;
			}
			set
			{
				_id=value;
			}
		}
		public string group_name
		{
			get
			{
				return _group_name;
			}
			set
			{
				_group_name=value;
			}
		}
		public int number
		{
			get
			{
				return _number;
			}
			set
			{
				_number=value;
			}
		}
		protected void _init()
		{
			cmd=(int)CMD_READ_MESSAGE;
			mode=Mode.Article;
			id="";
			group_name="";
			number=0;
			_text=new ArrayList();
		}

	}
}
