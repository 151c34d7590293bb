namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for eventArgsStartMessagesListLoad.
	/// </summary>
	public class eventArgsStartMessagesPoolLoad : eventArgs
	{
		private cGroup	_group;

		/// <summary>
		/// Group whose message pool starts loading; group_name reads from it, so it must not be
		/// null.
		/// </summary>
		public eventArgsStartMessagesPoolLoad(cGroup grp):
			base()
		{
			group = grp;
		}

		/// <summary>
		/// Получает или задаёт группу
		/// </summary>
		public cGroup group
		{
			get{return _group;}
			set{_group = value;}
		}
		/// <summary>
		/// Получает имя группы, список сообщений из которой загружается.
		/// </summary>
		public string group_name
		{
			get{return _group.name;}
		}
	}
}
