using System;
using System.Xml.Serialization;
using Internet.NNTP.Client;

namespace cPostWatcher
{
	/// <summary>
	/// A post of a scan's result as the result list shows it. The post itself is not saved
	/// with the scan, only what the list shows.
	/// </summary>
	public class cPostItem
	{
		[XmlIgnore] public cPost post;
		public string subject = "";
		public string attachment = "";
		public string sender = "";
		public string email = "";
		public string servers = "";
		public string groups = "";
		public int parts;
		public long size;
		public DateTime post_time;

		public cPostItem()
		{
		}

		public cPostItem(cPost post)
		{
			this.post = post;
			subject = post.subject;
			attachment = post.file_name;
			sender = post.from_name;
			email = post.from_address;
			parts = (int)post.parts_in;
			size = post.byte_count;
			post_time = post.post_time;
		}
	}
}
