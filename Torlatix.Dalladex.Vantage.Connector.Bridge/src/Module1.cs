/*
 * Provides module-level support for a mixed native and managed module. It binds kernel and C
 * runtime functions and allocates and releases native container storage with overflow checks and a
 * split at 4096 bytes. It keeps managed objects such as tools and error messages behind GCHandles
 * whose values sit in the first 8 bytes of native structs, and it runs the load and unload
 * sequence. LoadModule increments LoadCount and runs InitializeModule, setting an error text
 * before each stage. On failure it rolls back through CleanupFailedLoad and throws a
 * ModuleLoadException carrying the last text. Unloading goes through OnAppDomainUnload, which
 * RegisterUnloadEvents hooks up and which is gated by UnloadRegistered and UnloadOnceFlag. A scope
 * count, ActivationCount, controls the lifetime of the ManagedHandle object that the exit-list
 * setup methods depend on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using Torlatix.Dalladex.Vantage.Connector;

internal partial class Module1
{
    /// <summary>
    /// FixedAddressValueType gives each of these statics a single fixed address for the life of the
    /// domain, so native code can hold pointers to them; the five NativeCriticalSection fields are
    /// not touched by any method here.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.NativeCriticalSection ExitLockPrimary;
    [FixedAddressValueType]
    internal static CrtImplementationDetails.NativeCriticalSection ExitLockSecondary;
    [FixedAddressValueType]
    internal static CrtImplementationDetails.NativeCriticalSection ExitLockTertiary;
    [FixedAddressValueType]
    internal static CrtImplementationDetails.NativeCriticalSection ExitLockQuaternary;
    [FixedAddressValueType]
    internal static CrtImplementationDetails.NativeCriticalSection ExitLockQuinary;
    /// <summary>
    /// Set to 1 by the Interlocked.Exchange in OnAppDomainUnload and returned to 0 only by
    /// ResetUnloadOnceFlag, so one unload notification gets through between resets.
    /// </summary>
    [FixedAddressValueType]
    internal static int UnloadOnceFlag;
    /// <summary>
    /// StartupProgress, ExitProgress, ManagedProgress and ThreadProgress are only written here, by
    /// the Reset methods that return them to NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress StartupProgress;
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress ExitProgress;
    /// <summary>
    /// While this is 0, OnAppDomainUnload does nothing; ResetUnloadRegistered returns it to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int UnloadRegistered;
    [FixedAddressValueType]
    internal static bool InitializedFlag;
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress ManagedProgress;
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress ThreadProgress;
    /// <summary>
    /// Current end of the app-domain exit list; _initatexit_app_domain sets it equal to the encoded
    /// begin pointer, which marks the list as empty.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Raw value of a GCHandle, turned back into a handle by GetManagedHandleValue; null means no
    /// scope object exists, and SetManagedHandle clears it before storing a new one.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* ManagedHandle;
    /// <summary>
    /// Depth of nested EnsureScope calls; IncrementScope resets it to 0 when it creates the scope
    /// object, and DecrementScope frees the object when the depth falls back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int ActivationCount;
    /// <summary>
    /// Capacity of the app-domain exit list in entries; _initatexit_app_domain sets 32, which is
    /// the 256 allocated bytes divided by 8-byte function pointers.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;
    /// <summary>
    /// Start of the app-domain exit list, stored in its EncodePointer form, so it has to go through
    /// DecodePointer before it is dereferenced.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// Reverses EncodePointer for the same process and returns the original pointer.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* DecodePointer(void* _Ptr);

    /// <summary>
    /// Encodes a pointer with a per-process secret value so that a stored pointer cannot be used
    /// directly without DecodePointer.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* EncodePointer(void* _Ptr);

    /// <summary>
    /// C runtime handler for an invalid parameter; as its name states, it does not return to the
    /// caller.
    /// </summary>
    [DllImport("ucrtbase.dll", EntryPoint = "_invalid_parameter_noinfo_noreturn", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo_noreturn();

    [DllImport("VCRUNTIME140.dll", EntryPoint = "_CxxThrowException", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe SRC.RecordInfo* AssignRecordMetadata(SRC.RecordInfo* p0, SRC.RecordInfo* p1);

    /// <summary>
    /// Sized release that takes the byte count of the block; DeleteToolInterface passes 592 for a
    /// ClrToolInterface.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* block, ulong size);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__std_exception_copy", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    /// <summary>
    /// Allocator for blocks under 4096 bytes in the Allocate methods below; larger requests go to
    /// AllocateLargeBlock.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(ulong size);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeSizedMemory(void* p0, ulong p1);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__std_exception_destroy", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_destroy(__std_exception_data* p0);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DestroyDataRecord(SRC.Record* p0);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* AllocateBlock(ulong p0);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool TagNameEquals(SRC.MiniXmlParser.TagInfo* p0, SRC.MiniXmlParser.TagInfo* p1, char* p2, char* p3, char* p4);

    /// <summary>
    /// C runtime test for a wide whitespace character; a nonzero result means whitespace.
    /// </summary>
    [DllImport("ucrtbase.dll", EntryPoint = "iswspace", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int iswspace(ushort p0);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe SRC.RecordList* AppendTag(SRC.RecordList* p0, SRC.MiniXmlParser.TagInfo* p1);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe SRC.RecordList* BuildRecordList(SRC.RecordInfo* p0, SRC.RecordList* p1, [MarshalAs(UnmanagedType.U1)] bool p2);

    /// <summary>
    /// Writes the text of p0 in radix p2 into the wide buffer p1 and returns p1; the buffer must be
    /// large enough for the digits, the sign and the terminator.
    /// </summary>
    [DllImport("ucrtbase.dll", EntryPoint = "_itow", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe char* _itow(int p0, char* p1, int p2);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ulong GetRecordPayloadSize(SRC.RecordInfo* p0, SRC.RecordData* p1);

    /// <summary>
    /// 64-bit form of _itow, with the same buffer rule.
    /// </summary>
    [DllImport("ucrtbase.dll", EntryPoint = "_i64tow", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe char* _i64tow(long p0, char* p1, int p2);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe SRC.RecordData* GetRecordPayload(SRC.Record* p0);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe SRC.RecordStream* ReadRecordMetadata(SRC.RecordInfo* p0, SRC.RecordStream* p1);

    [DllImport("ucrtbase.dll", EntryPoint = "toupper", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int toupper(int p0);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool TagMatches(SRC.MiniXmlParser.TagInfo* p0, SRC.MiniXmlParser.TagInfo* p1, char* p2, [MarshalAs(UnmanagedType.U1)] bool p3);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe SRC.RecordList* AppendNamedTag(SRC.RecordList* p0, SRC.MiniXmlParser.TagInfo* p1, char* p2, [MarshalAs(UnmanagedType.U1)] bool p3);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRecordTag(SRC.RecordInfo* p0, SRC.MiniXmlParser.TagInfo* p1, char* p2, [MarshalAs(UnmanagedType.U1)] bool p3);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__CxxUnregisterExceptionObject", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__CxxQueryExceptionSize", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__CxxDetectRethrow", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__CxxRegisterExceptionObject", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__CxxExceptionFilter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    /// <summary>
    /// Milliseconds since the system started, held in 64 bits so the value does not wrap the way
    /// the 32-bit tick count does.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "GetTickCount64", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ulong GetTickCount64();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void InitRecordEngine(SRC.RecordInfo* p0, SRC.GenericEngineBase* p1);

    /// <summary>
    /// Parses a wide decimal string into an int and stops at the first character that cannot be
    /// part of the number.
    /// </summary>
    [DllImport("ucrtbase.dll", EntryPoint = "_wtol", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int _wtol(char* p0);

    [DllImport("ucrtbase.dll", EntryPoint = "_purecall", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int _purecall();

    /// <summary>
    /// Copies p2 bytes from p1 to p0 and stays correct when the two ranges overlap.
    /// </summary>
    [DllImport("VCRUNTIME140.dll", EntryPoint = "memmove", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* p0, void* p1, ulong p2);

    /// <summary>
    /// FreeNarrowString and FreeNarrowBuffer both bind to the C runtime free, so either one
    /// releases a block from the C runtime allocator.
    /// </summary>
    [DllImport("ucrtbase.dll", EntryPoint = "free", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeNarrowString(sbyte* p0);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeMemory(void* block);

    /// <summary>
    /// Win32 conversion: p0 code page, p1 flags, p2 and p3 the source and its length in chars (-1
    /// for null-terminated), p4 and p5 the target and its size in bytes, p6 the default char and p7
    /// a flag that reports whether it was used.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "WideCharToMultiByte", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* GetConnectionBuffer(SRC.Dalladex.ConnectionBuffer* p0, uint p1);

    [DllImport("ucrtbase.dll", EntryPoint = "free", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeNarrowBuffer(sbyte* p0);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe SRC.FieldBase* CreateField(SRC.RecordInfo* p0, SRC.WStringNoCase* p1, SRC.E_FieldType p2, int p3, int p4, SRC.RecordList* p5, SRC.RecordList* p6, [MarshalAs(UnmanagedType.U1)] bool p7);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__FrameUnwindFilter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__current_exception_context", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception_context();

    [DllImport("ucrtbase.dll", EntryPoint = "terminate", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__current_exception", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    /// <summary>
    /// Runs the C runtime termination work, such as registered exit functions and stream flushing,
    /// without ending the process; OnProcessExit calls it only after native startup.
    /// </summary>
    [DllImport("ucrtbase.dll", EntryPoint = "_cexit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    /// <summary>
    /// Suspends the calling thread for p0 milliseconds.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "Sleep", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    [DllImport("ucrtbase.dll", EntryPoint = "abort", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    /// <summary>
    /// Passes the same address, read as two different head types, to one DestroyContents overload,
    /// so both views must describe the same object at offset 0.
    /// </summary>
    internal static unsafe void DestroyContainerA(std.Slot* self)
    {
        DestroyContents((std.ContainerHeadBo*)self, (std.ContainerHeadBp*)self);
    }

    internal static unsafe void DestroyContainerBa(std.Header* self)
    {
        DestroyContents(self);
    }

    internal static unsafe void DestroyContainerBb(std.Cursor* self)
    {
        DestroyContents(self);
    }

    internal static unsafe void DestroyContainerBe(std.Anchor* self)
    {
        DestroyContents(self);
    }

    /// <summary>
    /// The body is empty, so calling this leaves the memory at self as it was.
    /// </summary>
    internal static unsafe void ReleaseContainerBi(std.ContainerHeadBi* self)
    {
    }

    internal static unsafe void FreeContainerBk(std.ContainerHeadBk* self)
    {
        // The first 8 bytes hold the pointer; when it is zero nothing was allocated and FreeLargeBlock is
        // skipped.
        ulong pointer = (ulong)*(long*)self;
        if (pointer != 0ul)
        {
            FreeLargeBlock(pointer);
        }
    }

    internal static unsafe void ReleaseStringBuffer(std._String_val._Bxty* self)
    {
    }

    internal static unsafe SRC.MiniXmlParser.TagInfo.Attribute* AllocateAttributes(std.ContainerHeadBq* self, ulong count)
    {
        // 576460752303423487 is the largest count whose size at 32 bytes per attribute still fits
        // in 64 bits; above it ThrowLengthError is called instead of letting the multiplication wrap.
        if (count > 576460752303423487ul)
        {
            ThrowLengthError();
        }
        // For example, 4 attributes need 128 bytes and go through @new; 128 attributes need 4096
        // bytes and go through AllocateLargeBlock.
        ulong size = count * 32ul;
        void* block;
        // Requests of 4096 bytes or more go to AllocateLargeBlock and smaller ones to @new; the matching release
        // has to use the same split. A count of zero returns null without allocating.
        if (size >= 4096ul)
        {
            block = AllocateLargeBlock(size);
        }
        else if (size != 0ul)
        {
            block = @new(size);
        }
        else
        {
            block = null;
        }
        return (SRC.MiniXmlParser.TagInfo.Attribute*)block;
    }

    /// <summary>
    /// Returns the fixed ceiling 2^63 - 2 without reading self; GetContainerAnMaxSize below returns
    /// the same value.
    /// </summary>
    internal static unsafe ulong GetContainerBfMaxSize(std.FixedBlock* self)
    {
        return 9223372036854775806ul;
    }

    internal static unsafe ulong GetContainerAnMaxSize(std.WideBlock* self)
    {
        return 9223372036854775806ul;
    }

    internal static unsafe char* AllocateChars(std.ContainerHeadBr* self, ulong count)
    {
        // Each char is 2 bytes, so counts above 2^63 - 1 would overflow the size; such counts go
        // to ThrowLengthError.
        if (count > 9223372036854775807ul)
        {
            ThrowLengthError();
        }
        ulong size = count * 2ul;
        void* block;
        // For example, 2048 chars make 4096 bytes and take AllocateLargeBlock, while 2047 chars
        // make 4094 bytes and take @new.
        if (size >= 4096ul)
        {
            block = AllocateLargeBlock(size);
        }
        else if (size != 0ul)
        {
            block = @new(size);
        }
        else
        {
            block = null;
        }
        return (char*)block;
    }

    internal static unsafe std.ContainerNodeBw* AllocateContainerBw(std.ContainerHeadBp* self, ulong count)
    {
        // 230584300921369395 is the largest count whose size at 80 bytes per node fits in 64 bits:
        // 230584300921369395 × 80 = 18446744073709551600, just under 2^64.
        if (count > 230584300921369395ul)
        {
            ThrowLengthError();
        }
        ulong size = count * 80ul;
        void* block;
        // With 80-byte nodes, 51 nodes take 4080 bytes through @new and 52 nodes take 4160 bytes
        // through AllocateLargeBlock.
        if (size >= 4096ul)
        {
            block = AllocateLargeBlock(size);
        }
        else if (size != 0ul)
        {
            block = @new(size);
        }
        else
        {
            block = null;
        }
        return (std.ContainerNodeBw*)block;
    }

    internal static unsafe void ReleaseContainerCf(std.ContainerHeadCf* self)
    {
    }

    /// <summary>
    /// The body is empty, so hasErrors is ignored and finishing a tool triggers nothing here.
    /// </summary>
    internal static unsafe void OnToolFinished(ClrToolInterface* self, [MarshalAs(UnmanagedType.U1)] bool hasErrors)
    {
    }

    internal static unsafe void DestroyRecordStream(SRC.RecordStream* self)
    {
        DestroyContents(self);
    }

    internal static unsafe void ReleaseToolHandleDetails(msclr.interop.details.ToolHandleDetails* self)
    {
        // Frees the block whose pointer sits in the first 8 bytes of self; the stored pointer is
        // not cleared afterwards.
        FreeMemory(*(void**)self);
    }

    [SecuritySafeCritical]
    internal static unsafe ITool GetTool(ToolGcHandle* self)
    {
        // The first 8 bytes of self hold a GCHandle value from an earlier allocation; turning it
        // back into a GCHandle gives access to the tool, which is null when the handle has no
        // target.
        nint pointer = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)pointer;
        // The cast throws InvalidCastException if the handle's target is a non-null object that
        // does not implement ITool.
        return (ITool)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeToolHandle(ToolGcHandle* self)
    {
        nint pointer = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)pointer;
        // After Free the handle value is invalid, so the next statement writes 0 to the slot and a
        // later read finds no handle there instead of a freed one.
        handle.Free();
        *(long*)self = 0L;
    }

    internal static unsafe void* DeleteToolInterface(ClrToolInterface* self, uint flags)
    {
        DestroyToolInterface(self);
        // Bit 0 of flags asks for the memory to be released after destruction, with the fixed
        // object size of 592 bytes; without it only DestroyToolInterface runs and the caller still owns the storage.
        if ((flags & 1u) != 0u)
        {
            delete(self, 592ul);
        }
        // The same pointer is returned in both cases; when bit 0 was set, the memory it points to
        // has already been released.
        return self;
    }

    internal static unsafe void SetTool(msclr.ToolHolder* self, ITool newTool)
    {
        // The tools are compared by reference, so setting the current tool again neither disposes
        // it nor rewrites the handle.
        if (GetTool((ToolGcHandle*)self) != newTool)
        {
            // The old tool is disposed before it is replaced, and only if it implements
            // IDisposable; a null old tool is passed over.
            if (GetTool((ToolGcHandle*)self) != null)
            {
                IDisposable disposable = GetTool((ToolGcHandle*)self) as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // The existing GCHandle is reused and only its target changes, so the handle slot at
            // self must already hold an allocated handle.
            SetToolHandle((ToolGcHandle*)self, newTool);
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ToolGcHandle* SetToolHandle(ToolGcHandle* self, ITool tool)
    {
        // Replaces the target of the handle stored at self and allocates nothing; the earlier
        // target stays reachable only through other references.
        nint pointer = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)pointer;
        handle.Target = tool;
        return self;
    }

    internal static unsafe void DestroyContainerAr(std.Ticket* self)
    {
        DestroyContents((std.ListNodeBh*)self, (std.ContainerHeadBl*)self);
    }

    internal static unsafe std.ContainerNodeBg* AllocateContainerBg(std.ContainerHeadBl* self, ulong count)
    {
        if (count > 461168601842738790ul)
        {
            ThrowLengthError();
        }
        ulong size = count * 40ul;
        void* block;
        if (size >= 4096ul)
        {
            block = AllocateLargeBlock(size);
        }
        else if (size != 0ul)
        {
            block = @new(size);
        }
        else
        {
            block = null;
        }
        return (std.ContainerNodeBg*)block;
    }

    internal static unsafe void DestroyContainerCc(std.ContainerHeadCc* self)
    {
        DestroyContents((std.ContainerHeadCb*)self);
    }

    internal static unsafe void DestroyContainerCa(std.ContainerHeadCa* self)
    {
        DestroyContents((std.ContainerHeadCb*)self);
    }

    /// <summary>
    /// Only the node pointer is written into the iterator; the list argument is not stored or read.
    /// </summary>
    internal static unsafe std.IteratorAv* InitIteratorAv(std.IteratorAv* self, std.ContainerNodeBg* node, std.ListNodeBh* list)
    {
        *(std.ContainerNodeBg**)self = node;
        return self;
    }

    /// <summary>
    /// Stores the argument pointer as the iterator position; the vector argument is not used.
    /// </summary>
    internal static unsafe std.IteratorBc* InitIteratorBc(std.IteratorBc* self, SRC.ArgumentBlock* argument, std._Container_base0* vector)
    {
        *(SRC.ArgumentBlock**)self = argument;
        return self;
    }

    internal static unsafe void ReleaseContainerBz(std.ContainerHeadBz* self)
    {
    }

    internal static unsafe SRC.Error* InitErrorRecord(SRC.Error* self, char* message)
    {
        // The error record is set up as a RecordList that holds message and four null values.
        InitRecordList((SRC.RecordList*)self, message, null, null, null, null);
        return self;
    }

    internal static unsafe SRC.Dalladex.IncomingConnectionInterface** AllocateConnections(std.ContainerHeadBn* self, ulong count)
    {
        // 2305843009213693951 is 2^61 - 1; at 8 bytes per pointer its size is 2^64 - 8, so no
        // larger count fits; for example, 512 pointers make 4096 bytes and use AllocateLargeBlock,
        // while 511 make 4088 and use @new.
        if (count > 2305843009213693951ul)
        {
            ThrowLengthError();
        }
        ulong size = count * 8ul;
        void* block;
        if (size >= 4096ul)
        {
            block = AllocateLargeBlock(size);
        }
        else if (size != 0ul)
        {
            block = @new(size);
        }
        else
        {
            block = null;
        }
        return (SRC.Dalladex.IncomingConnectionInterface**)block;
    }

    internal static unsafe SRC.RecordList* AssignRecordList(SRC.RecordList* self, SRC.RecordList* other)
    {
        // Assigning a list to itself is skipped, because ClearWideBlock would clear the source before CopyWideBlock
        // copies from it.
        if (self != other)
        {
            ClearWideBlock((std.WideBlock*)self);
            CopyWideBlock((std.WideBlock*)self, (std.WideBlock*)other);
        }
        return self;
    }

    /// <summary>
    /// The body is empty, so the pointers in [first, last) are not released here.
    /// </summary>
    internal static unsafe void ReleaseContainerAyRange(std.Descriptor* self, SRC.Dalladex.IncomingConnectionInterface** first, SRC.Dalladex.IncomingConnectionInterface** last)
    {
    }

    internal static unsafe void DestroyContainerAy(std.Descriptor* self)
    {
        DestroyContents(self);
    }

    internal static unsafe void ReleaseResourceHolder(std.ResourceHolderDs* self)
    {
        // self owns the tool interface through the pointer in its first 8 bytes; a null pointer
        // means nothing is owned.
        ClrToolInterface* tool = *(ClrToolInterface**)self;
        if (tool != null)
        {
            // Flag 1 makes DeleteToolInterface both destroy the object and release its 592 bytes;
            // the slot in self still holds the old pointer afterwards.
            DeleteToolInterface(tool, 1u);
        }
    }

    internal static unsafe void ReleaseConnectionBuffer(SRC.Dalladex.ConnectionBuffer* self)
    {
    }

    /// <summary>
    /// Overload resolution uses the static type, so a variable declared as Exception that holds an
    /// AggregateException comes here and is logged as one chain, not flattened.
    /// </summary>
    internal static unsafe void LogException(CToolMessageHelper* self, Exception exception)
    {
        LogExceptionChain(self, exception);
    }

    internal static unsafe void LogException(CToolMessageHelper* self, AggregateException exception)
    {
        // Flatten unwraps nested AggregateExceptions, so each inner exception that is not itself
        // aggregate is logged as its own chain.
        IEnumerator<Exception> enumerator = exception.Flatten().InnerExceptions.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                Exception inner = enumerator.Current;
                LogExceptionChain(self, inner);
            }
        }
        finally
        {
            if (enumerator != null)
            {
                enumerator.Dispose();
            }
        }
    }

    internal static unsafe void LogExceptionChain(CToolMessageHelper* self, Exception exception)
    {
        Exception current = exception;
        // The do-while reads current before any null check, so exception must be non-null; a chain
        // of three exceptions produces three OutputMessage calls at level 3.
        do
        {
            // Exception.ToString already includes the inner exceptions' text, so each inner
            // exception's text appears again in the messages that follow.
            OutputMessage(self, 3, current.ToString());
            current = current.InnerException;
        } while (current != null);
    }

    internal static void ThrowNestedLoadFailure(Exception innerException, Exception nestedException)
    {
        // Carries both the exception that failed the load and the one raised during cleanup, so
        // neither is lost; nestedException may be null when the cleanup failure was not an
        // Exception.
        throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowLoadFailure(string errorMessage)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
    }

    internal static void ThrowLoadFailure(string errorMessage, Exception innerException)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
    }

    internal static void RegisterUnloadHandler(EventHandler handler)
    {
        // Handlers added here are run by ModuleUninitializer; RegisterUnloadEvents uses it to hook
        // up OnAppDomainUnload.
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        // DllMain reasons 0 and 1 are DLL_PROCESS_DETACH and DLL_PROCESS_ATTACH; during either one
        // this returns false, and for every other stored value it returns true.
        uint reason = __scrt_native_dllmain_reason;
        switch (reason)
        {
            case 0:
            case 1:
                return false;
        }
        return true;
    }

    [SecuritySafeCritical]
    internal static unsafe int KeepAliveCookie(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNativeStartupPending()
    {
        // Native startup is pending either when IsDefaultAppDomain holds and NativeStartedForProcess is not yet set, or when IsNativeStartupLeftToModule holds,
        // NativeStartedForAppDomain is not set and the native state is still uninitialized.
        return IsDefaultAppDomain() && !NativeStartedForProcess || IsNativeStartupLeftToModule() && !NativeStartedForAppDomain && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsShutdownComplete()
    {
        return ShutdownComplete;
    }

    /// <summary>
    /// Each Reset method returns one static to its initial value with a plain write, without
    /// Interlocked, unlike the exchange on UnloadOnceFlag in OnAppDomainUnload.
    /// </summary>
    internal static void ResetUnloadRegistered()
    {
        UnloadRegistered = 0;
    }

    internal static void ResetUnloadOnceFlag()
    {
        UnloadOnceFlag = 0;
    }

    internal static void ResetInitializedFlag()
    {
        InitializedFlag = false;
    }

    internal static void ResetManagedProgress()
    {
        ManagedProgress = CrtImplementationDetails.Progress.NotStarted;
    }

    internal static void ResetStartupProgress()
    {
        StartupProgress = CrtImplementationDetails.Progress.NotStarted;
    }

    internal static void ResetThreadProgress()
    {
        ThreadProgress = CrtImplementationDetails.Progress.NotStarted;
    }

    internal static void ResetExitProgress()
    {
        ExitProgress = CrtImplementationDetails.Progress.NotStarted;
    }

    [SecuritySafeCritical]
    internal static unsafe void InitializeDefaultAppDomain(CrtImplementationDetails.LanguageSupport* self)
    {
        // The message is stored before InitializeDefaultDomain runs, so a load failure caused by it reports that the
        // default appdomain could not be initialised.
        SetErrorMessage((ErrorHandle*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeDefaultDomain();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void RegisterUnloadEvents(CrtImplementationDetails.LanguageSupport* self)
    {
        SetErrorMessage((ErrorHandle*)self, "The C++ module failed to load during registration for the unload events.\n");
        // The handler is registered after the message is set, so an exception from
        // RegisterUnloadHandler is reported with the registration text.
        RegisterUnloadHandler(new EventHandler(OnAppDomainUnload));
    }

    [SecurityCritical]
    internal static void RunAppExitCallback()
    {
        // Used by both the unload path and CleanupFailedLoad, before either of them decides
        // whether to uninitialize the module.
        _app_exit_callback();
    }

    [SecurityCritical]
    internal static unsafe int OnProcessExit(void* cookie)
    {
        // The exit callback runs first; _cexit only runs when NativeRuntimeStarted shows native startup completed,
        // and resetting the startup state afterwards lets a later load initialise again.
        _exit_callback();
        NativeStartedForProcess = false;
        if (NativeRuntimeStarted)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            NativeRuntimeStarted = false;
        }
        // This flag is cleared whether or not the native runtime had started; the cookie is
        // ignored and the result is 0.
        NativeStartedForAppDomain = false;
        return 0;
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [PrePrepareMethod]
    internal static void OnAppDomainUnload(object sender, EventArgs e)
    {
        // UnloadOnceFlag is swapped to 1 atomically so the exit callback and UninitializeModule run at most once
        // even if several unload notifications arrive; nothing happens until UnloadRegistered is
        // nonzero.
        if (UnloadRegistered != 0 && Interlocked.Exchange(ref UnloadOnceFlag, 1) == 0)
        {
            // The decrement result is captured before the exit callback runs, so UninitializeModule is chosen by
            // this call's own decrement and not by a value another thread changes later.
            bool lastReference = Interlocked.Decrement(ref LoadCount) == 0;
            RunAppExitCallback();
            // For example, with LoadCount at 1 the decrement gives 0, so UninitializeModule runs
            // after the exit callback; with LoadCount at 2 only the exit callback runs.
            if (lastReference)
            {
                UninitializeModule();
            }
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void CleanupFailedLoad(CrtImplementationDetails.LanguageSupport* self, Exception innerException)
    {
        try
        {
            // Mirrors the unload path but does not touch UnloadOnceFlag, so a later unload
            // notification can still run its own decrement.
            bool lastReference = Interlocked.Decrement(ref LoadCount) == 0;
            RunAppExitCallback();
            if (lastReference)
            {
                UninitializeModule();
            }
        }
        catch (Exception ex)
        {
            // Any failure during cleanup is replaced by a ModuleLoadExceptionHandlerException that
            // keeps the original load exception as its first inner exception.
            ThrowNestedLoadFailure(innerException, ex);
        }
        catch
        {
            ThrowNestedLoadFailure(innerException, null);
        }
    }

    [SecurityCritical]
    internal static unsafe CrtImplementationDetails.LanguageSupport* AllocateLanguageSupportHandle(CrtImplementationDetails.LanguageSupport* self)
    {
        // LanguageSupport starts with an ErrorHandle, so this must run before LoadModule, because
        // SetErrorMessage dereferences the handle stored there; FreeLanguageSupportHandle is the
        // matching release.
        AllocateErrorHandle((ErrorHandle*)self);
        return self;
    }

    [SecurityCritical]
    internal static unsafe void FreeLanguageSupportHandle(CrtImplementationDetails.LanguageSupport* self)
    {
        FreeErrorHandle((ErrorHandle*)self);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void LoadModule(CrtImplementationDetails.LanguageSupport* self)
    {
        bool loadCounted = false;
        // The increment of LoadCount sits in an empty try's finally so a thread abort cannot land between
        // the increment and setting loadCounted; loadCounted then tells the catch blocks whether the count
        // must be undone.
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // The error text is set before each stage so that, on failure, GetErrorMessage reports
            // the last stage reached; InitializeModule may replace it with a more specific message.
            SetErrorMessage((ErrorHandle*)self, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                // LoadCount counts loaded instances; CleanupFailedLoad decrements it and runs UninitializeModule
                // only when it reaches zero, so this increment and that decrement must stay
                // paired.
                Interlocked.Increment(ref LoadCount);
                loadCounted = true;
            }
            InitializeModule(self);
        }
        catch (Exception ex)
        {
            // Only roll back the count when the increment actually happened; otherwise LoadCount would be
            // decremented below the value it had before this call.
            if (loadCounted)
            {
                CleanupFailedLoad(self, ex);
            }
            // If CleanupFailedLoad throws its nested exception, that exception propagates and this
            // line is not reached; otherwise ThrowLoadFailure throws in every case, so neither
            // catch block returns normally.
            ThrowLoadFailure(GetErrorMessage((ErrorHandle*)self), ex);
        }
        catch
        {
            if (loadCounted)
            {
                CleanupFailedLoad(self, null);
            }
            ThrowLoadFailure(GetErrorMessage((ErrorHandle*)self), null);
        }
    }

    [SecuritySafeCritical]
    internal static unsafe string GetErrorMessage(ErrorHandle* self)
    {
        nint pointer = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)pointer;
        // The text is null until SetErrorMessage has stored one, because AllocateErrorHandle
        // creates the handle with no target.
        return (string)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ErrorHandle* SetErrorMessage(ErrorHandle* self, string message)
    {
        nint pointer = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)pointer;
        // Only the target changes; the handle value in self stays the same, so every reader of
        // self sees the new text.
        handle.Target = message;
        return self;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeErrorHandle(ErrorHandle* self)
    {
        nint pointer = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)pointer;
        // The slot is zeroed after Free so the stale handle value cannot be converted and used
        // again.
        handle.Free();
        *(long*)self = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe ErrorHandle* AllocateErrorHandle(ErrorHandle* self)
    {
        // GCHandle.Alloc without a type makes a Normal handle, which keeps any later target alive
        // until FreeErrorHandle frees it.
        IntPtr value = (IntPtr)GCHandle.Alloc(null);
        *(void**)self = value.ToPointer();
        return self;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ValueType GetManagedHandleValue()
    {
        if (ManagedHandle != null)
        {
            // The stored pointer is the handle's own value, so FromIntPtr rebuilds the same handle
            // and the handle is returned boxed; null is returned when no handle is stored.
            nint pointer = new IntPtr(ManagedHandle);
            return GCHandle.FromIntPtr(pointer);
        }
        return null;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void SetManagedHandle(object value)
    {
        // ManagedHandle is cleared before StoreManagedHandle stores the new value, so no reader picks up the old
        // pointer in between.
        ManagedHandle = null;
        StoreManagedHandle(value);
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasManagedHandle()
    {
        return ReadManagedHandle() != null;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void IncrementScope()
    {
        // The first entry creates the scope object and resets the count to 0, so after the
        // increment below the first scope has depth 1; for example, two EnsureScope calls give 2,
        // and two ExitScope calls bring it back to 0 and free the object.
        if (!HasManagedHandle())
        {
            SetManagedHandle(new object());
            ActivationCount = 0;
        }
        ActivationCount = ActivationCount + 1;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void DecrementScope()
    {
        ActivationCount = ActivationCount - 1;
        // When the last scope exits, FreeManagedHandle runs; every EnsureScope call needs a matching ExitScope or
        // the count never returns to zero.
        if (ActivationCount == 0)
        {
            FreeManagedHandle();
        }
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnsureScope()
    {
        IncrementScope();
        // The increment happens even when this returns false, so a false result still leaves
        // ActivationCount one higher.
        return HasManagedHandle();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ExitScope()
    {
        DecrementScope();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m()
    {
        int result = 0;
        if (EnsureScope())
        {
            // 256 bytes hold 32 function pointers of 8 bytes each, which matches the list size of
            // 32 set below.
            IntPtr block = Marshal.AllocHGlobal(256);
            __onexitbegin_m = (delegate*<void>*)EncodePointer(block.ToPointer());
            // Both begin and end hold the encoded value; equal begin and end means the exit list
            // is empty.
            __onexitend_m = __onexitbegin_m;
            __exit_list_size_m = 32ul;
            result = 1;
        }
        // 1 means the list was set up; 0 means EnsureScope found no scope object and nothing was
        // allocated.
        return result;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_app_domain()
    {
        if (EnsureScope())
        {
            IntPtr block = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(block.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32ul;
        }
        // Unlike _initatexit_m, this reports 1 even when EnsureScope fails and no list was
        // allocated.
        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        // ThisModule is used only to find the module that holds this code, so that tokens resolve
        // against this module's metadata.
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        ModuleHandle module = GetThisModuleHandle();
        // The pointer value is read as a 32-bit metadata token of this module, so only the low 32
        // bits of methodToken matter.
        RuntimeMethodHandle methodHandle = module.ResolveMethodHandle((int)(nint)methodToken);
        // GetFunctionPointer gives the callable native entry point of the resolved method, which
        // is returned in place of the token.
        IntPtr functionPointer = methodHandle.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
