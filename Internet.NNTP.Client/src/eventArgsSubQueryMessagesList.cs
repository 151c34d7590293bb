namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for eventArgsStartPartMessagesList.
	/// </summary>
	public class eventArgsSubQueryMessagesList:eventArgs
	{
		private cSubQueryMessagesList _query;

		/// <summary>
		/// Не следует применять в других сценариях или состояниях, кроме описанных.
		/// </summary>
		/// <param name="qry"></param>
		public eventArgsSubQueryMessagesList(cSubQueryMessagesList qry):
			base()
		{
			query=qry;
		}

		/// <summary>
		/// Получает или задаёт запрос на список сообщений 
		/// </summary>
		public cSubQueryMessagesList query
		{
			get{return _query;}
			set{_query = value;}
		}

	}
}
