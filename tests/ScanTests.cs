/*
 * Runs Scan jobs against the live news server and checks what they save and load. NewScan
 * registers the single test server in Globals.servers and builds a server-and-group tree with
 * every node checked. Run copies the scan, waits for an event at or past FinishJob and requires
 * that event to be exactly FinishJob. Results are read back from pool and config to show that net
 * updates, cached loads and result-only loads agree, and that the scan's filter settings narrow
 * the cached results.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using BririVik;
using cPostWatcher;
using Internet.NNTP.Client;
using Xunit;

/// <summary>
/// The scan jobs of the main window against the news server of newsserver/setup.sh.
/// </summary>
[Collection("current folder")]
public class ScanTests
{
	// A scan as the Scans dialog saves it: the test server (the only one known) with its groups, all checked.
	internal static Scan NewScan(string name, params string[] groups)
	{
		return NewScan(name, 2, groups);
	}

	static Scan NewScan(string name, int connections, params string[] groups)
	{
		cServer server = NntpEngineTests.Server(null, connections);
		// Clearing first leaves this server as the only one known, so a job reaches no other
		// server.
		Globals.servers.Clear();
		Globals.servers.Add(server.name, server);
		Scan scan = new Scan();
		scan.name = name;
		// The second argument true becomes the node's tag, the checked state that the job file
		// saves and loads.
		cSortedTreeNode node = new cSortedTreeNode(server.name, true);
		scan.root.items().Add(server.name, node);
		foreach (string group in groups)
			node.items().Add(group, new cSortedTreeNode(group, true));
		return scan;
	}

	// Runs a job on a copy of the scan, as add_job and start_next_job do, until the event that ends it.
	static Scan Run(Scan scan, Func<Scan, bool> start)
	{
		// The handler goes on the copy only, so the same scan can be passed to Run again without
		// handlers piling up.
		Scan job = (Scan)scan.Copy();
		ManualResetEvent done = new ManualResetEvent(false);
		JobEventArg.State end = JobEventArg.State.StartedJob;
		// Every state at or past FinishJob ends the wait, so a failure state also releases it and
		// then fails the equality check below.
		job.job_event += delegate(object s, JobEventArg e) { if (e.state >= JobEventArg.State.FinishJob) { end = e.state; done.Set(); } };
		Assert.True(start(job));
		NntpEngineTests.Await(done);
		Assert.Equal(JobEventArg.State.FinishJob, end);
		return job;
	}

	static cPostItem Item(Scan job, string word)
	{
		// Returns null when no item's subject contains the word; the NotNull assertions rely on
		// that.
		return Array.Find(job.items, item => item.subject.Contains(word));
	}

	[Fact]
	public void GroupListOfAServerComesBackAtTheNextStart()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			cServer server = NntpEngineTests.Server(null);
			ManualResetEvent done = new ManualResetEvent(false);
			server._event_finish_groups_update += delegate(object s, eventArgsFinishGroupsUpdate e)
			{
				// The handler copies the new groups into the server's table itself, and the list
				// saved below is that table.
				foreach (cGroup group in e.new_groups.Values)
					server.groups_table().Add(group.name, group);
				done.Set();
			};
			server.updateGroups();
			NntpEngineTests.Await(done);
			server.stop();
			// Saved as the Scans dialog saves it after an update, read as it reads it when opened.
			GroupList list = new GroupList();
			list.table = server.groups_table();
			list.Save("config/" + server.name + ".groups.list");

			cServer next = NntpEngineTests.Server(null);
			Assert.NotNull(GroupList.Load(next));
			// A message count of at least 5 shows the group's server info came back with it, not
			// only its name.
			Assert.True(((cGroup)next.groups_table()["alt.binaries.test"]).server_info.messages_count >= 5);
			Assert.True(next.groups_table().ContainsKey("alt.test"));
		});
	}

	[Fact]
	public void ScanComesBackFromItsJobFileWithItsChecks()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			Scan scan = NewScan("binaries", "alt.binaries.test", "alt.test");
			scan.attachment_control = Scan.AttachmentControl.Smart;
			scan.keep_attachment_only = true;
			scan.filter_keywords = "sample";
			scan.filter_parts_max = 5;
			scan.filter_size_min = 1000;
			// A group unchecked in the scan tree.
			((cSortedTreeNode)((cSortedTreeNode)scan.root.items()["test"]).items()["alt.test"]).tag = false;
			// Nodes are looked up by server name and then group name; a tag of false is what an
			// unticked box saves.
			scan.Save();

			Scan back = Scan.Load("config/binaries.job");
			Assert.Equal(Scan.AttachmentControl.Smart, back.attachment_control);
			Assert.True(back.keep_attachment_only);
			Assert.Equal("sample", back.filter_keywords);
			// Limits the scan did not set come back as zero.
			Assert.Equal(new long[] { 0, 5, 1000, 0 }, new[] { back.filter_parts_min, back.filter_parts_max, back.filter_size_min, back.filter_size_max });
			cSortedTreeNode server = (cSortedTreeNode)back.root.items()["test"];
			Assert.True((bool)server.tag);
			Assert.True((bool)((cSortedTreeNode)server.items()["alt.binaries.test"]).tag);
			Assert.False((bool)((cSortedTreeNode)server.items()["alt.test"]).tag);
		});
	}

	[Fact]
	public void NewMessagesListTheYencPostAsOneResultWithItsThreeParts()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			Scan job = Run(NewScan("binaries", "alt.binaries.test"), s => s.net_update());

			// The yEnc file's three articles must merge into one item with all parts present.
			Assert.Equal(1, Array.FindAll(job.items, item => item.subject.Contains("yenc-sample.bin")).Length);
			cFullMessage file = null;
			foreach (cFullMessage message in Item(job, "yenc-sample.bin").post.message_table.Values)
				file = message;
			Assert.Equal("yenc-sample.bin", file.attachment_name);
			Assert.Equal(3u, file.parts);
			Assert.True(file.HasAllParts());
			Assert.NotNull(Item(job, "uu-sample.bin"));
			Assert.NotNull(Item(job, "b64-sample.bin"));
			// A net update leaves a cache file for each server and group, and a result file for
			// the scan, in pool.
			Assert.True(File.Exists("pool/test@alt.binaries.test.result"));
			Scan result = Scan.Load("pool/binaries.result");
			Assert.Equal(3, result.items.Length);
			Assert.Equal(job.update_time, result.update_time);

			// Again on one connection, with every article of the group held from the last time.
			Scan one = NewScan("binaries", 1, "alt.binaries.test");
			Assert.Equal(3, Run(one, s => s.net_update()).items.Length);
			Assert.Equal(3, Run(one, s => s.net_update()).items.Length);
		});
	}

	[Fact]
	public void PausedOnlineAttachmentCheckWaitsForResume()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			Scan scan = NewScan("binaries", "alt.binaries.test");
			scan.attachment_control = Scan.AttachmentControl.Online;
			Scan job = (Scan)scan.Copy();
			ManualResetEvent done = new ManualResetEvent(false);
			JobEventArg.State end = JobEventArg.State.StartedJob;
			job.job_event += delegate(object s, JobEventArg e)
			{
				// Paused as the headers are assembled, before the check queues its probes.
				if (e.state == JobEventArg.State.FinishAssemblingMessages) job.pause();
				if (e.state >= JobEventArg.State.FinishJob) { end = e.state; done.Set(); }
			};
			Assert.True(job.net_update());
			// No end within 35 seconds and no result file show that the pause held the online
			// check.
			Assert.False(done.WaitOne(35000), "the paused job ended");
			Assert.False(File.Exists("pool/binaries.result"));
			job.resume();
			NntpEngineTests.Await(done);
			Assert.Equal(JobEventArg.State.FinishJob, end);
			Assert.Equal(3, Scan.Load("pool/binaries.result").items.Length);
		});
	}

	[Fact]
	public void AllCachedAndResultOnlyGiveTheSamePosts()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			Scan scan = NewScan("binaries", "alt.binaries.test");
			Assert.Equal(3, Run(scan, s => s.net_reload()).items.Length);
			// Cached Messages read pool/ only: a server that answers no more does not matter.
			((cServer)Globals.servers["test"]).netAddress = NntpEngineTests.DeadAddress;
			Assert.Equal(3, Run(scan, s => s.full_load()).items.Length);
			// lite_load returns without a job run and must give the same three items.
			Assert.True(scan.lite_load());
			Assert.Equal(3, scan.items.Length);
		});
	}

	[Fact]
	public void ScanSettingsFilterTheResults()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			Scan scan = NewScan("all", "alt.test", "alt.binaries.test");
			// Seven items across both groups when unfiltered; each cached load applies the current
			// settings, so the counts fall as limits add up: keyword weekly 2, attachments only 3,
			// at least 2500 bytes 2, at least two parts 0.
			Assert.Equal(7, Run(scan, s => s.net_reload()).items.Length);
			Func<int> cached = () => Run(scan, s => s.full_load()).items.Length;
			scan.filter_keywords = "weekly";
			Assert.Equal(2, cached());
			scan.filter_keywords = "";
			scan.keep_attachment_only = true;
			Assert.Equal(3, cached());
			scan.filter_size_min = 2500;
			Assert.Equal(2, cached());
			scan.filter_parts_min = 2;
			Assert.Equal(0, cached());
		});
	}

	[Fact]
	public void ViewMessageReadsTheArticleOfAResult()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			Scan job = Run(NewScan("binaries", "alt.binaries.test"), s => s.net_update());
			// As View Message of the result list starts it; the Message tab lists the lines.
			MessageWatch read = new MessageWatch();
			// The reader gets the result's post and the server table, then reports Success with
			// the article's lines in tag.
			read.choose_message(Item(job, "uu-sample.bin").post);
			read.servers = Globals.servers;
			ManualResetEvent done = new ManualResetEvent(false);
			ArrayList lines = null;
			read.read_event += delegate(object s, readMessageEventArg e)
			{
				if (e.state == readMessageEventArg.State.Success) { lines = (ArrayList)e.tag; done.Set(); }
			};
			Assert.True(read.start_read_message());
			NntpEngineTests.Await(done);
			Assert.Contains("begin 644 uu-sample.bin", lines.ToArray());

			// Two reads queued on one connection: each ends with its own article.
			cServer server = NntpEngineTests.Server(null, 1);
			Globals.servers.Clear();
			Globals.servers.Add(server.name, server);
			MessageWatch first = new MessageWatch(), second = new MessageWatch();
			first.choose_message(Item(job, "uu-sample.bin").post);
			second.choose_message(Item(job, "b64-sample.bin").post);
			readMessageEventArg.State[] ends = new readMessageEventArg.State[2];
			CountdownEvent both = new CountdownEvent(2);
			first.read_event += delegate(object s, readMessageEventArg e) { if (e.state > readMessageEventArg.State.InProcess) { ends[0] = e.state; both.Signal(); } };
			second.read_event += delegate(object s, readMessageEventArg e) { if (e.state > readMessageEventArg.State.InProcess) { ends[1] = e.state; both.Signal(); } };
			first.servers = second.servers = Globals.servers;
			// Pausing the one-connection server lets both reads queue before either runs; the loop
			// waits up to 5 seconds for queryCount to reach 2 before resuming.
			server.pause(false, 0);
			Assert.True(first.start_read_message() && second.start_read_message());
			for (int i = 0; i < 100 && server.queryCount() < 2; i++)
				Thread.Sleep(50);
			server.resume();
			Assert.True(both.Wait(20000), "no answer from the server");
			// Both ending in Success shows that neither read took the other's answer.
			Assert.Equal(new[] { readMessageEventArg.State.Success, readMessageEventArg.State.Success }, ends);
		});
	}
}
