using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using cPostWatcher;
using Internet.NNTP.Client;
using Xunit;

/// <summary>
/// The main window's jobs: the job queue's pause and stop, the log, purge and exit.
/// </summary>
[Collection("current folder")]
public class MainWindowTests
{
	static Process xvfb;

	// The window needs an X display: without one, an Xvfb of its own for the test run.
	static MainForm NewMainForm()
	{
		if (Environment.GetEnvironmentVariable("DISPLAY") == null && xvfb == null)
		{
			xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 1280x1024x24") { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = "/" });
			Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb.StandardOutput.ReadLine());
			EventHandler stop = delegate { xvfb.Kill(); };
			AppDomain.CurrentDomain.DomainUnload += stop;
			AppDomain.CurrentDomain.ProcessExit += stop;
		}
		return new MainForm();
	}

	static T Field<T>(MainForm form, string name)
	{
		return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
	}

	static void Call(MainForm form, string name, params object[] args)
	{
		typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
	}

	[Fact]
	public void PausedJobHoldsItsQueriesAndAfterAStopTheNextQueriesRun()
	{
		cServer server = NntpEngineTests.Server(null);
		Globals.servers.Clear();
		Globals.servers.Add(server.name, server);
		Job job = new Job();
		Globals.servers.Clear();
		ManualResetEvent done = new ManualResetEvent(false);
		server._event_finish_groups_update += delegate { done.Set(); };

		job.pause();
		server.updateGroups();
		Assert.False(done.WaitOne(1500), "a query of a paused job ran");
		job.resume();
		NntpEngineTests.Await(done);

		// Stop, and at once the next job's query, as the queue does.
		job.abort();
		done.Reset();
		server.updateGroups();
		NntpEngineTests.Await(done);
		server.stop();
	}

	[Fact]
	public void SessionLevelReachesTheServerAndTheLogFile()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			Globals.servers.Clear();
			Globals.servers.Add("test", NntpEngineTests.Server(null));
			Globals.Save();
			MainForm form = NewMainForm();
			form.Show();
			Field<CheckBox>(form, "cbxNntpSession").Checked = true;
			Field<CheckBox>(form, "cbxGeneralDetails").Checked = true;
			Field<CheckBox>(form, "cbxEnableHD").Checked = true;
			Call(form, "start_next_job"); // the program's own line at the General details level
			cServer server = (cServer)Globals.servers["test"];
			ManualResetEvent done = new ManualResetEvent(false);
			server._event_finish_groups_update += delegate { done.Set(); };
			server.updateGroups();
			for (int i = 0; i < 400 && !done.WaitOne(50); i++)
				Application.DoEvents();
			Application.DoEvents();
			Field<CheckBox>(form, "cbxEnableHD").Checked = false;
			form.Close();

			string[] log = File.ReadAllLines("postcatcher.log");
			Assert.Contains("Start Next Job entry", log);
			Assert.Contains("LIST", log);
			Assert.Contains(log, line => line.StartsWith("215 "));
			// Lines of the group list are the Details level, not chosen.
			Assert.DoesNotContain(log, line => line.StartsWith("alt.test "));
		});
	}

	[Fact]
	public void PurgeDeletesTheCachedResultsOnly()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			Directory.CreateDirectory("pool");
			File.WriteAllText("pool/t1.result", "");
			File.WriteAllText("pool/local@alt.test.result", "");
			File.WriteAllText("pool/notes.txt", "");
			Call(NewMainForm(), "miPurgeAllRecords_Click", null, null);
			Assert.Equal(new[] { Path.Combine("./pool", "notes.txt") }, Directory.GetFiles("./pool"));
		});
	}

	[Fact]
	public void RemovedPostStaysRemoved()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			PostWatch pw = PostWatchTests.Watch(PostWatchTests.Scanned());
			pw.Save();
			Globals.Save();
			MainForm form = NewMainForm();
			form.Show();
			TreeView posts = Field<TreeView>(form, "trvPosts");
			posts.SelectedNode = posts.Nodes[0];
			Call(form, "cmiRemovePost_Click", null, null);
			form.Close();
			Assert.Empty(posts.Nodes);
			Assert.False(File.Exists("config/" + pw.name + ".post"));
		});
	}

	[Fact]
	public void ExitSavesTheLayoutAndListSettings()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			Globals.servers.Clear();
			MainForm form = NewMainForm();
			form.Show();
			// One copy of the settings: what the dialogs change is what is saved.
			Assert.Same(form.config, Globals.config);
			form.Width = 900;
			Field<NumericUpDown>(form, "nmUDPartsMin").Value = 3;
			form.Close();

			cGUICfg saved = cGUICfg.Load();
			Assert.Equal(new[] { 900, 3 }, new[] { saved.mainWidth, saved.filterPartsMin });
			Assert.True(saved.splHorizontalPosition > 0, "the split of the hidden list is saved as " + saved.splHorizontalPosition);
		});
	}
}
