/*
 * Carries one attachment-probe query: the article being probed, a FIFO of candidate servers still
 * to try, and a list of groups left to check.
 */
using System.Collections;
namespace Internet.NNTP.Client
{
	/// <summary>
	/// Summary description for cQueryAttachmentProbe.
	/// </summary>
	public class cQueryAttachmentProbe:cQuery
	{
		protected cMessage		_article;
		// Остающиеся не проверенными сервера-кандидаты
		protected Queue			_servers;
		// Остающиеся для проверки группы. (Temporary SWAP)
		protected ArrayList		_groups;
		public cQueryAttachmentProbe(cMessage msg)
		{
			_init();
			cmd=(int)CMD_ATTACHMENT_PROBE;
			_article=msg;
		}

		public cMessage article
		{
			get{return _article;}
			set{_article=value;}
		}
		public ArrayList	groups
		{
			get{return _groups;}
			set{_groups=value;}
		}
		/// <summary>
		/// Returns servers in the order they were enqueued, or null once the queue is empty.
		/// </summary>
		public object	next_server()
		{
			return _servers.Count > 0 ?_servers.Dequeue():null;
		}
		public Queue		servers
		{
			get{return _servers;}
		}
		/// <summary>
		/// Replaces the queue contents with the list's items in order; a null list leaves the queue
		/// empty.
		/// </summary>
		public void	enqueue_servers(ArrayList value)
		{
			_servers.Clear();
			if(value!=null)
			{
				for(int i=0;i<value.Count;i++)
				{
					_servers.Enqueue(value[i]);
				}
			}
		}

		protected void _init()
		{
			_article=null;
			_servers=new Queue();
			_groups=new ArrayList();
		}
	}
}
