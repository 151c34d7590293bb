namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for cQueryMessagesList.
	/// </summary>
	public class cQueryMessagesList:cQuery
	{
		/// <summary>
		/// Update, Reload and Exact are mutually exclusive, so exactly one of the Is...Mode checks
		/// is true.
		/// </summary>
		public enum Mode{Update, Reload, Exact};


		protected cGroup	_group;
		protected string	_update_keyword;
		protected int		_count_downloaded;

		protected Mode		_reload_mode;		
		/// <summary>
		/// When set, only attachment parts are kept; this fits the attachment_only filter in
		/// cGroup.move_messages.
		/// </summary>
		protected bool		_keep_attachment_only;

		public cQueryMessagesList(cGroup group, Mode mode, bool keep_attachment_only)
		{
			cmd=(int)CMD_MESSAGES_LIST;
			_group=group;
			_reload_mode=mode;
			_keep_attachment_only=keep_attachment_only;
		}

		/// <summary>
		/// Группа, в которой обновляется список сообщений.
		/// </summary>
		public cGroup group
		{
			get{return _group;}
			set{_group=value;}
		}
		/// <summary>
		/// Задаёт или возвращает запись, использованую для обновления группы.
		/// </summary>
		public string update_keyword
		{
			get{return _update_keyword;}
			set{_update_keyword=value;}
		}
		/// <summary>
		/// Режим загрузки конференции.
		/// </summary>
		public Mode	reload_mode
		{
			get{return _reload_mode;}
			set{_reload_mode=value;}
		}

		/// <summary>
		/// Для внутреннего пользования.
		/// </summary>
		public int count_downloaded
		{
			get{return _count_downloaded;}
			set{_count_downloaded=value;}
		}

		/// <summary>
		/// Игнорировать сообщения, что не содержат вложений (аттачей).
		/// </summary>
		public bool keep_attachment_only
		{
			get {return _keep_attachment_only;}
			set {_keep_attachment_only=value;}
		}
		public bool IsReloadMode()
		{
			return (_reload_mode==Mode.Reload);
		}
		public bool IsUpdateMode()
		{
			return (_reload_mode==Mode.Update);
		}
		public bool	IsExactMode()
		{
			return (_reload_mode==Mode.Exact);
		}
	}
}
