/*
 * Immutable description of one column, holding its name, CLR type and size exactly as passed in.
 */
using System;

namespace Torlatix.Dalladex.Vantage.Connector
{
	public sealed class ColumnMetaInfo
	{
		public string Name { get; }

		public int Size { get; }

		public Type Type { get; }

		public ColumnMetaInfo(string name, Type type, int size)
		{
			Name = name;
			Type = type;
			Size = size;
		}
	}
}
