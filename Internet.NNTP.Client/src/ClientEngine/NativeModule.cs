/*
 * Reads and writes fields of fixed-layout native structures (an IP address, a reply, an exception,
 * a socket and a flag set) through raw pointers at byte offsets. It also has small helpers that
 * edit null-terminated byte strings in place. ParseReply uses these helpers with atoi to split a
 * reply line into a numeric code and a message pointer. The socket methods share one rule: the
 * handle field holds -1 while no socket is open. Closing shuts the socket down, closes it, then
 * sets the handle back to -1, so a second close does nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ClientEngine
{
	internal static unsafe partial class NativeModule
	{
		#region variables
		/// <summary>
		/// The port sits at byte 2 of a sockaddr_in in network byte order, which is why GetPort
		/// passes it through ntohs.
		/// </summary>
		private const int SockAddrPortOffset = 2;
		private const int ReplyMessageOffset = 16;
		private const int ReplyCodeOffset = 8;
		private const int ExceptionCodeOffset = 4;
		private const int FlagValueOffset = 4;
		private const int SocketHandleOffset = 16;
		private const int SocketOptionOffset = 20;
		private const int DefaultSocketOption = 31000;
		private const int InvalidSocket = -1;
		private const int ShutdownBoth = 2;
		private const uint DeleteMemoryFlag = 1u;
		#endregion

		#region Native imports
		[DllImport("ws2_32.dll"), SuppressUnmanagedCodeSecurity]
		public static extern ushort ntohs(ushort p0);

		[DllImport("ws2_32.dll"), SuppressUnmanagedCodeSecurity]
		public static extern int closesocket(uint p0);

		[DllImport("ws2_32.dll"), SuppressUnmanagedCodeSecurity]
		public static extern int shutdown(uint p0, int p1);

		[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
		public static extern int atoi(sbyte* p0);
		#endregion

		#region Text
		public static sbyte* trimRight(sbyte* ps)
		{
			return CutSpaceTail(ps);
		}

		/// <summary>
		/// The first byte that is not a space or a tab.
		/// </summary>
		public static sbyte* SkipSpace(sbyte* ps)
		{
			// Also stops at the terminating zero, since zero is neither a space nor a tab.
			while (*ps == ' ' || *ps == '\t')
				ps++;
			return ps;
		}

		/// <summary>
		/// The start of the next word: past the current word and the spaces after it.
		/// </summary>
		public static sbyte* NextWord(sbyte* ps)
		{
			// Example: on "200 ready" the loop stops at the space after "200", and SkipSpace then
			// returns a pointer to "ready".
			while (*ps != 0 && *ps != ' ' && *ps != '\t')
				ps++;
			return SkipSpace(ps);
		}

		/// <summary>
		/// Cuts spaces, tabs and line ends off the end of the string in place.
		/// </summary>
		public static sbyte* CutSpaceTail(sbyte* ps)
		{
			// end starts on the terminator, and each trailing blank byte is overwritten with zero.
			// The end > ps test turns an all-blank string into an empty one without running past
			// its start.
			sbyte* end = ps + Module.strlen(ps);
			while (end > ps && (end[-1] == ' ' || end[-1] == '\t' || end[-1] == '\r' || end[-1] == '\n'))
				*--end = 0;
			return ps;
		}
		#endregion

		#region Ip address
		public static cIpAddress* InitIpAddress(cIpAddress* c)
		{
			Module.FillSockaddr(null, 0, (sockaddr_in*)c);
			return c;
		}

		public static int GetPort(cIpAddress* c)
		{
			return ntohs(*(ushort*)((byte*)c + SockAddrPortOffset));
		}

		public static void SetAddress(cIpAddress* c, sbyte* addrs, int prt)
		{
			Module.FillSockaddr(addrs, prt, (sockaddr_in*)c);
		}

		public static sockaddr_in* GetSockAddr(cIpAddress* c)
		{
			return (sockaddr_in*)c;
		}
		#endregion

		#region Reply
		public static int SetReplyCode(cReply* c, int cd)
		{
			*(int*)((byte*)c + ReplyCodeOffset) = cd;
			return cd;
		}

		public static int GetReplyCode(cReply* c)
		{
			return *(int*)((byte*)c + ReplyCodeOffset);
		}

		public static int ParseReply(cReply* c, sbyte* msg)
		{
			msg = SkipSpace(msg);
			// atoi stops at the first non-digit, and gives 0 if the text has no leading digits.
			int code = atoi(msg);
			// Only the pointer is stored, so the message points into the caller's buffer, which
			// must outlive the reply. Example: " 211 12 groups" gives code 211 and the message "12
			// groups".
			SetReplyMessage(c, NextWord(msg));
			*(int*)((byte*)c + ReplyCodeOffset) = code;
			return code;
		}

		public static void SetReplyMessage(cReply* c, sbyte* msg)
		{
			*(sbyte**)((byte*)c + ReplyMessageOffset) = msg;
		}

		public static sbyte* GetReplyMessage(cReply* c)
		{
			return *(sbyte**)((byte*)c + ReplyMessageOffset);
		}
		#endregion

		#region Exception
		public static int GetErrorCode(cException* c)
		{
			return *(int*)((byte*)c + ExceptionCodeOffset);
		}
		#endregion

		#region Socket
		public static cSocket* InitSocket(cSocket* c)
		{
			Module.FillSockaddr(null, 0, (sockaddr_in*)c);
			*(int*)((byte*)c + SocketOptionOffset) = DefaultSocketOption;
			// The handle is set to -1 here, so CloseSocket later skips this socket until a real
			// handle is stored.
			ClearSocket(c);
			*(int*)((byte*)c + SocketHandleOffset) = InvalidSocket;
			return c;
		}

		/// <summary>
		/// Forgets the handle without closing it.
		/// </summary>
		public static void ClearSocket(cSocket* c)
		{
			*(int*)((byte*)c + SocketHandleOffset) = InvalidSocket;
		}

		public static void delete(void* p)
		{
			Marshal.FreeHGlobal((IntPtr)p);
		}

		public static void CloseSocket(cSocket* c)
		{
			// Casting -1 to uint gives uint.MaxValue, so this test means "a socket is open".
			uint handle = (uint)(*(int*)((byte*)c + SocketHandleOffset));
			if (handle != uint.MaxValue)
			{
				// Both directions are shut down before the handle is closed, and then the handle
				// is reset so later close calls do nothing.
				shutdown(handle, ShutdownBoth);
				closesocket((uint)(*(int*)((byte*)c + SocketHandleOffset)));
				*(int*)((byte*)c + SocketHandleOffset) = InvalidSocket;
			}
		}

		public static void CloseSocket(cSocket* c, int close_mode)
		{
			uint handle = (uint)(*(int*)((byte*)c + SocketHandleOffset));
			if (handle != uint.MaxValue)
			{
				// close_mode goes straight to Winsock shutdown, where 2 means both directions.
				shutdown(handle, close_mode);
				closesocket((uint)(*(int*)((byte*)c + SocketHandleOffset)));
				*(int*)((byte*)c + SocketHandleOffset) = InvalidSocket;
			}
		}

		public static void* DestroySocket(cSocket* c, uint flags)
		{
			uint handle = (uint)(*(int*)((byte*)c + SocketHandleOffset));
			if (handle != uint.MaxValue)
			{
				shutdown(handle, ShutdownBoth);
				closesocket((uint)(*(int*)((byte*)c + SocketHandleOffset)));
				*(int*)((byte*)c + SocketHandleOffset) = InvalidSocket;
			}
			// With bit 1 set, the memory is freed through FreeHGlobal, and the caller must not use
			// the returned pointer after that.
			if ((flags & DeleteMemoryFlag) != 0u)
			{
				delete((void*)c);
			}
			return (void*)c;
		}
		#endregion

		#region Flag
		public static uint ChangeFlag(cFlag* c, uint set_flg, uint clean_flg)
		{
			int* value = (int*)((byte*)c + FlagValueOffset);
			*value = (*value | (int)set_flg) & ~(int)clean_flg;
			return (uint)(*value);
		}

		public static bool HasFlag(cFlag* c, uint flg)
		{
			// True if any bit of flg is set, not only when all of them are.
			return (*(int*)((byte*)c + FlagValueOffset) & (int)flg) != 0;
		}

		public static uint ClearFlag(cFlag* c, uint flg)
		{
			int* value = (int*)((byte*)c + FlagValueOffset);
			*value = *value & ~(int)flg;
			return (uint)(*value);
		}
		#endregion
	}
}
