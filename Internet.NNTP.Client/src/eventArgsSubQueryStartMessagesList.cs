namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for eventArgsStartListMessages.
	/// </summary>
	public class eventArgsSubQueryStartMessagesList:eventArgs
	{
		private cQueryMessagesList _query;

		/// <summary>
		/// Используй этот конструктор, если ответ получен успешно (код которой обрабатывается лексическим анализатором, на сервере придуманным или же от NNTP-сервера полученным :-)
		/// </summary>
		/// <param name="qry"></param>
		public eventArgsSubQueryStartMessagesList(cQueryMessagesList qry):
			base()
		{
			query=qry;
		}

		/// <summary>
		/// Используй этот конструктор, когда следует отослать код ошибки не обрабатываемый лексическим анализатором и на сервере не придуманный (т.е. код необработанной ошибки или пользовательский код).
		/// </summary>
		/// <param name="_code"></param>
		/// <param name="_message"></param>
		/// <param name="_qry"></param>
		public eventArgsSubQueryStartMessagesList(int _code, string _message,cQueryMessagesList _qry):
			base()
		{
			code=_code; message=_message;
			query=_qry;
		}


		/// <summary>
		/// Получает или задаёт запрос на список сообщений 
		/// </summary>
		public cQueryMessagesList query
		{
			get{return _query;}
			set{_query = value;}
		}

	}
}
