/*
 * Reports the end of a group-list update. The status code and message go into the inherited
 * fields, along with the new and old group lists as sorted lists.
 */
using System.Collections;
namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for eventArgsFinishGroupsUpdate.
	/// </summary>
	public class eventArgsFinishGroupsUpdate:eventArgs
	{
		SortedList _new_listGroups;
		SortedList _old_listGroups;


		public eventArgsFinishGroupsUpdate(int stat,string msg,
			SortedList new_lstGroups,SortedList old_lstGroups):
			base()
		{
			base.code=stat;
			base.message=msg;
			new_groups=new_lstGroups;
			old_groups=old_lstGroups;
		}

		public SortedList new_groups
		{
			get {return _new_listGroups;}
			set {_new_listGroups=value;}
		}
		public SortedList old_groups
		{
			get {return _old_listGroups;}
			set {_old_listGroups=value;}
		}
	}
}
