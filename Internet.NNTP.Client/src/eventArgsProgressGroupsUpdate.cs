namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for eventArgsProgressGroupsUpdate.
	/// </summary>
	public class eventArgsProgressGroupsUpdate:eventArgs
	{
		private cGroup	_group;
		private int	_groups;

		/// <summary>
		/// groups_readed is the running count of groups processed so far, and just_readed_group is
		/// the group that was read last.
		/// </summary>
		public eventArgsProgressGroupsUpdate(int groups_readed, cGroup just_readed_group):
			base()
		{
			_group = just_readed_group;
			_groups = groups_readed;
		}

		/// <summary>
		/// Получает конференцию, информация о которой содержится в этом аргументе.
		/// </summary>
		public cGroup group
		{
			get{return _group;}
			set{_group = value;}
		}
		/// <summary>
		/// Получает количество конференций, обработанных на данный момент.
		/// </summary>
		public int groups
		{
			get{return _groups;}
			set{_groups=value;}
		}
	}
}
