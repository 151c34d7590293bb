import base64, binascii, os, socket, sys, zlib

SAMPLES = os.path.join(os.path.dirname(os.path.abspath(__file__)), "samples")
FROM = "Sample Poster <poster@example.invalid>"


def sample(name):
    with open(os.path.join(SAMPLES, name), "rb") as f:
        return f.read()


def article(msgid, group, subject, body, sender=FROM, extra=b""):
    head = f"From: {sender}\r\nNewsgroups: {group}\r\nSubject: {subject}\r\nMessage-ID: {msgid}\r\n"
    return head.encode() + extra + b"\r\n" + body


def yenc_lines(data, width=128):
    lines, line = [], bytearray()
    for i, b in enumerate(data):
        c = (b + 42) % 256
        last = i == len(data) - 1 or len(line) >= width - 1
        if c in (0, 10, 13, 61) or (c == 46 and not line) or (c in (9, 32) and (not line or last)):
            line += bytes((61, (c + 64) % 256))
        else:
            line.append(c)
        if len(line) >= width:
            lines.append(bytes(line))
            line = bytearray()
    return lines + [bytes(line)] if line else lines


def yenc_articles():
    data, name, size = sample("yenc-sample.bin"), "yenc-sample.bin", 2000
    total, crc = -(-len(data) // size), zlib.crc32(data)
    for n in range(1, total + 1):
        part = data[(n - 1) * size:n * size]
        body = [f"=ybegin part={n} total={total} line=128 size={len(data)} name={name}".encode(),
                f"=ypart begin={(n - 1) * size + 1} end={(n - 1) * size + len(part)}".encode(),
                *yenc_lines(part),
                f"=yend size={len(part)} part={n} pcrc32={zlib.crc32(part):08x} crc32={crc:08x}".encode()]
        yield article(f"<yenc-part{n}.cpw@localdomain>", "alt.binaries.test",
                      f'cPostWatcher sample - "{name}" yEnc ({n}/{total})', b"\r\n".join(body) + b"\r\n")


def uu_article():
    data = sample("uu-sample.bin")
    lines = [binascii.b2a_uu(data[i:i + 45], backtick=True) for i in range(0, len(data), 45)]
    body = b"begin 644 uu-sample.bin\n" + b"".join(lines) + b"`\nend\n"
    return article("<uu-part1.cpw@localdomain>", "alt.binaries.test",
                   'cPostWatcher sample - "uu-sample.bin" (1/1)', body.replace(b"\n", b"\r\n"))


def mime_article():
    data, b = sample("b64-sample.bin"), "cpw-sample-boundary"
    b64 = base64.b64encode(data).decode()
    body = "\r\n".join([f"--{b}", "Content-Type: text/plain; charset=us-ascii", "",
                        "Sample attachment for cPostWatcher.", "", f"--{b}",
                        'Content-Type: application/octet-stream; name="b64-sample.bin"',
                        "Content-Transfer-Encoding: base64",
                        'Content-Disposition: attachment; filename="b64-sample.bin"', "",
                        *(b64[i:i + 76] for i in range(0, len(b64), 76)), f"--{b}--", ""])
    extra = f'MIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary="{b}"\r\n'.encode()
    return article("<b64-part1.cpw@localdomain>", "alt.binaries.test",
                   'cPostWatcher sample - "b64-sample.bin" (1/1)', body.encode(), extra=extra)


TEXTS = [
    ("<text-meeting.cpw@localdomain>", "Weekly meeting notes", "Alice Example <alice@example.invalid>",
     "Notes: release on Friday, tests are green."),
    ("<text-photos.cpw@localdomain>", "Holiday photos request", "Bob Example <bob@example.invalid>",
     "Could someone post the holiday photos again?"),
    ("<text-yenc.cpw@localdomain>", "Question about yEnc decoders", "Carol Example <carol@example.invalid>",
     "Which yEnc decoder checks the pcrc32 of each part?\n.A line starting with a dot."),
    ("<text-meeting-re.cpw@localdomain>", "Re: Weekly meeting notes", "Dave Example <dave@example.invalid>",
     "Thanks Alice, Friday works for me.", b"References: <text-meeting.cpw@localdomain>\r\n"),
]


def main():
    addr = os.environ["NNTP_SERVER"]
    host, port = addr.rsplit(":", 1)
    sock = socket.create_connection((host, int(port)), timeout=30)
    f = sock.makefile("rb")

    def cmd(line):
        if line:
            sock.sendall(line.encode() + b"\r\n")
        reply = f.readline().decode("latin-1").strip()
        if not reply:
            sys.exit(f"{addr} closed the connection")
        return reply

    greeting = cmd(None)
    if greeting[:3] not in ("200", "201"):
        sys.exit(f"bad greeting from {addr}: {greeting}")
    cmd("MODE READER")
    arts = [article(i, "alt.test", s, t.replace("\n", "\r\n").encode() + b"\r\n", w, *x) for i, s, w, t, *x in TEXTS]
    for art in arts + list(yenc_articles()) + [uu_article(), mime_article()]:
        msgid = art.split(b"Message-ID: ")[1].split(b"\r\n")[0].decode()
        reply = cmd("POST")
        if not reply.startswith("340"):
            sys.exit(f"POST refused for {msgid}: {reply}")
        lines = art.split(b"\r\n")[:-1]
        sock.sendall(b"".join((b"." + l if l.startswith(b".") else l) + b"\r\n" for l in lines) + b".\r\n")
        reply = cmd(None)
        if reply.startswith("240"):
            print(f"posted {msgid}")
        elif reply.startswith("435") or (reply.startswith("441") and "uplicate" in reply):
            gone = not cmd(f"STAT {msgid}").startswith("223")
            print(f"{msgid} was removed earlier; INN still refuses its Message-ID" if gone else f"{msgid} already there")
        else:
            sys.exit(f"posting {msgid} failed: {reply}")
    cmd("QUIT")


main()
