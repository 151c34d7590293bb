namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for cQueryNewsGroups.
	/// </summary>
	public class cQueryNewsGroups:cQuery
	{
		/// <summary>
		/// Time from which new groups are requested, kept as a long in GMT.
		/// </summary>
		protected long _from_time; // in GMT 

		public long from_time
		{
			get {return _from_time;}
			set {_from_time=value;}
		}
	}
}
