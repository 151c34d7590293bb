/*
 * Checks three BririVik pieces on their own: cLog raises _event_log only for levels in its mask,
 * cServerAddress splits host:port and keeps the port when only a host is set, and ASCIICodec reads
 * NUL-terminated UTF-8 bytes.
 */
using System.Collections.Generic;
using System.Text;
using BririVik;
using Xunit;

public class BririVikTests
{
	[Fact]
	public void LogPassesOnlyTheMaskedLevels()
	{
		cLog log = new cLog(8);
		List<string> seen = new List<string>();
		log._event_log += delegate(object sender, eventArgsLog e) { seen.Add(e.code + ":" + e.message); };

		// write returns 1 when the level passes the mask and the event is raised, and 0 when it is
		// filtered out, so the unmasked write adds nothing to seen.
		Assert.Equal(1, log.write(8, 7, "general error"));
		Assert.Equal(0, log.write(16, "details"));
		log.mask = 16;
		log.write(16, "details");

		Assert.Equal(new[] { "7:general error", "0:details" }, seen);
	}

	[Fact]
	public void ServerAddressTakesHostAndPort()
	{
		cServerAddress address = new cServerAddress();
		address.netAddress = "localhost:119";
		Assert.Equal("localhost", address.netNameAddress);
		Assert.Equal("localhost:119", address.netAddress);

		// Without a port the one set before stays.
		address.netNameAddress = "localhost";
		Assert.Equal("localhost:119", address.netAddress);
	}

	[Fact]
	public unsafe void CodecConvertsNativeText()
	{
		// The trailing NUL marks where the pointer-based conversion stops, and fixed pins the
		// array so the pointer stays valid during the call.
		byte[] text = Encoding.UTF8.GetBytes("Subject: caf\u00e9\0");
		fixed (byte* p = text)
			Assert.Equal("Subject: caf\u00e9", new ASCIICodec().ascii2unicode((sbyte*)p));
	}
}
