/*
 * Progress data for loading a group's messages; group_name and messages_count are read from the
 * group on each access, so they show its current state.
 */
namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for cEventArgsProgressMessagesPoolLoad.
	/// </summary>
	public class eventArgsProgressMessagesPoolLoad : eventArgs
	{
		private cGroup	_group;

		public eventArgsProgressMessagesPoolLoad(cGroup grp):
			base()
		{
			group = grp;
		}

		/// <summary>
		/// Получает группу
		/// </summary>
		public cGroup group
		{
			get{return _group;}
			set{_group = value;}
		}
		public string group_name
		{
			get{return _group.name;}
		}
		public int messages_count
		{
			get{return (int)_group.messages_count;}
		}

	}
}
