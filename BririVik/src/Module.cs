/*
 * Supplies native-style helpers as static methods: unmanaged memory, byte-order conversion and
 * IPv4 address filling through .NET's DNS and IPAddress APIs, bit-flag and critical-section
 * operations on raw pointers, and small buffer and string-header managers. The helpers work at
 * fixed byte offsets into the structs they receive. These are the flag word at offset 4, the
 * critical section at offset 8, the port at offset 2 of a sockaddr_in, and character data 16 bytes
 * past a CStringData header. Several helpers store pointers in 32-bit int slots. Many members are
 * extern declarations with no managed body.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// native helpers: allocation, critical sections, flags, ip addresses and string buffers
/// </summary>
internal unsafe partial class Module {

	/// <summary>
	/// ThrowHResult compares against this code to choose a memory exception over an OLE one.
	/// </summary>
	const int E_OUTOFMEMORY = unchecked((int)0x8007000E);

	/// <summary>
	/// Marshal.AllocHGlobal throws OutOfMemoryException rather than returning null.
	/// </summary>
	public static void* NewArray(uint size) {
		return (void*)Marshal.AllocHGlobal((IntPtr)size);
	}

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern void DeleteArray(void* p);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern sbyte* strncpy(sbyte* dest, sbyte* src, uint count);

	/// <summary>
	/// The pointer must be non-null and zero-terminated: for the bytes 'a','b',0, end stops at
	/// offset 2 and the result is 2.
	/// </summary>
	public static uint strlen(sbyte* str) {
		sbyte* end = str;
		while (*end != 0) end++;
		return (uint)(end - str);
	}

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int InterlockedExchange(int* target, int value);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern uint GetACP();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int GetLocaleInfoA(uint locale, uint lcType, sbyte* data, int cchData);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern uint GetThreadLocale();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int GetVersionExA(_OSVERSIONINFOA* versionInfo);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern void InitializeCriticalSection(_RTL_CRITICAL_SECTION* section);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern void AfxThrowMemoryException();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern CSyncObject* SyncObjectConstruct(CSyncObject* e, sbyte* name);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* section);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* section);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern void OperatorDelete(void* p);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern void __CxxUnregisterExceptionObject(void* exceptionObject, int result);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int __CxxRegisterExceptionObject(void* exceptionPointers, void* storage);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int __CxxQueryExceptionSize();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int __CxxDetectRethrow(void* exceptionPointers);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int __CxxExceptionFilter(void* exceptionPointers, void* type, int adjectives, void* buildObject);

	public static void* OperatorNew(uint size) {
		return (void*)Marshal.AllocHGlobal((IntPtr)size);
	}

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern void SyncObjectDestruct(CSyncObject* e);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* section);

	/// <summary>
	/// Casting through short keeps the bit pattern: port 8080 (0x1F90) becomes 0x901F on a
	/// little-endian host.
	/// </summary>
	public static ushort htons(ushort value) {
		return (ushort)IPAddress.HostToNetworkOrder((short)value);
	}

	public static ushort ntohs(ushort value) {
		return (ushort)IPAddress.NetworkToHostOrder((short)value);
	}

	/// <summary>
	/// Fills an IPv4 sockaddr_in with the port and the address: a dotted address or a host name
	/// resolved to its first IPv4 address; null or empty leaves the address 0. False when the name
	/// does not resolve.
	/// </summary>
	public static bool FillSockaddr(sbyte* address, int port, sockaddr_in* addr) {
		*addr = new sockaddr_in();
		// The struct was zeroed just before, so sin_addr stays 0 when no address is given or
		// lookup fails.
		addr->sin_family = (ushort)AddressFamily.InterNetwork;
		addr->sin_port = htons((ushort)port);
		if (address == null || *address == 0) return true;
		try {
			// Dns.GetHostAddresses returns a dotted address as is and resolves names otherwise.
			// Addresses of other families are skipped.
			foreach (IPAddress ip in Dns.GetHostAddresses(new string(address))) {
				if (ip.AddressFamily == AddressFamily.InterNetwork) {
					addr->sin_addr = BitConverter.ToUInt32(ip.GetAddressBytes(), 0);
					return true;
				}
			}
		} catch (SocketException) {
		}
		// Reached when lookup throws SocketException or yields no IPv4 address. Family and port
		// are already filled.
		return false;
	}

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern sbyte* IpAddressGetAddressString(cIpAddress* e, sbyte* buffer, int length);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern sbyte* IpAddressGetHostString(cIpAddress* e, sbyte* buffer, int length);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern void* malloc(uint size);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern void free(void* p);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int _resetstkoflw();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int MultiByteToWideChar(uint codePage, uint flags, sbyte* multiByteStr, int cbMultiByte, ushort* wideCharStr, int cchWideChar);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int WideCharToMultiByte(uint codePage, uint flags, ushort* wideCharStr, int cchWideChar, sbyte* multiByteStr, int cbMultiByte, sbyte* defaultChar, int* usedDefaultChar);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern void AfxThrowOleException(int hr);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern uint GetLastError();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int InterlockedIncrement(int* addend);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int InterlockedDecrement(int* addend);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern uint GetVersion();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int lstrcmpiA(sbyte* str1, sbyte* str2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int lstrlenW(ushort* str);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern ushort* wcscpy(ushort* dest, ushort* src);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int lstrlenA(sbyte* str);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern sbyte* CharLowerA(sbyte* str);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern sbyte* CharUpperA(sbyte* str);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern ATL.IAtlStringMgr* AfxGetStringManager();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int CompareStringA(uint locale, uint flags, sbyte* str1, int count1, sbyte* str2, int count2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern uint GetEnvironmentVariableA(sbyte* name, sbyte* buffer, uint size);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int GetStringTypeExA(uint locale, uint infoType, sbyte* src, int count, ushort* charType);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
	public static extern int CopyMemoryChecked(void* dest, uint size, void* src);

	public static uint GetDefaultFlags() {
		return 3u;
	}

	public static void* InterlockedExchangePointer(void** pp, void* pNew) {
		// The pointer slot is swapped as a 32-bit int, so only 32-bit addresses survive the round
		// trip.
		return (void*)InterlockedExchange((int*)pp, (int)pNew);
	}

	/// <summary>
	/// sync object unlock: always succeeds
	/// </summary>
	public static int SyncObjectUnlock(CSyncObject* e, int lCount, int* lpPrevCount) {
		return 1;
	}

	public static int CriticalSectionInit(CCriticalSection* e) {
		try {
			// The native section sits 8 bytes into CCriticalSection. Any exception during
			// initialization is reported as 0 rather than thrown.
			InitializeCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)e + 8));
		} catch {
			return 0;
		}
		return 1;
	}

	public static int CriticalSectionLock(CCriticalSection* e) {
		try {
			EnterCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)e + 8));
		} catch {
			// Any exception from entering is passed to AfxThrowMemoryException, so 1 is returned
			// only on the path where that call returns.
			AfxThrowMemoryException();
		}
		return 1;
	}

	public static int CriticalSectionLock(CCriticalSection* e, uint dwTimeout) {
		// The timeout is not used, and the call behaves exactly like the one-argument overload.
		return CriticalSectionLock(e);
	}

	public static int CriticalSectionUnlock(CCriticalSection* e) {
		LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)e + 8));
		return 1;
	}

	/// <summary>
	/// set on without whipe the state of the other
	/// </summary>
	public static uint FlagSet(cFlag* e, uint set_flg, uint clean_flg) {
		// The flag word is 4 bytes into cFlag. Sets are applied before clears, so clears win: word
		// 0101 with set 0010 and clean 0100 gives 0011.
		uint* flag = (uint*)((byte*)e + 4);
		*flag = (*flag | set_flg) & ~clean_flg;
		return *flag;
	}

	public static bool FlagIsSet(cFlag* e, uint flg) {
		// True when any bit of flg is set, not all of them. flg 0 always gives false.
		return (*(uint*)((byte*)e + 4) & flg) != 0;
	}

	public static uint FlagClean(cFlag* e, uint flg) {
		uint* flag = (uint*)((byte*)e + 4);
		*flag = *flag & ~flg;
		return *flag;
	}

	/// <summary>
	/// Replaces the whole word, dropping every earlier bit.
	/// </summary>
	public static uint FlagSetValue(cFlag* e, uint flg) {
		*(uint*)((byte*)e + 4) = flg;
		return flg;
	}

	public static uint FlagGet(cFlag* e) {
		return *(uint*)((byte*)e + 4);
	}

	public static void ObjectSerialize(CObject* e, CArchive* ar) {
	}

	public static void* ObjectAlloc(uint nSize) {
		return OperatorNew(nSize);
	}

	public static void ObjectFree(void* p) {
		OperatorDelete(p);
	}

	public static cIpAddress* IpAddressInit(cIpAddress* e) {
		// cIpAddress is read as a sockaddr_in, so this sets family IPv4, port 0 and address 0.
		FillSockaddr(null, 0, (sockaddr_in*)e);
		return e;
	}

	/// <summary>
	/// The port sits at offset 2, after the 2-byte family, in network order.
	/// </summary>
	public static void IpAddressSetPort(cIpAddress* e, int prt) {
		*(ushort*)((byte*)e + 2) = htons((ushort)prt);
	}

	public static int IpAddressGetPort(cIpAddress* e) {
		return ntohs(*(ushort*)((byte*)e + 2));
	}

	public static void IpAddressSetAddress(cIpAddress* e, sbyte* addrs) {
		// The port is read back in host order first because FillSockaddr zeroes the struct before
		// writing it again.
		int port = ntohs(*(ushort*)((byte*)e + 2));
		// If the name fails to resolve, the address is left 0 and the boolean result is discarded.
		FillSockaddr(addrs, port, (sockaddr_in*)e);
	}

	public static void IpAddressSetAddressPort(cIpAddress* e, sbyte* addrs, int prt) {
		FillSockaddr(addrs, prt, (sockaddr_in*)e);
	}

	public static sockaddr_in* IpAddressToSockaddr(cIpAddress* e) {
		return (sockaddr_in*)e;
	}

	public static void* AllocBytes(uint nBytes) {
		return malloc(nBytes);
	}

	public static void FreeBytes(void* p) {
		free(p);
	}

	public static void ThrowHResult(int hr) {
		// Out-of-memory goes to AfxThrowMemoryException, and all other codes go to
		// AfxThrowOleException.
		if (hr == E_OUTOFMEMORY) {
			AfxThrowMemoryException();
		}
		AfxThrowOleException(hr);
	}

	public static void ThrowLastError() {
		uint error = GetLastError();
		uint hr;
		// Values that are zero or negative as int pass through unchanged. Positive Win32 codes
		// become HRESULTs: error 5 gives 0x80070005.
		if ((int)error <= 0) {
			hr = error;
		} else {
			hr = (error & 0xFFFFu) | 0x80070000u;
		}
		ThrowHResult((int)hr);
	}

	public static void* StringDataGetData(ATL.CStringData* e) {
		// Character data starts 16 bytes past the header. The int at offset 12 is the reference
		// count.
		return (byte*)e + 16;
	}

	public static void StringDataAddRef(ATL.CStringData* e) {
		InterlockedIncrement((int*)((byte*)e + 12));
	}

	public static bool StringDataIsLocked(ATL.CStringData* e) {
		// A negative reference count marks the data as locked.
		return *(int*)((byte*)e + 12) < 0;
	}

	/// <summary>
	/// choose the Win9x or NT entry point once and store it in the thunk
	/// </summary>
	public static void ThunkConstruct(void** ppThunk, void* pfnWin9x, void* pfnNT) {
		// Bit 0 of thunkGuard marks isWin9x as computed, so GetVersion is queried only on the
		// first call.
		if ((thunkGuard & 1u) == 0u) {
			thunkGuard = thunkGuard | 1u;
			// GetVersion sets its top bit on Win9x-family systems.
			isWin9x = ((GetVersion() >> 31) & 1u) != 0u;
		}
		void* entryPoint;
		if (isWin9x) {
			entryPoint = pfnWin9x;
		} else {
			entryPoint = pfnNT;
		}
		// Stores the chosen entry point atomically, so a reader of the thunk sees either the old
		// or the new pointer.
		InterlockedExchange((int*)ppThunk, (int)entryPoint);
	}

	static uint thunkGuard;
	static bool isWin9x;

	/// <summary>
	/// The string data a copy shares: the same data.
	/// </summary>
	static ATL.CStringData* CloneData(ATL.CStringData* data) {
		return data;
	}

	/// <summary>
	/// Copies the span as one 8-byte value.
	/// </summary>
	public static ATL.CFileTimeSpan* FileTimeSpanAssign(ATL.CFileTimeSpan* e, ATL.CFileTimeSpan* span) {
		*(long*)e = *(long*)span;
		return e;
	}

	public static CDumpContext* DumpContextCopy(CDumpContext* e, CDumpContext* dcSrc) {
		return e;
	}

	/// <summary>
	/// The manager's first int heads a singly linked list of allocated nodes, and 0 means the list
	/// is empty.
	/// </summary>
	public static ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager* SafeAllocaInit(ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager* e) {
		*(int*)e = 0;
		return e;
	}

	public static void* SafeAllocaAllocate(ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager* e, uint nRequestedSize) {
		// Each node has an 8-byte header before the caller's bytes, and its first int links to the
		// previous head. A 20-byte request mallocs 28 bytes.
		ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager.CAtlSafeAllocBufferNode* node = (ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager.CAtlSafeAllocBufferNode*)malloc(nRequestedSize + 8u);
		// When malloc fails, the list is left unchanged.
		if (node == null) {
			return null;
		}
		*(int*)node = *(int*)e;
		*(int*)e = (int)node;
		// The new node is now the head, and the caller receives the address just past its header.
		return (byte*)node + 8;
	}

	/// <summary>
	/// The first int is the current buffer pointer. Small requests point it at inline storage
	/// starting at offset 4.
	/// </summary>
	public static ATL.CTempBuffer* TempBufferInit(ATL.CTempBuffer* e) {
		*(int*)e = 0;
		return e;
	}

	public static void TempBufferFree(ATL.CTempBuffer* e) {
		// Only a heap buffer is freed, because the inline address at offset 4 belongs to the
		// struct itself.
		if (*(int*)e != (int)((byte*)e + 4)) {
			TempBufferFreeHeap(e);
		}
	}

	public static sbyte* TempBufferGet(ATL.CTempBuffer* e) {
		return (sbyte*)*(int*)e;
	}

	public static sbyte* TempBufferAllocate(ATL.CTempBuffer* e, uint nElements) {
		// Up to 128 uses the inline bytes at offset 4, and 129 or more goes to malloc. The count
		// is used as a byte count with no scaling.
		if (nElements > 128u) {
			TempBufferAllocateHeap(e, nElements);
		} else {
			*(int*)e = (int)((byte*)e + 4);
		}
		return (sbyte*)*(int*)e;
	}

	public static void ConverterFree(ATL.CW2AEX* e) {
		void* p = (void*)*(int*)e;
		// Inline storage at offset 4 is skipped, as in TempBufferFree, and only a heap buffer is
		// freed.
		if (p != (byte*)e + 4) {
			free(p);
		}
	}

	public static sbyte* ConverterGetString(ATL.CW2AEX* e) {
		return (sbyte*)*(int*)e;
	}

	/// <summary>
	/// The string pointer points 16 bytes past its CStringData header; CloneData returns the data to
	/// share, and the copy points past that header in turn.
	/// </summary>
	public static ATL.CStringA* StringACopy(ATL.CStringA* e, ATL.CStringA* strSrc) {
		ATL.CStringData* data = CloneData((ATL.CStringData*)(*(int*)strSrc - 16));
		*(int*)e = (int)((byte*)data + 16);
		return e;
	}

	public static sbyte* TempBufferAllocateBytes(ATL.CTempBuffer* e, uint nBytes) {
		if (nBytes > 128u) {
			TempBufferAllocateHeap(e, nBytes);
		} else {
			*(int*)e = (int)((byte*)e + 4);
		}
		return (sbyte*)*(int*)e;
	}

	public static void TempBufferFreeHeap(ATL.CTempBuffer* e) {
		free((void*)*(int*)e);
	}

	public static void ConverterInit(ATL.CW2AEX* e, ushort* psz, uint nCodePage) {
		// A null source stores a null result pointer, and nothing is converted.
		if (psz == null) {
			*(int*)e = 0;
		} else {
			// Length includes the terminator. A 99-character string gives length 100 and size 200,
			// which is over 128 and takes a malloc buffer. A failed malloc stores 0 and then
			// throws.
			int length = lstrlenW(psz) + 1;
			int size = length << 1;
			if (size > 128) {
				void* buffer = malloc((uint)size);
				*(int*)e = (int)buffer;
				if (buffer == null) {
					ThrowHResult(E_OUTOFMEMORY);
				}
			}
			// Converting the terminator too leaves the result zero-terminated. A zero return
			// raises the last Win32 error as an HRESULT.
			if (WideCharToMultiByte(nCodePage, 0u, psz, length, (sbyte*)*(int*)e, size, null, null) == 0) {
				ThrowLastError();
			}
		}
	}

	public static ATL.CStringW* StringWCopy(ATL.CStringW* e, ATL.CStringW* strSrc) {
		ATL.CStringData* data = (ATL.CStringData*)(*(int*)strSrc - 16);
		*(int*)e = (int)((byte*)CloneData(data) + 16);
		return e;
	}

	public static ATL.IAtlStringMgr* GetStringManager() {
		return AfxGetStringManager();
	}

	public static void* SafeAllocNodeGetData(ATL._ATL_SAFE_ALLOCA_IMPL.CAtlSafeAllocBufferManager.CAtlSafeAllocBufferNode* e) {
		// Matches the 8-byte header that SafeAllocaAllocate puts before each block.
		return (byte*)e + 8;
	}

	public static void TempBufferAllocateHeap(ATL.CTempBuffer* e, uint nBytes) {
		// No 128-byte check is made here. The callers decide on the heap path before calling.
		sbyte* buffer = (sbyte*)malloc(nBytes);
		if (buffer == null) {
			ThrowHResult(E_OUTOFMEMORY);
		}
		*(int*)e = (int)buffer;
	}

	/// <summary>
	/// Points the string at the character data 16 bytes past the header, which StringGetData
	/// reverses.
	/// </summary>
	public static void StringAttach(ATL.CStringW* e, ATL.CStringData* pData) {
		*(int*)e = (int)((byte*)pData + 16);
	}

	public static ATL.CStringData* StringGetData(ATL.CStringW* e) {
		return (ATL.CStringData*)(*(int*)e - 16);
	}

	public static void ThrowOutOfMemory() {
		ThrowHResult(E_OUTOFMEMORY);
	}
}
