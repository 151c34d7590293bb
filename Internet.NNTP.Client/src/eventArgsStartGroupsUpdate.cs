/*
 * Announces the start of a group-list update along with the previous update time. Status and
 * message are kept in this class's own fields, separate from the inherited code, and this message
 * property hides the inherited one.
 */
namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for eventArgsStartGroupsUpdate.
	/// </summary>
	public class eventArgsStartGroupsUpdate:eventArgs
	{
		private int _status;
		private string _message;
		private long  _previous_update_time;

		public eventArgsStartGroupsUpdate(long previous_update_time,int stat,string msg):
			base()
		{
			_previous_update_time=previous_update_time;
			_status=stat;
			_message=msg;
		}

		public string message
		{
			get {return _message;}
			set {_message=value;}
		}
		public int status
		{
			get {return _status;}
			set {_status=value;}
		}
		

		public long update_before_time
		{
			get {return _previous_update_time;}
			set {_previous_update_time=value;}
		}
	}
}
