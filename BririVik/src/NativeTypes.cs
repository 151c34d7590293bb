using System.Net.Sockets;
using System.Runtime.InteropServices;

/// <summary>
/// An IPv4 socket address as the socket API lays it out: family at 0, port at 2 in network
/// order, address at 4, then 8 bytes of padding.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct sockaddr_in {
	public ushort sin_family;
	public ushort sin_port;
	public uint sin_addr;
	public ulong sin_zero;
}

/// <summary>
/// A network address kept as a sockaddr_in image.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct cIpAddress {
	sockaddr_in _sockaddr;

	/// <summary>
	/// address is the IPv4 address in network order, port in host order.
	/// </summary>
	public cIpAddress(int address, int port) {
		_sockaddr = new sockaddr_in();
		_sockaddr.sin_family = (ushort)AddressFamily.InterNetwork;
		_sockaddr.sin_port = Module.htons((ushort)port);
		_sockaddr.sin_addr = (uint)address;
	}
}

/// <summary>
/// A flag word: the bits are the uint at offset 4.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct cFlag {
	int _header;
	uint _bits;
}

/// <summary>
/// A lock object: the lock itself lies at offset 8.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct CCriticalSection {
	long _header;
	_RTL_CRITICAL_SECTION _section;
}

// Declarations for the helpers of Module that nothing calls.
internal struct _RTL_CRITICAL_SECTION { }
internal struct CSyncObject { }
internal struct _OSVERSIONINFOA { }
internal struct CObject { }
internal struct CArchive { }
internal struct CDumpContext { }

namespace ATL {
	internal struct IAtlStringMgr { }
	internal struct CStringData { }
	internal struct CFileTimeSpan { }
	internal struct CStringA { }
	internal struct CStringW { }
	internal struct CW2AEX { }
	internal struct CTempBuffer { }
	internal static class _ATL_SAFE_ALLOCA_IMPL {
		internal struct CAtlSafeAllocBufferManager {
			internal struct CAtlSafeAllocBufferNode { }
		}
	}
}
