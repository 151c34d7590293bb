namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for eventArgsFinishMessagesListLoad.
	/// </summary>
	public class eventArgsFinishMessagesList:eventArgs
	{
		private cQueryMessagesList	_query;


		/// <summary>
		/// Используй этот конструктор, если ответ получен успешно (код которой обрабатывается лексическим анализатором, на сервере придуманным или же от NNTP-сервера полученным :-)
		/// </summary>
		/// <param name="_qry"></param>
		public eventArgsFinishMessagesList(cQueryMessagesList _qry):
			base()
		{
			query=_qry;
		}

		/// <summary>
		/// Используй этот конструктор, когда следует отослать код ошибки не обрабатываемый лексическим анализатором и на сервере не придуманный (т.е. код необработанной ошибки или пользовательский код).
		/// </summary>
		/// <param name="_code"></param>
		/// <param name="_message"></param>
		/// <param name="_qry"></param>
		public eventArgsFinishMessagesList(int _code, string _message,cQueryMessagesList _qry):
			base()
		{
			code=_code; message=_message;
			query=_qry;
		}

		public cQueryMessagesList query
		{
			get {return _query;}
			set {_query=value;}
		}

	}
}
