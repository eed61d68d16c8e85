using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    // Native startup done for the process (lx) and for this appdomain (md); ma would mark a native C runtime that
    // _cexit must close, which a managed load never starts.
    internal static bool lx;
    internal static bool md;
    internal static bool ma;
    // The number of loads that have not been undone.
    internal static int ly;
    // Set once wk has undone the load.
    internal static bool lv;
    // The module's exit list: begin, end and size (set by _initatexit_m).
    internal static unsafe delegate*<void>* mp;
    internal static unsafe delegate*<void>* mu;
    internal static ulong mq;

    internal static unsafe void va(CToolMessageHelper* self, int level, string message)
    {
        self->OutputMessage(level, message);
    }

    internal static unsafe void qe(ClrToolInterface* self)
    {
        FreeToolHandle((ToolGcHandle*)&self->Tool);
        self->Messages.Free();
    }

    internal static unsafe void wh(CrtImplementationDetails.LanguageSupport* self)
    {
        lv = false;
        OnDefaultAppDomainLoadFailed(self);
        SetErrorMessage((ErrorHandle*)self, "The C++ module failed to load during native initialization.\n");
        // A native startup already under way was begun by a load that has not finished; it cannot be completed here.
        if (__scrt_current_native_startup_state == __scrt_native_startup_state.initializing)
        {
            throw new InvalidOperationException("Native startup is already in progress.");
        }
        if (IsNativeStartupPending())
        {
            __scrt_current_native_startup_state = __scrt_native_startup_state.initialized;
            lx = true;
            md = true;
        }
        StartupProgress = CrtImplementationDetails.Progress.Completed;
        RegisterUnloadEvents(self);
        UnloadRegistered = 1;
        InitializedFlag = true;
    }

    internal static unsafe void wk()
    {
        OnProcessExit(null);
        ResetUnloadRegistered();
        ResetUnloadOnceFlag();
        ResetInitializedFlag();
        ResetManagedProgress();
        ResetStartupProgress();
        ResetThreadProgress();
        ResetExitProgress();
        lv = true;
    }

    internal static unsafe void ww(object value)
    {
        ManagedHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
    }

    internal static object wx()
    {
        return GetManagedHandleValue();
    }

    internal static unsafe void wy()
    {
        GCHandle.FromIntPtr(new IntPtr(ManagedHandle)).Free();
        ManagedHandle = null;
    }
}
