/*
 * Runs cServer and cConnection against a live news server, using the NNTP_SERVER environment
 * variable when it is set. Server and Await are shared with the other test classes; every query
 * result arrives through server events, so each test waits on a ManualResetEvent for at most 20
 * seconds.
 */
using System;
using System.Threading;
using Internet.NNTP.Client;
using Xunit;

/// <summary>
/// The engine against the news server of newsserver/setup.sh, at NNTP_SERVER (default 127.0.0.1:119).
/// </summary>
public class NntpEngineTests
{
	public static readonly string Address = Environment.GetEnvironmentVariable("NNTP_SERVER") ?? "127.0.0.1:119";

	// The news server's host on a port where nothing listens.
	public static readonly string DeadAddress = Address.Split(':')[0] + ":9";

	public static cServer Server(string address, int connections = 2)
	{
		cServer server = new cServer();
		server.name = "test";
		server.netAddress = address ?? Address;
		server.connections = connections;
		return server;
	}

	public static void Await(ManualResetEvent done)
	{
		Assert.True(done.WaitOne(20000), "no answer from the server");
	}

	[Fact]
	public void MissingGroupAndDeadPortEndInErrors()
	{
		cServer server = Server(null);
		ManualResetEvent done = new ManualResetEvent(false);
		eventArgsFinishMessagesList finish = null;
		server._event_finish_messages_list_update += delegate(object s, eventArgsFinishMessagesList e) { finish = e; done.Set(); };
		// A group the server does not have must end with a negative code and an error on the
		// query.
		server.updateMessageList(new cGroup("alt.no.such.group"), false);
		Await(done);
		server.stop();
		Assert.True(finish.code < 0);
		Assert.True(finish.query.HasError());

		cServer dead = Server(DeadAddress);
		done.Reset();
		eventArgsFinishGroupsUpdate groups = null;
		dead._event_finish_groups_update += delegate(object s, eventArgsFinishGroupsUpdate e) { groups = e; done.Set(); };
		dead.updateGroups();
		Await(done);
		dead.stop();
		Assert.True(groups.code < 0);
	}

	[Fact]
	public void BandwidthOfAFastLinkDoesNotWrap()
	{
		cConnection connection = new cConnection(Server(null));
		// Tick readings on both sides of each update_bandwidth call bracket the real window:
		// 5,000,000 bytes over about 1100 ms gives roughly 4,545,000 bytes per second, and a
		// wrapped value would fall outside the range.
		long before_start = Environment.TickCount;
		connection.update_bandwidth(0); // starts a measuring window
		long after_start = Environment.TickCount;
		Thread.Sleep(1100);
		long before_end = Environment.TickCount;
		connection.update_bandwidth(5000000);
		long after_end = Environment.TickCount;
		Assert.InRange((long)connection.bandwidth, 5000000000L / (after_end - before_start), 5000000000L / (before_end - after_start));
	}
}
