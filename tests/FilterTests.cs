/*
 * Drives the distiller filters, which are looked up by name. Post Filter merges full messages
 * built from overview lines into posts, and Words Filter keeps only posts that match a keyword
 * list.
 */
using System.Collections;
using System.Linq;
using Internet.NNTP.Client;
using Xunit;

public class FilterTests
{
	static cMessage Xover(int number, string subject)
	{
		// The tab-separated fields follow overview order: number, subject, poster, date, message
		// id, references, bytes and lines.
		return new cMessage(number + "\t" + subject + "\tPoster <p@x>\tMon, 14 Dec 2026 18:01:35 +0000\t<" + number + "@x>\t\t1000\t10");
	}

	[Fact]
	public void PostFilterGroupsTheFilesOfOnePost()
	{
		Hashtable overview = new Hashtable();
		foreach (cMessage msg in new[] {
			Xover(1, "abc [1/2] - \"abc.part1.rar\" yEnc (1/2)"), Xover(2, "abc [1/2] - \"abc.part1.rar\" yEnc (2/2)"),
			Xover(3, "abc [2/2] - \"abc.part2.rar\" yEnc (1/2)"), Xover(4, "abc [2/2] - \"abc.part2.rar\" yEnc (2/2)"),
			Xover(5, "just some text") })
			overview.Add(msg.id, msg);
		cGroup group = new cGroup("alt.binaries.test");
		group.move_messages(overview, false);
		ArrayList fmsgs = new ArrayList(group.full_message_table().Values);
		foreach (cFullMessage fm in fmsgs)
		{
			// Only multi-part files get a name, so the plain text message 5 stays without an
			// attachment and attachmentOnly leaves it out.
			fm.choose_id();
			// The names a scan guesses from the subjects.
			if (fm.parts > 1)
				fm.attachment_name = fm.subject.Split('"')[1];
		}
		cFilter filter = new DistillerFilterContainer().filterByName("Post Filter");
		ArrayList posts = new ArrayList();

		filter.filter(fmsgs, posts, true);
		cPost post = (cPost)Assert.Single(posts);
		Assert.Equal("abc", post.file_name);
		Assert.Equal(2u, post.parts_in);
		Assert.All(post.message_table.Values.Cast<cFullMessage>(), fm => Assert.Equal(2u, fm.parts));

		// Without attachmentOnly the text message is a post of its own.
		posts.Clear();
		filter.filter(fmsgs, posts, false);
		Assert.Equal(2, posts.Count);
	}

	[Fact]
	public void WordsFilterKeepsPostsHoldingEveryKeyword()
	{
		cPost iso = new cPost(), manual = new cPost(), other = new cPost();
		iso.subject = "Linux ISO image";
		iso.file_name = "debian";
		manual.subject = "linux manual";
		other.subject = "Debian logo";
		ArrayList found = new ArrayList();

		// The single match shows that case is ignored and that file_name counts as well as
		// subject: only iso holds both linux and debian.
		new DistillerFilterContainer().filterByName("Words Filter").filter(new ArrayList { iso, manual, other }, "linux, DEBIAN", found);
		Assert.Equal(new[] { iso }, found.Cast<cPost>());
	}
}
