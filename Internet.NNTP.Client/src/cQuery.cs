using System;
using System.Collections;

namespace Internet.NNTP.Client
{
  /// <summary>
  /// The base query object class. Consumed by internal threads and parent objects.
  /// </summary>
  public class cQuery
  {
    /// <summary>
    /// Server connection command none.
    /// </summary>
    public const uint CMD_NONE			= 0x0064;
    /// <summary>
    /// Server connection command to get newsgroup list.
    /// </summary>
    public const uint CMD_GET_NEWSGROUPS	= 0x0065;
    /// <summary>
    /// Server connection command to select newsgroup.
    /// </summary>
    public const uint CMD_SELECT_GROUP		= 0x0066;
    /// <summary>
    /// Server connection command to get messages list.
    /// </summary>
    public const uint CMD_MESSAGES_LIST		= 0x0067;
    /// <summary>
    /// Server connection command to get list of sub-messages
    /// </summary>
    public const uint CMD_MESSAGES_SUB_LIST	= 0x0068;
    /// <summary>
    /// Server connection command to look for attachment.
    /// </summary>
    public const uint CMD_ATTACHMENT_PROBE	= 0x0069;
    /// <summary>
    /// Server connection command to download attachment.
    /// </summary>
    public const uint CMD_DOWNLOAD_FILE		= 0x006A;
    /// <summary>
    /// Server connection command to download message.
    /// </summary>
    public const uint CMD_DOWNLOAD_MESSAGE	= 0x006B;
    /// <summary>
    /// Server connection command to find message remote.
    /// </summary>
    public const uint CMD_FIND_MESSAGE		= 0x006C;
    /// <summary>
    /// Server connection command to find sub-message remote.
    /// </summary>
    public const uint CMD_SUB_FIND_MESSAGE	= 0x006D;
    /// <summary>
    /// Server connection command to verify message is on server.
    /// </summary>
    public const uint CMD_VERIFY_MESSAGE	= 0x006E;
    /// <summary>
    /// Server connection command to verify message is on server.
    /// </summary>
    public const uint CMD_SUB_VERIFY_MESSAGE	= 0x006F;
    /// <summary>
    /// Server connection command to read message.
    /// </summary>
    public const uint CMD_READ_MESSAGE		= 0x0070;

    /// <summary>
    /// Query state that indicates the query has been created.
    /// </summary>
    public const uint ST_CREATED		= 0x03E8;
    /// <summary>
    /// Query state that indicates the query is waiting for attention.
    /// </summary>
    public const uint ST_WAITING		= 0x03E9;
    /// <summary>
    /// Query state that indicates the query has been started.
    /// </summary>
    public const uint ST_START		= 0x03EA;
    /// <summary>
    /// Query state that indicates the query is being processed.
    /// </summary>
    public const uint ST_PROCESSING	= 0x03EB;
    /// <summary>
    /// Query state that indicates the query has been completed.
    /// </summary>
    public const uint ST_DONE		= 0x03EC;
    /// <summary>
    /// Query state that indicates the query has encountered an error.
    /// </summary>
    public const uint ST_ERROR		= 0x03ED;
    /// <summary>
    /// Query state that indicates the query has been aborted.
    /// </summary>
    public const uint ST_ABORTED	= 0x03EE;

    /// <summary>
    /// Command-code associated with this query.
    /// </summary>
    protected int _cmd;
    /// <summary>
    /// Query state.
    /// </summary>
    protected int _state;
    /// <summary>
    /// Human readable message for when the query is completed.
    /// </summary>
    protected string _message;
    /// <summary>
    /// Query state code.
    /// </summary>
    protected int _code;
    /// <summary>
    /// How many retry's are there occurred?
    /// </summary>
    protected int _retry_attempts;
    /// <summary>
    /// A query possibly associated with this query.
    /// </summary>
    protected ArrayList _subquery_list;
    /// <summary>
    /// The query that created his query.
    /// </summary>
    protected cQuery _creator_query;
    /// <summary>
    /// Server that processed this query.
    /// </summary>
    protected cServer _server;
    /// <summary>
    /// Server completed query history
    /// </summary>
    protected SortedList	_history_list;

    /// <summary>
    /// A new query: created, with empty history and sub-query lists.
    /// </summary>
    public cQuery()
    {
      _cmd = (int)CMD_NONE;
      _state = (int)ST_CREATED;
      _subquery_list = new ArrayList();
      _history_list = new SortedList();
    }

    /// <summary>
    /// retry attempts for this query.
    /// </summary>
    public int retry_attempts {
      get { return _retry_attempts; }
      set { _retry_attempts = value; }
    }
    /// <summary>
    /// command-code for this query.
    /// </summary>
    public int cmd {
      // cmd is an int while the CMD_ constants are uint, so compare with a cast such as
      // (int)CMD_SELECT_GROUP.
      get { return _cmd; }
      set { _cmd = value; }
    }
    /// <summary>
    /// state for this query.
    /// </summary>
    public int state {
      // State values run from 1000 to 1006 (0x03E8 to 0x03EE) and command codes from 100 to 112,
      // so the two ranges never overlap.
      get { return _state; }
      set { _state = value; }
    }
    /// <summary>
    /// message string for this query.
    /// </summary>
    public string message {
      get { return _message; }
      set { _message = value; }
    }
    /// <summary>
    /// code for this query and associated sub-queries.
    /// </summary>
    public int code {
      // Not tied to state; HasError and IsDone look only at state, never at this code.
      get { return _code; }
      set { _code = value; }
    }
    /// <summary>
    /// query-object that may have created this query.
    /// </summary>
    public cQuery creator_query {
      get { return _creator_query; }
      set { _creator_query = value; }
    }
    /// <summary>
    /// Server associated with this query.
    /// </summary>
    public cServer server {
      get { return _server; }
      set { _server = value; }
    }

    /// <summary>
    /// Completed query history per server name.
    /// </summary>
    public SortedList HistoryList {
      get { return _history_list; }
      set { _history_list = value;}
    }

    /// <summary>
    /// ArrayList of sub-queries.
    /// </summary>
    public ArrayList subquery_list {
      // There is no setter: callers change the contents, not the reference.
      get { return _subquery_list; }
    }

    /// <summary>
    /// Is this query created - not yet processed.
    /// </summary>
    public bool IsCreated() { return (_state == (int)ST_CREATED); }

    /// <summary>
    /// Is this query waiting to process.
    /// </summary>
    public bool IsWaiting() { return (_state == (int)ST_WAITING); }

    /// <summary>
    /// Is this query started/reserved by a thread / engine.
    /// </summary>
    public bool IsStarted() { return (_state == (int)ST_START); }

    /// <summary>
    /// Is this query in-progress. Probably transmitting and generating sub-queries.
    /// </summary>
    public bool InProgress() { return (_state == (int)ST_PROCESSING); }

    /// <summary>
    /// Is this query done. That don't mean that the query returned success. Check code returned
    /// or value returned. What ever old code in your cQuery object made it sub-classed.
    /// </summary>
    public bool IsDone() { return ( _state == (int)ST_DONE); }

    /// <summary>
    /// Did this query return an error.
    /// </summary>
    public bool HasError() { return ( _state == (int)ST_ERROR); }

    /// <summary>
    /// Was the query aborted - possibly by user.
    /// </summary>
    public bool IsAborted() { return ( _state == (int)ST_ABORTED); }

    /// <summary>
    /// Increment the completed query history for given server.
    /// </summary>
    /// <param name="srv">the server</param>
    public int IncrementHistory(cServer srv)
    {
      // The first recorded completion for a server counts as 1.
      int i = 1;
      // Counts are keyed by server name, so two server objects with the same name share one
      // counter.
      if(_history_list.Contains(srv.name))
      {
	// The SortedList holds boxed ints, so this unbox only works while every stored value is an
	// int.
	i = (int) _history_list[srv.name];
	i += 1;
	_history_list[srv.name] = i;
      }
      else
	_history_list.Add( srv.name, i);

      // Returns the count including this call; the third completion on one server name returns 3.
      return i;
    }
  }
}
