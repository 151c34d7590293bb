/*
 * Collects the parts of one multi-part posting, each a cMessageID keyed by message id, together
 * with subject, poster, groups, servers and byte and line totals. Constructors seed the object
 * from a cMessage or copy another one, add() folds in further parts, and merge() joins another
 * collection's parts and groups. verify_state() walks all parts, counts them by their per-part
 * state, sets the part-related flags and derives the overall State. State and flags share one
 * cState word, so state_data carries both. The part lookups scan the table linearly, because it is
 * keyed by id and not by part number.
 */
using System;
using System.Collections;
using System.Diagnostics;

using BririVik;

namespace Internet.NNTP.Client
{
  /// <summary>
  /// Smart message object used for collecting and decoding multi-part messages.
  /// </summary>
  public partial class cFullMessage
  {
    /// <summary>
    /// Every value is 0x100 or above, so these bits always land in the flag half of cState and
    /// never in the state byte. The Encoding values have the same numbers as cMessage.Encoding.
    /// </summary>
    public enum Flag
    {
      AttachmentCheckFailed 	= 0x00100000,
      Wanted 			= 0x00080000,
      AttachmentNameAccepted 	= 0x00040000,
      Assembled		= 0x00020000,
      HasNotFoundParts	= 0x00010000,
      HasErrorInParts	= 0x00008000,
      HasAllPartsDetected 	= 0x00004000,
      Decoded			= 0x00002000,
      EncodingNONE		= 0x00001000,
      EncodingUUCODE 	= 0x00000800,
      EncodingYENC		= 0x00000400,
      EncodingBASE64		= 0x00000200,
      Verified		= 0x00000100
    }

    /// <summary>
    /// These values fit the low byte that cState keeps for the state.
    /// </summary>
    public enum State
    {
      Done			= 0x00000004,
      Processing 		= 0x00000003,
      InServerQueue		= 0x00000002,
      InPostQueue		= 0x00000001,
      Created 		= 0x00000000
    }

    protected string		_subject;
    protected string		_username;
    protected string		_address;
    protected string		_id;
    protected string		_attachment_name;
    /// <summary>
    /// Maps a part's message id to its cMessageID; several entries can carry the same part number.
    /// </summary>
    protected Hashtable		_message_table;
    protected ArrayList		_groups;
    protected ArrayList		_servers;
    protected uint		_line_count;
    protected uint		_byte_count;
    protected DateTime		_date;

    /// <summary>
    /// Entry count of the table after the last add(), which add() uses to tell whether a new id
    /// arrived.
    /// </summary>
    protected uint		_parts;
    protected uint		_parts_expected;
    /// <summary>
    /// This and the counters below are recomputed from scratch by each verify_state() call.
    /// </summary>
    protected uint		_parts_found;
    protected uint		_parts_error;
    protected uint		_parts_notfound;
    protected uint		_parts_download;
    protected uint		_parts_decoded;
    protected uint		_parts_assembled;

    protected cState		_state;

    /// <summary>
    /// Copy constructor from managed or unmanaged message object.
    /// </summary>
    /// <param name="msg">source message.</param>
    public cFullMessage (cFullMessage msg)
    {
      // Creates the empty tables and lists that the copying below adds into.
      _init();
      subject = msg.subject;
      username = msg.username;
      address = msg.address;
      post_time = msg.post_time;
      id = msg.id;
      attachment_name = msg.attachment_name;
      // Copies state and flags together in one assignment.
      state_data = msg.state_data;
      line_count = msg.line_count;
      byte_count = msg.byte_count;
      _parts = msg._parts;
      _parts_expected = msg._parts_expected;
      _parts_found = msg._parts_found;
      _parts_error = msg._parts_error;
      _parts_notfound = msg._parts_notfound;
      _parts_download = msg._parts_download;
      _parts_decoded = msg._parts_decoded;
      _parts_assembled = msg._parts_assembled;

      {
	// Only the references are copied, so both objects share the same cMessageID instances and a
	// state change on a part shows in both.
	IDictionaryEnumerator	enumerator = msg.message_table().GetEnumerator();
        if (enumerator.MoveNext() == true) {
          do {
            message_table().Add(enumerator.Key, enumerator.Value);
          } while (enumerator.MoveNext() == true);
        }
      }

      {
	// Groups and servers go into this object's own lists, so later additions to either list do not
	// affect the other object.
	IEnumerator enumerator = msg.groups().GetEnumerator();
        if (enumerator.MoveNext()==true){
          do {
            groups().Add(enumerator.Current);
          } while (enumerator.MoveNext()==true);
        }
      }
      {
        IEnumerator enumerator = msg.servers().GetEnumerator();
        if (enumerator.MoveNext()==true){
          do {
            servers().Add(enumerator.Current);
          } while (enumerator.MoveNext()==true);
        }
      }
    }

    /// <summary>
    /// Constructor from a message object..
    /// </summary>
    /// <param name="msg">source message.</param>
    /// <param name="group_name">group the message was in.</param>
    public cFullMessage( cMessage msg, string group_name)
    {
      _init();
      subject = msg.lite_subject;
      username = msg.username;
      address = msg.address;
      // This is zero when the subject carried no "(n/m)" counter.
      parts_expected = msg.attachment_parts_all;
      post_time = msg.post_time;
      groups().Add(group_name);
      // post_time is already set, so add() leaves it unchanged and only stores the part and the
      // totals.
      add(msg);
    }

    /// <summary>
    /// Constructor from a message object.
    /// </summary>
    /// <param name="msg">source message.</param>
    public cFullMessage (cMessage msg)
    {
      _init();
      subject = msg.lite_subject;
      username = msg.username;
      address = msg.address;
      parts_expected = msg.attachment_parts_all;
      post_time = msg.post_time;
      add(msg);
    }

    /// <summary>
    /// Default constructor.
    /// </summary>
    public cFullMessage() {
      _init();
    }

    protected void _init()
    {
      _subject = "";
      _username = "";
      _address = "";
      _id = "";
      _attachment_name = "";
      // The synchronized wrapper guards single calls only; enumerating the table is not covered,
      // which is why message_array and add() also lock this object.
      _message_table = Hashtable.Synchronized(new Hashtable());
      _groups = new ArrayList();
      _servers = new ArrayList();
      _state = new cState();
    }

    /// <summary>
    /// Merge message parts and groups together.
    /// @param msg Full message with parts and groups to merge.
    /// @return Number of parts held after the merge.
    /// </summary>
    public int merge( cFullMessage msg)
    {
      // Declared outside the inner loop because its final value is tested after that loop ends.
      int	i;
       {
        IDictionaryEnumerator	enumerator = msg.message_table().GetEnumerator();
        if ( enumerator.MoveNext() == true ) {
          cMessageID	part;
          do {
            // add in parts that we don't have
            part = (cMessageID) enumerator.Value;
            // An id already held keeps the existing object, and null values are skipped.
            if ((part != null) && (!message_table().ContainsKey( part.id)))
        	message_table().Add(part.id,part);
          } while ( enumerator.MoveNext() == true );
        }
      }
      // Adds each group the other message lists that is not yet here, compared with
      // String.Compare, which is case-sensitive.
      for(int j=0; j<msg.groups().Count;j++){
        string  group = (string) msg.groups()[j];
        for(i=0; i<groups().Count;i++){
          {
            if(String.Compare(group, (string) groups()[i])==0)
             break;
          }
        }
        // i reaches Count only when the scan found no equal group.
        if(i>=groups().Count)
          groups().Add(group);
      }
      // Only parts and groups are merged; servers, _parts and the byte and line totals stay as
      // they were.
      return message_table().Count;
    }

    /// <summary>
    /// Subject of the posted message.
    /// </summary>
    public string subject {
      get { return _subject; }
      // String.Copy throws ArgumentNullException on null, so none of these string properties can
      // be set to null.
      set { _subject = String.Copy(value); }
    }

    /// <summary>
    /// E-mail or posting username or handle.
    /// </summary>
    public string username {
      get { return _username; }
      set { _username = String.Copy(value); }
    }

    /// <summary>
    /// E-mail address of the poster.
    /// </summary>
    public string address {
      get { return _address; }
      set { _address = String.Copy(value); }
    }

    /// <summary>
    /// Number of lines in the posted message.
    /// </summary>
    public uint line_count {
      get { return _line_count; }
      set { _line_count = value; }
    }

    /// <summary>
    /// Number of bytes in the posted message.
    /// </summary>
    public uint byte_count {
      get { return _byte_count; }
      set { _byte_count = value; }
    }

    /// <summary>
    /// DateTime structure indication time posted.
    /// </summary>
    public DateTime post_time {
      get { return _date; }
      set { _date = value; }
    }

    /// <summary>
    /// How many parts total came with this posting.
    /// </summary>
    public uint parts_expected {
      get { return _parts_expected; }
      set { _parts_expected = value; }
    }

    /// <summary>
    /// Posted filename extracted from message.
    /// </summary>
    public string attachment_name {
      get { return _attachment_name; }
      set { _attachment_name = String.Copy(value); }
    }

    public string GetIdString() { return id; }

    /// <summary>
    /// USENET id of this message.
    /// </summary>
    public string id {
      get { return _id; }
      set { _id = String.Copy(value); }
    }

    /// <summary>
    /// The raw cState word, with the state in the low byte and the flags above it.
    /// </summary>
    public uint state_data {
      get { return _state.data; }
      set { _state.data = value; }
    }

    /// <summary>
    /// Array of all the parts of this message.
    /// </summary>
    public cMessageID[] message_array {

      get {
	int	i = 0;
	IDictionaryEnumerator	enumerator;

	lock(this)
	{
	  // The array is sized inside the lock, so the count matches the fill while add() is locked
	  // out; order follows the hashtable, not the part numbers.
	  cMessageID[] result = new cMessageID[ _message_table.Count ];
	  enumerator = message_table().GetEnumerator();
	  if ( enumerator.MoveNext() == true )
	    do {
	      result[i] = enumerator.Value as cMessageID;
	      i++;
	    } while ( enumerator.MoveNext() == true );

	  return result;
	}
      }

      set {
	lock(this){
	  // Replaces every part; a duplicate id in the array makes Add throw ArgumentException, and a
	  // null id throws ArgumentNullException.
	  _message_table.Clear();
	  for ( int i = 0; i < value.Length; i++ ) {
	    _message_table.Add(value[i].id,value[i]);
	  }
	}
      }
    }

    /// <summary>
    /// Get all the parts for this message.
    /// </summary>
    /// <returns>Hashtable of all the parts for copy.</returns>
    public Hashtable message_table(){ return _message_table;}

    /// <summary>
    /// Add a message to this object.
    /// </summary>
    /// <param name="msg">message to add to this object.</param>
    public void add(cMessage msg)
    {
       {
        lock(this)
        {
          try{
            // Stores a copy of the ident, so later changes to msg do not change the stored part.
            // The indexer replaces an entry with the same id instead of throwing.
            cMessageID      ClonedMessageID = new cMessageID(msg.message_ident);
            _message_table[ClonedMessageID.id] = ClonedMessageID;
          } catch( Exception exc){
            // A failure is only traced; the counters below still run.
            Trace.WriteLine(exc.Message);
          }
        
          // Totals grow only when the table grew, so re-adding a known id does not count its bytes
          // twice. For example, with _parts 2 and a new id, Count becomes 3 and both sizes are
          // added.
          if(_parts < _message_table.Count)
          {
            _byte_count = msg.byte_count + _byte_count;
            _line_count = msg.line_count + _line_count;
          }
          _parts = (uint) _message_table.Count;         
        }
      }
      // Keeps the latest post time of all added parts.
      if ( post_time.Ticks < msg.post_time.Ticks )
        post_time = msg.post_time;
    }

    /// <summary>
    /// Returns the part with the lowest part number, or null for an empty table; on equal numbers,
    /// the one enumerated first wins.
    /// </summary>
    public cMessageID get_first_part()
    {
      IDictionaryEnumerator	enumerator = message_table().GetEnumerator();
      cMessageID              q = null;

      if (enumerator.MoveNext())
      {
        q = (cMessageID) enumerator.Value;
      }

      if (enumerator.MoveNext())
      {
        do {
          cMessageID nw = (cMessageID) enumerator.Value;
          if (q.part > nw.part) q = nw;
        }while( enumerator.MoveNext());
      }
      return q;
    }

    public cMessageID get_part( string part_id)
    {
      // The Hashtable indexer yields null for an unknown id.
      return (cMessageID) message_table()[part_id];
    }

    /// <summary>
    /// Returns the first entry in hashtable order with this part number and per-part state, or
    /// null.
    /// </summary>
    public cMessageID get_part(int num, cMessageID.State state)
    {
      IDictionaryEnumerator	enumerator = message_table().GetEnumerator();

      if ( enumerator.MoveNext() == true ) {
        do {
          {
            cMessageID part = (cMessageID) enumerator.Value;
            if (part.part == num && part.state == (int) state)
              return (cMessageID) enumerator.Value;
          }
        }while( enumerator.MoveNext()== true);
      }
      return null;
    }

    public cMessageID get_part(int num)
    {
      IDictionaryEnumerator	enumerator = message_table().GetEnumerator();

      if ( enumerator.MoveNext() == true ) {
        do {
          {
            if (((cMessageID)enumerator.Value).part == num)
              return (cMessageID) enumerator.Value;
          }
        }while( enumerator.MoveNext()== true);
      }
      return null;
    }


    /// <summary>
    /// Finds the smallest part number strictly above num among parts in the given state. For
    /// example, parts 1, 3 and 5 with num 1 give 3, and num 5 gives null.
    /// </summary>
    public cMessageID get_next_part(int num, cMessageID.State state)
    {
      cMessageID              part;
      cMessageID              p = null;
      IDictionaryEnumerator	enumerator = message_table().GetEnumerator();
      if ( enumerator.MoveNext() == true ) {
        do {
          part = (cMessageID) enumerator.Value;
          if (part.part > num && part.state == (int) state)
            if ( p == null || p.part > part.part)
              p = part;

        }while( enumerator.MoveNext()== true);
      }
      return p;
    }

    /// <summary>
    /// Same search as above, without the state filter.
    /// </summary>
    public cMessageID get_next_part(int num)
    {
      cMessageID              p = null;
      cMessageID              part;
      IDictionaryEnumerator	enumerator = message_table().GetEnumerator();
      if ( enumerator.MoveNext() == true ) {
        do {
          part = (cMessageID) enumerator.Value;
          if (part.part > num)
            if ( p == null || p.part > part.part)
              p = part;

        }while( enumerator.MoveNext()== true);
      }
      return p;
    }

    /// <summary>
    /// How many parts have been detected for this message.
    /// </summary>
    public uint parts {
      get { return _parts; }
      // Setting this directly changes the count that add() compares against the table size.
      set { _parts = value; }
    }

    /// <summary>
    /// Groups this message was found in.
    /// </summary>
    public string[] groups_array {
      get {
        // Returns a copy, so changing the array does not change the group list.
        string [] tmp = new string[ _groups.Count ];
        _groups.CopyTo( tmp );
        return tmp;
      }
      set {
        _groups.Clear();
        for ( int i = 0; i < value.Length; i++ ) {
          _groups.Add( value[i] );
        }
      }
    }

    /// <summary>
    /// Get group ArrayList object to run enumerator.
    /// </summary>
    /// <returns></returns>
    public ArrayList groups() { return _groups;}

    /// <summary>
    /// Server hostname, IP or IP:port string.
    /// </summary>
    /// <returns></returns>
    public ArrayList servers() { return _servers;}

    /// <summary>
    /// Sets and returns the id of the lowest-numbered part. It stays empty when the table is empty
    /// or that part has a null id.
    /// </summary>
    public string choose_id(){
      id = "";
      cMessageID    first = null;
      cMessageID    q;
      IDictionaryEnumerator	enumerator = message_table().GetEnumerator();

      if ( enumerator.MoveNext() == true ) {
        do {
          q = (cMessageID) enumerator.Value;
          if (first == null || first.part > q.part)
            first = q;
        } while( q.part != 0 && enumerator.MoveNext()== true);

        if (first != null && first.id != null)
        id = first.id;
      }
      return id;
    }

    public void state( State value) { _state.state( (uint) value);}
    public State state(){ return (State) _state.state();}
    public uint parts_found(){ return _parts_found;}
    public uint parts_error(){ return _parts_error;}
    public uint parts_notfound(){ return _parts_notfound;}
    public uint parts_download() { return _parts_download;}
    public uint parts_decoded() { return _parts_decoded;}
    public uint parts_assembled()   { return _parts_assembled;}

    /// <summary>
    /// Compares against the int form of cMessageID.State, so callers pass a cast enum value.
    /// </summary>
    public uint parts_in_state( int look_state) {
      uint state_count = 0;
      IDictionaryEnumerator	enumerator = message_table().GetEnumerator();
      if ( enumerator.MoveNext() == true ) {
        do {
          if (((cMessageID) enumerator.Value).state == look_state)
            state_count++;
        } while (enumerator.MoveNext()== true);
      }
      return state_count;
    }

    /// <summary>
    /// First decides whether the run of part numbers starting at the lowest one is complete, then
    /// recounts parts by state, then picks the overall State; it returns that State as an int.
    /// </summary>
    public int verify_state()
    {
      int i;

      cMessageID fp = get_first_part();

      if ( fp != null)
      {
        i = fp.part;
        // j is one past the last expected part number: first part 1 with 3 expected gives j 4, so
        // parts 2 and 3 are looked up.
        int j = (int) parts_expected + i;

       // Is it _possible_ that this message is finally complete?
        setFlag( Flag.HasAllPartsDetected);
        i += 1;
        if (i < j)
        {
          do {
            if (get_part(i)== null)
            {
              clearFlag( Flag.HasAllPartsDetected);
              break;
            }
            
            i += 1;
          } while (i < j);
        }
      }
      else
        clearFlag( Flag.HasAllPartsDetected);

      // The counters are reset so repeated calls do not pile up.
      _parts_assembled = _parts_decoded = _parts_download = _parts_notfound =
	_parts_error = _parts_found = 0;

      {
        // These flags are cleared so they reflect only the parts counted below.
        clearFlag( Flag.Decoded);
        clearFlag( Flag.HasNotFoundParts);
        clearFlag( Flag.HasErrorInParts);
        IDictionaryEnumerator	enumerator = message_table().GetEnumerator();
        if ( enumerator.MoveNext() == true )
        do {
          switch (((cMessageID)enumerator.Value).state) {
            case (int) cMessageID.State.Downloaded	:
              _parts_download += 1;
              break;
            case (int) cMessageID.State.Decoded		:
              _parts_decoded += 1;
              break;
            case (int) cMessageID.State.NotFound		:
              _parts_notfound += 1;
              _state.setFlag((uint) Flag.HasNotFoundParts);
              break;
            case (int) cMessageID.State.Error		:
              _parts_error += 1;
              _state.setFlag((uint) Flag.HasErrorInParts);
              break;
            case (int) cMessageID.State.Assembled	:
              _parts_assembled += 1;
              break;
            // Created, Detected, Requested and Downloading parts all count as found.
            default:
              _parts_found += 1;
              break;
          }
        } while(enumerator.MoveNext() == true);
      }

      // Parts that are finished, one way or another
      i = (int) _parts_assembled + (int) _parts_decoded + (int) _parts_notfound + (int) _parts_error;
      // Decides on the finished count. Four parts with 4 expected, 2 decoded, 1 downloaded and 1
      // created give 2, which is below 4, so the state is Processing. All four decoded give 4,
      // which is not below Count, so the state is Done.
      if (i < message_table().Count && _state.IsFlagSet((uint) Flag.Assembled)==false)
      {
        if (i == 0) {
          state( State.Created);
        } else if ( i < (int) parts_expected ) {
          state( State.Processing);
        } else if ( _parts_decoded >= parts_expected){
          fp = get_first_part();
          if ( fp != null)
          {
            i = fp.part;
            int j = (int) parts_expected + i;
           // Is it possible that this message is finally assembled??
            setFlag( Flag.Decoded);
            i += 1;
            if (i < j)
            {
              do {
                if (get_part(i, cMessageID.State.Decoded)== null){
                  clearFlag( Flag.Decoded);
                  break;
                }
                i += 1;
              } while (i < j);
            }
          } else
            clearFlag( Flag.Decoded);
        }
      }
      else
        state( State.Done);

      return (int) state();
    }

    public bool IsCreated() { return (state() == State.Created);}
    public bool IsInPostQueue() { return (state() == State.InPostQueue);}
    public bool IsInServerQueue() { return (state() == State.InServerQueue);}
    public bool IsProcessing() { return (state() == State.Processing);}
    public bool IsDone() { return (state() == State.Done);}
    /// <summary>
    /// Marks every part Assembled, so a later verify_state() counts all parts as finished and keeps
    /// Done.
    /// </summary>
    public void setDone() {
      IDictionaryEnumerator	enumerator = message_table().GetEnumerator();

      if ( enumerator.MoveNext() == true ) {
        do {
          ((cMessageID) enumerator.Value).state = (int) cMessageID.State.Assembled;
        } while( enumerator.MoveNext() == true);
      }
      state( State.Done);
    }

    /// <summary>
    /// These are independent flag bits, so more than one encoding can report true at once.
    /// </summary>
    public bool IsBase64(){ return _state.IsFlagSet( (uint) Flag.EncodingBASE64);}
    public bool IsYenc(){ return _state.IsFlagSet( (uint) Flag.EncodingYENC);}
    public bool IsUucode(){ return _state.IsFlagSet( (uint) Flag.EncodingUUCODE);}
    public bool IsAttachmentFound(){ return (IsBase64() || IsYenc() || IsUucode());}
    /// <summary>
    /// An empty or null attachment name counts as no attachment even when an encoding flag is set.
    /// </summary>
    public bool IsNoAttachment(){ return (_state.IsFlagSet((uint) Flag.EncodingNONE) || _attachment_name == null || _attachment_name.Length == 0);}

    public bool IsDecoded(){ return _state.IsFlagSet( (uint) Flag.Decoded);}

    public bool HasError() { return _state.IsFlagSet( (uint) Flag.HasErrorInParts);}
    public bool HasMissing() { return _state.IsFlagSet( (uint) Flag.HasNotFoundParts);}
    public bool HasAllParts() { return _state.IsFlagSet( (uint) Flag.HasAllPartsDetected);}

    public bool IsAttachmentVerified() { return _state.IsFlagSet( (uint) Flag.Verified);}
    public void setAttachmentVerified( bool value) {
      if (value)
        _state.setFlag( (uint) Flag.Verified);
      else
        _state.clearFlag( (uint) Flag.Verified);
    }

    public bool IsAttachmentNameAccepted() { return _state.IsFlagSet( (uint) Flag.AttachmentNameAccepted);}
    public void setAttachmentNameAccepted( bool value) {
      if (value)
        _state.setFlag( (uint) Flag.AttachmentNameAccepted);
      else
        _state.clearFlag( (uint) Flag.AttachmentNameAccepted);
    }

    public bool IsAttachmentCheckFailed() { return _state.IsFlagSet( (uint) Flag.AttachmentCheckFailed);}

    public bool IsAssembled() { return _state.IsFlagSet( (uint) Flag.Assembled);}

    /// <summary>
    /// These go through cState's masking, so the state byte is never touched; IsFlagSet does not
    /// mask.
    /// </summary>
    public void setFlag(Flag value){ _state.setFlag( (uint) value);}
    public bool IsFlagSet(Flag value){ return _state.IsFlagSet((uint) value);}
    public void clearFlag(Flag value){ _state.clearFlag( (uint) value);}
    /// <summary>
    /// Replaces all flag bits at once and keeps the state byte.
    /// </summary>
    public void flag( uint value) { _state.flag( (int) value);}
    public uint flag() { return _state.flag();}
    public bool IsWanted() { return _state.IsFlagSet( (uint) Flag.Wanted);}
    public void setWanted( bool value) {
      if (value)
        _state.setFlag( (uint) Flag.Wanted);
      else
        _state.clearFlag( (uint) Flag.Wanted);
    }
  }

}
