/*
 * Deserializes JSON from a stream with one shared Json.NET serializer that skips null values and
 * does not use embedded type names.
 */
using System.IO;
using Newtonsoft.Json;

namespace Torlatix.Dalladex.Vantage.Connector
{
	internal static class StreamExtensions
	{
		public static T DeserializeJson<T>(this Stream stream)
		{
			// Rewinds seekable streams so content already read is not skipped; disposing the
			// StreamReader also closes the stream that was passed in.
			if (stream.CanSeek)
			{
				stream.Seek(0, SeekOrigin.Begin);
			}

			using (var sr = new StreamReader(stream))
			using (var jsonTextReader = new JsonTextReader(sr))
			{
				return Serializer.Deserialize<T>(jsonTextReader);
			}
		}

		private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
		                                                                         {
				                                                                         NullValueHandling = NullValueHandling.Ignore,
				                                                                         TypeNameHandling = TypeNameHandling.None
		                                                                         });
	}
}
