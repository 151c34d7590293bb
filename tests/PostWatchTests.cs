using System;
using System.Collections;
using System.IO;
using System.Threading;
using cPostWatcher;
using Internet.NNTP.Client;
using Xunit;

/// <summary>
/// The jobs on a watched post as the main window starts them, on the yEnc sample post of the news server.
/// </summary>
[Collection("current folder")]
public class PostWatchTests
{
	static readonly byte[] Sample = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../newsserver/samples/yenc-sample.bin"));

	// The sample's file as a scan of alt.binaries.test finds it; the test server is the program's only server.
	internal static cFullMessage Scanned()
	{
		cServer server = NntpEngineTests.Server(null);
		SortedList servers = new SortedList();
		servers.Add(server.name, server);
		Globals.servers = servers;
		cGroup group = server.subscribe_group("alt.binaries.test");
		ManualResetEvent done = new ManualResetEvent(false);
		server._event_finish_messages_list_update += delegate { done.Set(); };
		server.updateMessageList(group, false);
		NntpEngineTests.Await(done);
		foreach (cFullMessage message in group.full_message_table().Values)
			if (message.subject.IndexOf("\"yenc-sample.bin\" yEnc") > 0)
			{
				message.attachment_name = "yenc-sample.bin";
				return message;
			}
		return null;
	}

	// Watch Post: the post of the scan with its file wanted, stored under download/.
	internal static PostWatch Watch(cFullMessage message)
	{
		cPost post = new cPost(message);
		post.file_name = "yenc-sample";
		message.setWanted(true);
		PostWatch pw = new PostWatch(post);
		pw.store_path = "download";
		return pw;
	}

	// The post as its .post file brings it back at the next start.
	static PostWatch Reloaded(PostWatch pw)
	{
		PostWatch back = PostWatch.Load("config/" + pw.name + ".post");
		back.servers = Globals.servers;
		return back;
	}

	// The saved post with part 2 turned into an article the server does not have.
	static PostWatch WithAbsentPart(PostWatch pw)
	{
		pw.Save();
		string path = "config/" + pw.name + ".post";
		File.WriteAllText(path, File.ReadAllText(path).Replace("yenc-part2.cpw", "yenc-gone2.cpw"));
		return Reloaded(pw);
	}

	static cFullMessage TheFile(PostWatch pw)
	{
		foreach (cFullMessage file in pw.post.message_table.Values)
			return file;
		return null;
	}

	static void Await(ManualResetEvent done)
	{
		Assert.True(done.WaitOne(60000), "the job did not end");
	}

	// Like the job queue, the jobs run on a copy of the watched post, which shares its files.
	static string Download(PostWatch watched)
	{
		PostWatch pw = (PostWatch)watched.Copy();
		ManualResetEvent done = new ManualResetEvent(false);
		string end = null;
		pw.download_event += delegate(object s, PostDownloadEventArg e)
		{
			if (e.state != progressReport.State.InProgress && e.state != progressReport.State.NotFound) { end = e.message; done.Set(); }
		};
		Assert.True(pw.start_download());
		Await(done);
		return end;
	}

	// Verify names and availability end on post_event, in the state given and free for the next job; gives the last message.
	static string Check(PostWatch watched, Func<PostWatch, bool> start, PostWatch.State expected)
	{
		PostWatch pw = (PostWatch)watched.Copy();
		ManualResetEvent done = new ManualResetEvent(false);
		string end = null;
		pw.post_event += delegate(object s, postEventArg e) { if (e.state != postEventArg.State.InProgress) { end = e.message; done.Set(); } };
		Assert.True(start(pw));
		Await(done);
		Assert.Equal(expected, pw.state);
		Assert.False(pw.IsBusy());
		return end;
	}

	[Fact]
	public void WatchedPostComesBackFromItsPostFileWithItsWantedMark()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			PostWatch pw = Watch(Scanned());
			pw.Save();
			cFullMessage file = TheFile(Reloaded(pw));
			Assert.Equal(3, file.message_table().Count);
			Assert.True(file.IsWanted());

			TheFile(pw).setWanted(false);
			pw.Save();
			Assert.False(TheFile(Reloaded(pw)).IsWanted());
		});
	}

	[Fact]
	public void DownloadAssemblesTheCompleteFileWhateverAssembleIncompleteSays()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			foreach (bool incomplete in new[] { false, true })
			{
				PostWatch pw = Watch(Scanned());
				pw.assemble_incomplete = incomplete;
				Assert.Equal("Download Completed Succesfully", Download(pw));
				Assert.Equal(Sample, File.ReadAllBytes("download/yenc-sample.bin"));
				Assert.Empty(Directory.GetDirectories("download"));
				File.Delete("download/yenc-sample.bin");
			}
		});
	}

	[Fact]
	public void MissingPartStaysMarkedAndAssembleIncompleteDecidesTheFile()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			foreach (bool incomplete in new[] { false, true })
			{
				PostWatch pw = WithAbsentPart(Watch(Scanned()));
				pw.assemble_incomplete = incomplete;
				Download(pw);
				TheFile(pw).verify_state(); // as the post tree paints it
				Assert.True(TheFile(pw).HasMissing());
				Assert.Equal(incomplete, File.Exists("download/yenc-sample.bin"));
			}
			Assert.Equal(Sample.Length - 2000, new FileInfo("download/yenc-sample.bin").Length);
		});
	}

	[Fact]
	public void UpdateJoinsTheNewPartsFromTheLoadedScan()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			cFullMessage scanned = Scanned();
			cFullMessage early = new cFullMessage(scanned);
			early.message_table().Remove("<yenc-part3.cpw@localdomain>");
			early.parts = 2;
			PostWatch pw = Watch(early);
			Scan scan = new Scan();
			scan.items = new cPostItem[] { new cPostItem(new cPost(scanned)) };

			PostWatch job = (PostWatch)pw.Copy();
			ManualResetEvent done = new ManualResetEvent(false);
			job.update_event += delegate(object s, PostUpdateEventArg e) { if (e.state != PostUpdateEventArg.State.InProgress) done.Set(); };
			Assert.True(job.start_update(scan));
			Await(done);
			cFullMessage file = TheFile(Reloaded(pw));
			Assert.Equal(3, file.message_table().Count);
			Assert.True(file.IsWanted());
		});
	}

	[Fact]
	public void VerifyNamesTakesTheNameFromTheArticle()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			cFullMessage scanned = Scanned();
			scanned.attachment_name = "wrong.bin";
			PostWatch pw = Watch(scanned);
			Check(pw, job => job.start_filename_check(), PostWatch.State.Success);
			Assert.Equal("yenc-sample.bin", TheFile(Reloaded(pw)).attachment_name);
		});
	}

	[Fact]
	public void AvailabilityDropsThePartTheServerLacks()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			PostWatch pw = WithAbsentPart(Watch(Scanned()));
			Check(pw, job => job.start_online_verification(), PostWatch.State.Success);
			cFullMessage file = TheFile(Reloaded(pw));
			int[] parts = Array.ConvertAll(file.message_array, part => part.part);
			Array.Sort(parts);
			Assert.Equal(new[] { 1, 3 }, parts);
			file.verify_state();
			Assert.False(file.HasAllParts());

			// A server that does not answer: the check fails and the post takes the next job.
			cServer dead = NntpEngineTests.Server(NntpEngineTests.DeadAddress);
			Globals.servers.Clear();
			Globals.servers.Add(dead.name, dead);
			Assert.DoesNotContain("timeout", Check(pw, job => job.start_online_verification(), PostWatch.State.Error));
		});
	}

	[Fact]
	public void ResetClearsTheMissingMarkAndRemoveHidesTheFile()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			PostWatch pw = WithAbsentPart(Watch(Scanned()));
			pw.assemble_incomplete = false;
			Download(pw);
			cFullMessage file = TheFile(pw);
			pw.reset();
			file.verify_state();
			Assert.False(file.HasMissing());
			Assert.Empty(Directory.GetDirectories("download"));

			pw.hide_message(file.id);
			pw.Save();
			PostWatch back = Reloaded(pw);
			Assert.Empty(back.post.message_table);
			Assert.Single(back.hidden_messages);
		});
	}
}
