/*
 * Runs one worker connection to an NNTP server. Run loops on a background thread, takes queries
 * from the owning server's queue one at a time and hands each to process. process connects when
 * the query needs the server, and run_query then sends it by type to a do_ method that exchanges
 * commands and replies. Every command goes through command and read_reply, and multi-line answers
 * go through read_block_line. These share one receive buffer, tracked by _in_pos and _in_len, and
 * a native zero-terminated _buffer used for reply parsing and logging. Results and failures come
 * back to the server as events, and IO or socket errors drop the session and requeue the query.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ClientEngine;

namespace Internet.NNTP.Client
{
  /// <summary>
  /// The worker of a connection: it takes the server's queries one by one and talks NNTP for them.
  /// </summary>
  public partial class cConnection
  {
    /// <summary>
    /// Capacity of the native _buffer. to_buffer keeps at most BUFFER_SIZE - 1 bytes of a line so
    /// the terminating zero still fits, and GetSafeXOver gets the same limit.
    /// </summary>
    private const int BUFFER_SIZE = 16384;
    /// <summary>
    /// Used by connect when the server address carries port 0.
    /// </summary>
    private const int DEFAULT_PORT = 119;
    /// <summary>
    /// Milliseconds an open session may sit with an empty queue before Run closes it with QUIT. The
    /// next query reconnects through connect.
    /// </summary>
    private const int IDLE_DISCONNECT_MSEC = 30000;

    private TcpClient _tcp;
    private NetworkStream _stream;
    /// <summary>
    /// Raw receive buffer; the bytes from _in_pos up to _in_len are received but not yet consumed
    /// by read_line. connect resets both positions to zero so no bytes from an earlier session are
    /// read.
    /// </summary>
    private byte[] _in = new byte[65536];
    private int _in_pos;
    private int _in_len;
    /// <summary>
    /// Lines of the last successful ARTICLE, HEAD or BODY. internal_subcmd_article replaces the
    /// list on every call, so a list handed to a query, as in do_download, is not overwritten
    /// later.
    /// </summary>
    private ArrayList _lines;
    /// <summary>
    /// Group selected by the last successful GROUP on this session. It is null after a failed GROUP
    /// or a disconnect, so do_sub_messages_list skips GROUP only when the session really holds that
    /// group.
    /// </summary>
    private string _selected_group;

    /// <summary>
    /// Allocates the native flag, reply, socket and buffer, and copies the retry settings from the
    /// server. Later changes reach the connection through the server's setters. _current_timeout,
    /// in milliseconds, bounds both the connect wait and each socket read.
    /// </summary>
    unsafe public cConnection(cServer server)
    {
      _init();
      _creator = server;
      _flag = (cFlag*)Module.OperatorNew((uint)sizeof(cFlag));
      // Starts with every flag cleared, so the connection is neither connected nor running until
      // Run sets its flags.
      Module.FlagSetValue(_flag, 0u);
      _reply = (cReply*)Module.OperatorNew((uint)sizeof(cReply));
      _socket = (cSocket*)Module.OperatorNew((uint)sizeof(cSocket));
      NativeModule.InitSocket(_socket);
      _buffer = (sbyte*)Module.NewArray(BUFFER_SIZE);
      _number_of_retry = server.number_of_retry;
      _reconnect_timeout = server.reconnect_timeout;
      _current_timeout = 30000;
    }

    /// <summary>
    /// Worker loop. It exits only through a stop seen under the lock or an exception, and the
    /// finally block always reports the end to the server through connection_stopped.
    /// </summary>
    unsafe void Run()
    {
      // A background thread does not keep the process alive when the application ends.
      Thread.CurrentThread.IsBackground = true;
      // Clears stop and pause flags left over from an earlier run, so a restarted connection does
      // not leave at once.
      Module.FlagClean(_flag, FLG_STOPPING | FLG_STOPPED | FLG_PAUSED);
      // TickCount of the end of the last query, in milliseconds. It is reset after every query, so
      // the idle timer starts again after each piece of work.
      int idle_since = Environment.TickCount;
      try
      {
        while (true)
        {
          // Decided under the lock of start(), which may take back a stop for queries queued meanwhile.
          lock (this)
            if (IsStopping())
            {
              // RUNNING is cleared while the lock is still held, so the stop decision and the flag
              // change are seen together.
              Module.FlagClean(_flag, FLG_RUNNING);
              break;
            }
          if (IsPausing())
          {
            // While pausing the session stays open and no query is taken. The loop only sets
            // PAUSED and polls every 100 ms.
            Module.FlagSet(_flag, FLG_PAUSED, 0);
            Thread.Sleep(100);
            continue;
          }
          cQuery query = _creator.removeQuery();
          if (query == null)
          {
            // Example: with an empty queue, a connected session whose last query ended more than
            // 30000 ms ago gets QUIT and is closed. An unconnected one just keeps polling.
            if (IsConnected() && Environment.TickCount - idle_since > IDLE_DISCONNECT_MSEC)
              disconnect(true);
            Thread.Sleep(100);
            continue;
          }
          // Kept in a field so the finally block can mark the query aborted if the thread is
          // aborted in the middle of it.
          _current_query = query;
          Module.FlagSet(_flag, FLG_BUSY, 0);
          try
          {
            process(query);
          }
          catch (Exception e) when (!(e is ThreadAbortException))
          {
            // Any failure other than a thread abort is only logged. The query keeps whatever state
            // process gave it, and the loop goes on to the next query.
            logQuery(true, "Query " + query.GetType().Name + ": " + e.Message);
          }
          Module.FlagClean(_flag, FLG_BUSY);
          _current_query = null;
          idle_since = Environment.TickCount;
        }
        // On a normal stop the session ends politely with QUIT.
        disconnect(true);
      }
      finally
      {
        // A query cut off before finishing, where any state below ST_DONE counts as unfinished, is
        // marked ST_ABORTED so its parent's roll-up counts it as cancelled.
        if (_current_query != null && _current_query.state < (int)cQuery.ST_DONE)
          _current_query.state = (int)cQuery.ST_ABORTED;
        _current_query = null;
        // Returns at once when the normal path already closed the socket.
        disconnect(false);
        Module.FlagClean(_flag, FLG_RUNNING | FLG_BUSY | FLG_STOPPING | FLG_PAUSING | FLG_PAUSED);
        Module.FlagSet(_flag, FLG_STOPPED, 0);
        // Lets the server drop this connection from its list when the connection count was
        // lowered.
        _creator.connection_stopped(this);
      }
    }

    /// <summary>
    /// Runs one query; a query that needs the server waits for a connection first, and one whose
    /// connection breaks goes back to the server's queue while it has retries left.
    /// </summary>
    unsafe void process(cQuery query)
    {
      // ST_START is set even for query kinds that never touch the network.
      query.state = (int)cQuery.ST_START;
      logQuery(false, "Query " + query.GetType().Name + " started");
      if (query is cDownloadMultipartMessageQuery)
      {
        // A multipart download only fans out: each part's sub-query is queued on the server and
        // may run on any connection, and the parent stays ST_PROCESSING.
        cDownloadMultipartMessageQuery mq = (cDownloadMultipartMessageQuery)query;
        mq.state = (int)cQuery.ST_PROCESSING;
        _creator.invoke_event(new eventArgsStartDownloadMultipartMessage(mq));
        foreach (cQuery sub in mq.subquery_list)
          _creator.addQuery(sub);
        return;
      }
      if (query is cQueryVerifyMessage)
      {
        cQueryVerifyMessage vq = (cQueryVerifyMessage)query;
        // The event is raised before the sub-queries are queued. When there are none, the state is
        // ST_DONE and the event is raised a second time so listeners see the finished query.
        _creator.invoke_event(new eventArgsVerifyMessage(vq));
        vq.state = (int)(vq.subquery_list.Count > 0 ? cQuery.ST_PROCESSING : cQuery.ST_DONE);
        foreach (cQuery sub in vq.subquery_list)
          _creator.addQuery(sub);
        if (vq.subquery_list.Count == 0)
          _creator.invoke_event(new eventArgsVerifyMessage(vq));
        return;
      }
      string error;
      // Only IOException and SocketException are caught here. Other errors, such as a parse
      // failure, reach Run's catch and are only logged.
      try
      {
        // connect already retries on its own, so a failure here ends the query without requeueing
        // it.
        if (!connect(out error))
        {
          logQuery(true, "Query " + query.GetType().Name + " failed: " + error);
          fail(query, error);
          return;
        }
        query.state = (int)cQuery.ST_PROCESSING;
        run_query(query);
        logQuery(false, "Query " + query.GetType().Name + " finished");
        return;
      }
      catch (Exception e) when (e is IOException || e is SocketException)
      {
        error = e.Message;
      }
      // After an IO error the session can no longer be trusted, so it is closed without QUIT and
      // the next query reconnects.
      disconnect(false);
      logQuery(true, "Query " + query.GetType().Name + " failed: " + error);
      // retryQuery requeues while the query has attempts left. Only when it refuses does the query
      // end with the error event.
      if (!_creator.retryQuery(query))
        fail(query, error);
    }

    unsafe void run_query(cQuery query)
    {
      // A query of any other type is marked ST_DONE with no event.
      if (query is cQueryNewsGroups)
        do_newsgroups((cQueryNewsGroups)query);
      else if (query is cQueryMessagesList)
        do_messages_list((cQueryMessagesList)query);
      else if (query is cSubQueryMessagesList)
        do_sub_messages_list((cSubQueryMessagesList)query);
      else if (query is cQueryAttachmentProbe)
        do_attachment_probe((cQueryAttachmentProbe)query);
      else if (query is cQuerySubVerifyMessage)
        do_sub_verify((cQuerySubVerifyMessage)query);
      else if (query is cDownloadMessageQuery)
        do_download((cDownloadMessageQuery)query);
      else if (query is cQueryReadMessage)
        do_read((cQueryReadMessage)query);
      else
        query.state = (int)cQuery.ST_DONE;
    }

    /// <summary>
    /// Ends a query in error and tells its waiters through the event of its kind.
    /// </summary>
    void fail(cQuery query, string error)
    {
      query.state = (int)cQuery.ST_ERROR;
      // Code -1 marks failure for listeners. handlerSubQueryStartMessagesList treats a negative
      // code as a failed group query.
      query.code = -1;
      query.message = error;
      if (query is cQueryNewsGroups)
        _creator.invoke_event(new eventArgsFinishGroupsUpdate(-1, error, new SortedList(), null));
      else if (query is cQueryMessagesList)
        _creator.invoke_event(new eventArgsSubQueryStartMessagesList(-1, error, (cQueryMessagesList)query));
      else if (query is cSubQueryMessagesList)
        _creator.invoke_event(new eventArgsSubQueryMessagesList((cSubQueryMessagesList)query));
      else if (query is cQueryAttachmentProbe)
        finish_probe((cQueryAttachmentProbe)query, -1, error, "");
      else if (query is cQuerySubVerifyMessage)
        _creator.invoke_event(new eventArgsSubVerifyMessage(-1, error, (cQuerySubVerifyMessage)query));
      else if (query is cDownloadMessageQuery)
        _creator.invoke_event(new eventArgsFinishDownloadMessage((cDownloadMessageQuery)query));
      else if (query is cQueryReadMessage)
        _creator.invoke_event(new eventArgsFinishReadMessage((cQueryReadMessage)query));
    }

    #region Queries
    unsafe void do_newsgroups(cQueryNewsGroups query)
    {
      // Without from_time the full LIST is read; otherwise NEWGROUPS asks for groups created since
      // then, and each command has its own success code.
      string cmd = "LIST";
      int expected = 215;
      if (query.from_time > 0)
      {
        // from_time holds DateTime ticks. Unspecified ticks are taken as local time and converted
        // to UTC before being formatted as yyMMdd HHmmss with GMT.
        cmd = "NEWGROUPS " + new DateTime(query.from_time).ToUniversalTime().ToString("yyMMdd HHmmss") + " GMT";
        expected = 231;
      }
      _creator.invoke_event(new eventArgsStartGroupsUpdate(query.from_time, 0, ""));
      int code = command(cmd);
      if (code != expected)
      {
        fail(query, reply_message());
        return;
      }
      SortedList groups = new SortedList();
      byte[] line;
      while ((line = read_block_line()) != null)
      {
        // Each line of the list is parsed by cGroup. Groups are keyed by name, so a repeated name
        // overwrites the earlier entry.
        cGroup group = new cGroup(Encoding.UTF8.GetString(line));
        group.server_info.server = _creator;
        groups[group.name] = group;
        // A progress event is raised after every 100th group.
        if (groups.Count % 100 == 0)
          _creator.invoke_event(new eventArgsProgressGroupsUpdate(groups.Count, group));
      }
      query.state = (int)cQuery.ST_DONE;
      // The whole list is delivered only here. A failure delivers an empty list with code -1
      // through fail.
      _creator.invoke_event(new eventArgsFinishGroupsUpdate(0, "", groups, null));
    }

    void do_messages_list(cQueryMessagesList query)
    {
      // Only GROUP is sent, to fill group.server_info with the server's count and range. The start
      // event then makes the server split that range into XOVER sub-queries.
      if (cmd_messages_list_probe(query.group.name, query.group.server_info))
        _creator.invoke_event(new eventArgsSubQueryStartMessagesList(query));
      else
        fail(query, reply_message());
    }

    unsafe void do_sub_messages_list(cSubQueryMessagesList query)
    {
      // The count and range from this GROUP are thrown away, because only the selection matters
      // here.
      if (_selected_group != query.group_name && !cmd_select_group(query.group_name, new cServerInfoForGroup()))
      {
        fail(query, reply_message());
        return;
      }
      // A negative stop_message gives an open range. Example: start 500 and stop -1 send XOVER
      // 500-.
      string range = query.start_message + "-" + (query.stop_message < 0 ? "" : query.stop_message.ToString());
      int code = command("XOVER " + range);
      if (code == 224)
      {
        byte[] line;
        while ((line = read_block_line()) != null)
        {
          // The line is copied into the native buffer, cut to BUFFER_SIZE - 1 bytes, before it is
          // parsed.
          to_buffer(line);
          GetSafeXOver(_buffer, BUFFER_SIZE - 1);
          try
          {
            cMessage msg = new cMessage(_codec.ascii2unicode(_buffer));
            // Messages are keyed by id, so an id already in the table is overwritten.
            query.message_table[msg.id] = msg;
          }
          catch (FormatException)
          {
            // A line that cannot be parsed is logged and skipped, and the rest of the overview is
            // still read.
            _creator.logNntpError(_buffer);
          }
          catch (IndexOutOfRangeException)
          {
            _creator.logNntpError(_buffer);
          }
        }
      }
      else if (code != 420 && code != 423)
      {
        fail(query, reply_message());
        return;
      }
      query.state = (int)cQuery.ST_DONE;
      _creator.invoke_event(new eventArgsSubQueryMessagesList(query));
    }

    /// <summary>
    /// Scans the article for its attachment as the decoder reads it: yEnc, UU or a base64 MIME part.
    /// </summary>
    unsafe void do_attachment_probe(cQueryAttachmentProbe query)
    {
      cMessage article = query.article;
      int code;
      // The command is pinned as a zero-terminated ASCII string because internal_subcmd_article
      // takes a native pointer and turns it back into a string.
      fixed (byte* cmd = Encoding.ASCII.GetBytes("ARTICLE\0"))
        code = internal_subcmd_article((sbyte*)cmd, 220, article.message_ident, query.groups);
      if (code != 220)
      {
        finish_probe(query, -1, reply_message(), "");
        return;
      }
      cDecoder decoder = new cDecoder();
      object bytes = null;
      string name = null;
      int start;
      cMessage.Encoding encoding = cMessage.Encoding.NO_ATTACHMENT;
      // Only a decode that yields a name counts. The body type then picks the encoding, and any
      // other type leaves NO_ATTACHMENT.
      if (decoder.decode(_lines, ref bytes, ref name, false) && name != null)
        switch (decoder.body_type(_lines, false, out start))
        {
          case cDecoder.Type.YENC:
            encoding = cMessage.Encoding.YENC;
            break;
          case cDecoder.Type.UUENCODE:
            encoding = cMessage.Encoding.UUCODE;
            break;
          case cDecoder.Type.BASE64:
            encoding = cMessage.Encoding.BASE64;
            break;
        }
      article.setEncoding(encoding);
      // The name is stored only when an encoding was found, so articles without an attachment get
      // an empty name.
      article.attachment_name = encoding == cMessage.Encoding.NO_ATTACHMENT ? "" : name;
      query.state = (int)cQuery.ST_DONE;
      finish_probe(query, 0, "", article.attachment_name);
    }

    void finish_probe(cQueryAttachmentProbe query, int code, string message, string name)
    {
      // Code 0 with the found name reports success. Code -1 with the reply text and an empty name
      // reports failure.
      eventArgsFinishAttachmentProbe e = new eventArgsFinishAttachmentProbe();
      e.article = query.article;
      e.code = code;
      e.message = message;
      e.attachment_name = name;
      _creator.invoke_event(e);
    }

    void do_sub_verify(cQuerySubVerifyMessage query)
    {
      // The ids are copied first because the loop writes values into the same table, and changing
      // a Hashtable while enumerating its keys breaks the enumeration.
      object[] ids = new object[query.message_table.Count];
      query.message_table.Keys.CopyTo(ids, 0);
      foreach (object id in ids)
      {
        // STAT answers 223 when the article exists and 430 or 423 when it does not. Each answer
        // becomes true or false in the table.
        int code = command("STAT " + id);
        if (code != 223 && code != 430 && code != 423)
        {
          // Any other code fails the whole sub-query, and ids not yet checked keep their earlier
          // values.
          fail(query, reply_message());
          return;
        }
        query.message_table[id] = code == 223;
      }
      query.state = (int)cQuery.ST_DONE;
      _creator.invoke_event(new eventArgsSubVerifyMessage(query));
    }

    /// <summary>
    /// BODY of one part; an article the server does not have marks the part not found.
    /// </summary>
    unsafe void do_download(cDownloadMessageQuery query)
    {
      _creator.invoke_event(new eventArgsStartDownloadMessage(query));
      int code;
      fixed (byte* cmd = Encoding.ASCII.GetBytes("BODY\0"))
        code = internal_subcmd_article((sbyte*)cmd, 222, query.article.message_ident, query.groups);
      if (code == 222)
        query.body = _lines;
      else if (code == 430 || code == 423)
      {
        // A missing article marks only its part of the multipart file NotFound. The query still
        // ends ST_DONE with no body, and the finish event follows.
        cDownloadMultipartMessageQuery creator = query.creator_query as cDownloadMultipartMessageQuery;
        cMessageID part = creator == null ? null : creator.file.get_part(query.article.id);
        if (part != null)
          part.state = (int)cMessageID.State.NotFound;
      }
      else
      {
        fail(query, reply_message());
        return;
      }
      query.state = (int)cQuery.ST_DONE;
      _creator.invoke_event(new eventArgsFinishDownloadMessage(query));
    }

    unsafe void do_read(cQueryReadMessage query)
    {
      _creator.invoke_event(new eventArgsStartReadMessage(query));
      // The integer value of mode indexes both arrays: 0 means ARTICLE with 220, 1 HEAD with 221,
      // and 2 BODY with 222.
      string[] commands = {"ARTICLE\0", "HEAD\0", "BODY\0"};
      int[] codes = {220, 221, 222};
      cMessageID id = new cMessageID();
      id.id = query.id;
      id.number = query.number;
      ArrayList groups = new ArrayList();
      // The lookup by number is tried only in the named group, and only when a name is given.
      if (query.group_name != null && query.group_name.Length > 0)
        groups.Add(query.group_name);
      int code;
      fixed (byte* cmd = Encoding.ASCII.GetBytes(commands[(int)query.mode]))
        code = internal_subcmd_article((sbyte*)cmd, codes[(int)query.mode], id, groups);
      if (code != codes[(int)query.mode])
      {
        fail(query, reply_message());
        return;
      }
      // Every line is decoded as UTF-8 and appended to text. The progress event is raised once,
      // with the whole text.
      foreach (byte[] line in _lines)
        query.text.Add(Encoding.UTF8.GetString(line));
      _creator.invoke_event(new eventArgsProgressReadMessage(query));
      query.state = (int)cQuery.ST_DONE;
      _creator.invoke_event(new eventArgsFinishReadMessage(query));
    }
    #endregion

    #region Commands
    /// <summary>
    /// GROUP: the server's count, first and last article numbers go into info.
    /// </summary>
    unsafe public bool cmd_select_group(string name, cServerInfoForGroup info)
    {
      // Cleared first so that a failed GROUP leaves no stale selection.
      _selected_group = null;
      if (command("GROUP " + name) != 211)
        return false;
      // The text after the code is count, first and last. Example: "1234 3000 4233 alt.test" gives
      // 1234 messages, first 3000 and last 4233. Malformed numbers throw FormatException from
      // uint.Parse.
      string[] words = reply_message().Split(' ');
      info.messages_count = uint.Parse(words[0]);
      info.first_number = uint.Parse(words[1]);
      info.last_number = uint.Parse(words[2]);
      info.server = _creator;
      _selected_group = name;
      return true;
    }

    /// <summary>
    /// The group's range on the server, before its overview is read.
    /// </summary>
    public bool cmd_messages_list_probe(string name, cServerInfoForGroup info)
    {
      return cmd_select_group(name, info);
    }

    /// <summary>
    /// Sends subcmd (ARTICLE, HEAD or BODY) for the message's id; when the server has no such
    /// id, asks for its number in each of groups. On success_code the lines are in _lines.
    /// Returns the server's last reply code.
    /// </summary>
    private unsafe int internal_subcmd_article(sbyte* subcmd, int success_code, cMessageID msg, ArrayList groups)
    {
      string cmd = new string(subcmd);
      // Starts at 430 so that a message without an id goes straight to the lookups by number.
      int code = 430;
      _lines = new ArrayList();
      if (msg.id != null && msg.id.Length > 0)
        code = command(cmd + " " + msg.id);
      // Stops at the first success. Example: the id gives 430, and groups a and b give GROUP a,
      // then ARTICLE n answered 423, then GROUP b, then ARTICLE n answered 220, which ends the
      // loop.
      for (int i = 0; code != success_code && msg.number > 0 && groups != null && i < groups.Count; i++)
      {
        if (cmd_select_group(groups[i].ToString(), new cServerInfoForGroup()))
          code = command(cmd + " " + msg.number);
      }
      if (code == success_code)
      {
        byte[] line;
        while ((line = read_block_line()) != null)
          _lines.Add(line);
      }
      return code;
    }
    #endregion

    #region Session
    /// <summary>
    /// Connects to the server, or its proxy, reads the greeting, asks for reader mode and logs in
    /// with the server's account; tries 1 + number_of_retry times, reconnect_timeout apart.
    /// </summary>
    unsafe bool connect(out string error)
    {
      error = "";
      if (IsConnected())
        return true;
      // When the proxy is used, its address replaces the server's for the TCP connection.
      BririVik.cServerAddress target = _creator.use_proxy ? _creator.proxy : _creator;
      // Example: number_of_retry 2 allows three attempts, separated by reconnect_timeout
      // milliseconds. A stop request ends the attempts early.
      for (int attempt = 0; attempt <= _number_of_retry && !IsStopping(); attempt++)
      {
        if (attempt > 0)
          Thread.Sleep(_reconnect_timeout);
        try
        {
          int port = Module.IpAddressGetPort(target.address());
          _tcp = new TcpClient();
          IAsyncResult pending = _tcp.BeginConnect(target.netNameAddress, port == 0 ? DEFAULT_PORT : port, null, null);
          // The wait is bounded by _current_timeout. A timeout surfaces as a SocketException with
          // TimedOut and is caught below like any other failure.
          if (!pending.AsyncWaitHandle.WaitOne(_current_timeout))
            throw new SocketException((int)SocketError.TimedOut);
          _tcp.EndConnect(pending);
          _tcp.ReceiveTimeout = _current_timeout;
          _stream = _tcp.GetStream();
          _in_pos = _in_len = 0;
          // CONNECTED is set before the greeting is read, so disconnect sees the session and
          // clears the flag if the handshake then fails.
          Module.FlagSet(_flag, FLG_CONNECTED, 0);
          int code = read_reply();
          // 200 and 201 are the two greetings the protocol allows. Anything else aborts this
          // attempt.
          if (code != 200 && code != 201)
            throw new IOException("Greeting: " + reply_message());
          // The reply to MODE READER is not checked.
          command("MODE READER");
          login();
          _start_bandwidth_count_msec = (uint)Environment.TickCount;
          return true;
        }
        catch (Exception e)
        {
          if (e is ThreadAbortException)
            throw;
          error = e.Message;
          logNntpError("Connect to " + target.netNameAddress + " failed: " + error);
          disconnect(false);
        }
      }
      return false;
    }

    void login()
    {
      BririVik.cLogin account = _creator.account;
      // No account name means no authentication is tried.
      if (account == null || account.name == null || account.name.Length == 0)
        return;
      int code = command("AUTHINFO USER " + account.name);
      // 381 asks for the password. A server that accepts the user alone with 281 is also accepted.
      if (code == 381)
        code = command("AUTHINFO PASS " + account.password);
      if (code != 281)
        throw new IOException("Login: " + reply_message());
    }

    /// <summary>
    /// Closes the connection, saying QUIT first when polite is set.
    /// </summary>
    unsafe void disconnect(bool polite)
    {
      if (_tcp == null)
        return;
      try
      {
        // QUIT is sent only on a polite close of a live session. Errors while sending it are
        // ignored, and the socket is closed regardless.
        if (polite && IsConnected())
          command("QUIT");
      }
      catch (Exception e)
      {
        if (e is ThreadAbortException)
          throw;
      }
      finally
      {
        _tcp.Close();
        _tcp = null;
        _stream = null;
        _selected_group = null;
        Module.FlagClean(_flag, FLG_CONNECTED);
      }
    }

    /// <summary>
    /// Sends one command line and returns the code of the reply.
    /// </summary>
    unsafe int command(string cmd)
    {
      // Every command is UTF-8 text ended by CRLF, and the reply line is read at once.
      byte[] bytes = Encoding.UTF8.GetBytes(cmd + "\r\n");
      if (_creator.IsLogNntpSession())
      {
        // The password is masked in the session log. Nothing else in the command is changed.
        to_buffer(Encoding.UTF8.GetBytes(cmd.StartsWith("AUTHINFO PASS") ? "AUTHINFO PASS *" : cmd));
        _creator.logNntpSession(_buffer);
      }
      _stream.Write(bytes, 0, bytes.Length);
      return read_reply();
    }

    unsafe int read_reply()
    {
      byte[] line = read_line();
      to_buffer(line);
      if (_creator.IsLogNntpSession())
        _creator.logNntpSession(_buffer);
      // The reply is parsed from the cut, zero-terminated copy. reply_message later reads the text
      // from the same parsed reply.
      return NativeModule.ParseReply(_reply, _buffer);
    }

    /// <summary>
    /// The text of the last reply after its code.
    /// </summary>
    unsafe string reply_message()
    {
      return _codec.ascii2unicode(NativeModule.GetReplyMessage(_reply));
    }

    /// <summary>
    /// The next line of a multi-line reply with its dot-stuffing undone; null at its end.
    /// </summary>
    unsafe byte[] read_block_line()
    {
      byte[] line = read_line();
      // A line that is just "." ends the block. Any other leading dot is removed, so "..foo"
      // becomes ".foo".
      if (line.Length > 0 && line[0] == '.')
      {
        if (line.Length == 1)
          return null;
        byte[] unstuffed = new byte[line.Length - 1];
        Array.Copy(line, 1, unstuffed, 0, unstuffed.Length);
        line = unstuffed;
      }
      if (_creator.IsLogNntpDetail())
      {
        to_buffer(line);
        _creator.logNntpDetail(_buffer);
      }
      return line;
    }

    /// <summary>
    /// One line from the server without its line end.
    /// </summary>
    byte[] read_line()
    {
      MemoryStream head = null;
      while (true)
      {
        if (_in_pos >= _in_len)
        {
          // A refill happens only when every buffered byte has been consumed. Zero bytes mean the
          // server closed the stream, and the IOException lets process drop the session and retry.
          _in_len = _stream.Read(_in, 0, _in.Length);
          _in_pos = 0;
          if (_in_len <= 0)
            throw new IOException("Connection closed by the server");
          update_bandwidth((uint)_in_len);
        }
        // Only the unread part of the buffer is searched for LF.
        int end = Array.IndexOf(_in, (byte)'\n', _in_pos, _in_len - _in_pos);
        if (end < 0)
        {
          // No LF yet: the rest of the chunk is kept in head and more data is read.
          if (head == null)
            head = new MemoryStream();
          head.Write(_in, _in_pos, _in_len - _in_pos);
          _in_pos = _in_len;
          continue;
        }
        // A CR just before the LF in the same chunk is left out of the line.
        int tail = end > _in_pos && _in[end - 1] == '\r' ? end - 1 : end;
        int length = (head == null ? 0 : (int)head.Length) + tail - _in_pos;
        byte[] line = new byte[length];
        if (head != null)
          head.ToArray().CopyTo(line, 0);
        // The part of the line from the current chunk goes after any bytes saved in head.
        Array.Copy(_in, _in_pos, line, length - (tail - _in_pos), tail - _in_pos);
        _in_pos = end + 1;
        // A CR that ended the previous chunk sits at the end of head. Example: "abc\r" then "\n"
        // gives length 4, and the trailing CR is cut off to leave "abc".
        if (head != null && tail == end && length > 0 && line[length - 1] == '\r')
          Array.Resize(ref line, length - 1);
        return line;
      }
    }

    /// <summary>
    /// Copies a line into the native buffer as a zero-terminated string, cut to its size.
    /// </summary>
    unsafe void to_buffer(byte[] line)
    {
      // Example: a 20000-byte line keeps its first 16383 bytes, followed by the zero.
      int n = Math.Min(line.Length, BUFFER_SIZE - 1);
      System.Runtime.InteropServices.Marshal.Copy(line, 0, (IntPtr)_buffer, n);
      _buffer[n] = 0;
    }

    unsafe void logNntpError(string text)
    {
      // The flag is checked before any text is converted, so disabled logging costs nothing more.
      if (!_creator.IsLogNntpError())
        return;
      to_buffer(Encoding.UTF8.GetBytes(text));
      _creator.logNntpError(_buffer);
    }

    unsafe void logQuery(bool error, string text)
    {
      // The error flag selects between the query error mask and the query session mask for both
      // the check and the write.
      if (error ? !_creator.IsLogQueryError() : !_creator.IsLogQuerySession())
        return;
      to_buffer(Encoding.UTF8.GetBytes(text));
      if (error)
        _creator.logQueryError(_buffer);
      else
        _creator.logQuerySession(_buffer);
    }
    #endregion
  }
}
