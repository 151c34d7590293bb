using System;
using System.Collections;
using System.Threading;
using Internet.NNTP.Client;
using Xunit;

/// <summary>
/// The engine against the news server of newsserver/setup.sh, at NNTP_SERVER (default 127.0.0.1:119).
/// </summary>
public class NntpEngineTests
{
	public static cServer Server(string address)
	{
		cServer server = new cServer();
		server.name = "test";
		server.netAddress = address ?? (Environment.GetEnvironmentVariable("NNTP_SERVER") ?? "127.0.0.1:119");
		server.connections = 2;
		return server;
	}

	public static void Await(ManualResetEvent done)
	{
		Assert.True(done.WaitOne(20000), "no answer from the server");
	}

	[Fact]
	public void GroupListHoldsTheTestGroups()
	{
		cServer server = Server(null);
		ManualResetEvent done = new ManualResetEvent(false);
		eventArgsFinishGroupsUpdate finish = null;
		server._event_finish_groups_update += delegate(object s, eventArgsFinishGroupsUpdate e) { finish = e; done.Set(); };
		server.updateGroups();
		Await(done);
		server.stop();
		Assert.Equal(0, finish.code);
		Assert.True(finish.new_groups.ContainsKey("alt.test"));
		Assert.True(((cGroup)finish.new_groups["alt.binaries.test"]).server_info.messages_count >= 5);
	}

	[Fact]
	public void MessageListJoinsThePartsOfAPost()
	{
		cServer server = Server(null);
		cGroup group = server.subscribe_group("alt.binaries.test");
		ManualResetEvent done = new ManualResetEvent(false);
		eventArgsFinishMessagesList finish = null;
		server._event_finish_messages_list_update += delegate(object s, eventArgsFinishMessagesList e) { finish = e; done.Set(); };
		server.updateMessageList(group, false);
		Await(done);
		server.stop();
		Assert.Equal(0, finish.code);
		cFullMessage yenc = null;
		foreach (cFullMessage message in group.full_message_table().Values)
			if (message.subject.IndexOf("\"yenc-sample.bin\" yEnc") > 0)
				yenc = message;
		Assert.Equal(3u, yenc.parts);
		Assert.True(yenc.HasAllParts());
		Assert.Equal("Sample Poster", yenc.username);
	}

	[Fact]
	public void DownloadedYencPartsDecodeToThePostedFile()
	{
		cServer server = Server(null);
		cGroup group = server.subscribe_group("alt.binaries.test");
		ManualResetEvent done = new ManualResetEvent(false);
		server._event_finish_messages_list_update += delegate(object s, eventArgsFinishMessagesList e) { done.Set(); };
		server.updateMessageList(group, false);
		Await(done);
		cFullMessage file = null;
		foreach (cFullMessage message in group.full_message_table().Values)
			if (message.subject.IndexOf("\"yenc-sample.bin\" yEnc") > 0)
				file = message;

		SortedList parts = new SortedList();
		done.Reset();
		server._event_finish_download_message += delegate(object s, eventArgsFinishDownloadMessage e)
		{
			object bytes = null;
			string name = null;
			Assert.True(new cDecoder().decode(e.query.body, ref bytes, ref name, false));
			lock (parts)
			{
				parts.Add((int)e.query.article.attachment_part, bytes);
				if (parts.Count == 3)
					done.Set();
			}
		};
		server.downloadMultipartMessage(file, null);
		Await(done);
		server.stop();
		System.IO.MemoryStream joined = new System.IO.MemoryStream();
		foreach (byte[] part in parts.Values)
			joined.Write(part, 0, part.Length);
		Assert.Equal(System.IO.File.ReadAllBytes(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../newsserver/samples/yenc-sample.bin")), joined.ToArray());
	}

	[Fact]
	public void VerifyTellsPresentFromAbsentArticles()
	{
		cServer server = Server(null);
		Hashtable ids = new Hashtable();
		ids.Add("<yenc-part1.cpw@localdomain>", null);
		ids.Add("<absent.cpw@localdomain>", null);
		ManualResetEvent done = new ManualResetEvent(false);
		server._event_verify_message_list += delegate(object s, eventArgsVerifyMessage e) { if (e.query.IsDone()) done.Set(); };
		server.addQuery(new cQueryVerifyMessage(ids));
		Await(done);
		server.stop();
		Assert.Equal(true, ids["<yenc-part1.cpw@localdomain>"]);
		Assert.Equal(false, ids["<absent.cpw@localdomain>"]);
	}

	[Fact]
	public void ReadGivesTheArticleText()
	{
		cServer server = Server(null);
		ManualResetEvent done = new ManualResetEvent(false);
		server._event_finish_read_message += delegate(object s, eventArgsFinishReadMessage e) { done.Set(); };
		cQueryReadMessage query = (cQueryReadMessage)server.addQuery(new cQueryReadMessage("<uu-part1.cpw@localdomain>", "", 0));
		Await(done);
		server.stop();
		Assert.True(query.IsDone());
		Assert.Contains("Subject: cPostWatcher sample - \"uu-sample.bin\" (1/1)", query.text.ToArray());
		Assert.Contains("begin 644 uu-sample.bin", query.text.ToArray());
	}

	[Fact]
	public void MissingGroupAndDeadPortEndInErrors()
	{
		cServer server = Server(null);
		ManualResetEvent done = new ManualResetEvent(false);
		eventArgsFinishMessagesList finish = null;
		server._event_finish_messages_list_update += delegate(object s, eventArgsFinishMessagesList e) { finish = e; done.Set(); };
		server.updateMessageList(new cGroup("alt.no.such.group"), false);
		Await(done);
		server.stop();
		Assert.True(finish.code < 0);
		Assert.True(finish.query.HasError());

		cServer dead = Server("127.0.0.1:9");
		done.Reset();
		eventArgsFinishGroupsUpdate groups = null;
		dead._event_finish_groups_update += delegate(object s, eventArgsFinishGroupsUpdate e) { groups = e; done.Set(); };
		dead.updateGroups();
		Await(done);
		dead.stop();
		Assert.True(groups.code < 0);
	}
}
