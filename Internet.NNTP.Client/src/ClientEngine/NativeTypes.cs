using System;
using System.Runtime.InteropServices;

/// <summary>
/// A socket: its address as a sockaddr_in at 0, the handle at 16 and an option at 20.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct cSocket {
	sockaddr_in _address;
	int _handle;
	int _option;
}

/// <summary>
/// A server reply: its code at 8 and a pointer to its message text at 16.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 24)]
public struct cReply {
	[FieldOffset(8)] int _code;
	[FieldOffset(16)] IntPtr _message;
}

/// <summary>
/// An error: its code at 4.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct cException {
	int _header;
	int _code;
}
