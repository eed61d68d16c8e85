/*
 * Turns a "key=value;key=value" string into InputFile objects, one for each "File" key, matched
 * case-insensitively. ParseParameterList splits the string into pairs, and SkipToFirstFile drops
 * any pairs before the first File key. SplitParameterListByFiles then walks the remaining pairs
 * recursively, attaching each one to the latest file until the next File key starts a new group.
 * ParseFileParams is lazy, so no parsing happens until its result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torlatix.Dalladex.Vantage.Connector.Models;
using CodeJam;
using CodeJam.Collections;
using CodeJam.Strings;

namespace Torlatix.Dalladex.Vantage.Connector
{
	public sealed class KeyValueFieldParser
	{
		public IEnumerable<InputFile> ParseFileParams(string str)
		{
			if (str.IsNullOrEmpty())
			{
				yield break;
			}

			// For example, "Lang=en;File=a.pdf;Mode=x;File=b.pdf" yields a.pdf with {Mode=x} and
			// b.pdf with no parameters; the Lang pair is dropped.
			var pairs = SkipToFirstFile(ParseParameterList(str).ToArray()).ToArray();
			if (!pairs.Any())
			{
				yield break;
			}

			var initFile = new FileInfo(pairs.First().Value);
			var currentParams = new List<(string Key, string Value)>();

			foreach (var (file, fileParams) in SplitParameterListByFiles(initFile, currentParams, pairs.Skip(1)))
			{
				// A key repeated under the same file makes ToDictionary throw.
				var dict = fileParams.ToDictionary(p => p.Key, p => p.Value);
				yield return new InputFile(file, dict);
			}
		}

		/// <summary>
		/// Recurses once per remaining pair, so stack depth grows with the pair count.
		/// currentParams is the list being filled for currentFile; a File key yields that finished
		/// group and continues with a new empty list for the new file.
		/// </summary>
		internal static IEnumerable<(FileInfo File, IEnumerable<(string Key, string Value)> Parameters)> SplitParameterListByFiles(FileInfo currentFile, List<(string, string)> currentParams, IEnumerable<(string Key, string Value)> rest)
		{
			// Reaching the end emits the last open group, even when it has no parameters.
			if (!rest.Any())
			{
				yield return (currentFile, currentParams);
				yield break;
			}

			var (key, value) = rest.First();
			var isFileKey = IsFileKey(key);

			if (isFileKey)
			{
				yield return (currentFile, currentParams);
			}
			else
			{
				currentParams.Add((key, value));
			}

			(FileInfo file, List<(string, string)> fileParams) tailParams = !isFileKey
				? (currentFile, currentParams)
				: (new FileInfo(value), new List<(string, string)>());

			foreach (var res in SplitParameterListByFiles(tailParams.file, tailParams.fileParams, rest.Skip(1)))
			{
				yield return res;
			}
		}

		internal static IEnumerable<(string Key, string Value)> SkipToFirstFile(IEnumerable<(string Key, string Value)> seq)
		{
			if (!seq.Any())
			{
				return seq;
			}

			var (key, _) = seq.First();
			return IsFileKey(key) ? seq : SkipToFirstFile(seq.Skip(1));
		}

		internal static bool IsFileKey(string key)
		{
			return string.Equals(key, "File", StringComparison.OrdinalIgnoreCase);
		}

		public IEnumerable<(string Key, string Value)> ParseParameterList(string str)
		{
			// Empty segments, such as after a trailing ';', are skipped.
			return str.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(ParseParameter);
		}

		private (string Key, string Value) ParseParameter(string str)
		{
			// Only the first '=' splits, so a value may hold '='; a segment with no '=' gets an
			// empty value.
			var vals = str.Split(new[] { '=' }, 2).Select(x => x.Trim()).ToArray();
			if (vals.Length == 2)
			{
				return (vals[0], vals[1]);
			}

			return (vals[0], "");
		}

		private bool TryValidateImagePath(string filePath, out string error)
		{
			error = "";
			try
			{
				var f = new FileInfo(filePath);
				if (f.Exists)
				{
					return true;
				}
				else
				{
					error = $"Invalid input data: file {filePath} not found.";
					return false;
				}
			}
			catch (Exception e)
			{
				error = $"Invalid input data: path to image file expected. Error details: {e.Message}";
				return false;
			}
		}
	}
}
