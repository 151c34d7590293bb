using System;
using System.IO;
using BririVik;
using cPostWatcher;
using Internet.NNTP.Client;
using Xunit;

// Tests that change the current folder, which the program's config/ paths are relative to.
[CollectionDefinition("current folder")]
public class CurrentFolderCollection
{
}

[Collection("current folder")]
public class cPostWatcherTests
{
	// Runs the test in a new folder with empty config/ and pool/, as on a first start.
	internal static void InNewFolder(Action test)
	{
		string old = Directory.GetCurrentDirectory();
		string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(Path.Combine(dir, "config"));
		Directory.CreateDirectory(Path.Combine(dir, "pool"));
		Directory.SetCurrentDirectory(dir);
		try
		{
			test();
		}
		finally
		{
			Directory.SetCurrentDirectory(old);
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void ServersComeBackFromServersCfg()
	{
		InNewFolder(() =>
		{
			// The settings the Servers dialog sets, saved and loaded as the program does.
			cServer server = new cServer();
			server.name = "local";
			server.netAddress = "127.0.0.1:119";
			server.account = new cLogin("user", "secret");
			server.connections = 2;
			server.priority = 3;
			server.number_of_retry = 4;
			server.reconnect_timeout = 30;
			server.active = false;
			server.use_proxy = true;
			server.proxy.netAddress = "10.0.0.1:8080";
			Globals.servers.Clear();
			Globals.servers.Add(server.name, server);
			Globals.Save();
			Globals.servers.Clear();

			Globals.Load();
			cServer back = (cServer)Globals.servers["local"];
			Globals.servers.Clear();
			Assert.Equal("127.0.0.1:119", back.netAddress);
			Assert.Equal("127.0.0.1", back.netNameAddress);
			Assert.Equal("user", back.account.name);
			Assert.Equal("secret", back.account.password);
			Assert.Equal(new[] { 2, 3, 4, 30 }, new[] { back.connections, back.priority, back.number_of_retry, back.reconnect_timeout });
			Assert.False(back.active);
			Assert.True(back.use_proxy);
			Assert.Equal("10.0.0.1:8080", back.proxy.netAddress);
		});
	}
}
