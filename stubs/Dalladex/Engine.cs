// Stands in for the native objects the Dalladex engine and the bridge share for one tool: ClrToolInterface, its tool holder, and the engine's message helper (CToolMessageHelper) that receives the bridge's messages.
using System;
using System.Runtime.InteropServices;
using SRC.Dalladex;

// The handle and pointer fields below are read and written through pointer casts.
#pragma warning disable CS0649

internal struct ClrToolInterface
{
    internal msclr.ToolHolder Tool;
    internal CToolMessageHelper Messages;
}

internal struct CToolMessageHelper
{
    // A GCHandle of the engine.
    private IntPtr _engine;

    internal CToolMessageHelper(IEngine engine)
    {
        _engine = GCHandle.ToIntPtr(GCHandle.Alloc(engine));
    }

    internal IEngine Engine => (IEngine)GCHandle.FromIntPtr(_engine).Target;

    internal void OutputMessage(int level, string message)
    {
        Engine.OutputMessage(level, message);
    }

    internal void Free()
    {
        GCHandle.FromIntPtr(_engine).Free();
        _engine = IntPtr.Zero;
    }
}

// A ToolGcHandle holds a GCHandle in its first 8 bytes.
internal struct ToolGcHandle
{
    internal IntPtr Handle;
}

namespace msclr
{
    // Holds the GCHandle of the managed tool, read as a ToolGcHandle.
    internal struct ToolHolder
    {
        internal IntPtr Handle;
    }
}

namespace msclr.interop.details
{
    internal unsafe struct ToolHandleDetails
    {
        internal void* Memory;
    }
}
