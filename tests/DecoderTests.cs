/*
 * Builds article bodies by hand in yEnc (two parts, each with its CRC), uuencode and MIME base64,
 * and checks that cDecoder.decode returns the exact sample bytes and the attachment name through
 * its ref arguments. Body turns strings into ASCII lines and passes byte arrays through unchanged,
 * so encoded lines holding bytes above 127 go in raw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Internet.NNTP.Client;
using Xunit;

public class DecoderTests
{
	static byte[] Sample(int size)
	{
		// Since 7 is odd, i * 7 modulo 256 reaches every byte value once in each run of 256
		// entries, so a 300-byte sample contains every value that the yEnc escape rule treats
		// specially.
		return Enumerable.Range(0, size).Select(i => (byte)(i * 7)).ToArray();
	}

	static ArrayList Body(params object[] lines)
	{
		return new ArrayList(lines.Select(l => l as byte[] ?? Encoding.ASCII.GetBytes((string)l)).ToArray());
	}

	static uint Crc(byte[] data, int at, int count)
	{
		uint crc = 0xFFFFFFFF;
		for (int i = at; i < at + count; i++)
		{
			crc ^= data[i];
			// -(int)(crc & 1) is all ones when the low bit is set and zero otherwise, so the
			// CRC-32 polynomial is xored in without a branch.
			for (int k = 0; k < 8; k++)
				crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
		}
		return ~crc;
	}

	static ArrayList YencPart(byte[] data, int part, int at, int count, uint crc)
	{
		ArrayList body = Body("=ybegin part=" + part + " total=2 line=32 size=" + data.Length + " name=file name.bin",
			"=ypart begin=" + (at + 1) + " end=" + (at + count));
		List<byte> line = new List<byte>();
		for (int i = at; i < at + count; i++)
		{
			// yEnc adds 42 modulo 256 and escapes NUL, LF, CR and '=' as '=' followed by the byte
			// plus 64; for example, a data byte of 214 becomes 0 and is written as 61, 64.
			byte c = (byte)(data[i] + 42);
			if (c == 0 || c == 10 || c == 13 || c == 61)
				line.AddRange(new byte[] { 61, (byte)(c + 64) });
			else
				line.Add(c);
			// A line is flushed once it reaches 32 bytes or at the part's last byte, so an escape
			// pair added at 31 bytes gives a 33-byte line.
			if (line.Count >= 32 || i == at + count - 1)
			{
				body.Add(line.ToArray());
				line.Clear();
			}
		}
		body.Add(Encoding.ASCII.GetBytes("=yend size=" + count + " part=" + part + " pcrc32=" + crc.ToString("x8")));
		return body;
	}

	[Fact]
	public void YencPartsDecodeAndAWrongCrcFails()
	{
		byte[] data = Sample(300);
		cDecoder decoder = new cDecoder();
		object first = null, second = null;
		string name = null;

		Assert.True(decoder.decode(YencPart(data, 1, 0, 200, Crc(data, 0, 200)), ref first, ref name, false));
		Assert.Equal("file name.bin", name);
		Assert.True(decoder.decode(YencPart(data, 2, 200, 100, Crc(data, 200, 100)), ref second, ref name, false));
		Assert.Equal(data, ((byte[])first).Concat((byte[])second));

		// Only the pcrc32 value differs from the good second part, so the false result comes from
		// the CRC check alone.
		Assert.False(decoder.decode(YencPart(data, 2, 200, 100, Crc(data, 200, 100) ^ 1), ref second, ref name, false));
	}

	static char UuChar(int value)
	{
		return value == 0 ? '`' : (char)(value + 32);
	}

	[Fact]
	public void UuBodyDecodesWithItsName()
	{
		byte[] data = Sample(100);
		ArrayList body = Body("begin 644 uu.bin");
		for (int at = 0; at < data.Length; at += 45)
		{
			int count = Math.Min(45, data.Length - at);
			StringBuilder line = new StringBuilder().Append(UuChar(count));
			for (int i = at; i < at + count; i += 3)
			{
				// Each group of three bytes becomes four 6-bit characters, and bytes past the
				// line's end count as zero; 100 bytes give lines of 45, 45 and 10.
				int b0 = data[i], b1 = i + 1 < at + count ? data[i + 1] : 0, b2 = i + 2 < at + count ? data[i + 2] : 0;
				line.Append(UuChar(b0 >> 2)).Append(UuChar((b0 << 4 | b1 >> 4) & 63))
					.Append(UuChar((b1 << 2 | b2 >> 6) & 63)).Append(UuChar(b2 & 63));
			}
			body.Add(Encoding.ASCII.GetBytes(line.ToString()));
		}
		body.AddRange(Body("`", "end"));
		object buf = null;
		string name = null;

		Assert.True(new cDecoder().decode(body, ref buf, ref name, false));
		Assert.Equal(data, (byte[])buf);
		Assert.Equal("uu.bin", name);
	}

	[Fact]
	public void Base64TakesTheMimePartOrTheWholeBody()
	{
		byte[] data = Sample(200);
		string text = Convert.ToBase64String(data);
		ArrayList mime = Body("This is a multi-part message in MIME format.", "--xyz", "Content-Type: text/plain", "", "hello",
			"--xyz", "Content-Type: application/octet-stream;", " name=\"b64.bin\"", "Content-Transfer-Encoding: base64", "",
			text.Substring(0, 76), text.Substring(76, 76), text.Substring(152), "--xyz--");
		cDecoder decoder = new cDecoder();
		object buf = null;
		string name = null;

		Assert.True(decoder.decode(mime, ref buf, ref name, false));
		Assert.Equal(data, (byte[])buf);
		Assert.Equal("b64.bin", name);

		// A later part of the article has no MIME headers: all of it is data.
		Assert.True(decoder.decode(Body(text.Substring(0, 76), text.Substring(76)), ref buf, ref name, true));
		Assert.Equal(data, (byte[])buf);
	}
}
