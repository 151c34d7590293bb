namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for eventArgsFinishMessagesListLoad.
	/// </summary>
	public class eventArgsFinishMessagesPoolLoad:eventArgs
	{
		private cGroup _group;

		/// <summary>
		/// group_name and messages_count read through the group, so it must not be null when they
		/// are used.
		/// </summary>
		public eventArgsFinishMessagesPoolLoad(cGroup grp):
			base()
		{
			group=grp;
		}
		/// <summary>
		/// Получает группу, список сообщений из которой загружен.
		/// </summary>
		public cGroup group
		{
			get{return _group;}
			set{_group = value;}
		}
		/// <summary>
		/// Получает имя группы, список сообщений из которой загружен.
		/// </summary>
		public string group_name
		{
			get{return _group.name;}
		}
		public int messages_count
		{
			get {return (int)_group.messages_count;}
		}
	}
}
