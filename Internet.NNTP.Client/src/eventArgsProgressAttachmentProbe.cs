namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for eventArgsProgressAttachmentProbe.
	/// </summary>
	public class eventArgsProgressAttachmentProbe: Internet.NNTP.Client.eventArgs
	{
		// Число пробных запросов выставленных (отправленных)
		int	_count_done;
		// Число пробных запросов запланированных (в стеке - очереди)
		int _count_all;

		/// <summary>
		/// done is the number of probes already sent, all is the number queued in total.
		/// </summary>
		public eventArgsProgressAttachmentProbe(int done, int all):
			base()
		{
			count_done=done; count_all=all;
		}
		public eventArgsProgressAttachmentProbe(int _code, string _message, int done, int all):
			base()
		{
			code=_code; message=_message;
			count_done=done; count_all=all;
		}

		public int count_done
		{
			get{return _count_done;}
			set{_count_done=value;}
		}
		public int count_all
		{
			get{return _count_all;}
			set{_count_all=value;}
		}
	}
}
