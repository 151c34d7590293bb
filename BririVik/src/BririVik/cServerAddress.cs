using System;
using System.Runtime.InteropServices;

namespace BririVik
{
	[Serializable]
	// Summary:
	//     ネットワークアドレスを格納する構造体です。
	public partial class cServerAddress
	{
		/// <summary>
		/// Points to unmanaged memory from AllocHGlobal, so the garbage collector neither moves nor
		/// frees it; it lives until _clean releases it.
		/// </summary>
		protected unsafe cIpAddress* m_ipaddress;
		protected cLogin m_login;
		protected String _name;

		public cServerAddress ()
		{
			_init ();
		}

		/// <summary>
		/// The setter copies name and password into the existing login instead of replacing the
		/// reference, so the caller's object is not shared.
		/// </summary>
		public cLogin account
		{
			get
			{
				return m_login;
			}
			set
			{
				m_login.name = value.name;
				m_login.password = value.password;
			}
		}


		public unsafe String netNameAddress {
			get{ return _name;}
			set{ address(value);} 
		}
		
		public unsafe String netNameAddressExt {
			set { address(value);}
		}
		
		public unsafe String netAddress {
			get{ return toStringExt();}
			set{ address(value);}
		}

		/// <summary>
		/// Allocates the address block and starts it at zero, then creates the login; _clean must
		/// run once for each call.
		/// </summary>
		protected unsafe void _init ()
		{
			m_ipaddress = (cIpAddress*)Marshal.AllocHGlobal (sizeof (cIpAddress));
			*m_ipaddress = new cIpAddress (0, 0);
			m_login = new cLogin ();
		}

		protected unsafe void _clean ()
		{
			Marshal.FreeHGlobal ((IntPtr)m_ipaddress);
			m_login.__dtor ();
		}

		public unsafe cIpAddress* address ()
		{
			return m_ipaddress;
		}

		/// <summary>
		/// Takes "host" or "host:port": keeps the host as the name and resolves it into the address;
		/// without a port the current one stays.
		/// </summary>
		public unsafe void address (string value)
		{
			int colon = value.LastIndexOf (':');
			_name = colon < 0 ? value : value.Substring (0, colon);
			IntPtr host = Marshal.StringToHGlobalAnsi (_name);
			if (colon < 0)
				Module.IpAddressSetAddress (m_ipaddress, (sbyte*)host);
			else
				Module.IpAddressSetAddressPort (m_ipaddress, (sbyte*)host, int.Parse (value.Substring (colon + 1)));
			Marshal.FreeHGlobal (host);
		}

		/// <summary>
		/// The name with its port, "host:port", as address(string) takes it; null before an address is set.
		/// </summary>
		public unsafe string toStringExt ()
		{
			if (_name == null)
				return null;
			return _name + ":" + Module.IpAddressGetPort (m_ipaddress);
		}


	}
}
