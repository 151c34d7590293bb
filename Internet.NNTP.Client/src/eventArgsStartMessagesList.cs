namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for eventArgsStartMessagesListLoad.
	/// </summary>
	public class eventArgsStartMessagesList : eventArgs
	{
		private cGroup	_group;
		private int	_count_downloaded;

		/// <summary>
		/// cnt_downloaded is the number of messages already loaded when the listing starts.
		/// </summary>
		public eventArgsStartMessagesList(cGroup grp,int cnt_downloaded):
			base()
		{
			group = grp;
			count_downloaded=cnt_downloaded;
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
		/// Получает или задаёт количество уже загруженных сообщений.
		/// </summary>
		public  int count_downloaded
		{
			get{return _count_downloaded;}
			set{_count_downloaded=value;}
		}
	}
}
