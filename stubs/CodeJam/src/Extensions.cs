// Stand-in for the CodeJam library's string, collection, stream and reflection extensions that this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using JetBrains.Annotations;

namespace CodeJam.Strings
{
	public static class StringExtensions
	{
		[ContractAnnotation("str:null => true")]
		public static bool IsNullOrEmpty([CanBeNull] this string str) => string.IsNullOrEmpty(str);
	}
}

namespace CodeJam.Collections
{
	public static class CollectionExtensions
	{
		[ContractAnnotation("collection:null => true")]
		public static bool IsNullOrEmpty<T>([CanBeNull] this ICollection<T> collection) => collection == null || collection.Count == 0;

		[NotNull]
		public static IEnumerable<T> EmptyIfNull<T>([CanBeNull] this IEnumerable<T> source) => source ?? Enumerable.Empty<T>();
	}
}

namespace CodeJam.IO
{
	public static class StreamExtensions
	{
		/// <summary>Reads the rest of the stream as text (UTF-8 unless a byte order mark says otherwise).</summary>
		[NotNull]
		public static string ReadAsString([NotNull] this Stream stream)
		{
			using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
				return reader.ReadToEnd();
		}

		/// <summary>Reads the rest of the stream, which need not be seekable.</summary>
		[NotNull]
		public static byte[] ReadAsByteArray([NotNull] this Stream stream)
		{
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				return memory.ToArray();
			}
		}
	}
}

namespace CodeJam.Reflection
{
	public static class ReflectionExtensions
	{
		/// <summary>Creates an instance of the type through its constructor that takes the given arguments.</summary>
		[NotNull]
		public static object CreateInstance([NotNull] this Type type, [NotNull] params object[] parameters) =>
			Activator.CreateInstance(type, parameters);
	}
}
