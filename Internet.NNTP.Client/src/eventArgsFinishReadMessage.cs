/*
 * Event data for a finished message read, holding the cQueryReadMessage whose parameters and text
 * describe the result.
 */
namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for eventArgsFinishReadMessage.
	/// </summary>
	public class eventArgsFinishReadMessage:eventArgs
	{
		cQueryReadMessage _query;

		public eventArgsFinishReadMessage(cQueryReadMessage qry):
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
