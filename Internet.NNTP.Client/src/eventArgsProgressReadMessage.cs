/*
 * Progress event data for a message read, holding a reference to its cQueryReadMessage, not a
 * copy.
 */
namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for eventArgsProgressReadMessage.
	/// </summary>
	public class eventArgsProgressReadMessage:eventArgs
	{
		cQueryReadMessage _query;

		public eventArgsProgressReadMessage(cQueryReadMessage qry):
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
