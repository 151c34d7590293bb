namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for eventArgsVerifyMessage.
	/// </summary>
	public class eventArgsVerifyMessage:eventArgs
	{
		cQueryVerifyMessage	_query;
		/// <summary>
		/// Конструктор используется в тех случаях, когда ответ был получен без ошибок. Код ответа при этом обрабатывается лексическим анализатором и может быть генерирован самим сервером, либо сгенерирован NNTP-сервером. Дополнительно может возвращаться самим воркхорсом; см. описание вызывающих его функций.
		/// </summary>
		/// <param name="_qry">Позаимствовать параметры запроса на проверку наличия сообщений.</param>
		public eventArgsVerifyMessage(cQueryVerifyMessage _qry):
			base()
		{
			query=_qry;
		}
		
		/// <summary>
		/// Конструктор используется в вызывающей среде, когда следует отослать код ошибки не обрабатываемый лексическим анализатором и на сервере не придуманный (т.е. код необработанной ошибки или пользовательский код).
		/// </summary>
		/// <param name="_code">Код возврата</param>
		/// <param name="_message">Сообщение, сопровождающее код возврата</param>
		/// <param name="_qry">Позаимствовать параметры запроса на проверку наличия сообщений.</param>
		public eventArgsVerifyMessage(int _code, string _message,cQueryVerifyMessage _qry):
			base()
		{
			code=_code; message=_message;
			query=_qry;
		}

		public cQueryVerifyMessage query
		{
			get {return _query;}
			set {_query=value;}
		}
	}
}
