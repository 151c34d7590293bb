namespace Internet.NNTP.Client
{
	public class eventArgsFinishAttachmentProbe:eventArgs
	{
		/// <summary>
		/// Сообщение (сам запрос), с которым в качестве входного аргумента вызывалась задача проверки URL
		/// </summary>
		private cMessage _article;
		/// <summary>
		/// для функций Finish_attachment_probe_query
		/// </summary>
		private string _attachment_name;
		/// <summary>
		/// Сообщение (сам запрос), с которым в качестве входного аргумента вызывалась задача проверки URL
		/// </summary>
		public cMessage article
		{
			get{return _article;}
			set{_article=value;}
		}

		/// <summary>
		/// для внутреннего использования -- оба метода (функции) Finish_attachment_probe_query
		/// </summary>
		public string attachment_name
		{
			get{return _attachment_name;}
			// string.Copy throws on null, so attachment_name cannot be set to null.
			set{_attachment_name=string.Copy(value);}
		}
	}
}
