using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    // Native startup done for the process and for this appdomain; NativeRuntimeStarted would mark a native C runtime that
    // _cexit must close, which a managed load never starts.
    internal static bool NativeStartedForProcess;
    internal static bool NativeStartedForAppDomain;
    internal static bool NativeRuntimeStarted;
    // The number of loads that have not been undone.
    internal static int LoadCount;
    // Set once UninitializeModule has undone the load.
    internal static bool ShutdownComplete;
    // The module's exit list: begin, end and size (set by _initatexit_m).
    internal static unsafe delegate*<void>* __onexitbegin_m;
    internal static unsafe delegate*<void>* __onexitend_m;
    internal static ulong __exit_list_size_m;

    internal static unsafe void OutputMessage(CToolMessageHelper* self, int level, string message)
    {
        self->OutputMessage(level, message);
    }

    internal static unsafe void DestroyToolInterface(ClrToolInterface* self)
    {
        FreeToolHandle((ToolGcHandle*)&self->Tool);
        self->Messages.Free();
    }

    internal static unsafe void InitializeModule(CrtImplementationDetails.LanguageSupport* self)
    {
        ShutdownComplete = false;
        InitializeDefaultAppDomain(self);
        SetErrorMessage((ErrorHandle*)self, "The C++ module failed to load during native initialization.\n");
        // A native startup already under way was begun by a load that has not finished; it cannot be completed here.
        if (__scrt_current_native_startup_state == __scrt_native_startup_state.initializing)
        {
            throw new InvalidOperationException("Native startup is already in progress.");
        }
        if (IsNativeStartupPending())
        {
            __scrt_current_native_startup_state = __scrt_native_startup_state.initialized;
            NativeStartedForProcess = true;
            NativeStartedForAppDomain = true;
        }
        StartupProgress = CrtImplementationDetails.Progress.Completed;
        RegisterUnloadEvents(self);
        UnloadRegistered = 1;
        InitializedFlag = true;
    }

    internal static unsafe void UninitializeModule()
    {
        OnProcessExit(null);
        ResetUnloadRegistered();
        ResetUnloadOnceFlag();
        ResetInitializedFlag();
        ResetManagedProgress();
        ResetStartupProgress();
        ResetThreadProgress();
        ResetExitProgress();
        ShutdownComplete = true;
    }

    internal static unsafe void StoreManagedHandle(object value)
    {
        ManagedHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
    }

    internal static object ReadManagedHandle()
    {
        return GetManagedHandleValue();
    }

    internal static unsafe void FreeManagedHandle()
    {
        GCHandle.FromIntPtr(new IntPtr(ManagedHandle)).Free();
        ManagedHandle = null;
    }
}
