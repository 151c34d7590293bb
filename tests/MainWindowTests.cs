/*
 * Exercises MainForm, JobConfigForm and PostDownloadProgressPanel as real Windows Forms controls,
 * starting a virtual X display when none is set. Private fields and handlers are reached by name
 * through reflection, so renaming a control or handler breaks these tests at run time, not at
 * compile time. Most tests run inside cPostWatcherTests.InNewFolder and share the "current folder"
 * collection, because the forms read and write config, pool and log files relative to the working
 * directory.
 */
using System;
using System.Diagnostics;
using System.Drawing;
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
	/// <summary>
	/// Started at most once per test run, and killed when the domain unloads or the process exits.
	/// </summary>
	static Process xvfb;

	static MainForm NewMainForm()
	{
		Display();
		return new MainForm();
	}

	// The window needs an X display: without one, an Xvfb of its own for the test run.
	static void Display()
	{
		if (Environment.GetEnvironmentVariable("DISPLAY") == null && xvfb == null)
		{
			// With -displayfd 1 the server prints its chosen display number on standard output;
			// the ReadLine below waits for that line, so DISPLAY is set only once the server is
			// ready.
			xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 1280x1024x24") { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = "/" });
			Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb.StandardOutput.ReadLine());
			EventHandler stop = delegate { xvfb.Kill(); };
			AppDomain.CurrentDomain.DomainUnload += stop;
			AppDomain.CurrentDomain.ProcessExit += stop;
		}
	}

	static T Field<T>(Control form, string name)
	{
		// GetField returns null when no private instance field has that name, so a misspelt name
		// ends in a NullReferenceException.
		return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
	}

	static void Call(Control form, string name, params object[] args)
	{
		form.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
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

		// While the job is paused, updateGroups must not finish within 1.5 seconds; after resume,
		// the same query must finish.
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
			// These boxes choose the NNTP session and General details levels and writing to disk;
			// the assertions below expect exactly those levels in postcatcher.log.
			Field<CheckBox>(form, "cbxNntpSession").Checked = true;
			Field<CheckBox>(form, "cbxGeneralDetails").Checked = true;
			Field<CheckBox>(form, "cbxEnableHD").Checked = true;
			Call(form, "start_next_job"); // the program's own line at the General details level
			cServer server = (cServer)Globals.servers["test"];
			ManualResetEvent done = new ManualResetEvent(false);
			server._event_finish_groups_update += delegate { done.Set(); };
			server.updateGroups();
			// Pumps the message loop while it waits, up to 400 steps of 50 ms, so work posted to
			// the form's thread can run before the log file is read.
			for (int i = 0; i < 400 && !done.WaitOne(50); i++)
				Application.DoEvents();
			Application.DoEvents();
			Field<CheckBox>(form, "cbxEnableHD").Checked = false;

			string[] log = File.ReadAllLines("postcatcher.log");
			Assert.Contains("Start Next Job entry", log);
			Assert.Contains("LIST", log);
			Assert.Contains(log, line => line.StartsWith("215 "));
			// Lines of the group list are the Details level, not chosen.
			Assert.DoesNotContain(log, line => line.StartsWith("alt.test "));

			// A folder choice that is cancelled keeps the log file.
			System.Windows.Forms.Timer cancel = new System.Windows.Forms.Timer();
			cancel.Interval = 500;
			// Call blocks until the folder dialog closes, so this timer finds the modal form and
			// cancels it from inside the dialog's own message loop.
			cancel.Tick += delegate
			{
				foreach (Form dialog in Application.OpenForms)
					if (dialog.Modal) { cancel.Stop(); dialog.DialogResult = DialogResult.Cancel; break; }
			};
			cancel.Start();
			Call(form, "btnLogFolderSelect_Click", null, null);
			Assert.Equal("postcatcher.log", Field<TextBox>(form, "txtLogFileName").Text);
			form.Close();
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
			// Only the files ending in .result are deleted; notes.txt in pool stays.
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
			// Verify Filenames and Check availability take a post, not one of its files.
			posts.Nodes[0].Expand();
			// A file node under the post is selected, and both commands must then queue nothing in
			// trvJobs.
			posts.SelectedNode = posts.Nodes[0].Nodes[0];
			Call(form, "cmiVerifyPost_Click", null, null);
			Call(form, "cmiPost_CheckAvailability_Click", null, null);
			Assert.Empty(Field<TreeView>(form, "trvJobs").Nodes);
			posts.SelectedNode = posts.Nodes[0];
			Call(form, "cmiRemovePost_Click", null, null);
			form.Close();
			Assert.Empty(posts.Nodes);
			// Removing a post also deletes its file under config, so the post cannot come back at
			// the next start.
			Assert.False(File.Exists("config/" + pw.name + ".post"));
		});
	}

	[Fact]
	public void ScansDialogListsTheScanItSaved()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			Globals.servers.Clear();
			JobConfigForm dialog = new JobConfigForm(NewMainForm(), Globals.servers);
			dialog.Show();
			dialog.load_controls();
			ComboBox scans = Field<ComboBox>(dialog, "cbJobs");
			TextBox keywords = Field<TextBox>(dialog, "txtKeywords");
			Call(dialog, "btnNew_Click", null, null);
			scans.Text = "binaries";
			keywords.Text = "first";
			Call(dialog, "btSave_Click", null, null);
			keywords.Text = "second";
			// Saving again under the same name replaces the entry instead of adding another, and
			// selecting it again loads the last keywords.
			Call(dialog, "btSave_Click", null, null);
			Assert.Single(scans.Items);
			scans.SelectedIndex = 0;
			dialog.Close();
			Assert.Equal("second", keywords.Text);
		});
	}

	[Fact]
	public void GroupProgressReachesAScanQueuedBehindAPostJob()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			PostWatch pw = PostWatchTests.Watch(PostWatchTests.Scanned());
			cServer server = (cServer)Globals.servers["test"];
			MainForm form = NewMainForm();
			Call(form, "add_job", pw, (int)PostWatch.State.RequestDownload);
			Call(form, "add_job", ScanTests.NewScan("binaries", "alt.binaries.test"), (int)Scan.State.RequestNetUpdate);
			TreeView jobs = Field<TreeView>(form, "trvJobs");
			cGroup group = server.subscribe_group("alt.binaries.test");
			group.server_info.server = server;
			// The post job is node 0 and the scan is node 1; the group's node, two levels under
			// the scan, turns light green when its group update finishes.
			form.Scan_EventHandler(((JobRequest)jobs.Nodes[1].Tag).job, new JobEventArg(JobEventArg.State.FinishGroupUpdate, group));
			Assert.Equal(Color.LightGreen, jobs.Nodes[1].Nodes[0].Nodes[0].BackColor);
		});
	}

	[Fact]
	public void DownloadPanelListsTheWantedFilesOnly()
	{
		cPostWatcherTests.InNewFolder(() =>
		{
			PostWatch pw = PostWatchTests.Watch(PostWatchTests.Scanned());
			Display();
			Form window = new Form();
			PostDownloadProgressPanel panel = new PostDownloadProgressPanel();
			window.Controls.Add(panel);
			window.Show();
			TreeView files = Field<TreeView>(panel, "treeViewFiles");
			// The panel fills its tree asynchronously, so each loop pumps messages for up to 100
			// rounds of 20 ms until the node count changes.
			panel.PostUpdatedDataHandler(pw, EventArgs.Empty);
			for (int i = 0; i < 100 && files.Nodes.Count == 0; i++) { Application.DoEvents(); Thread.Sleep(20); }
			Assert.Single(files.Nodes);
			foreach (cFullMessage file in pw.post.message_table.Values)
				file.setWanted(false); // unticked in the post tree
			panel.PostUpdatedDataHandler(pw, EventArgs.Empty);
			for (int i = 0; i < 100 && files.Nodes.Count > 0; i++) { Application.DoEvents(); Thread.Sleep(20); }
			window.Close();
			Assert.Empty(files.Nodes);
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
