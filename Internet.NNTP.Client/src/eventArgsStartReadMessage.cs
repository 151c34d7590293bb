/*
 * Event data raised when a message read starts, holding the cQueryReadMessage describing what is
 * to be read.
 */
namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for eventArgsReadMessage.
	/// </summary>
	public class eventArgsStartReadMessage:eventArgs
	{
		cQueryReadMessage _query;

		public eventArgsStartReadMessage(cQueryReadMessage qry):
			base()
		{
			query=qry;
		}
		public cQueryReadMessage query
		{
			get
			{
				return _query;
			}
			set
			{
				_query=value;
			}
		}
	}

}
