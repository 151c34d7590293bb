/*
 * Filters log messages by a bit mask and hands the ones that pass to subscribers of a log event,
 * each wrapped with its creation time and a numeric code. The mask lives in a native cFlag block
 * that is read and changed only through Module's flag helpers. Native zero-terminated strings are
 * first decoded by an ASCIICodec, then go through the string overload of write, which does the
 * filtering. Subscribing, unsubscribing and raising are all synchronized on the cLog instance.
 * cLogin is a separate holder for a user name and password.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace BririVik {
	public class eventArgsLog:EventArgs {
		DateTime _timestamp;
		String _message;
		int _code;

		/// <summary>
		/// Stamps the local time at creation, and the code defaults to 0.
		/// </summary>
		public eventArgsLog(String msg) {
			_timestamp = DateTime.Now;
			message = msg;
			code = 0;
		}

		public eventArgsLog(int __code, String msg) {
			_timestamp = DateTime.Now;
			message = msg;
			code = __code;
		}
		
		public String message {
			get {return _message;}
			// String.Copy stores a separate instance and throws ArgumentNullException on null, so
			// a null message makes both constructors throw.
			set { _message = String.Copy(value);}
		}

		public int code {
			get {return _code;}
			set {_code = value;}
		}

		public DateTime timestamp {
			get {return _timestamp;}
			set {_timestamp = value;}
		}
		
	}

public partial class cLog {
		eventHandlerLog m_event_log;

	bool m_display_time;
	unsafe cFlag* m_cFlags;

	ASCIICodec _codec;

	unsafe CCriticalSection* m_cr_sec;

	object _owner;

	/// <summary>
	/// Messages are passed on only for the bits set in mask.
	/// </summary>
	unsafe public cLog(uint mask) {
		// The flag block is unmanaged memory from AllocHGlobal, and the mask sits at offset 4 of
		// it.
		m_cFlags = (cFlag*)Module.OperatorNew((uint)sizeof(cFlag));
		Module.FlagSetValue(m_cFlags, mask);
		_codec = new ASCIICodec();
	}

	/// <summary>
	/// Raises the log event when any of nFlags is in the mask; returns 1 when it did, else 0.
	/// </summary>
	public int write(uint nFlags, int code, string message) {
		// A message passes when any bit overlaps: with mask 0x5, nFlags 0x6 passes through bit
		// 0x4, while 0x2 is dropped and returns 0.
		if (!isset_flag(nFlags)) return 0;
		raise__event_log(this, new eventArgsLog(code, message));
		return 1;
	}

	unsafe public int write(uint nFlags, int code, sbyte* szFmt) {
		return writeString(nFlags, code, szFmt);
	}


	public int write(uint nFlags, string message) {
		return write(nFlags, 0, message);
	}

	unsafe public int write(uint nFlags, sbyte* szFmt) {
		return write(nFlags, 0, szFmt);
	}

	public unsafe int writeString(uint nFlags, int code, sbyte* szBuffer) {
		// A null native pointer decodes to null, which then reaches eventArgsLog.
		string sz=_codec.ascii2unicode(szBuffer);

		return write(nFlags, code, sz);
	}

	unsafe public int writeString(uint nFlags, sbyte* szBuffer) {
		string sz=_codec.ascii2unicode(szBuffer);

		return write(nFlags, sz);
	}

	unsafe public uint mask {
		get {
			return Module.FlagGet(m_cFlags);
		}
		set { 
			Module.FlagSetValue(m_cFlags, value);
		}
	}

	unsafe public void set_flag(uint flg) {
		// The clean argument 0 means set_flag only adds bits and never removes any.
		Module.FlagSet(m_cFlags, flg, 0);
	}

	unsafe public void clear_flag(uint flg) {
		Module.FlagClean(m_cFlags, flg);
	}
	unsafe public bool isset_flag(uint flg) {
		return Module.FlagIsSet(m_cFlags, flg);
	}

	public bool display_time {
		get {return m_display_time;}
		set {}
	}

	public object owner {
		get {return _owner;}
		set {_owner=value;}
	}

	public event eventHandlerLog _event_log {
		// Synchronized accessors lock the instance, so handler changes cannot interleave with each
		// other or with raise__event_log.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { m_event_log = (eventHandlerLog)Delegate.Combine(m_event_log, value); }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { m_event_log = (eventHandlerLog)Delegate.Remove(m_event_log, value); }
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	protected void raise__event_log(Object sender,eventArgsLog evtarg) {
		// Handlers run inside the instance lock, so two writes on different threads never call
		// handlers at the same time.
		if (m_event_log != null) {
			m_event_log(sender, evtarg);
		}
	}
}


 
/// <summary>
/// This class is simply a container for the
/// login and pswd variables.   
/// </summary>
[Serializable]
public partial class cLogin {
	protected string m_user;
	protected string m_password;

	public cLogin(string _name, string _pswd) {
		name = _name;
		password = _pswd;
	}

	/// <summary>
	/// Both fields start as empty strings, so a name-only login has an empty password.
	/// </summary>
	public cLogin(string _name) {
		_init();
		name=_name;
	}

	public cLogin() {
		_init();
	}

	protected void _init() {
		m_user = "";
		m_password = "";
	}

	/// <summary>
	/// After this, both properties return null until they are set again.
	/// </summary>
	public void __dtor() {
		m_user = null;
		m_password = null;
	}

	public string name {
		get {return m_user;}
		set {m_user=value;}
	}
	public string password {
		get {return m_password;}
		set {m_password=value;}
	}
}
}
