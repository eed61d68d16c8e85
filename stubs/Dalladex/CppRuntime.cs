// Stands in for the C++ runtime the bridge was built with (the standard library containers, the C runtime startup and the C++/CLI module support): the std, CrtImplementationDetails and global native types Module1.cs names, as plain declarations.
using System;
using System.Collections.Generic;

// The handle and pointer fields below are read and written through pointer casts.
#pragma warning disable CS0649

// An ErrorHandle holds a GCHandle of the error text in its first 8 bytes.
internal struct ErrorHandle
{
    internal IntPtr Handle;
}

internal struct _s__ThrowInfo
{
}

internal struct __std_exception_data
{
}

internal struct _EXCEPTION_POINTERS
{
}

internal enum __scrt_native_startup_state
{
    uninitialized,
    initializing,
    initialized
}

namespace std
{
    internal struct Slot { }
    internal struct Header { }
    internal struct Cursor { }
    internal struct Anchor { }
    internal struct Ticket { }
    internal struct Descriptor { }
    internal struct FixedBlock { }
    internal struct WideBlock { }
    internal struct ListNodeBh { }
    internal struct ContainerNodeBg { }
    internal struct ContainerNodeBw { }
    internal struct ContainerHeadBi { }
    internal struct ContainerHeadBk { internal ulong Pointer; }
    internal struct ContainerHeadBl { }
    internal struct ContainerHeadBn { }
    internal struct ContainerHeadBo { }
    internal struct ContainerHeadBp { }
    internal struct ContainerHeadBq { }
    internal struct ContainerHeadBr { }
    internal struct ContainerHeadBz { }
    internal struct ContainerHeadCa { }
    internal struct ContainerHeadCb { }
    internal struct ContainerHeadCc { }
    internal struct ContainerHeadCf { }
    internal unsafe struct IteratorAv { internal ContainerNodeBg* Node; }
    internal unsafe struct IteratorBc { internal SRC.ArgumentBlock* Argument; }
    internal unsafe struct ResourceHolderDs { internal ClrToolInterface* Tool; }
    internal struct _Container_base0 { }

    internal struct _String_val
    {
        internal struct _Bxty { }
    }
}

namespace CrtImplementationDetails
{
    internal struct NativeCriticalSection
    {
    }

    // The module's own type: Module1 resolves method tokens through its module.
    internal static class ThisModule
    {
    }

    // Holds the GCHandle of the load error text in its first 8 bytes, read as an ErrorHandle.
    internal struct LanguageSupport
    {
        internal IntPtr Handle;
    }

    internal enum Progress
    {
        NotStarted,
        Started,
        Completed
    }

    internal sealed class ModuleLoadException : Exception
    {
        internal ModuleLoadException(string message) : base(message)
        {
        }

        internal ModuleLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    internal sealed class ModuleLoadExceptionHandlerException : Exception
    {
        internal ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }

        internal Exception NestedException { get; }
    }

    // Runs the registered unload handlers, last registered first, when the process exits.
    internal sealed class ModuleUninitializer
    {
        internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        private readonly List<EventHandler> _handlers = new List<EventHandler>();

        private ModuleUninitializer()
        {
            AppDomain.CurrentDomain.ProcessExit += OnExit;
        }

        internal void AddHandler(EventHandler handler)
        {
            lock (_handlers)
            {
                _handlers.Add(handler);
            }
        }

        private void OnExit(object sender, EventArgs e)
        {
            EventHandler[] handlers;
            lock (_handlers)
            {
                handlers = _handlers.ToArray();
            }
            for (int i = handlers.Length - 1; i >= 0; i--)
            {
                handlers[i](sender, e);
            }
        }
    }
}
