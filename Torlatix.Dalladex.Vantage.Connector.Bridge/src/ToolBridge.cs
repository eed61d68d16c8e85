using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SRC.Dalladex;
using Torlatix.Dalladex.Vantage.Connector.Tools;

namespace Torlatix.Dalladex.Vantage.Connector.Bridge
{
    /// <summary>
    /// The bridge's start, as the engine calls it: the module is loaded once; then each tool is created from its
    /// configuration, gets its records pushed and is closed.
    /// </summary>
    public sealed unsafe class ToolBridge
    {
        private readonly IEngine _engine;
        private readonly ClrToolInterface* _tool;
        private bool _hasErrors;

        /// <summary>
        /// Loads the module; it is unloaded when the process exits.
        /// </summary>
        public static void LoadModule()
        {
            CrtImplementationDetails.LanguageSupport languageSupport;
            Module1.AllocateLanguageSupportHandle(&languageSupport);
            try
            {
                Module1.LoadModule(&languageSupport);
            }
            finally
            {
                Module1.FreeLanguageSupportHandle(&languageSupport);
            }
        }

        public ToolBridge(IEngine engine)
        {
            _engine = engine;
            _tool = (ClrToolInterface*)Marshal.AllocHGlobal(sizeof(ClrToolInterface));
            _tool->Tool.Handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
            _tool->Messages = new CToolMessageHelper(engine);
        }

        /// <summary>
        /// Creates the tool of type <typeparamref name="T"/> from its configuration XML and holds it in place of the
        /// one held before; a configuration error goes to the engine as an error message.
        /// </summary>
        public bool Init<T>(string configurationXml)
            where T : class, ITool, new()
        {
            try
            {
                var tool = VantageToolFactory.FromConfigurationXml<T>(configurationXml, out var err);
                if (tool == null)
                {
                    Module1.OutputMessage(&_tool->Messages, 3, err);
                    _hasErrors = true;
                    return false;
                }

                Module1.SetTool(&_tool->Tool, tool);
                return true;
            }
            catch (Exception ex)
            {
                return LogException(ex);
            }
        }

        /// <summary>
        /// Pushes one record through the tool and hands every output record to the engine.
        /// </summary>
        public bool PushRecord(IReadOnlyDictionary<string, object> record)
        {
            try
            {
                foreach (var output in Module1.GetTool((ToolGcHandle*)&_tool->Tool).ProcessRecord(record))
                {
                    _engine.PushRecord(output);
                }

                return true;
            }
            catch (Exception ex)
            {
                return LogException(ex);
            }
        }

        /// <summary>
        /// Tells the tool is finished and releases it.
        /// </summary>
        public void Close()
        {
            Module1.OnToolFinished(_tool, _hasErrors);
            Module1.FreeToolHandle((ToolGcHandle*)&_tool->Tool);
            _tool->Messages.Free();
            Marshal.FreeHGlobal((IntPtr)_tool);
        }

        private bool LogException(Exception ex)
        {
            if (ex is AggregateException aggregate)
            {
                Module1.LogException(&_tool->Messages, aggregate);
            }
            else
            {
                Module1.LogException(&_tool->Messages, ex);
            }

            _hasErrors = true;
            return false;
        }
    }
}
