// Stands in for the Dalladex engine SDK: the SRC types Module1.cs names, as plain declarations, and the engine side that receives a tool's output records and messages.
using System.Collections.Generic;

namespace SRC
{
    internal struct RecordInfo
    {
    }

    internal struct Record
    {
    }

    internal struct RecordData
    {
    }

    internal struct RecordList
    {
    }

    internal struct RecordStream
    {
    }

    internal struct FieldBase
    {
    }

    internal struct GenericEngineBase
    {
    }

    internal struct WStringNoCase
    {
    }

    internal struct Error
    {
    }

    internal struct ArgumentBlock
    {
    }

    internal enum E_FieldType
    {
    }

    internal struct MiniXmlParser
    {
        internal struct TagInfo
        {
            internal struct Attribute
            {
            }
        }
    }
}

namespace SRC.Dalladex
{
    internal struct ConnectionBuffer
    {
    }

    internal struct IncomingConnectionInterface
    {
    }

    /// <summary>
    /// The engine as a tool sees it: it takes the tool's messages (level 3 is an error) and its output records.
    /// </summary>
    public interface IEngine
    {
        void OutputMessage(int level, string message);

        void PushRecord(IReadOnlyDictionary<string, object> record);
    }
}
