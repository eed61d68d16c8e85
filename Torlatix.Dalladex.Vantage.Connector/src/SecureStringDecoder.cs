/*
 * Strings that start with Prefix are decoded, and any other string comes back unchanged. After the
 * prefix is removed, RestoreDigits rebuilds a Base64 text; its bytes are written as %xx escapes
 * and then URL-decoded into the result.
 */
using System;
using System.Globalization;
using System.Net;
using System.Linq;

namespace Torlatix.Dalladex.Vantage.Connector
{
	public sealed class SecureStringDecoder
	{
		private const string Prefix = "altrx";

		public string Decode(string encoded)
		{
			if (!encoded.StartsWith(Prefix))
			{
				return string.Copy(encoded);
			}
			var result = WebUtility.UrlDecode(String.Concat(Convert.FromBase64String(RestoreDigits(encoded.Remove(0, Prefix.Length))).Select(ch => "%" + Convert.ToUInt16(ch).ToString("x2"))));
			return result;
		}

		private string RestoreDigits(string instr)
		{
			if (string.IsNullOrEmpty(instr))
			{
				return string.Empty;
			}

			// Each output character comes from two hex digits, the first as the low nibble and the
			// second as the high; for example "35" gives 0x53, and parsing then resumes after the
			// next '6' (3 XOR 5) found from index 2.
			ushort d1 = UInt16.Parse(instr.Substring(0, 1), NumberStyles.HexNumber);
			ushort d2 = UInt16.Parse(instr.Substring(1, 1), NumberStyles.HexNumber);
			int dd = d1 ^ d2;
			char newch = Convert.ToChar(d1 | (d2 << 4));
			var tail = RestoreDigits(instr.Substring(instr.IndexOf(dd.ToString("x1"), 2) + 1));

			return newch.ToString() + tail;
		}
	}
}
