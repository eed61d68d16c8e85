// Stands in for the C++ runtime and engine SDK code that was compiled into the bridge's module: the container, allocation, startup-state and exit-list helpers Module1.cs calls.
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    // No native DllMain runs for a managed module, so the reason stays unset (neither detach 0 nor attach 1).
    internal static uint __scrt_native_dllmain_reason = uint.MaxValue;

    internal static __scrt_native_startup_state __scrt_current_native_startup_state;

    // The length error of the containers: a count whose size does not fit in 64 bits.
    internal static void ThrowLengthError()
    {
        throw new ArgumentOutOfRangeException("count", "vector too long");
    }

    // Large blocks: allocated here and freed by FreeLargeBlock.
    internal static unsafe void* AllocateLargeBlock(ulong size)
    {
        return Marshal.AllocHGlobal((IntPtr)(long)size).ToPointer();
    }

    internal static void FreeLargeBlock(ulong pointer)
    {
        Marshal.FreeHGlobal((IntPtr)(long)pointer);
    }

    // The containers of the stand-in hold nothing, so destroying, clearing and copying them has nothing to do.
    internal static unsafe void DestroyContents(std.Anchor* self)
    {
    }

    internal static unsafe void DestroyContents(std.Header* self)
    {
    }

    internal static unsafe void DestroyContents(std.Cursor* self)
    {
    }

    internal static unsafe void DestroyContents(std.ContainerHeadBo* self, std.ContainerHeadBp* allocator)
    {
    }

    internal static unsafe void ClearWideBlock(std.WideBlock* self)
    {
    }

    internal static unsafe void CopyWideBlock(std.WideBlock* self, std.WideBlock* other)
    {
    }

    internal static unsafe void DestroyContents(std.ListNodeBh* self, std.ContainerHeadBl* allocator)
    {
    }

    internal static unsafe void DestroyContents(std.ContainerHeadCb* self)
    {
    }

    internal static unsafe void DestroyContents(std.Descriptor* self)
    {
    }

    internal static unsafe void DestroyContents(SRC.RecordStream* self)
    {
    }

    internal static unsafe void InitRecordList(SRC.RecordList* self, char* message, char* p2, char* p3, char* p4, char* p5)
    {
    }

    // The exit lists: nothing is registered in them in a managed module.
    internal static void _app_exit_callback()
    {
    }

    internal static void _exit_callback()
    {
    }

    // Whether the module runs in the default appdomain, where its process-wide startup belongs.
    internal static bool IsDefaultAppDomain()
    {
        return AppDomain.CurrentDomain.IsDefaultAppDomain();
    }

    // Whether native startup is left to the module, which is so when no DllMain ran.
    internal static bool IsNativeStartupLeftToModule()
    {
        return __scrt_native_dllmain_reason == uint.MaxValue;
    }

    // Initializes the default appdomain; the module is already running in it.
    internal static void InitializeDefaultDomain()
    {
    }
}
